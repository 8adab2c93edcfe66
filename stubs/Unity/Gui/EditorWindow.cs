// Stands in for UnityEditor.EditorWindow: the open windows the host draws each frame (OnGUI and the other messages by reflection, as the engine does).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using UnityEngine.UIElements;

namespace UnityEditor
{
    public class EditorWindow : ScriptableObject
    {
        private static readonly List<EditorWindow> openWindows = new List<EditorWindow>();
        private static int nextWindowOffset;

        /// <summary>the open windows, in the order they were shown</summary>
        internal static IReadOnlyList<EditorWindow> OpenWindows => openWindows;

        private VisualElement root;
        private Rect windowPosition;
        private GUIContent title;

        public EditorWindow()
        {
            var offset = 20 * (nextWindowOffset++ % 10);
            windowPosition = new Rect(100 + offset, 100 + offset, 1000, 700);
        }

        public static EditorWindow focusedWindow { get; private set; }

        public Rect position
        {
            get => windowPosition;
            set => windowPosition = value;
        }

        public GUIContent titleContent
        {
            get => title ??= new GUIContent(GetType().Name);
            set => title = value;
        }

        public Vector2 minSize { get; set; } = new Vector2(100, 100);
        public Vector2 maxSize { get; set; } = new Vector2(4000, 4000);
        public bool wantsMouseMove { get; set; }
        public bool wantsMouseEnterLeaveWindow { get; set; }
        public bool hasFocus => focusedWindow == this;

        public VisualElement rootVisualElement => root ??= new VisualElement();

        /// <summary>true while the window is open</summary>
        internal bool IsOpen => openWindows.Contains(this);

        //================================= finding and creating
        public static T GetWindow<T>() where T : EditorWindow => (T) GetWindow(typeof(T), false, null, true);

        public static T GetWindow<T>(bool utility) where T : EditorWindow => (T) GetWindow(typeof(T), utility, null, true);

        public static T GetWindow<T>(bool utility, string title) where T : EditorWindow => (T) GetWindow(typeof(T), utility, title, true);

        public static T GetWindow<T>(string title) where T : EditorWindow => (T) GetWindow(typeof(T), false, title, true);

        public static T GetWindow<T>(string title, bool focus) where T : EditorWindow => (T) GetWindow(typeof(T), false, title, focus);

        public static T GetWindow<T>(bool utility, string title, bool focus) where T : EditorWindow => (T) GetWindow(typeof(T), utility, title, focus);

        public static T GetWindow<T>(params Type[] desiredDockNextTo) where T : EditorWindow => (T) GetWindow(typeof(T), false, null, true);

        public static T GetWindow<T>(string title, params Type[] desiredDockNextTo) where T : EditorWindow => (T) GetWindow(typeof(T), false, title, true);

        public static T GetWindow<T>(string title, bool focus, params Type[] desiredDockNextTo) where T : EditorWindow => (T) GetWindow(typeof(T), false, title, focus);

        public static EditorWindow GetWindow(Type t) => GetWindow(t, false, null, true);

        public static EditorWindow GetWindow(Type t, bool utility) => GetWindow(t, utility, null, true);

        public static EditorWindow GetWindow(Type t, bool utility, string title) => GetWindow(t, utility, title, true);

        /// <summary>the first open window of that type, else a new one, shown</summary>
        public static EditorWindow GetWindow(Type t, bool utility, string title, bool focus)
        {
            // The utility flag and the dock targets of the overloads above are ignored, so every
            // window opens the same way, unlike Unity, which floats a utility window and tries to
            // dock next to the given types.
            var window = openWindows.FirstOrDefault(w => w && t.IsInstanceOfType(w));
            if (window == null)
            {
                window = (EditorWindow) CreateInstance(t);
                if (!string.IsNullOrEmpty(title)) window.titleContent = new GUIContent(title);
                window.Show();
            }
            else if (!string.IsNullOrEmpty(title)) window.titleContent = new GUIContent(title);

            if (focus) window.Focus();
            return window;
        }

        public static bool HasOpenInstances<T>() where T : EditorWindow => openWindows.Any(w => w && w is T);

        //================================= showing and closing
        public void Show()
        {
            if (!openWindows.Contains(this)) openWindows.Add(this);
        }

        public void Show(bool immediateDisplay) => Show();

        /// <summary>
        /// ShowUtility and ShowPopup only open the window as Show does, where Unity gives them a
        /// utility window and a borderless popup.
        /// </summary>
        public void ShowUtility() => Show();

        public void ShowPopup() => Show();

        public void ShowAsDropDown(Rect buttonRect, Vector2 windowSize)
        {
            position = new Rect(buttonRect.x, buttonRect.yMax, windowSize.x, windowSize.y);
            dropDown = true;
            Show();
            Focus();
        }

        /// <summary>shown with ShowAsDropDown: the editor closes it once it loses focus</summary>
        private bool dropDown;

        public void Close()
        {
            DestroyImmediate(this);
        }

        internal override void OnDestroyInternal()
        {
            openWindows.Remove(this);
            if (focusedWindow == this) focusedWindow = null;
            base.OnDestroyInternal();
        }

        public void Focus()
        {
            if (focusedWindow == this) return;
            var previous = focusedWindow;
            focusedWindow = this;
            if (previous) previous.SendMessageInternal("OnLostFocus");
            if (previous && previous.dropDown) previous.Close();
            SendMessageInternal("OnFocus");
        }

        public void Repaint()
        {
        }

        //================================= messages
        /// <summary>calls a parameterless message (OnGUI, Update...) declared anywhere in the window's class hierarchy; an exception out of it is rethrown as is</summary>
        internal bool SendMessageInternal(string message)
        {
            for (var type = GetType(); type != null && type != typeof(EditorWindow); type = type.BaseType)
            {
                var method = type.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                if (method == null) continue;
                try
                {
                    method.Invoke(this, null);
                }
                catch (TargetInvocationException e) when (e.InnerException != null)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }

                return true;
            }

            return false;
        }

        internal bool HasUIElements => root != null && root.childCount > 0;

        internal VisualElement RootInternal => root;
    }
}
