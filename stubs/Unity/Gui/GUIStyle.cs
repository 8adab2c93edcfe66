// Stands in for UnityEngine.GUIStyle, GUIStyleState, GUISkin and GUILayoutOption: style data with plausible text measuring.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class GUIStyleState
    {
        public Texture2D background { get; set; }
        public Texture2D[] scaledBackgrounds { get; set; }
        public Color textColor { get; set; }

        internal GUIStyleState Copy() => new GUIStyleState {background = background, scaledBackgrounds = scaledBackgrounds, textColor = textColor};
    }

    public class GUIStyle
    {
        private static GUIStyle noneStyle;

        public static GUIStyle none => noneStyle ??= new GUIStyle {name = "none"};

        public string name { get; set; } = "";

        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public GUIStyleState hover { get; set; } = new GUIStyleState();
        public GUIStyleState active { get; set; } = new GUIStyleState();
        public GUIStyleState focused { get; set; } = new GUIStyleState();
        public GUIStyleState onNormal { get; set; } = new GUIStyleState();
        public GUIStyleState onHover { get; set; } = new GUIStyleState();
        public GUIStyleState onActive { get; set; } = new GUIStyleState();
        public GUIStyleState onFocused { get; set; } = new GUIStyleState();

        public RectOffset border { get; set; } = new RectOffset();
        public RectOffset margin { get; set; } = new RectOffset();
        public RectOffset padding { get; set; } = new RectOffset();
        public RectOffset overflow { get; set; } = new RectOffset();

        public Font font { get; set; }
        public int fontSize { get; set; }
        public FontStyle fontStyle { get; set; }
        public TextAnchor alignment { get; set; }
        public bool wordWrap { get; set; }
        public bool richText { get; set; } = true;
        public TextClipping clipping { get; set; }
        public ImagePosition imagePosition { get; set; }
        public Vector2 contentOffset { get; set; }
        public float fixedWidth { get; set; }
        public float fixedHeight { get; set; }
        public bool stretchWidth { get; set; } = true;
        public bool stretchHeight { get; set; }

        /// <summary>
        /// Unity takes line height from the font's metrics; this stub derives it from fontSize
        /// alone, using 11 when fontSize is 0, so 11 gives 15.4 and a font set on the style changes
        /// nothing.
        /// </summary>
        public float lineHeight => (fontSize > 0 ? fontSize : 11) * 1.4f;

        public GUIStyle()
        {
        }

        public GUIStyle(GUIStyle other)
        {
            if (other == null) return;
            name = other.name;
            normal = other.normal.Copy();
            hover = other.hover.Copy();
            active = other.active.Copy();
            focused = other.focused.Copy();
            onNormal = other.onNormal.Copy();
            onHover = other.onHover.Copy();
            onActive = other.onActive.Copy();
            onFocused = other.onFocused.Copy();
            border = Copy(other.border);
            margin = Copy(other.margin);
            padding = Copy(other.padding);
            overflow = Copy(other.overflow);
            font = other.font;
            fontSize = other.fontSize;
            fontStyle = other.fontStyle;
            alignment = other.alignment;
            wordWrap = other.wordWrap;
            richText = other.richText;
            clipping = other.clipping;
            imagePosition = other.imagePosition;
            contentOffset = other.contentOffset;
            fixedWidth = other.fixedWidth;
            fixedHeight = other.fixedHeight;
            stretchWidth = other.stretchWidth;
            stretchHeight = other.stretchHeight;
        }

        private static RectOffset Copy(RectOffset o) => o == null ? new RectOffset() : new RectOffset(o.left, o.right, o.top, o.bottom);

        /// <summary>a style of the current skin by its name ("label", "button", ...)</summary>
        public static implicit operator GUIStyle(string styleName) => GUI.skin.GetStyle(styleName);

        /// <summary>size of the content: about 0.6 of the font size a character, one line height a line, plus padding</summary>
        public Vector2 CalcSize(GUIContent content)
        {
            var text = content?.text ?? "";
            var lines = text.Split('\n');
            var longest = 0;
            foreach (var line in lines) longest = Math.Max(longest, line.Length);
            var charWidth = (fontSize > 0 ? fontSize : 11) * 0.6f;
            var width = longest * charWidth;
            var height = lines.Length * lineHeight;
            var image = content?.image;
            if (image != null && imagePosition != ImagePosition.TextOnly)
            {
                width += image.width;
                height = Math.Max(height, image.height);
            }

            width += padding.horizontal;
            height += padding.vertical;
            if (fixedWidth > 0) width = fixedWidth;
            if (fixedHeight > 0) height = fixedHeight;
            return new Vector2(width, height);
        }

        public float CalcHeight(GUIContent content, float width)
        {
            if (fixedHeight > 0) return fixedHeight;
            var size = CalcSize(content);
            // Unity wraps by laying out the real text; here the line count is estimated as
            // ceil((width - horizontal padding) / (available width - horizontal padding)) per text
            // line, so a 300-wide single line with no padding in a width of 100 gives 3 ×
            // lineHeight.
            if (!wordWrap || width <= 0 || size.x <= width) return size.y;
            var wrapped = (float) Math.Ceiling((size.x - padding.horizontal) / Math.Max(1, width - padding.horizontal));
            return wrapped * lineHeight * Math.Max(1, (content?.text ?? "").Split('\n').Length) + padding.vertical;
        }

        public override string ToString() => "GUIStyle '" + name + "'";
    }

    public class GUISkin : ScriptableObject
    {
        private readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);

        public Font font { get; set; }

        public GUIStyle box { get => Named("box"); set => styles["box"] = value; }
        public GUIStyle label { get => Named("label"); set => styles["label"] = value; }
        public GUIStyle textField { get => Named("textfield"); set => styles["textfield"] = value; }
        public GUIStyle textArea { get => Named("textarea"); set => styles["textarea"] = value; }
        public GUIStyle button { get => Named("button"); set => styles["button"] = value; }
        public GUIStyle toggle { get => Named("toggle"); set => styles["toggle"] = value; }
        public GUIStyle window { get => Named("window"); set => styles["window"] = value; }
        public GUIStyle horizontalSlider { get => Named("horizontalslider"); set => styles["horizontalslider"] = value; }
        public GUIStyle horizontalSliderThumb { get => Named("horizontalsliderthumb"); set => styles["horizontalsliderthumb"] = value; }
        public GUIStyle verticalSlider { get => Named("verticalslider"); set => styles["verticalslider"] = value; }
        public GUIStyle verticalSliderThumb { get => Named("verticalsliderthumb"); set => styles["verticalsliderthumb"] = value; }
        public GUIStyle horizontalScrollbar { get => Named("horizontalscrollbar"); set => styles["horizontalscrollbar"] = value; }
        public GUIStyle horizontalScrollbarThumb { get => Named("horizontalscrollbarthumb"); set => styles["horizontalscrollbarthumb"] = value; }
        public GUIStyle horizontalScrollbarLeftButton { get => Named("horizontalscrollbarleftbutton"); set => styles["horizontalscrollbarleftbutton"] = value; }
        public GUIStyle horizontalScrollbarRightButton { get => Named("horizontalscrollbarrightbutton"); set => styles["horizontalscrollbarrightbutton"] = value; }
        public GUIStyle verticalScrollbar { get => Named("verticalscrollbar"); set => styles["verticalscrollbar"] = value; }
        public GUIStyle verticalScrollbarThumb { get => Named("verticalscrollbarthumb"); set => styles["verticalscrollbarthumb"] = value; }
        public GUIStyle verticalScrollbarUpButton { get => Named("verticalscrollbarupbutton"); set => styles["verticalscrollbarupbutton"] = value; }
        public GUIStyle verticalScrollbarDownButton { get => Named("verticalscrollbardownbutton"); set => styles["verticalscrollbardownbutton"] = value; }
        public GUIStyle scrollView { get => Named("scrollview"); set => styles["scrollview"] = value; }

        public GUIStyle GetStyle(string styleName) => FindStyle(styleName) ?? GUIStyle.none;

        public GUIStyle FindStyle(string styleName) => string.IsNullOrEmpty(styleName) ? null : Named(styleName);

        private GUIStyle Named(string styleName)
        {
            // An unknown name never fails here: a style is built, given the defaults below and
            // kept, so FindStyle returns null only for a null or empty name, whereas Unity's
            // FindStyle returns null for any name the skin lacks.
            if (!styles.TryGetValue(styleName, out var style))
            {
                style = new GUIStyle {name = styleName, font = font};
                switch (styleName.ToLowerInvariant())
                {
                    case "button":
                        style.padding = new RectOffset(6, 6, 3, 3);
                        style.margin = new RectOffset(4, 4, 3, 3);
                        style.alignment = TextAnchor.MiddleCenter;
                        break;
                    case "label":
                        style.padding = new RectOffset(2, 2, 1, 2);
                        style.margin = new RectOffset(4, 4, 2, 2);
                        break;
                    case "textfield":
                    case "textarea":
                        style.padding = new RectOffset(3, 3, 1, 2);
                        style.margin = new RectOffset(4, 4, 2, 2);
                        break;
                }

                styles[styleName] = style;
            }

            return style;
        }
    }

    public sealed class GUILayoutOption
    {
        internal enum Type
        {
            fixedWidth,
            fixedHeight,
            minWidth,
            maxWidth,
            minHeight,
            maxHeight,
            stretchWidth,
            stretchHeight
        }

        internal readonly Type type;
        internal readonly float value;

        internal GUILayoutOption(Type type, float value)
        {
            this.type = type;
            this.value = value;
        }
    }
}
