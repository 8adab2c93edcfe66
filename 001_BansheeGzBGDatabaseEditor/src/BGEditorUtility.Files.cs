using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Paths, file and folder panels, and the clipboard. The project folder is the parent of
    /// Application.dataPath (the Assets folder); a project-relative path looks like "Assets/...".
    /// </summary>
    public static partial class BGEditorUtility
    {
        //================================================================================================
        //                                              Paths
        //================================================================================================

        /// <summary>
        /// Full path of the project folder, with '/' separators and no trailing separator.
        /// </summary>
        private static string ProjectFolder
        {
            get
            {
                var assets = Path.GetFullPath(Application.dataPath);
                var project = Path.GetDirectoryName(assets.TrimEnd('/', '\\'));
                return Normalize(project);
            }
        }

        private static string Normalize(string path)
        {
            return path?.Replace('\\', '/').TrimEnd('/');
        }

        private static bool IsWindowsFileSystem => Path.DirectorySeparatorChar == '\\';

        private static StringComparison PathComparison =>
            IsWindowsFileSystem ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;

        /// <summary>
        /// True if the path (absolute, or relative to the project folder) is inside the project
        /// folder.
        /// </summary>
        public static bool PathUnderProject(string path)
        {
            if (string.IsNullOrEmpty(path)) return false;
            var full = Normalize(Path.GetFullPath(Path.IsPathRooted(path) ? path : Path.Combine(ProjectFolder, path)));
            var project = ProjectFolder;
            return full.Length > project.Length && full.StartsWith(project + "/", PathComparison);
        }

        /// <summary>
        /// The path relative to the project folder ("Assets/..." with '/' separators). A path that
        /// is already relative is returned with '/' separators; a path outside the project is
        /// returned unchanged.
        /// </summary>
        public static string GetRelativePath(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            if (!Path.IsPathRooted(path)) return path.Replace('\\', '/');
            if (!PathUnderProject(path)) return path;
            var full = Normalize(Path.GetFullPath(path));
            return full.Substring(ProjectFolder.Length + 1);
        }

        /// <summary>
        /// The full path of a project-relative path; an absolute path is returned unchanged.
        /// </summary>
        public static string GetAbsolutePath(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            if (Path.IsPathRooted(path)) return path;
            return Path.GetFullPath(Path.Combine(ProjectFolder, path));
        }

        //================================================================================================
        //                                              Panels
        //================================================================================================

        /// <summary>
        /// The open file panel; the action gets the chosen full path (it is not called if the user
        /// cancels).
        /// </summary>
        public static void OpenFile(string title, string directory, string extension, Action<string> action)
        {
            var path = EditorUtility.OpenFilePanel(title, directory ?? "", extension ?? "");
            if (string.IsNullOrEmpty(path)) return;
            action(path);
        }

        /// <summary>
        /// The open file panel for a file inside the project; the action gets the chosen full
        /// path. A file outside the project is refused with a message.
        /// </summary>
        public static void OpenFileInProject(string title, string directory, string extension, Action<string> action)
        {
            var path = EditorUtility.OpenFilePanel(title, DirectoryInProject(directory), extension ?? "");
            if (string.IsNullOrEmpty(path)) return;
            ExitIf(!PathUnderProject(path), "The file should be inside the project folder: $", ProjectFolder);
            action(path);
        }

        /// <summary>
        /// The folder panel for a folder inside the project; the action gets the chosen folder
        /// relative to the project folder ("Assets/..."). A folder outside the project is refused
        /// with a message.
        /// </summary>
        public static void OpenFolderInProject(string title, string directory, Action<string> action)
        {
            var path = EditorUtility.OpenFolderPanel(title, DirectoryInProject(directory), "");
            if (string.IsNullOrEmpty(path)) return;
            ExitIf(!PathUnderProject(path), "The folder should be inside the project folder: $", ProjectFolder);
            action(GetRelativePath(path));
        }

        /// <summary>
        /// The save file panel; the action gets the chosen full path.
        /// </summary>
        public static void SaveFile(string title, string directory, string defaultName, string extension, Action<string> action)
        {
            var path = EditorUtility.SaveFilePanel(title, directory ?? "", defaultName ?? "", extension ?? "");
            if (string.IsNullOrEmpty(path)) return;
            action(path);
        }

        /// <summary>
        /// The save file panel for a file inside the project; the action gets the path relative to
        /// the project folder.
        /// </summary>
        public static void SaveFileInProject(string title, string defaultName, string extension, string message, Action<string> action)
        {
            var path = EditorUtility.SaveFilePanelInProject(title, defaultName ?? "", extension ?? "", message ?? "");
            if (string.IsNullOrEmpty(path)) return;
            action(GetRelativePath(path));
        }

        /// <summary>
        /// The directory a panel opens in: the given one if it (or the folder of the given file) is
        /// inside the project, otherwise the Assets folder.
        /// </summary>
        private static string DirectoryInProject(string directory)
        {
            if (!string.IsNullOrEmpty(directory) && PathUnderProject(directory))
            {
                var full = GetAbsolutePath(directory);
                if (Directory.Exists(full)) return full;
                var parent = Path.GetDirectoryName(full);
                if (!string.IsNullOrEmpty(parent) && Directory.Exists(parent)) return parent;
            }

            return Application.dataPath;
        }

        //================================================================================================
        //                                              Clipboard
        //================================================================================================
        public static void CopyToClipboard(string value)
        {
            GUIUtility.systemCopyBuffer = value ?? "";
        }

        public static string GetClipboardValue()
        {
            return GUIUtility.systemCopyBuffer;
        }
    }
}
