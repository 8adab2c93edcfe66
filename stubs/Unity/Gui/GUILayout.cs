// Stands in for UnityEngine.GUILayout and GUILayoutUtility: auto-layout controls that record into the host frame and answer the queued step.
using System;
using UnityStub;

namespace UnityEngine
{
    public class GUILayout
    {
        //================================= options
        public static GUILayoutOption Width(float width) => new GUILayoutOption(GUILayoutOption.Type.fixedWidth, width);

        public static GUILayoutOption Height(float height) => new GUILayoutOption(GUILayoutOption.Type.fixedHeight, height);

        public static GUILayoutOption MinWidth(float minWidth) => new GUILayoutOption(GUILayoutOption.Type.minWidth, minWidth);

        public static GUILayoutOption MaxWidth(float maxWidth) => new GUILayoutOption(GUILayoutOption.Type.maxWidth, maxWidth);

        public static GUILayoutOption MinHeight(float minHeight) => new GUILayoutOption(GUILayoutOption.Type.minHeight, minHeight);

        public static GUILayoutOption MaxHeight(float maxHeight) => new GUILayoutOption(GUILayoutOption.Type.maxHeight, maxHeight);

        public static GUILayoutOption ExpandWidth(bool expand) => new GUILayoutOption(GUILayoutOption.Type.stretchWidth, expand ? 1 : 0);

        public static GUILayoutOption ExpandHeight(bool expand) => new GUILayoutOption(GUILayoutOption.Type.stretchHeight, expand ? 1 : 0);

        //================================= labels
        public static void Label(string text, params GUILayoutOption[] options) => Label(GUIContent.Of(text), GUI.skin.label, options);

        public static void Label(Texture image, params GUILayoutOption[] options) => Label(GUIContent.Of(image), GUI.skin.label, options);

        public static void Label(GUIContent content, params GUILayoutOption[] options) => Label(content, GUI.skin.label, options);

        public static void Label(string text, GUIStyle style, params GUILayoutOption[] options) => Label(GUIContent.Of(text), style, options);

        public static void Label(Texture image, GUIStyle style, params GUILayoutOption[] options) => Label(GUIContent.Of(image), style, options);

        public static void Label(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Imgui.Next(content, style, options);
            if (content == null || (string.IsNullOrEmpty(content.text) && string.IsNullOrEmpty(content.tooltip))) return;
            Imgui.RecordLabel("Label", content.Label, "", rect);
        }

        public static void Box(string text, params GUILayoutOption[] options) => Box(GUIContent.Of(text), GUI.skin.box, options);

        public static void Box(Texture image, params GUILayoutOption[] options) => Box(GUIContent.Of(image), GUI.skin.box, options);

        public static void Box(GUIContent content, params GUILayoutOption[] options) => Box(content, GUI.skin.box, options);

        public static void Box(string text, GUIStyle style, params GUILayoutOption[] options) => Box(GUIContent.Of(text), style, options);

        public static void Box(Texture image, GUIStyle style, params GUILayoutOption[] options) => Box(GUIContent.Of(image), style, options);

        public static void Box(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Imgui.Next(content, style, options);
            if (content == null || (string.IsNullOrEmpty(content.text) && string.IsNullOrEmpty(content.tooltip))) return;
            Imgui.Record("Box", content.Label, "", rect);
        }

        //================================= buttons
        public static bool Button(string text, params GUILayoutOption[] options) => Button(GUIContent.Of(text), GUI.skin.button, options);

        public static bool Button(Texture image, params GUILayoutOption[] options) => Button(GUIContent.Of(image), GUI.skin.button, options);

        public static bool Button(GUIContent content, params GUILayoutOption[] options) => Button(content, GUI.skin.button, options);

        public static bool Button(string text, GUIStyle style, params GUILayoutOption[] options) => Button(GUIContent.Of(text), style, options);

        public static bool Button(Texture image, GUIStyle style, params GUILayoutOption[] options) => Button(GUIContent.Of(image), style, options);

        public static bool Button(GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Imgui.Next(content, style, options);
            var label = Imgui.ButtonLabel(content, style);
            var clicked = Imgui.Click(label);
            Imgui.Record("Button", label, "", rect);
            return clicked;
        }

        //================================= toggles
        public static bool Toggle(bool value, string text, params GUILayoutOption[] options) => Toggle(value, GUIContent.Of(text), GUI.skin.toggle, options);

        public static bool Toggle(bool value, Texture image, params GUILayoutOption[] options) => Toggle(value, GUIContent.Of(image), GUI.skin.toggle, options);

        public static bool Toggle(bool value, GUIContent content, params GUILayoutOption[] options) => Toggle(value, content, GUI.skin.toggle, options);

        public static bool Toggle(bool value, string text, GUIStyle style, params GUILayoutOption[] options) => Toggle(value, GUIContent.Of(text), style, options);

        public static bool Toggle(bool value, Texture image, GUIStyle style, params GUILayoutOption[] options) => Toggle(value, GUIContent.Of(image), style, options);

