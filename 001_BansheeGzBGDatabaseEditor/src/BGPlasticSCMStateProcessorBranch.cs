/*
 * Prepares db #2 from a custom branch. It requires a branch and a server path, takes the path from
 * the override or from db #0, and passes the branch with db #0's repo and server to
 * UpdateByBranch.
 */
namespace BansheeGz.BGDatabase.Editor {
    public class BGPlasticSCMStateProcessorBranch : BGPlasticSCMStateProcessorA {
        public BGPlasticSCMStateProcessorBranch(BGPlasticSCMStateDb2 state2) : base(state2) {
        }

        public override void Process() {
            BGPlasticSCMException.Throw(string.IsNullOrEmpty(state2.CustomBranch), "Provided custom branch is null");
            // The server-path check follows this assignment, so an empty override, or an empty db
            // #0 path, fails here.
            state2.ServerPath = state.DB2State.ServerPathOverride ? state.DB2State.CustomServerPath : state.DB0State.ServerPath;
            BGPlasticSCMException.Throw(string.IsNullOrEmpty(state2.ServerPath), "Server path is null");
            BGPlasticSCMStateProcessorSameBranch.UpdateByBranch(state.Cli, state2, state2.CustomBranch, state.DB0State.Repo, state.DB0State.Server);
        }
    }
}
