/*
 * Finds where the main database file lives on the Plastic SCM server and which changeset,
 * repository, server and branch the workspace is on. It also records whether the local file has
 * changes and which database files sit in that server folder at that changeset.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPlasticSCMStateDb0 : BGPlasticSCMStateDbA
    {
        public string ServerPath;
        public int ChangeSet;
        public string Repo;
        public string Server;
        public string Branch;
        public bool Changed;

        public BGPlasticSCMStateDb0(BGPlasticSCMState state) : base(state)
        {
        }

        public override void Reset()
        {
            base.Reset();
            ServerPath = null;
            ChangeSet = -1;
            Repo = null;
            Server = null;
            Branch = null;
            Changed = false;
        }

        /// <summary>
        /// Needs Db1's Folder, since the local file path is built from it. Each missing item throws
        /// a BGPlasticSCMException, which ends the whole run.
        /// </summary>
        public override void Update()
        {
            Dictionary<string, string> dictionary =
                state.Cli.ExecuteWithDictionaryResult("cm fileinfo \"" + state.DB1State.LocalDbFilePath + "\" --fields=" +
                                       BGPlasticSCMConstants.ServerPath);


            BGPlasticSCMException.Throw(!dictionary.ContainsKey(BGPlasticSCMConstants.ServerPath), "It looks like the main database file (" + BGPlasticSCMConstants.MainDbFileName +
                                                              ") is not under Plastic SCM");

            ServerPath = GetFolder(dictionary.Get(BGPlasticSCMConstants.ServerPath));

            List<string> strings = state.Cli.ExecuteWithListResult("cm status \"" + state.DB1State.LocalDbFilePath + "\" --machinereadable");
            // Only the second line of the machine-readable status is read. A status there starting
            // with CH marks the local file as changed.
            if (strings.Count > 1 && strings[1].StartsWith("CH"))
            {
                Changed = true;
            }

            List<string> tokens = state.Cli.ExecuteWithTokensResult("cm status --machinereadable --header --fieldseparator=" +
                                                 BGPlasticSCMCliHelper.SeparatorSymbol,4);
            // The header tokens are read by position: changeset at index 1, repository at 2 and
            // server at 3.
            string str = tokens[1];
            BGPlasticSCMException.Throw(!int.TryParse(str, out ChangeSet),
                "Unable to parse changeset number as int, changeset=" + str);


            Repo = tokens[2];
            Server = tokens[3];
            Branch = GetBranchByCs(state.Cli, ChangeSet);

            // Lists names under the file's server folder at this exact changeset. FilterDbFiles
            // then cuts the list down to database files in place.
            List<string> files = state.Cli.ExecuteWithListResult("cm ls \"" + ServerPath + string.Format("\" --tree={0}@{1}@{2}", ChangeSet, Repo, Server) + " --format={name}");
            bool exists = FilterDbFiles(files);

            BGPlasticSCMException.Throw(!exists, "Main database file " +
                                         BGPlasticSCMConstants.MainDbFileName +
                                         " can not be found on the server at changeset=" +
                                         ChangeSet);

            Files = files;
        }
    }
}
