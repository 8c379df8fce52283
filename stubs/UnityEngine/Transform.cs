// Stand-in for the engine's Transform and RectTransform: every object here is UI, so every
// transform is a RectTransform with centred anchors (anchoredPosition is the local position).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform parentTransform;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        internal override void ResetState()
        {
            parentTransform = null;
            children = new List<Transform>();
        }

        public Transform parent
        {
            get { return parentTransform; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return children.Count; }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public void SetParent(Transform newParent)
        {
            SetParent(newParent, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (!(parentTransform is null))
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = newParent;
            if (!(newParent is null))
            {
                newParent.children.Add(this);
            }
            if (worldPositionStays)
            {
                position = world;
            }
            Engine.Refresh(gameObject);
        }

        public void SetAsFirstSibling()
        {
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        Vector3 WorldScale
        {
            get { return parentTransform is null ? localScale : Vector3.Scale(parentTransform.WorldScale, localScale); }
        }

        /// <summary>
        /// World units: the parent's position plus the parent's scale times the local position.
        /// </summary>
        public Vector3 position
        {
            // No rotation is modelled, so the world position comes only from offset and scale.
            // Unity's also rotates the local position by the parents' rotation.
            get { return parentTransform is null ? localPosition : parentTransform.position + Vector3.Scale(parentTransform.WorldScale, localPosition); }
            set { localPosition = parentTransform is null ? value : Vector3.Scale(value - parentTransform.position, Vector3.Inverse(parentTransform.WorldScale)); }
        }

        public void Translate(float x, float y, float z)
        {
            position += new Vector3(x, y, z);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get { return new Vector2(localPosition.x, localPosition.y); }
            set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
        }

        public Vector2 sizeDelta { get; set; }

        public Rect rect
        {
            // The rect is always centred, as if the pivot were fixed at (0.5, 0.5); Unity places
            // it by the actual pivot.
            get { return new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y); }
        }
    }
}
