/*
 * Shows the merge screen as three tabs (2Way, 3Way, Plastic SCM), whose panes and tab view are
 * created on the first Gui call. Until then Reset, To, From and OnReload return without effect, so
 * a saved tab is not restored before the first draw. To and From copy the selected tab index to
 * and from BGRepoGuiState.MergePage. OnReload resets every pane's wizard, passing true only to the
 * pane whose tab is selected.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeMasterPane : BGView, BGRepoGuiState.Statable
    {
        private BGTabbedViewCompact tabbedView;

        private BGMergePane way2Pane;
        private BGMerge3Pane way3Pane;
        private BGPlasticSCMPane plasticScmPane;

        private bool Initialized
        {
            get { return way2Pane != null && way3Pane != null && tabbedView != null; }
        }

        public override void Gui()
        {
            Init();
            //just another skin
            BGEditorUtility.UniformStyle(delegate
            {
                GUILayout.Space(2f);
                tabbedView.Gui();
            });
        }

        private void Init()
        {
            if (Initialized) return;

            way2Pane = new BGMergePane();
            way3Pane = new BGMerge3Pane();
            plasticScmPane = new BGPlasticSCMPane();
            // Tab index order here (0 = 2Way, 1 = 3Way, 2 = Plastic SCM) is the order OnReload
            // relies on.
            tabbedView = new BGTabbedViewCompact(new[] {"2Way", "3Way", "Plastic SCM"},new BGView[] {way2Pane, way3Pane, plasticScmPane}) {ExpandHeight = true};
        }

        public override void Reset()
        {
            if (!Initialized) return;
            // Only the two-way and three-way panes are reset here.
            way2Pane.Reset();
            way3Pane.Reset();
        }

        public void To(BGRepoGuiState state)
        {
            if (!Initialized) return;
            state.MergePage = tabbedView.SelectedTab;
        }

        public void From(BGRepoGuiState state)
        {
            if (!Initialized) return;
            tabbedView.SelectedTab = state.MergePage;
        }

        public void OnReload()
        {
            if (!Initialized) return;
            way2Pane.ResetWizard(tabbedView.SelectedTab==0);
            way3Pane.ResetWizard(tabbedView.SelectedTab==1);
            plasticScmPane.ResetWizard(tabbedView.SelectedTab==2);
        }

    }
}
