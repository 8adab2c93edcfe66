/*
 * Shared base for the three database locations. Each location holds the owning state and a Files
 * list. The static helpers turn paths to forward slashes, find the project root, filter listings
 * down to database files and look up a changeset's branch.
 */
using System.Collections.Generic;
using System.IO;
using Application = UnityEngine.Application;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGPlasticSCMStateDbA
    {
        public readonly BGPlasticSCMState state;
        public List<string> Files;

        protected BGPlasticSCMStateDbA(BGPlasticSCMState state)
        {
            this.state = state;
        }

        public abstract void Update();

        public virtual void Reset()
        {
            Files = null;
        }

        public static string GetFolder(string file)
        {
            return Path.GetDirectoryName(file).Replace('\\', '/');
        }

        public static string Combine(string path1, string path2)
        {
            return Path.Combine(path1, path2).Replace('\\', '/');
        }


        /// <summary>
        /// Application.dataPath is the Assets folder, so its parent is the project folder.
        /// </summary>
        public static string ProjectRoot => Directory.GetParent(Application.dataPath).FullName;

        public static bool FilterDbFiles(List<string> files)
        {
            bool retVal = false;
            // Walks backwards so that RemoveAt does not shift items not yet visited. It keeps
            // going after the main file is found, so every non-database name is removed.
            for (int i = files.Count - 1; i >= 0; i--)
            {
                string file = files[i];
                if (!file.EndsWith(BGPlasticSCMConstants.DbFileExtension) || !file.StartsWith(BGPlasticSCMConstants.DbFilePrefix))
                {
                    files.RemoveAt(i);
                    continue;
                }

                //check if db is there
                if (!retVal && file.Equals(BGPlasticSCMConstants.MainDbFileName))
                {
                    retVal = true;
                    //no break
                }
            }

            return retVal;
        }

        public static string GetBranchByCs(BGPlasticSCMCliHelper cli, int changeSet)
        {
            string result =
                cli.ExecuteWithStringResult(string.Format("cm log cs:{0} --csformat={{branch}}", changeSet));

            // The branch comes back rooted, so /main/task becomes main/task.
            if (result.StartsWith("/"))
            {
                result = result.Substring(1, result.Length - 1);
            }

            return result;
        }
    }
}
