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

        /// <summary>run once, after the windows are drawn</summary>
        public static CallbackFunction delayCall;

        /// <summary>run every frame</summary>
        public static CallbackFunction update;

        public static HierarchyWindowItemCallback hierarchyWindowItemOnGUI;

        public static event Action<PlayModeStateChange> playModeStateChanged;

        public static bool isPlaying { get; set; }

        public static bool isPlayingOrWillChangePlaymode { get; private set; }

        public static bool isCompiling => false;

        public static double timeSinceStartup => UnityStub.HostState.Now;

        public static void RepaintHierarchyWindow()
        {
        }

        /// <summary>for the host: enters or leaves play mode, raising playModeStateChanged in the editor's order (ExitingEditMode, EnteredPlayMode / ExitingPlayMode, EnteredEditMode)</summary>
        internal static void ChangePlaymode(bool play)
        {
            isPlayingOrWillChangePlaymode = play;
            playModeStateChanged?.Invoke(play ? PlayModeStateChange.ExitingEditMode : PlayModeStateChange.ExitingPlayMode);
            isPlaying = Application.isPlaying = play;
            playModeStateChanged?.Invoke(play ? PlayModeStateChange.EnteredPlayMode : PlayModeStateChange.EnteredEditMode);
        }

        /// <summary>for the host: the callbacks of one frame (delayCall once, then update)</summary>
        internal static void RunFrameCallbacks()
        {
            var delayed = delayCall;
            delayCall = null;
            delayed?.Invoke();
            update?.Invoke();
        }
    }
}
