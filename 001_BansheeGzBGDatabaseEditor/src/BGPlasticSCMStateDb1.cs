/*
 * Finds the local database folder from the default repo asset and lists the database file names in
 * it, on the main thread. Its path helpers turn that folder into the absolute paths the other
 * locations use.
 */
using System.Collections.Generic;
using System.IO;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPlasticSCMStateDb1 : BGPlasticSCMStateDbA
    {
        public string Folder;


        public BGPlasticSCMStateDb1(BGPlasticSCMState state) : base(state)
        {
        }

        public override void Reset()
        {
            base.Reset();
            Folder = null;
        }

        /// <summary>
        /// Folder and Files stay null when no default repo asset id is set or no asset path comes
        /// back. The worker thread then reports that the local DB path can not be found.
        /// </summary>
        public void UpdateOnMainThread()
        {
            //we can not call unity - related stuff from the thread, so - just do it in first approximation
            if (BGRepo.DefaultRepoAssetId != 0)
            {
                string defaultRepoPath = UnityEditor.AssetDatabase.GetAssetPath(BGRepo.DefaultRepoAssetId);
                if (defaultRepoPath != null)
                {
                    Folder = GetFolder(defaultRepoPath);
                    string[] paths = Directory.GetFiles(Folder, BGPlasticSCMConstants.DbFilePrefix + "*" +
                                                                BGPlasticSCMConstants.DbFileExtension, SearchOption.TopDirectoryOnly);

                    Files = new List<string>();
                    foreach (string path in paths)
                    {
                        Files.Add(Path.GetFileName(path));
                    }
                }
            }
        }

        public override void Update()
        {
            //nothing to do, everything in first step
        }

        public string LocalDbFilePath => GetLocalFilePath(BGPlasticSCMConstants.MainDbFileName);

        public string GetLocalFilePath(string fileName)
        {
            // Folder is joined under ProjectRoot. A null Folder would make Path.Combine throw,
            // which the worker avoids by checking Folder before Db0 runs.
            return Path.Combine(Path.Combine(ProjectRoot, Folder),fileName);
        }
    }
}
