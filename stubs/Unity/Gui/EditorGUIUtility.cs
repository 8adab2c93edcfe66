// Stands in for UnityEditor.EditorGUIUtility, EditorStyles, MessageType and MouseCursor.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityStub;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum MessageType
    {
        None,
        Info,
        Warning,
        Error
    }

    public enum MouseCursor
    {
        Arrow,
        Text,
        ResizeVertical,
        ResizeHorizontal,
        Link,
        SlideArrow,
        ResizeUpRight,
        ResizeUpLeft,
        MoveArrow,
        RotateArrow,
        ScaleArrow,
        ArrowPlus,
        ArrowMinus,
        Pan,
        Orbit,
        Zoom,
        FPS,
        CustomCursor,
        SplitResizeUpDown,
        SplitResizeLeftRight
    }

    public class EditorGUIUtility
    {
        private static float labelWidthValue;
        private static float fieldWidthValue;

        /// <summary>0 means the default (150)</summary>
        public static float labelWidth
        {
            get => labelWidthValue > 0 ? labelWidthValue : 150;
            set => labelWidthValue = value;
        }

        public static float fieldWidth
        {
            get => fieldWidthValue > 0 ? fieldWidthValue : 50;
            set => fieldWidthValue = value;
        }

        public static float singleLineHeight => 18f;

        public static float standardVerticalSpacing => 2f;

        public static float currentViewWidth => Imgui.WindowRect.width;

        /// <summary>the host's editor uses the light skin</summary>
        public static bool isProSkin => false;

        /// <summary>
        /// Both AddCursorRect overloads ignore their arguments in this stub, unlike Unity, which
        /// shows the given cursor while the mouse is over that rectangle.
        /// </summary>
        public static void AddCursorRect(Rect position, MouseCursor mouse)
        {
        }

        public static void AddCursorRect(Rect position, MouseCursor mouse, int controlID)
        {
        }

        /// <summary>highlights the object in its window: printed as "[Ping] asset path or name"</summary>
        public static void PingObject(Object obj)
        {
            if (obj == null) return;
            Console.WriteLine("[Ping] " + EditorGUIHelper.ObjectText(obj));
        }

        public static void PingObject(int instanceID)
        {
            PingObject(EditorUtility.InstanceIDToObject(instanceID));
        }

        private static readonly Dictionary<string, GUIContent> icons = new Dictionary<string, GUIContent>();

        /// <summary>a built-in icon: a blank texture named after it</summary>
        public static GUIContent IconContent(string name)
        {
            if (!icons.TryGetValue(name ?? "", out var content))
            {
                content = new GUIContent(new Texture2D(16, 16) {name = name}, name);
                icons[name ?? ""] = content;
            }

            return new GUIContent(content);
        }

        public static GUIContent IconContent(string name, string text)
        {
            var content = IconContent(name);
            content.text = text;
            return content;
        }
    }

    public class EditorStyles
    {
        private static readonly Dictionary<string, GUIStyle> styles = new Dictionary<string, GUIStyle>();

        /// <summary>
        /// Each style is copied from the runtime GUI.skin style named by baseName on first use and
        /// then kept, so later skin changes never reach it; Unity's editor styles come from the
        /// editor's own skin.
        /// </summary>
        private static GUIStyle Get(string name, string baseName, Action<GUIStyle> setup = null)
        {
            if (!styles.TryGetValue(name, out var style))
            {
                style = new GUIStyle(GUI.skin.GetStyle(baseName)) {name = name};
                setup?.Invoke(style);
                styles[name] = style;
            }

            return style;
        }

        public static GUIStyle label => Get("ControlLabel", "label");
        public static GUIStyle boldLabel => Get("BoldLabel", "label", s => s.fontStyle = FontStyle.Bold);
        public static GUIStyle textField => Get("TextField", "textfield");
        public static GUIStyle textArea => Get("TextArea", "textarea", s => s.wordWrap = true);
        public static GUIStyle numberField => Get("NumberField", "textfield");
        public static GUIStyle toggle => Get("Toggle", "toggle");
        public static GUIStyle foldout => Get("Foldout", "label");
        public static GUIStyle popup => Get("MiniPopup", "button");
        public static GUIStyle miniButton => Get("MiniButton", "button", s => s.fontSize = 9);
        public static GUIStyle miniButtonLeft => Get("MiniButtonLeft", "button", s => s.fontSize = 9);
        public static GUIStyle miniButtonMid => Get("MiniButtonMid", "button", s => s.fontSize = 9);
        public static GUIStyle miniButtonRight => Get("MiniButtonRight", "button", s => s.fontSize = 9);
        public static GUIStyle helpBox => Get("HelpBox", "box", s =>
        {
            s.wordWrap = true;
            s.padding = new RectOffset(4, 4, 4, 4);
        });
        public static GUIStyle toolbar => Get("Toolbar", "box");
        public static GUIStyle objectField => Get("ObjectField", "textfield");
    }
}
