// Stand-in for the Unity engine's object model (Object, GameObject, Component, Behaviour,
// MonoBehaviour): the members the game's scripts and the start call, run by Engine's frame loop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public virtual string name { get; set; }

        /// <summary>
        /// A destroyed object compares equal to null, as the engine's objects do.
        /// </summary>
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed;
            bool bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !(o is null) && !o.destroyed;
        }

        public override bool Equals(object other)
        {
            // Equals is plain reference equality here, unlike Unity, whose Equals also counts a
            // destroyed object as equal to null.
            return base.Equals(other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static T Instantiate<T>(T original) where T : Object
        {
            return Instantiate(original, null);
        }

        /// <summary>
        /// Copies the whole object tree with its components; a copied field that pointed inside the
        /// original tree points inside the copy.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? ((Component)(Object)original).gameObject;
            var map = new Dictionary<Object, Object>();
            // The copy keeps the original's name, unlike Unity, which adds "(Clone)" to the new
            // root object's name.
            GameObject copy = source.Copy(map, null);
            foreach (Component component in map.Values.OfType<Component>())
            {
                Remap(component, map);
            }
            copy.transform.SetParent(parent, false);
            Engine.Refresh(copy);
            return (T)map[original];
        }

        static void Remap(Component component, Dictionary<Object, Object> map)
        {
            for (Type type = component.GetType(); type != typeof(Behaviour) && type != typeof(Component); type = type.BaseType)
            {
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = field.GetValue(component);
                    // Only a field holding one engine object, or an array of them, is remapped. A
                    // List of them still points into the original tree, unlike Unity, which remaps
                    // serialized lists too.
                    if (value is Object o && map.ContainsKey(o))
                    {
                        field.SetValue(component, map[o]);
                    }
                    else if (value is Object[] array)
                    {
                        var copy = (Object[])array.Clone();
                        for (int i = 0; i < copy.Length; i++)
                        {
                            if (!(copy[i] is null) && map.ContainsKey(copy[i]))
                            {
                                copy[i] = map[copy[i]];
                            }
                        }
                        field.SetValue(component, copy);
                    }
                }
            }
        }

        public static void Destroy(Object o)
        {
            Engine.pendingDestroys.Add(o);
        }

        public static void DestroyImmediate(Object o)
        {
            Engine.Kill(o);
        }

        public static T FindObjectOfType<T>() where T : Object
        {
            return Engine.objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<T>().FirstOrDefault();
        }

        public static void DontDestroyOnLoad(Object o)
        {
            (o as GameObject ?? ((Component)o).gameObject).kept = true;
        }
    }

    public sealed class GameObject : Object
    {
        internal List<Component> components = new List<Component>();
        internal bool kept;
        bool active = true;

        public GameObject(string name)
        {
            this.name = name;
            // Every object here starts with a RectTransform, unlike Unity, where a new GameObject
            // gets a plain Transform.
            transform = new RectTransform();
            transform.gameObject = this;
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; private set; }

        public bool activeSelf
        {
            get { return active; }
        }

        public bool activeInHierarchy
        {
            get { return active && !destroyed && (transform.parent is null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            active = value;
            Engine.Refresh(this);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            Engine.Refresh(this);
            return component;
        }

        public void SendMessage(string methodName)
        {
            bool received = false;
            foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList())
            {
                received |= Engine.Call(script, methodName);
            }
            if (!received)
            {
                Engine.Report(new MissingMethodException("SendMessage " + methodName + " has no receiver on " + name));
            }
        }

        internal GameObject Copy(Dictionary<Object, Object> map, Transform parent)
        {
            var copy = (GameObject)MemberwiseClone();
            map[this] = copy;
            copy.kept = false;
            copy.components = components.Select(c => c.Copy(copy, map)).ToList();
            copy.transform = (Transform)map[transform];
            copy.transform.parentTransform = parent;
            if (!(parent is null))
            {
                parent.children.Add(copy.transform);
            }
            Engine.objects.Add(copy);
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy(map, copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        /// <summary>
        /// A component's name is its object's.
        /// </summary>
        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInParent<T>() where T : class
        {
            // Inactive parents are searched as well, unlike Unity's default, which skips
            // components on inactive objects.
            for (Transform t = transform; !(t is null); t = t.parent)
            {
                T component = t.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }

        internal Component Copy(GameObject owner, Dictionary<Object, Object> map)
        {
            var copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            copy.ResetState();
            map[this] = copy;
            return copy;
        }

        /// <summary>
        /// Clears what the engine kept for the original, so a copy starts as new.
        /// </summary>
        internal virtual void ResetState()
        {
        }
    }

    public class Behaviour : Component
    {
        internal bool awake;
        internal bool live;

        public bool enabled { get; set; } = true;

        internal override void ResetState()
        {
            awake = false;
            live = false;
        }

        internal virtual void OnEnabled()
        {
        }
    }

    public class MonoBehaviour : Behaviour
    {
        internal List<Routine> routines = new List<Routine>();
        internal bool started;

        internal override void ResetState()
        {
            base.ResetState();
            routines = new List<Routine>();
            started = false;
        }

        internal override void OnEnabled()
        {
            Engine.Call(this, "OnEnable");
        }

        /// <summary>
        /// Runs the routine at once up to its first yield; the frame loop resumes it.
        /// </summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Engine.Report(new InvalidOperationException("Coroutine couldn't be started because the game object '" + name + "' is inactive!"));
                return;
            }
            var r = new Routine { owner = this, enumerator = routine };
            routines.Add(r);
            Engine.Advance(r);
        }

        public void StopCoroutine(IEnumerator routine)
        {
            foreach (Routine r in routines.Where(r => r.enumerator == routine).ToList())
            {
                r.Stop();
            }
        }

        public void StopAllCoroutines()
        {
            foreach (Routine r in routines.ToList())
            {
                r.Stop();
            }
        }
    }

    internal class Routine
    {
        public MonoBehaviour owner;
        public IEnumerator enumerator;
        public bool stopped;
        public bool realtime;
        public double until;
        public int frame;

        public void Stop()
        {
            stopped = true;
            owner.routines.Remove(this);
        }
    }
}
