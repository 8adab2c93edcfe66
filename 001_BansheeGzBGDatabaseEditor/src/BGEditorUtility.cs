using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// IMGUI helpers used by nearly every editor screen: layout groups, labels, buttons, fields,
    /// panels and small textures. This part holds the layout and control helpers; dialogs, files,
    /// reflection, data and window helpers are in the other BGEditorUtility.*.cs parts.
    /// </summary>
    public static partial class BGEditorUtility
    {
        /// <summary>
        /// Height of one table row, and the size of the small square buttons in a row.
        /// </summary>
        public const int MinRowHeight = 20;

        /// <summary>
        /// Size of a toolbar button.
        /// </summary>
        private const float ToolBarButtonSize = 22f;

        //================================================================================================
        //                                              Events
        //================================================================================================
        public static bool EventIsLayout => Event.current != null && Event.current.type == EventType.Layout;

        public static bool EventIsRepaint => Event.current != null && Event.current.type == EventType.Repaint;

        /// <summary>
        /// Releases the control that holds the mouse, so a pressed button or a dragged control lets
        /// go.
        /// </summary>
        public static void ResetHotControl()
        {
            GUIUtility.hotControl = 0;
        }

        /// <summary>
        /// Removes keyboard focus, so a focused text field does not write its old text back after
        /// its value changed.
        /// </summary>
        public static void ResetKeyboardControl()
        {
            GUIUtility.keyboardControl = 0;
        }

        /// <summary>
        /// Aborts the current GUI pass (throws ExitGUIException).
        /// </summary>
        public static void ExitGui()
        {
            GUIUtility.ExitGUI();
        }

        //================================================================================================
        //                                              Layout options
        //================================================================================================
        public static GUILayoutOption MinRowHeightOption => GUILayout.Height(MinRowHeight);

        /// <summary>
        /// A square of MinRowHeight.
        /// </summary>
        public static GUILayoutOption[] OptionsMinRect => GetOptions(MinRowHeight, MinRowHeight);

        public static GUILayoutOption[] OptionsToolBarButton => GetOptions(ToolBarButtonSize, ToolBarButtonSize);

        public static GUILayoutOption[] GetOptions(float width, float height)
        {
            return new[] {GUILayout.Width(width), GUILayout.Height(height)};
        }

        //================================================================================================
        //                                              Layout groups
        //================================================================================================
        public static void Horizontal(Action gui, params GUILayoutOption[] options)
        {
            GUILayout.BeginHorizontal(options);
            gui();
            GUILayout.EndHorizontal();
        }

        public static void Horizontal(GUIStyle style, Action gui, params GUILayoutOption[] options)
        {
            GUILayout.BeginHorizontal(style ?? GUIStyle.none, options);
            gui();
            GUILayout.EndHorizontal();
        }

        public static void Vertical(Action gui, params GUILayoutOption[] options)
        {
            GUILayout.BeginVertical(options);
            gui();
            GUILayout.EndVertical();
        }

        public static void Vertical(GUIStyle style, Action gui, params GUILayoutOption[] options)
        {
            GUILayout.BeginVertical(style ?? GUIStyle.none, options);
            gui();
            GUILayout.EndVertical();
        }

        public static void Vertical(Action gui, GUIStyle style, params GUILayoutOption[] options)
        {
            Vertical(style, gui, options);
        }

        /// <summary>
        /// An empty vertical group, which only takes the space the options give it (used as a
        /// spacer whose rect is read afterwards).
        /// </summary>
        public static void Vertical(params GUILayoutOption[] options)
        {
            GUILayout.BeginVertical(options);
            GUILayout.EndVertical();
        }

        /// <summary>
        /// Runs the gui with the GUI colours, enabled state and label width it started with, and
        /// puts them back afterwards, so nothing one screen sets leaks into the next one.
        /// </summary>
        public static void UniformStyle(Action gui)
        {
            var enabled = GUI.enabled;
            var color = GUI.color;
            var backgroundColor = GUI.backgroundColor;
            var contentColor = GUI.contentColor;
            var labelWidth = EditorGUIUtility.labelWidth;
            try
            {
                gui();
            }
            finally
            {
                GUI.enabled = enabled;
                GUI.color = color;
                GUI.backgroundColor = backgroundColor;
                GUI.contentColor = contentColor;
                EditorGUIUtility.labelWidth = labelWidth;
            }
        }

        /// <summary>
        /// Layout of a whole window: an optional title line and the content under it.
        /// </summary>
        public static void WindowLayout(string title, Action gui)
        {
            UniformStyle(() =>
            {
                if (!string.IsNullOrEmpty(title)) GUILayout.Label(title, BGStyle.WindowTitle);
                Vertical(gui);
            });
        }

        /// <summary>
        /// A boxed panel with a bold title line.
        /// </summary>
        public static void TabPanel(string title, Action gui)
        {
            Vertical(BGStyle.Editor_HelpBox, () =>
            {
                GUILayout.Label(title, EditorStyles.boldLabel);
                gui();
            });
        }

        /// <summary>
        /// A line with a prefix label of the current label width, followed by the gui.
        /// </summary>
        public static void WithLabel(string label, Action gui)
        {
            Horizontal(() =>
            {
                GUILayout.Label(label, BGStyle.Editor_label, GUILayout.Width(EditorGUIUtility.labelWidth));
                gui();
            });
        }

        //================================================================================================
        //                                              Labels
        //================================================================================================
        public static void Label(string text)
        {
            GUILayout.Label(text, BGStyle.Editor_label);
        }

        public static void Label(GUIContent content)
        {
            GUILayout.Label(content, BGStyle.Editor_label);
        }

        /// <summary>
        /// A label of the given width; 0 means the label takes the width it needs.
        /// </summary>
        public static void Label(string text, int width)
        {
            Label(new GUIContent(text), width);
        }

        public static void Label(GUIContent content, int width)
        {
            if (width > 0) GUILayout.Label(content, BGStyle.Editor_label, GUILayout.Width(width));
            else GUILayout.Label(content, BGStyle.Editor_label);
        }

        public static void Label(string text, params GUILayoutOption[] options)
        {
            GUILayout.Label(text, BGStyle.Editor_label, options);
        }

        public static void Label(GUIContent content, params GUILayoutOption[] options)
        {
            GUILayout.Label(content, BGStyle.Editor_label, options);
        }

        /// <summary>
        /// A label with its own style; a null style means the editor label style.
        /// </summary>
        public static void LabelWithStyle(string text, GUIStyle style)
        {
            GUILayout.Label(text, style ?? BGStyle.Editor_label);
        }

        public static void HelpBox(string message, MessageType type = MessageType.Info)
        {
            EditorGUILayout.HelpBox(message, type);
        }

        /// <summary>
        /// A selectable error text, so the user can copy it. The message is formatted with
        /// BGUtil.Format ($ placeholders).
        /// </summary>
        public static void MessageField(string message, params object[] parameters)
        {
            var text = parameters == null || parameters.Length == 0 ? message : BGUtil.Format(message, parameters);
            var style = new GUIStyle(BGStyle.Editor_textArea) {wordWrap = true, normal = {textColor = Color.red}};
            EditorGUILayout.SelectableLabel(text, style, GUILayout.MinHeight(style.CalcHeight(new GUIContent(text), 400)));
        }

        /// <summary>
        /// Shows a log text; the caller puts it into a scroll view.
        /// </summary>
        public static void Log(string log)
        {
            var text = log ?? "";
            var style = new GUIStyle(BGStyle.Editor_textArea) {wordWrap = true, richText = false};
            EditorGUILayout.SelectableLabel(text, style, GUILayout.ExpandHeight(true),
                GUILayout.MinHeight(style.CalcHeight(new GUIContent(text), 400)));
        }

        //================================================================================================
        //                                              Buttons
        //================================================================================================

        /// <summary>
        /// A button of the given width (0 = the width it needs); returns true on the click.
        /// </summary>
        public static bool Button(string label, int width = 0)
        {
            return Button(new GUIContent(label), width);
        }

        public static bool Button(GUIContent content, int width = 0)
        {
            return width > 0
                ? GUILayout.Button(content, BGStyle.Button, GUILayout.Width(width))
                : GUILayout.Button(content, BGStyle.Button);
        }

        /// <summary>
        /// The small "remove value" button of a nullable cell; true on the click.
        /// </summary>
        public static bool RemoveButton(BGFieldViewContext fieldContext)
        {
            return GUILayout.Button(new GUIContent("", "Remove value (set to null)"),
                fieldContext.Last ? BGStyle.RemoveNullable : BGStyle.RemoveNullableLB, fieldContext.Options);
        }

        /// <summary>
        /// Draws the button (the button action draws it with the full cell width) and then the
        /// preview in a square at the right end of the button. buttonRect is the rect of the button.
        /// </summary>
        public static void ButtonWithPreview(BGFieldViewContext fieldContext, out Rect buttonRect, Action button, Action<Rect> preview)
        {
            button();
            buttonRect = GUILayoutUtility.GetLastRect();
            var size = Mathf.Min(fieldContext.Height, buttonRect.width);
            var previewRect = new Rect(buttonRect.xMax - size, buttonRect.y, size, Mathf.Max(size, buttonRect.height));
            preview(previewRect);
        }

        /// <summary>
        /// A rect smaller by padding on each side.
        /// </summary>
        public static Rect AddPadding(Rect rect, float padding = 1)
        {
            return new Rect(rect.x + padding, rect.y + padding, Mathf.Max(0, rect.width - 2 * padding), Mathf.Max(0, rect.height - 2 * padding));
        }

        /// <summary>
        /// The largest rect of the size's aspect ratio that fits into rect, centred in it.
        /// </summary>
        public static Rect Fit(Rect rect, Vector2 size)
        {
            if (size.x <= 0 || size.y <= 0) return rect;
            var scale = Mathf.Min(rect.width / size.x, rect.height / size.y);
            var width = size.x * scale;
            var height = size.y * scale;
            return new Rect(rect.x + (rect.width - width) / 2, rect.y + (rect.height - height) / 2, width, height);
        }

        //================================================================================================
        //                                              Fields
        //================================================================================================
        public static void Toggle(string label, bool value, Action<bool> setter, params GUILayoutOption[] options)
        {
            Toggle(new GUIContent(label), value, setter, options);
        }

        /// <summary>
        /// A toggle with its text to the right; the setter is called only when the value changes.
        /// </summary>
        public static void Toggle(GUIContent label, bool value, Action<bool> setter, params GUILayoutOption[] options)
        {
            var newValue = GUILayout.Toggle(value, label, BGStyle.Editor_toggle, options);
            if (newValue != value) setter(newValue);
        }

        public static void EditorToggle(string label, bool value, Action<bool> setter)
        {
            EditorToggle(new GUIContent(label), value, setter);
        }

        /// <summary>
        /// An inspector-style toggle with a prefix label; the setter is called only on change.
        /// </summary>
        public static void EditorToggle(GUIContent label, bool value, Action<bool> setter)
        {
            var newValue = EditorGUILayout.Toggle(label, value);
            if (newValue != value) setter(newValue);
        }

        public static void TextField(string label, string value, Action<string> setter)
        {
            TextField(new GUIContent(label), value, setter);
        }

        /// <summary>
        /// A text field with a prefix label; the setter is called only when the text changes.
        /// </summary>
        public static void TextField(GUIContent label, string value, Action<string> setter)
        {
            var newValue = EditorGUILayout.TextField(label, value, BGStyle.Editor_textField);
            if (!string.Equals(newValue, value)) setter(newValue);
        }

        /// <summary>
        /// A text field that reports its value only on Enter or loss of focus.
        /// </summary>
        public static void DelayedTextField(string label, string value, Action<string> setter)
        {
            var newValue = EditorGUILayout.DelayedTextField(label, value, BGStyle.Editor_textField);
            if (!string.Equals(newValue, value)) setter(newValue);
        }

        public static void FloatField(string label, float value, Action<float> setter)
        {
            var newValue = EditorGUILayout.FloatField(label, value, BGStyle.Editor_textField);
            if (!Mathf.Approximately(newValue, value)) setter(newValue);
        }

        /// <summary>
        /// A float field that reports its value only on Enter or loss of focus.
        /// </summary>
        public static void DelayedFloatField(GUIContent label, float value, Action<float> setter)
        {
            var newValue = EditorGUILayout.DelayedFloatField(label.text, value);
            if (!Mathf.Approximately(newValue, value)) setter(newValue);
        }

        /// <summary>
        /// An int field without label that reports its value only on Enter or loss of focus. The
        /// style is not applied (the number field style is used).
        /// </summary>
        public static void IntFieldDelayed(int value, GUIStyle style, Action<int> setter, params GUILayoutOption[] options)
        {
            var newValue = EditorGUILayout.DelayedIntField(value, options);
            if (newValue != value) setter(newValue);
        }

        public static void Popup(string label, int selectedIndex, string[] displayedOptions, Action<int> setter)
        {
            var newValue = EditorGUILayout.Popup(label, selectedIndex, displayedOptions);
            if (newValue != selectedIndex) setter(newValue);
        }

        public static void EnumPopup<T>(GUIContent label, T value, Action<T> setter) where T : Enum
        {
            var newValue = (T) EditorGUILayout.EnumPopup(label, value);
            if (!Equals(newValue, value)) setter(newValue);
        }

        /// <summary>
        /// A search field with a clear button; width 0 lets the field take the free width.
        /// </summary>
        public static void SimpleFilter(ref string filter, int width)
        {
            var options = width > 0 ? new[] {GUILayout.Width(width)} : new[] {GUILayout.ExpandWidth(true)};
            filter = EditorGUILayout.TextField(filter ?? "", BGStyle.Editor_textField, options);
            if (GUILayout.Button(new GUIContent("", "Clear filter"),
                    string.IsNullOrEmpty(filter) ? BGStyle.ButtonClearFilter : BGStyle.ButtonClearFilterActive, OptionsMinRect))
            {
                filter = "";
                ResetKeyboardControl();
            }
        }

        //================================================================================================
        //                                              Textures
        //================================================================================================

        /// <summary>
        /// A new 1x1 texture of the color.
        /// </summary>
        public static Texture2D Texture1X1(Color color)
        {
            var texture = new Texture2D(1, 1, TextureFormat.RGBA32, false)
            {
                hideFlags = HideFlags.HideAndDontSave
            };
            texture.SetPixels32(new Color32[] {color});
            texture.Apply();
            return texture;
        }

        /// <summary>
        /// The cached 1x1 texture, created from the color provider when the cache is empty or the
        /// texture was destroyed.
        /// </summary>
        public static Texture2D Texture1X1(ref Texture2D texture, Func<Color> colorProvider)
        {
            if (texture == null) texture = Texture1X1(colorProvider());
            return texture;
        }

        /// <summary>
        /// The cached 1x1 texture, created with the color when the cache is empty.
        /// </summary>
        public static Texture GetTexture(ref Texture texture, Color color)
        {
            if (texture == null) texture = Texture1X1(color);
            return texture;
        }

        /// <summary>
        /// The field value, created by the factory the first time.
        /// </summary>
        public static T Assign<T>(ref T field, Func<T> factory) where T : class
        {
            return field ?? (field = factory());
        }

        /// <summary>
        /// The FilterMode of an importer value; values without a FilterMode member (such as -1,
        /// "not set") give Bilinear.
        /// </summary>
        public static FilterMode ProperFilterMode(int value)
        {
            return Enum.IsDefined(typeof(FilterMode), value) ? (FilterMode) value : FilterMode.Bilinear;
        }
    }
}
