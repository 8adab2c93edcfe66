// Stands in for UnityEngine.GUI: fixed-rect controls; each records a line into the host frame and answers the queued step.
using System;
using UnityStub;

namespace UnityEngine
{
    public class GUI
    {
        private static GUISkin defaultSkin;
        private static GUISkin currentSkin;
        private static string nextControlName;
        private static string focusedControlName = "";

        public static bool enabled { get; set; } = true;
        public static bool changed { get; set; }
        public static Color color { get; set; } = Color.white;
        public static Color backgroundColor { get; set; } = Color.white;
        public static Color contentColor { get; set; } = Color.white;
        public static string tooltip { get; set; } = "";
        public static int depth { get; set; }

        public static GUISkin skin
        {
            get
            {
                if (currentSkin != null) return currentSkin;
                return defaultSkin ??= ScriptableObject.CreateInstance<GUISkin>();
            }
            set => currentSkin = value;
        }

        //================================= labels and boxes
        public static void Label(Rect position, string text) => Label(position, GUIContent.Of(text), skin.label);

        public static void Label(Rect position, Texture image) => Label(position, GUIContent.Of(image), skin.label);

        public static void Label(Rect position, GUIContent content) => Label(position, content, skin.label);

        public static void Label(Rect position, string text, GUIStyle style) => Label(position, GUIContent.Of(text), style);

        public static void Label(Rect position, Texture image, GUIStyle style) => Label(position, GUIContent.Of(image), style);

        public static void Label(Rect position, GUIContent content, GUIStyle style)
        {
            Imgui.LastRect = position;
            if (content == null || (string.IsNullOrEmpty(content.text) && string.IsNullOrEmpty(content.tooltip))) return;
            Imgui.RecordLabel("Label", content.Label, "", position);
        }

        public static void Box(Rect position, string text) => Box(position, GUIContent.Of(text), skin.box);

        public static void Box(Rect position, GUIContent content) => Box(position, content, skin.box);

        public static void Box(Rect position, string text, GUIStyle style) => Box(position, GUIContent.Of(text), style);

        public static void Box(Rect position, GUIContent content, GUIStyle style)
        {
            if (content == null || (string.IsNullOrEmpty(content.text) && string.IsNullOrEmpty(content.tooltip))) return;
            Imgui.Record("Box", content.Label, "", position);
        }

        //================================= textures (nothing is rendered; a drawn image is recorded by its name, e.g. a drop area's picture)
        public static void DrawTexture(Rect position, Texture image)
        {
            if (!string.IsNullOrEmpty(image?.name)) Imgui.Record("Texture", image.name, "", position);
        }

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode) => DrawTexture(position, image);

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend) => DrawTexture(position, image);

        public static void DrawTexture(Rect position, Texture image, ScaleMode scaleMode, bool alphaBlend, float imageAspect) => DrawTexture(position, image);

        /// <summary>
        /// Empty body: Unity draws the given part of the texture, while here nothing is drawn or
        /// recorded.
        /// </summary>
        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords)
        {
        }

        public static void DrawTextureWithTexCoords(Rect position, Texture image, Rect texCoords, bool alphaBlend)
        {
        }

        //================================= buttons and toggles
        public static bool Button(Rect position, string text) => Button(position, GUIContent.Of(text), skin.button);

        public static bool Button(Rect position, Texture image) => Button(position, GUIContent.Of(image), skin.button);

        public static bool Button(Rect position, GUIContent content) => Button(position, content, skin.button);

        public static bool Button(Rect position, string text, GUIStyle style) => Button(position, GUIContent.Of(text), style);

        public static bool Button(Rect position, Texture image, GUIStyle style) => Button(position, GUIContent.Of(image), style);

        public static bool Button(Rect position, GUIContent content, GUIStyle style)
        {
            Imgui.LastRect = position;
            var label = Imgui.ButtonLabel(content, style);
            var clicked = Imgui.Click(label);
            Imgui.Record("Button", label, "", position);
            return clicked;
        }

        public static bool Toggle(Rect position, bool value, string text) => Toggle(position, value, GUIContent.Of(text), skin.toggle);

        public static bool Toggle(Rect position, bool value, GUIContent content) => Toggle(position, value, content, skin.toggle);

        public static bool Toggle(Rect position, bool value, string text, GUIStyle style) => Toggle(position, value, GUIContent.Of(text), style);

        public static bool Toggle(Rect position, bool value, GUIContent content, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Toggle(Imgui.FieldLabel(content?.Label), value, "Toggle", position);
        }

        //================================= text
        public static string TextField(Rect position, string text) => TextField(position, text, skin.textField);

        /// <summary>
        /// maxLength is dropped, so longer text is not cut, unlike Unity, which truncates to
        /// maxLength.
        /// </summary>
        public static string TextField(Rect position, string text, int maxLength) => TextField(position, text, skin.textField);

        public static string TextField(Rect position, string text, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Text(Imgui.FieldLabel(ConsumeControlName()), text, "TextField", position);
        }

        public static string TextArea(Rect position, string text) => TextArea(position, text, skin.textArea);

        public static string TextArea(Rect position, string text, GUIStyle style)
        {
            Imgui.LastRect = position;
            return Imgui.Text(Imgui.FieldLabel(ConsumeControlName()), text, "TextArea", position);
        }

        //================================= focus
        public static void SetNextControlName(string name)
        {
            nextControlName = name;
        }

        /// <summary>the name set by SetNextControlName is used once: it does not name fields (labels do), it only marks focus</summary>
        private static string ConsumeControlName()
        {
            // The name is cleared without being bound to any control. GetNameOfFocusedControl
            // therefore returns only what FocusControl last stored, whereas Unity binds the name
            // to the next control so that focus by click or keyboard reports it.
            nextControlName = null;
            return null;
        }

        public static string GetNameOfFocusedControl() => focusedControlName;

        public static void FocusControl(string name)
        {
            focusedControlName = name ?? "";
        }

        //================================= groups
        public static void BeginGroup(Rect position)
        {
            Imgui.BeginArea(position);
        }

        public static void EndGroup()
        {
            Imgui.EndArea();
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect)
        {
            Imgui.BeginArea(position);
            // viewRect is ignored and scrollPosition comes back unchanged. In Unity the position
            // moves with scrollbar and wheel input and the content is clipped to the view.
            return scrollPosition;
        }

        public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect, bool alwaysShowHorizontal, bool alwaysShowVertical)
        {
            Imgui.BeginArea(position);
            return scrollPosition;
        }

        public static void EndScrollView()
        {
            Imgui.EndArea();
        }

        /// <summary>
        /// handleScrollWheel is ignored; the call only closes the area.
        /// </summary>
        public static void EndScrollView(bool handleScrollWheel)
        {
            Imgui.EndArea();
        }
    }
}
