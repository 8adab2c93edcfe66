/*
 * Prepares db #2 from a user-entered changeset. The number must parse and must be confirmed by `cm
 * log`. The branch is then looked up from the changeset and the server path taken from the
 * override or db #0, before the file list is filled for that changeset with db #0's repo and
 * server.
 */
namespace BansheeGz.BGDatabase.Editor {
    public class BGPlasticSCMStateProcessorCs : BGPlasticSCMStateProcessorA {
        public BGPlasticSCMStateProcessorCs(BGPlasticSCMStateDb2 state2) : base(state2) {
        }

        public override void Process() {
            //process custom changeset
            BGPlasticSCMException.Throw(string.IsNullOrEmpty(state2.CustomChangeSet), "Provided custom change set number is null");

            //changeset should be a number
            BGPlasticSCMException.Throw(!int.TryParse(state2.CustomChangeSet, out int desiredCs), "Can not parse provided change set number as int, change set=" + state2.CustomChangeSet);

            //changeset should exist
            string foundCs = state.Cli.ExecuteWithStringResult($"cm log cs:{desiredCs} --csformat={{changesetid}}");
            // `cm log` is asked to print only the changeset id. The trimmed output must equal the
            // number exactly; for 125 it must be "125", so any error text fails the check.
            BGPlasticSCMException.Throw(foundCs != desiredCs.ToString(), "It looks like provided changeset does not exists, error=" + foundCs);
            state2.ChangeSet = desiredCs;

            //get branch for the cs
            state2.Branch = BGPlasticSCMStateDbA.GetBranchByCs(state.Cli, state2.ChangeSet);

            state2.ServerPath = state.DB2State.ServerPathOverride ? state.DB2State.CustomServerPath : state.DB0State.ServerPath;
            BGPlasticSCMStateProcessorSameBranch.SetFilesByCs(state.Cli, state2, state.DB0State.Repo, state.DB0State.Server);
        }
    }
}