        public static bool Toggle(bool value, GUIContent content, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Imgui.Next(content, style, options);
            return Imgui.Toggle(Imgui.FieldLabel(content?.Label), value, "Toggle", rect);
        }

        //================================= toolbar and grid
        public static int Toolbar(int selected, string[] texts, params GUILayoutOption[] options) => Toolbar(selected, Contents(texts), GUI.skin.button, options);

        public static int Toolbar(int selected, Texture[] images, params GUILayoutOption[] options) => Toolbar(selected, Contents(images), GUI.skin.button, options);

        public static int Toolbar(int selected, GUIContent[] contents, params GUILayoutOption[] options) => Toolbar(selected, contents, GUI.skin.button, options);

        public static int Toolbar(int selected, string[] texts, GUIStyle style, params GUILayoutOption[] options) => Toolbar(selected, Contents(texts), style, options);

        public static int Toolbar(int selected, Texture[] images, GUIStyle style, params GUILayoutOption[] options) => Toolbar(selected, Contents(images), style, options);

        public static int Toolbar(int selected, GUIContent[] contents, GUIStyle style, params GUILayoutOption[] options)
        {
            return Tabs("Toolbar", selected, contents, style, options, int.MaxValue);
        }

        public static int SelectionGrid(int selected, string[] texts, int xCount, params GUILayoutOption[] options) => SelectionGrid(selected, Contents(texts), xCount, GUI.skin.button, options);

        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, params GUILayoutOption[] options) => SelectionGrid(selected, contents, xCount, GUI.skin.button, options);

        public static int SelectionGrid(int selected, string[] texts, int xCount, GUIStyle style, params GUILayoutOption[] options) => SelectionGrid(selected, Contents(texts), xCount, style, options);

        public static int SelectionGrid(int selected, GUIContent[] contents, int xCount, GUIStyle style, params GUILayoutOption[] options)
        {
            return Tabs("SelectionGrid", selected, contents, style, options, Math.Max(1, xCount));
        }

        /// <summary>a group with one [Tab] line each (with the name of its image, the mark a tab is decorated with); the tab whose text is clicked becomes selected</summary>
        internal static int Tabs(string kind, int selected, GUIContent[] contents, GUIStyle style, GUILayoutOption[] options, int xCount)
        {
            contents ??= new GUIContent[0];
            var result = selected;
            var rect = Imgui.Next(200, Imgui.LineHeight * (float) Math.Ceiling(contents.Length / (double) Math.Min(xCount, Math.Max(1, contents.Length))), style, options);
            HostState.Record(kind, "", selected >= 0 && selected < contents.Length ? contents[selected].Label : "");
            HostState.BeginGroup();
            var columns = Math.Min(xCount, Math.Max(1, contents.Length));
            var cellWidth = rect.width / columns;
            for (var i = 0; i < contents.Length; i++)
            {
                var label = contents[i]?.Label ?? "";
                var cell = new Rect(rect.x + (i % columns) * cellWidth, rect.y + (i / columns) * Imgui.LineHeight, cellWidth, Imgui.LineHeight);
                if (Imgui.Click(label)) result = i;
                var mark = contents[i]?.image == null ? "" : " marked " + contents[i].image.name;
                Imgui.Record("Tab", label, (i == selected ? "selected" : "") + mark, cell);
            }

            HostState.EndGroup();
            Imgui.LastRect = rect;
            return result;
        }

        internal static GUIContent[] Contents(string[] texts) => texts == null ? new GUIContent[0] : Array.ConvertAll(texts, t => new GUIContent(t));

        internal static GUIContent[] Contents(Texture[] images) => images == null ? new GUIContent[0] : Array.ConvertAll(images, t => new GUIContent(t));

        //================================= text
        public static string TextField(string text, params GUILayoutOption[] options) => TextField(text, GUI.skin.textField, options);

        /// <summary>
        /// maxLength is dropped here and in the other maxLength overloads, so the text is never
        /// truncated as Unity would.
        /// </summary>
        public static string TextField(string text, int maxLength, params GUILayoutOption[] options) => TextField(text, GUI.skin.textField, options);

        public static string TextField(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Imgui.Next(100, Imgui.LineHeight, style, options);
            return Imgui.Text(Imgui.FieldLabel(null), text, "TextField", rect);
        }

        public static string TextField(string text, int maxLength, GUIStyle style, params GUILayoutOption[] options) => TextField(text, style, options);

        public static string TextArea(string text, params GUILayoutOption[] options) => TextArea(text, GUI.skin.textArea, options);

        public static string TextArea(string text, int maxLength, params GUILayoutOption[] options) => TextArea(text, GUI.skin.textArea, options);

        public static string TextArea(string text, GUIStyle style, params GUILayoutOption[] options)
        {
            var rect = Imgui.Next(GUIContent.Of(text), style, options);
            return Imgui.Text(Imgui.FieldLabel(null), text, "TextArea", rect);
        }

        //================================= sliders
        public static float HorizontalSlider(float value, float leftValue, float rightValue, params GUILayoutOption[] options)
        {
            var rect = Imgui.Next(100, Imgui.LineHeight, null, options);
            return Math.Clamp(Imgui.Float(Imgui.FieldLabel(null), value, "Slider", rect), Math.Min(leftValue, rightValue), Math.Max(leftValue, rightValue));
        }

