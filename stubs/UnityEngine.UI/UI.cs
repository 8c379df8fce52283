// Stand-ins for the engine's UI components: they keep what they show, and a toggle, dropdown or
// input field calls the callback the scene wired when its value changes, also when code sets it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text { get; set; } = string.Empty;
        public Color color { get; set; } = Color.white;
        public int fontSize { get; set; } = 40;
        public bool resizeTextForBestFit { get; set; }
    }

    public class Image : Behaviour
    {
        Sprite shown;

        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public Sprite overrideSprite
        {
            get { return shown ?? sprite; }
            set { shown = value; }
        }
    }

    public class Button : Behaviour
    {
        public bool interactable { get; set; } = true;
    }

    public class Toggle : Behaviour
    {
        bool on;

        public Action<bool> onValueChanged;

        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value)
                {
                    return;
                }
                on = value;
                if (onValueChanged != null)
                {
                    onValueChanged(value);
                }
            }
        }
    }

    public class Dropdown : Behaviour
    {
        int selected;

        public List<OptionData> options = new List<OptionData>();
        public Action<int> onValueChanged;

        /// <summary>
        /// Clamped to the options.
        /// </summary>
        public int value
        {
            get { return selected; }
            set
            {
                int clamped = Math.Max(0, Math.Min(value, options.Count - 1));
                if (selected == clamped)
                {
                    return;
                }
                selected = clamped;
                if (onValueChanged != null)
                {
                    onValueChanged(clamped);
                }
            }
        }

        public void AddOptions(List<string> texts)
        {
            options.AddRange(texts.Select(t => new OptionData { text = t }));
        }

        public class OptionData
        {
            public string text;
        }
    }

    public class InputField : Behaviour
    {
        string content = string.Empty;

        public Action<string> onValueChanged;

        public bool isFocused { get; private set; }

        public string text
        {
            get { return content; }
            set
            {
                if (content == value)
                {
                    return;
                }
                content = value;
                if (onValueChanged != null)
                {
                    onValueChanged(value);
                }
            }
        }

        public void ActivateInputField()
        {
            // Focus comes at once in this stub; in Unity, ActivateInputField only asks for focus
            // on a later frame, so isFocused is still false right after the call.
            isFocused = true;
        }

        public void DeactivateInputField()
        {
            isFocused = false;
        }
    }

    public class ScrollRect : Behaviour
    {
        float position;

        public bool horizontal { get; set; } = true;

        /// <summary>
        /// Clamped to 0..1.
        /// </summary>
        public float horizontalNormalizedPosition
        {
            get { return position; }
            set { position = Math.Max(0, Math.Min(value, 1)); }
        }
    }

    public class HorizontalLayoutGroup : Behaviour
    {
        public float spacing { get; set; }
    }
}
