// Stands in for UnityEngine.UIElements controls and manipulators (TextElement, Label, Button, Clickable, fields, IMGUIContainer) and UnityEditor.UIElements.ColorField.
using System;
using System.Globalization;
using UnityEngine;

namespace UnityEngine.UIElements
{
    //================================= manipulators
    public interface IManipulator
    {
        VisualElement target { get; set; }
    }

    /// <summary>Attached to an element by AddManipulator; the host performs the gestures itself.</summary>
    public abstract class Manipulator : IManipulator
    {
        public VisualElement target { get; set; }
    }

    public abstract class MouseManipulator : Manipulator
    {
    }

    /// <summary>Runs its handler when its element is clicked.</summary>
    public class Clickable : MouseManipulator
    {
        public event Action clicked;

        public Clickable(Action handler)
        {
            clicked = handler;
        }

        /// <summary>a click on the element, as the host performs it</summary>
        internal void Click()
        {
            clicked?.Invoke();
        }
    }

    //================================= text
    public class TextElement : VisualElement
    {
        public string text { get; set; } = "";
    }

    public class Label : TextElement
    {
        public Label() : this("")
        {
        }

        public Label(string text)
        {
            this.text = text;
        }
    }

    public class Button : TextElement
    {
        private Clickable clickableManipulator;

        public Button()
        {
            clickable = new Clickable(null);
        }

        /// <summary>Replacing it drops the handlers of the previous one.</summary>
        public Clickable clickable
        {
            get => clickableManipulator;
            set
            {
                if (clickableManipulator != null) this.RemoveManipulator(clickableManipulator);
                clickableManipulator = value;
                if (clickableManipulator != null) this.AddManipulator(clickableManipulator);
            }
        }

        public event Action clicked
        {
            add
            {
                if (clickableManipulator == null) clickable = new Clickable(value);
                else clickableManipulator.clicked += value;
            }
            remove
            {
                if (clickableManipulator != null) clickableManipulator.clicked -= value;
            }
        }
    }

    //================================= fields
    /// <summary>Untyped access for the host: the label and value as text, and setting a value typed in a `set` step.</summary>
    internal interface IHostField
    {
        string Label { get; }
        string ValueText { get; }

        /// <summary>parses the text and sets the value (sending a ChangeEvent if it differs)</summary>
        void SetFromText(string text);
    }

    public abstract class BaseField<TValueType> : VisualElement, IHostField
    {
        private TValueType fieldValue;

        protected BaseField(string label)
        {
            this.label = label;
        }

        public string label { get; set; }

        /// <summary>Setting a different value sends a ChangeEvent to the field (it bubbles to its parents).</summary>
        public TValueType value
        {
            get => fieldValue;
            set
            {
                if (Equals(fieldValue, value)) return;
                var previous = fieldValue;
                SetValueWithoutNotify(value);
                SendEvent(ChangeEvent<TValueType>.GetPooled(previous, value));
            }
        }

        public void SetValueWithoutNotify(TValueType newValue)
        {
            fieldValue = newValue;
        }

        /// <summary>the value typed in a `set` step</summary>
        internal abstract TValueType Parse(string text);

        internal virtual string Format(TValueType v) => v == null ? "" : v.ToString();

        string IHostField.Label => label;

        string IHostField.ValueText => Format(value);

        void IHostField.SetFromText(string text) => value = Parse(text);
    }

    public abstract class TextInputBaseField<TValueType> : BaseField<TValueType>
    {
        protected TextInputBaseField(string label) : base(label)
        {
        }

        /// <summary>the value is committed when editing ends, not on every key (the host commits a whole `set` at once)</summary>
        public bool isDelayed { get; set; }
    }

    public class TextField : TextInputBaseField<string>
    {
        public TextField() : base(null)
        {
            SetValueWithoutNotify("");
        }

        internal override string Parse(string text) => text ?? "";
    }

    public class IntegerField : TextInputBaseField<int>
    {
        public IntegerField() : base(null)
        {
        }

        internal override int Parse(string text) => int.Parse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);

        internal override string Format(int v) => v.ToString(CultureInfo.InvariantCulture);
    }

    public class FloatField : TextInputBaseField<float>
    {
        public FloatField() : base(null)
        {
        }

        internal override float Parse(string text) => float.Parse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);

        internal override string Format(float v) => v.ToString(CultureInfo.InvariantCulture);
    }

    public class Toggle : BaseField<bool>
    {
        public Toggle() : base(null)
        {
        }

        internal override bool Parse(string text) => bool.Parse(text.Trim());

        internal override string Format(bool v) => v ? "true" : "false";
    }

    //================================= IMGUI inside the tree
    /// <summary>Runs its IMGUI handler each time the host draws the tree.</summary>
    public class IMGUIContainer : VisualElement
    {
        public Action onGUIHandler { get; set; }
    }
}

namespace UnityEditor.UIElements
{
    using UnityEngine.UIElements;

    public class ColorField : BaseField<Color>
    {
        public ColorField() : base(null)
        {
        }

        /// <summary>"#RRGGBB", "#RRGGBBAA", "r, g, b[, a]" or "RGBA(r, g, b, a)" with components 0..1</summary>
        internal override Color Parse(string text)
        {
            text = text.Trim();
            if (text.StartsWith("#"))
            {
                var hex = text.Substring(1);
                if (hex.Length != 6 && hex.Length != 8) throw new FormatException("Color must be #RRGGBB or #RRGGBBAA: " + text);
                float Channel(int index) => int.Parse(hex.Substring(index * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture) / 255f;
                return new Color(Channel(0), Channel(1), Channel(2), hex.Length == 8 ? Channel(3) : 1f);
            }

            if (text.StartsWith("RGBA(", StringComparison.OrdinalIgnoreCase) && text.EndsWith(")")) text = text.Substring(5, text.Length - 6);
            var parts = text.Split(',');
            if (parts.Length != 3 && parts.Length != 4) throw new FormatException("Color must have 3 or 4 components: " + text);
            float Part(int index) => float.Parse(parts[index].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
            return new Color(Part(0), Part(1), Part(2), parts.Length == 4 ? Part(3) : 1f);
        }
    }
}
