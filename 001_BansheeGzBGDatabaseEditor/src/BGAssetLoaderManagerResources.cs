/*
 * Turns assets under a Resources folder into the relative, extension-less paths stored by the
 * Resources loader. ChosePath cuts the path out of the string returned by the project file dialog.
 * ResolvePath walks up the directories of an object's asset path instead. Both finish with
 * RemoveExtension. If no Resources folder is found, ChosePath ends through an exit check and
 * ResolvePath throws BGException.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGAssetLoaderManagerResources : BGAssetLoaderManagerA
    {
        /// <summary>
        /// ResolvePath compares folder names to this with ordinal equality, so the case must match
        /// exactly.
        /// </summary>
        private const string Resources = "Resources";

        public override void ChosePath(BGAssetLoaderA loader, string extensions, Action<string> newPathAction)
        {
            BGEditorUtility.OpenFileInProject("Choose file under Resources folder", BGEditorPrefs.AssetDirectory, extensions, s =>
            {
                BGEditorPrefs.AssetDirectory = s;

                // The last "Resources" occurrence in the folder part is used, so nested folders resolve to the
                // innermost one; for ".../Resources/Ui/Icon.png" the path is "Ui/Icon".
                int sep = s.LastIndexOfAny(new[] {'/', '\\'});
                // The search runs backward from the last separator, so the file name itself cannot
                // match. A string with no separator gives -1 and fails the check below.
                int i = sep < 0 ? -1 : s.LastIndexOf(Resources, sep, StringComparison.Ordinal);
                BGEditorUtility.ExitIf(i == -1, "File should be under Resources folder");
                // The +1 skips the separator after "Resources", so only the part inside the folder
                // is kept.
                string path = s.Substring(i + Resources.Length + 1);

                path = RemoveExtension(path);

                newPathAction(path);
                BGRepoWindow.RepaintInstance();
            });
        }

        public override string ResolvePath(BGAssetLoaderA assetLoader, Object obj)
        {
            string path = AssetDatabase.GetAssetPath(obj);
            BGException.ThrowIf(string.IsNullOrEmpty(path), "Can not find asset path for $", obj);

            FileInfo fileInfo = new FileInfo(path);
            BGException.ThrowIf(!fileInfo.Exists, "File at path $ does not exist", path);

            //lets find path relative to Resources folder. Probably backward...
            List<DirectoryInfo> list = new List<DirectoryInfo>();
            DirectoryInfo current = fileInfo.Directory;
            int i = 0;
            bool found = false;
            // Collects directory names from the nearest upward until a folder named exactly
            // "Resources" is reached, with at most 300 levels searched. The Resources folder
            // itself is not added to the list.
            while (current != null && i++ < 300)
            {
                if (string.Equals(current.Name, Resources))
                {
                    found = true;
                    break;
                }

                list.Add(current);
                current = current.Parent;
            }

            BGException.ThrowIf(!found, "File is not under $ directory", Resources);

            //now I can concat dir names from back to front for the path
            string sPath = "";
            // The list holds the nearest directory first, so each name is put in front. For
            // "Assets/Resources/Ui/Sub/Icon.png" the list is [Sub, Ui], giving "Ui/Sub" (platform
            // separator), then "Ui/Sub/Icon.png" and finally "Ui/Sub/Icon". A file directly in
            // Resources gives "Icon".
            foreach (DirectoryInfo fileSystemInfo in list) sPath = Path.Combine(fileSystemInfo.Name, sPath);

            sPath = Path.Combine(sPath, fileInfo.Name);

            //and finally remove extension
            sPath = RemoveExtension(sPath);

            return sPath;
        }

        private static string RemoveExtension(string path)
        {
            //remove extension, as not needed
            string extension = Path.GetExtension(path);
            // Strips only the last extension: "Ui/b.c.png" becomes "Ui/b.c". A path with no
            // extension is returned unchanged.
            if (!string.IsNullOrEmpty(extension))
                path = path.Substring(0, path.Length - extension.Length);
            return path;
        }
    }
}
