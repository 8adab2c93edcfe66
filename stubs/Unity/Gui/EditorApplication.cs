// Stands in for UnityEditor.EditorApplication and PlayModeStateChange: the editor's callbacks, run by the host once a frame.
using System;
using System.Diagnostics;
using UnityEngine;

namespace UnityEditor
{
    public enum PlayModeStateChange
    {
        EnteredEditMode,
        ExitingEditMode,
        EnteredPlayMode,
        ExitingPlayMode
    }

    public sealed class EditorApplication
    {
        public delegate void CallbackFunction();

        public delegate void HierarchyWindowItemCallback(int instanceID, Rect selectionRect);

        public delegate void ProjectWindowItemCallback(string guid, Rect selectionRect);

        private static readonly Stopwatch clock = Stopwatch.StartNew();

        /// <summary>run once, after the windows are drawn</summary>
        public static CallbackFunction delayCall;

        /// <summary>run every frame</summary>
        public static CallbackFunction update;

        public static HierarchyWindowItemCallback hierarchyWindowItemOnGUI;

        public static ProjectWindowItemCallback projectWindowItemOnGUI;

        public static CallbackFunction hierarchyChanged;

        public static CallbackFunction projectChanged;

        public static event Action<PlayModeStateChange> playModeStateChanged;

        public static bool isPlaying { get; set; }

        public static bool isPaused { get; set; }

        public static bool isPlayingOrWillChangePlaymode => isPlaying;

        public static bool isCompiling => false;

        public static bool isUpdating => false;

        public static double timeSinceStartup => clock.Elapsed.TotalSeconds;

        public static string applicationPath => Environment.ProcessPath ?? "";

        public static string applicationContentsPath => AppContext.BaseDirectory;

        public static void RepaintHierarchyWindow()
        {
        }

        public static void RepaintProjectWindow()
        {
        }

        public static void QueuePlayerLoopUpdate()
        {
        }

        public static bool ExecuteMenuItem(string menuItemPath) => UnityStub.HostGui.ExecuteMenu(menuItemPath) == null;

        /// <summary>for the host: the callbacks of one frame (delayCall once, then update)</summary>
        internal static void RunFrameCallbacks()
        {
            var delayed = delayCall;
            delayCall = null;
            delayed?.Invoke();
            update?.Invoke();
        }

        /// <summary>for the host: raises playModeStateChanged</summary>
        internal static void RaisePlayModeStateChanged(PlayModeStateChange state)
        {
            isPlaying = state == PlayModeStateChange.EnteredPlayMode || state == PlayModeStateChange.ExitingPlayMode;
            playModeStateChanged?.Invoke(state);
        }
    }
}
