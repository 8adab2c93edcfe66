/*
 * Prepares db #2 from a label. It finds the label's changeset with a single-quoted cm find query
 * and then gets the branch for it. The server path and file list follow in the same way as for a
 * custom changeset.
 */
namespace BansheeGz.BGDatabase.Editor {
    public class BGPlasticSCMStateProcessorLabel : BGPlasticSCMStateProcessorA {
        public BGPlasticSCMStateProcessorLabel(BGPlasticSCMStateDb2 state2) : base(state2) {
        }

        public override void Process() {
            BGPlasticSCMException.Throw(string.IsNullOrEmpty(state2.CustomLabel), "Provided custom label is null");
            // Quotes are refused because the label is placed inside a single-quoted cm find query.
            BGPlasticSCMException.Throw(state2.CustomLabel.IndexOfAny(new[] { '\'', '"' }) >= 0, "Provided custom label contains invalid characters: " + state2.CustomLabel);
            string cs0 = state.Cli.ExecuteWithStringResult("cm find label where name='" + state2.CustomLabel + "' --nototal --format={changeset}");
            // No output means no label of that name was found. Output with several lines or
            // non-numeric text fails the int parse on the next check.
            BGPlasticSCMException.Throw(string.IsNullOrEmpty(cs0), "Can not find the changeset for label=" + state2.CustomLabel);
            BGPlasticSCMException.Throw(!int.TryParse(cs0, out int changeset), "Can not parse change set number as int: " + cs0);

            state2.ChangeSet = changeset;

            //get branch for the cs
            state2.Branch = BGPlasticSCMStateDbA.GetBranchByCs(state.Cli, state2.ChangeSet);

            state2.ServerPath = state.DB2State.ServerPathOverride ? state.DB2State.CustomServerPath : state.DB0State.ServerPath;
            BGPlasticSCMStateProcessorSameBranch.SetFilesByCs(state.Cli, state2, state.DB0State.Repo, state.DB0State.Server);
        }
    }
}
