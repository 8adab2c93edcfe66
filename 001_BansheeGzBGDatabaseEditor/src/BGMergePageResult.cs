/*
 * The wizard's result page: it draws the merge table, reports when that table holds no changes,
 * and offers a single button back to the start page.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergePageResult : BGMergePageA
    {
        public BGMergeTable table;
        public override StateEnum Page
        {
            get { return StateEnum.ResultPage; }
        }

        public BGMergePageResult(BGMergeWizard wizard) : base(wizard)
        {
        }

        protected override WizardButton[] MyButtons()
        {
            return new[] { new WizardButton("<< EXIT", GoBack) };
        }

        protected override void MyGui()
        {
            //re-load
            if (wizard.ShowReloading()) return;

            if (table != null)
            {
                table.Gui();

                // The message is held back while the table is rebuilding, so an empty table
                // mid-rebuild is not reported as having no changes.
                if (table.Count == 0 && !table.Rebuilding)
                {
                    BGEditorUtility.HelpBox("No changes found", MessageType.Info);
                    GUILayout.FlexibleSpace();
                }
            }
        }

        private void GoBack()
        {
            if (!BGEditorUtility.Confirm("Do you want to go back?")) return;


            // Going back clears the reloading flag and drops the table, so this page draws no
            // table until one is assigned again.
            wizard.MoveTo(StateEnum.StartPage, () =>
            {
                wizard.IsReloading = false;
                table = null;
            }, false);
        }
    }
}