        /// <summary>
        /// The slider and thumb styles are discarded; only the value, range and options reach the
        /// slider.
        /// </summary>
        public static float HorizontalSlider(float value, float leftValue, float rightValue, GUIStyle slider, GUIStyle thumb, params GUILayoutOption[] options) => HorizontalSlider(value, leftValue, rightValue, options);

        //================================= space
        public static void Space(float pixels)
        {
            Imgui.Space(pixels);
        }

        /// <summary>
        /// Empty body: Unity inserts a stretching space that pushes later controls to the far edge,
        /// but here no space is taken and no rect is reserved.
        /// </summary>
        public static void FlexibleSpace()
        {
        }

        //================================= groups
        public static void BeginHorizontal(params GUILayoutOption[] options) => Imgui.BeginGroup(true, null, options);

        public static void BeginHorizontal(GUIStyle style, params GUILayoutOption[] options) => Imgui.BeginGroup(true, style, options);

        /// <summary>
        /// The text is ignored, as is the content in the GUIContent overload and in the vertical
        /// variants. Unity draws it as the group's background content.
        /// </summary>
        public static void BeginHorizontal(string text, GUIStyle style, params GUILayoutOption[] options) => Imgui.BeginGroup(true, style, options);

        public static void BeginHorizontal(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Imgui.BeginGroup(true, style, options);

        public static void EndHorizontal() => Imgui.EndGroup();

        public static void BeginVertical(params GUILayoutOption[] options) => Imgui.BeginGroup(false, null, options);

        public static void BeginVertical(GUIStyle style, params GUILayoutOption[] options) => Imgui.BeginGroup(false, style, options);

        public static void BeginVertical(string text, GUIStyle style, params GUILayoutOption[] options) => Imgui.BeginGroup(false, style, options);

        public static void BeginVertical(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Imgui.BeginGroup(false, style, options);

        public static void EndVertical() => Imgui.EndGroup();

        public static Vector2 BeginScrollView(Vector2 scrollPosition, params GUILayoutOption[] options)
        {
            // Each scroll view becomes a plain vertical group with no scrollbars and no clipping,
            // and scrollPosition comes back unchanged. The scrollbar styles in the other overloads
            // are ignored, and only the background style reaches the group.
            Imgui.BeginGroup(false, null, options);
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle style, params GUILayoutOption[] options)
        {
            Imgui.BeginGroup(false, style, options);
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
        {
            Imgui.BeginGroup(false, null, options);
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
        {
            Imgui.BeginGroup(false, null, options);
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, params GUILayoutOption[] options)
        {
            Imgui.BeginGroup(false, null, options);
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Vector2 scrollPosition, bool alwaysShowHorizontal, bool alwaysShowVertical, GUIStyle horizontalScrollbar, GUIStyle verticalScrollbar, GUIStyle background, params GUILayoutOption[] options)
        {
            Imgui.BeginGroup(false, background, options);
            return scrollPosition;
        }

        public static void EndScrollView() => Imgui.EndGroup();

        public static void BeginArea(Rect screenRect) => Imgui.BeginArea(screenRect);

        /// <summary>
        /// The style, and the text in the next overload, are ignored; only the rect opens the area.
        /// </summary>
        public static void BeginArea(Rect screenRect, GUIStyle style) => Imgui.BeginArea(screenRect);

        public static void BeginArea(Rect screenRect, string text, GUIStyle style) => Imgui.BeginArea(screenRect);

        public static void EndArea() => Imgui.EndArea();
    }

    public class GUILayoutUtility
    {
        public static Rect GetLastRect() => Imgui.LastRect;

        public static Rect GetRect(float width, float height) => Imgui.Next(width, height, null, null);

        public static Rect GetRect(float width, float height, params GUILayoutOption[] options) => Imgui.Next(width, height, null, options);

        public static Rect GetRect(float width, float height, GUIStyle style) => Imgui.Next(width, height, style, null);

        public static Rect GetRect(float width, float height, GUIStyle style, params GUILayoutOption[] options) => Imgui.Next(width, height, style, options);

        /// <summary>
        /// maxWidth and minHeight are passed as a fixed size here and in the next two overloads.
        /// Unity instead lets the layout choose a size within the given ranges.
        /// </summary>
        public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight) => Imgui.Next(maxWidth, minHeight, null, null);

        public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight, params GUILayoutOption[] options) => Imgui.Next(maxWidth, minHeight, null, options);

        public static Rect GetRect(float minWidth, float maxWidth, float minHeight, float maxHeight, GUIStyle style, params GUILayoutOption[] options) => Imgui.Next(maxWidth, minHeight, style, options);

        public static Rect GetRect(GUIContent content, GUIStyle style) => Imgui.Next(content, style, null, 0);

        public static Rect GetRect(GUIContent content, GUIStyle style, params GUILayoutOption[] options) => Imgui.Next(content, style, options, 0);
    }
}
