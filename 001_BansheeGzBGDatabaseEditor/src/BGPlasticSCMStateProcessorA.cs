/*
 * Base for the db #2 state processors used when the server spec is given as a single branch,
 * changeset or label. Each one fills the shared db #2 state in Process. The helpers here look up a
 * branch's latest changeset by querying cm with the branch's last path segment.
 */
namespace BansheeGz.BGDatabase.Editor {
    //processors that are used in case only one element (branch/cs/label) is used to prepare Db#2 state
    public abstract class BGPlasticSCMStateProcessorA {
        protected readonly BGPlasticSCMStateDb2 state2;
        public abstract void Process();
        protected readonly BGPlasticSCMState state;
        protected BGPlasticSCMStateProcessorA(BGPlasticSCMStateDb2 state2) {
            this.state2 = state2;
            this.state = state2.state;
        }

        /// <summary>
        /// Returns -1 when the name contains a quote or the cm output is not a single integer. The
        /// helper strips one trailing newline, so a one-line answer like "125" parses.
        /// </summary>
        protected static int GetLatestCsByBranch(BGPlasticSCMCliHelper cli, string branch) {

            string branchName = GetBranchName(branch);
            // The name is embedded in a single-quoted cm find query, so quote characters are
            // refused instead of breaking the query.
            if (branchName.IndexOfAny(new[] { '\'', '"' }) >= 0) return -1;
            string latesteCs = cli.ExecuteWithStringResult("cm find branch where name='" + branchName + "' --nototal --format={changeset}");
            if (!int.TryParse(latesteCs, out int cs))
                return -1;

            return cs;
        }

        /// <summary>
        /// Returns the part after the last '/', or the whole string if there is none. For example,
        /// "/main/task" gives "task".
        /// </summary>
        protected static string GetBranchName(string fullBranchName) {
            int lastIndexOf = fullBranchName.LastIndexOf('/');
            return lastIndexOf == -1 ? fullBranchName : fullBranchName.Substring(lastIndexOf + 1, fullBranchName.Length - lastIndexOf - 1);
        }
    }
}
