/*
 * Collects the files a save produces, plus actions to run afterwards, and writes them in Commit.
 * Commit first opens or creates every target file. It then decides how to import the results. For
 * multi-file saves into a folder holding only database files, the whole folder is imported once
 * and recursively. Otherwise, each file is imported on its own. Post-process actions run last, in
 * the order they were added.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BansheeGz.BGDatabase;
using UnityEditor;
using Directory = System.IO.Directory;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGRepoSavingContext
    {
        private readonly List<SavingResource> resources = new List<SavingResource>();
        private readonly List<Action> postProcessActions = new List<Action>();

        public void Add(SavingResource resource)
        {
            resources.Add(resource);
        }

        public void AddPostProcessAction(Action action)
        {
            postProcessActions.Add(action);
        }

        /// <summary>
        /// Opening each file and closing it at once creates any file that is missing before the
        /// writes below.
        /// </summary>
        public void Commit()
        {
            //create/open files for writing
            foreach (SavingResource resource in resources)
                if (File.Exists(resource.path))
                    using(new FileStream(resource.path, FileMode.Open, FileAccess.Write)){}
                else
                    using (new FileStream(resource.path, FileMode.CreateNew, FileAccess.Write)){}

            //dirty hack for unity not refreshing its cache and deleting old .meta files
            DirectoryInfo dirInfoToRemove = null;
            // The folder import applies only when more than one resource is saved. It uses the
            // folder of the first resource, and that folder must have no subfolders and hold only
            // files whose names start with bansheegz_database, .meta files included.
            if (resources.Count > 1)
            {
                string path = resources[0].path;
                string dirName = Path.GetDirectoryName(path);
                DirectoryInfo dirName_Info = new DirectoryInfo(dirName);
                if (dirName_Info.Exists && dirName_Info.GetDirectories().Length == 0)
                {
                    FileInfo[] fileInfos = dirName_Info.GetFiles();
                    bool proper = true;
                    foreach (FileInfo fileInfo in fileInfos)
                    {
                        if (!fileInfo.Name.StartsWith("bansheegz_database", StringComparison.Ordinal))
                        {
                            proper = false;
                            break;
                        }
                    }

                    if (proper) dirInfoToRemove = dirName_Info;
                }
            }

            //save
            foreach (SavingResource resource in resources)
            {
                File.WriteAllBytes(resource.path, resource.content);
                // Files are imported one by one only when the folder import was not chosen.
                if(dirInfoToRemove == null)
                {
                    string fileName = resource.path;
                    // Absolute paths are converted to project-relative ones, as AssetDatabase
                    // expects.
                    if (resource.IsPathAbsolute) fileName = BGEditorUtility.GetRelativePath(fileName);
                    AssetDatabase.ImportAsset(fileName);
                }
            }

            if (dirInfoToRemove != null)
            {
                string dirNameFull = dirInfoToRemove.FullName;
                string dirName = BGEditorUtility.GetRelativePath(dirNameFull);
                // One recursive import of the whole folder, after every file in it has been
                // written.
                AssetDatabase.ImportAsset(dirName, ImportAssetOptions.ImportRecursive);
            }

            foreach (Action postProcessAction in postProcessActions) postProcessAction();
            // Only the resource list is cleared here; post-process actions stay registered.
            resources.Clear();
        }

        /// <summary>
        /// One file to write: its path, its bytes, and whether the path is absolute. The
        /// two-argument constructor leaves it false, so the path is imported as written.
        /// </summary>
        public class SavingResource
        {
            public readonly string path;
            public readonly byte[] content;
            public readonly bool IsPathAbsolute;

            public SavingResource(string path, byte[] content)
            {
                this.path = path;
                this.content = content;
            }

            public SavingResource(string path, byte[] content, bool isPathAbsolute)
            {
                this.path = path;
                this.content = content;
                IsPathAbsolute = isPathAbsolute;
            }

            public override string ToString()
            {
                return path;
            }
        }
    }
}
