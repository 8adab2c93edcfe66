// Stands in for UnityEditor.EditorUtility: dialogs and file panels answered by the host's `answer`/`file` steps, dirty flags, progress bars.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityStub;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public class EditorUtility
    {
        private static readonly HashSet<Object> dirty = new HashSet<Object>();

        //================================= dialogs
        public static bool DisplayDialog(string title, string message, string ok) => DisplayDialog(title, message, ok, "");

        /// <summary>returns true for the ok button: the queued `answer`, else OK</summary>
        public static bool DisplayDialog(string title, string message, string ok, string cancel)
        {
            var buttons = string.IsNullOrEmpty(cancel) ? new[] {ok} : new[] {ok, cancel};
            return Answer(title, message, buttons) == 0;
        }

        /// <summary>
        /// The opt-out kind and storage key are ignored, so this dialog is never skipped; in Unity
        /// a stored opt-out decision skips it.
        /// </summary>
        public static bool DisplayDialog(string title, string message, string ok, DialogOptOutDecisionType dialogOptOutDecisionType, string dialogOptOutDecisionStorageKey) => DisplayDialog(title, message, ok, "");

        /// <summary>returns 0 (ok), 1 (cancel) or 2 (alt) for the queued `answer`, else 0</summary>
        public static int DisplayDialogComplex(string title, string message, string ok, string cancel, string alt) => Answer(title, message, new[] {ok, cancel, alt});

        private static int Answer(string title, string message, string[] buttons)
        {
            // With no queued answer the first button is taken at once, where Unity waits for a
            // click; an answer naming no button fails the host and falls back to cancel if there
            // is one.
            var index = 0;
            if (HostState.TakeAnswer(out var answer))
            {
                index = Array.FindIndex(buttons, b => string.Equals(b, answer, StringComparison.Ordinal));
                if (index < 0) index = Array.FindIndex(buttons, b => string.Equals(b, answer, StringComparison.OrdinalIgnoreCase));
                if (index < 0)
                {
                    HostState.Fail("dialog '" + title + "' has no button '" + answer + "' (buttons: " + string.Join(", ", buttons) + ")");
                    index = buttons.Length > 1 ? 1 : 0;
                }
            }

            Console.WriteLine("[Dialog] " + title + ": " + message + " [" + string.Join(" | ", buttons.Where(b => !string.IsNullOrEmpty(b))) + "] -> " + buttons[index]);
            return index;
        }

        //================================= file panels
        private static string Panel(string kind, string title, string directory, bool inProject)
        {
            // The directory, extension and default name are ignored: the path is whatever the
            // `file` step gives.
            if (!HostState.TakeFile(out var path))
            {
                Console.WriteLine("[" + kind + "] " + title + " -> (cancelled: no `file` step)");
                return "";
            }

            if (!inProject && !string.IsNullOrEmpty(path) && !Path.IsPathRooted(path) && HostState.ProjectFolder != null) path = Path.GetFullPath(Path.Combine(HostState.ProjectFolder, path));
            path = path.Replace('\\', '/');
            Console.WriteLine("[" + kind + "] " + title + " -> " + path);
            return path;
        }

        public static string OpenFilePanel(string title, string directory, string extension) => Panel("OpenFilePanel", title, directory, false);

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension) => Panel("SaveFilePanel", title, directory, false);

        /// <summary>a path relative to the project ("Assets/...")</summary>
        public static string SaveFilePanelInProject(string title, string defaultName, string extension, string message) => Panel("SaveFilePanel", title, null, true);

        public static string SaveFilePanelInProject(string title, string defaultName, string extension, string message, string path) => Panel("SaveFilePanel", title, path, true);

        public static string OpenFolderPanel(string title, string folder, string defaultName) => Panel("OpenFolderPanel", title, folder, false);

        public static string SaveFolderPanel(string title, string folder, string defaultName) => Panel("SaveFolderPanel", title, folder, false);

        //================================= progress
        public static void DisplayProgressBar(string title, string info, float progress)
        {
        }

        public static void ClearProgressBar()
        {
        }

        //================================= objects
        public static void SetDirty(Object target)
        {
            if (target != null) dirty.Add(target);
        }

        public static bool IsDirty(Object target) => target != null && dirty.Contains(target);

        public static bool IsDirty(int instanceID) => dirty.Any(o => o != null && o.GetInstanceID() == instanceID);

        /// <summary>looks the id up among the objects of the open scene and the open windows</summary>
        public static Object InstanceIDToObject(int instanceID)
        {
            // Only scene objects, open windows and dirty objects are searched, so other loaded
            // assets give null here, unlike Unity.
            foreach (var o in Object.FindObjectsOfType(typeof(Object), true))
            {
                if (o.GetInstanceID() == instanceID) return o;
            }

            foreach (var window in EditorWindow.OpenWindows)
            {
                if (window.GetInstanceID() == instanceID) return window;
            }

            return dirty.FirstOrDefault(o => o != null && o.GetInstanceID() == instanceID);
        }

        //================================= shell
        public static void OpenWithDefaultApp(string fileName)
        {
            Console.WriteLine("[Open] " + fileName);
        }

        public static void RevealInFinder(string path)
        {
            Console.WriteLine("[Reveal] " + path);
        }

        public static void FocusProjectWindow()
        {
        }
    }

    public enum DialogOptOutDecisionType
    {
        ForThisMachine,
        ForThisSession
    }
}
