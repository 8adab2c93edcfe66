using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// code generator context holder
    /// </summary>
    public class BGCodeGeneratorIContext
    {
        public readonly List<String> paths;

        public BGCodeGeneratorIContext(List<string> paths = null)
        {
            this.paths = paths;
        }

        public void ReImport()
        {
            ReImport(paths);
        }

        /// <summary>
        /// Imports assets: if more then 1 - files from folders without subfolders are not imported one by one,
        ///  the whole folder is imported recursively instead.
        /// </summary>
        public static void ReImport(List<String> paths)
        {
            // Null or empty input does nothing.
            if (paths == null || paths.Count == 0) return;

            //for more then 1 path -> use cleansing algorithm
            HashSet<String> emptyDirectories = null;
            // When there is more than one path, files in a folder that has no subfolders are
            // replaced by one recursive import of that folder. A single path is always imported
            // directly.
            if (paths.Count > 1)
            {
                //do not modify main list
                paths = new List<string>(paths);

                HashSet<String> dirs = new HashSet<string>();

                // Iterating backwards keeps RemoveAt safe while looping. Once a folder is
                // recorded, any other file in the same folder is dropped.
                for (int i = paths.Count - 1; i >= 0; i--)
                {
                    var path = paths[i];
                    var dirPath = System.IO.Path.GetDirectoryName(path);

                    //same dir - just remove this one
                    if (dirs.Contains(dirPath)) paths.RemoveAt(i);
                    else
                    {
                        System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(dirPath);

                        //folder has no subfolders: do not import the file, the whole folder is imported then
                        if (dirInfo.Exists && dirInfo.GetDirectories().Length == 0)
                        {
                            paths.RemoveAt(i);
                            dirs.Add(dirPath);
                        }
                    }
                }

                if (dirs.Count > 0) emptyDirectories = dirs;
            }

            foreach (var path in paths)
                AssetDatabase.ImportAsset(path);


            if (emptyDirectories != null)
                foreach (var emptyDirectory in emptyDirectories)
                {
                    System.IO.DirectoryInfo dirInfo = new System.IO.DirectoryInfo(emptyDirectory);
                    // The folder is turned into a project-relative path, because ImportAsset takes
                    // that form rather than a full system path.
                    var relativeDirPath = BGEditorUtility.GetRelativePath(dirInfo.FullName);
                    AssetDatabase.ImportAsset(relativeDirPath, ImportAssetOptions.ImportRecursive);
                }
        }
    }
}
