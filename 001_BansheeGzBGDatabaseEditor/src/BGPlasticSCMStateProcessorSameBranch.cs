/*
 * Fills in the second database location from the latest changeset of the workspace's branch. With
 * a custom server path, it only checks that the main database file exists there on that branch.
 * Otherwise it finds a server folder from the local file's head changeset, trying the workspace
 * folder first and then the paths changed in that changeset. Either way it then takes the branch
 * head, lists database files at RealServerPath and records the branch.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPlasticSCMStateProcessorSameBranch : BGPlasticSCMStateProcessorA
    {
        public BGPlasticSCMStateProcessorSameBranch(BGPlasticSCMStateDb2 state2) : base(state2)
        {
        }

        public override void Process()
        {
            if (state2.ServerPathOverride)
            {
                //we have a server path already
                string file = state2.CustomServerPath + "/" + BGPlasticSCMConstants.MainDbFileName;

                // The br:/ prefix plus Db0's branch names the branch rather than a changeset, so
                // the file is checked on the branch as it is now.
                string result = state.Cli.ExecuteWithStringResult("cm ls \"" + file + "\"  --tree=br:/" + state.DB0State.Branch + "@" +
                                                      state.DB0State.Repo + "@" +
                                                      state.DB0State.Server + "  --format={name}");

                // Passes only when the result equals the main database file name exactly. Anything
                // else, including null, fails.
                BGPlasticSCMException.Throw(!string.Equals(result,BGPlasticSCMConstants.MainDbFileName), "Main database file " +
                                             BGPlasticSCMConstants.MainDbFileName +
                                             " can not be found on the server for Db # 2 at server path " + file);
            }
            else
            {
                FindCsAndServerPath();
            }

            //now get HEAD for given branch
            UpdateByBranch(state.Cli,state2, state.DB0State.Branch, state.DB0State.Repo, state.DB0State.Server);
        }

        public static void UpdateByBranch(BGPlasticSCMCliHelper cli, BGPlasticSCMStateDb2 state2, string branch, string repo, string server)
        {
            int cs = GetLatestCsByBranch(cli, branch);
            BGPlasticSCMException.Throw(cs == -1, "Can not retrieve the latest change set number for " + branch + " branch");

            state2.ChangeSet = cs;
            // Reads RealServerPath, so ServerPath or the custom path must already be set before
            // this call.
            SetFilesByCs(cli, state2, repo, server);
            // The branch is read back from the changeset, in the unrooted form that GetBranchByCs
            // returns.
            state2.Branch = BGPlasticSCMStateDbA.GetBranchByCs(cli,state2.ChangeSet);
        }

        public static void SetFilesByCs(BGPlasticSCMCliHelper cli, BGPlasticSCMStateDb2 state2, string repo, string server)
        {
            List<string> files = GetFiles(cli,state2.RealServerPath, state2.ChangeSet, repo, server);
            bool exists = BGPlasticSCMStateDbA.FilterDbFiles(files);

            BGPlasticSCMException.Throw(!exists, "Main database file " +
                                         BGPlasticSCMConstants.MainDbFileName +
                                         " can not be found on the server for Db # 2 at changeset=" +
                                         state2.ChangeSet);
            state2.Files = files;
        }

        private void FindCsAndServerPath()
        {
            //first try to find it in the same folder
            Dictionary<string, string> dictionary =
                state.Cli.ExecuteWithDictionaryResult("cm fileinfo \"" + state.DB1State.LocalDbFilePath + "\" --fields=" +
                                       BGPlasticSCMConstants.RevisionHeadChangeset);

            BGPlasticSCMException.Throw(!dictionary.ContainsKey(BGPlasticSCMConstants.RevisionHeadChangeset),
                "It looks like the main database file (" + BGPlasticSCMConstants.MainDbFileName + ") is not under Plastic SCM");

            // The local file's head changeset is only used to locate the folder. Process later
            // swaps in the branch head.
            string changeSet = dictionary.Get(BGPlasticSCMConstants.RevisionHeadChangeset);

            BGPlasticSCMException.Throw(!int.TryParse(changeSet,out state2.ChangeSet),
                "Unable to parse changeset as int, changeset=" + changeSet);

            List<string> files = GetFiles(state.Cli, state.DB0State.ServerPath, state2.ChangeSet, state.DB0State.Repo, state.DB0State.Server);
            bool exists = BGPlasticSCMStateDbA.FilterDbFiles(files);

            // When the main file is listed under Db0's server folder, both databases share that
            // folder.
            if (exists)
            {
                state2.ServerPath = state.DB0State.ServerPath;
            }
            else
            {
                //get changeset itself
                List<string> strings = state.Cli.ExecuteWithListResult("cm log cs:" + changeSet + " --csformat=\"{items}\" --itemformat=\"{path}{newline}\"");

                string path = null;
                foreach (string s in strings)
                {
                    // Takes the first changed item ending in the main file name that has at least
                    // one folder character and a separator before it. For example, Assets\Db\
                    // followed by the name becomes Assets/Db/, then Assets/Db, then /Assets/Db. A
                    // path already starting with / is kept as it is.
                    if (s.EndsWith(BGPlasticSCMConstants.MainDbFileName) && s.Length > BGPlasticSCMConstants.MainDbFileName.Length + 1)
                    {
                        path = s.Substring(0, s.Length - BGPlasticSCMConstants.MainDbFileName.Length).Replace("\\", "/");

                        if (path.EndsWith("/"))
                        {
                            path = path.Substring(0, path.Length - 1);
                        }

                        if (path.StartsWith("/"))
                        {
                            break;
                        }

                        path = "/" + path;

                        break;
                    }
                }

                // With no matching item, exists stays false from the first listing and the check
                // below throws.
                if (path != null)
                {
                    //found it!
                    state2.ServerPath = path;
                    files = GetFiles(state.Cli, state2.ServerPath, state2.ChangeSet, state.DB0State.Repo, state.DB0State.Server);
                    exists = BGPlasticSCMStateDbA.FilterDbFiles(files);
                }
            }

            BGPlasticSCMException.Throw(!exists, "Main database file " +
                                         BGPlasticSCMConstants.MainDbFileName +
                                         " can not be found on the server for Db # 2 at changeset=" +
                                         state2.ChangeSet);
        }

        protected static List<string> GetFiles(BGPlasticSCMCliHelper cli, string serverPath, int changeSet, string repo, string server)
        {
            // Lists names only, at changeset@repo@server, so the tree is read as of that
            // changeset.
            List<string> strings = cli.ExecuteWithListResult("cm ls \"" + serverPath + string.Format("\" --tree={0}@{1}@{2}", changeSet, repo, server) + " --format={name}");
            return strings;
        }
    }
}
