/*
 * Shows the merge wizard for the repo window as a view and forwards drawing to it. Resetting
 * clears the wizard's chosen result table, either at once or through MoveTo back to the start page
 * with IsReloading set.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergePane : BGView
    {
        private readonly BGMergeWizard wizard;

        public BGMergePane()
        {
            wizard = new BGMergeWizard(BGRepoWindow.Instance);
        }

        public override void Gui()
        {
            wizard.Gui();
        }

        public override void Reset()
        {
        }

        public void ResetWizard(bool showAnimation)
        {
            if (showAnimation)
            {
                wizard.IsReloading = true;
                wizard.MoveTo(BGMergePageA.StateEnum.StartPage, ResetWizard, false);
                return;
            }

            ResetWizard();
        }

        private void ResetWizard()
        {
            wizard.IsReloading = false;
            wizard.PageResult.table = null;
        }
    }
}
