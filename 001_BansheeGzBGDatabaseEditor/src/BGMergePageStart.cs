/*
 * First page of the two-database merge wizard, drawing providers for repo #1 and repo #2 and a
 * MERGE button. Pressing the button checks the editor state, loads both repos, runs the custom
 * merger checks and builds a BGMergeTable on the result page. It then requests the table's update
 * and moves the wizard to the result page. Any exception thrown along the way goes to
 * CatchException, and the wizard stays on this page.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergePageStart : BGMergePageA
    {
        private readonly BGMergeDbProvider repoProvider1;
        private readonly BGMergeDbProvider repoProvider2;

        public override StateEnum Page
        {
            get { return StateEnum.StartPage; }
        }

        public BGMergePageStart(BGMergeWizard wizard) : base(wizard)
        {
            repoProvider1 = new BGMergeDbProvider("#1", BGMergeDbProvider.RoleEnum.Default, true);
            repoProvider2 = new BGMergeDbProvider("#2", BGMergeDbProvider.RoleEnum.Merge2Db2, true);
        }

        protected override WizardButton[] MyButtons()
        {
            return new[]
            {
                new WizardButton("MERGE >>", StartPage2ResultPage)
            };
        }

        protected override void MyGui()
        {
            repoProvider1.Gui();
            repoProvider2.Gui();

            BGEditorUtility.HelpBox("Setup 2nd database and press on 'Merge' button below to start merging", MessageType.Info);
        }

        private void StartPage2ResultPage()
        {
            BGEditorUtility.CatchException(() =>
            {
                // Merging is refused in play mode or while the open database has unsaved changes.
                BGEditorUtility.Throw(Application.isPlaying, "Exit playmode before merging");
                BGEditorUtility.Throw(BGRepoWindow.Instance.RepoChanged, "Please, save or revert database changes before merging");

                // Both repos must be loaded before CheckError and the table read them.
                repoProvider1.EnsureRepo();
                repoProvider2.EnsureRepo();
                CheckError(repoProvider1.Repo, repoProvider2.Repo);
                
                // The table gets lambdas, so it reads each provider's current Repo whenever it
                // uses them instead of a fixed reference.
                wizard.PageResult.table = new BGMergeTable(() => repoProvider1.Repo, () => repoProvider2.Repo);
                wizard.PageResult.table.RequestUpdate();

                wizard.MoveTo(StateEnum.ResultPage);
            });
        }

        /// <summary>
        /// Runs Check on every registered custom merger with both repos; with no custom mergers,
        /// nothing is checked. Any failure is rethrown as a new exception that keeps only the
        /// message, with an "Unresolvable conflict: " prefix, so the inner exception and its stack
        /// trace are dropped.
        /// </summary>
        public static void CheckError(BGRepo repo1, BGRepo repo2)
        {
            try
            {
                foreach (var merger in BGMerger.CustomMergers)
                    merger.Check(new BGCustomMergerProcessContext {repo1 = repo1, repo2 = repo2});
            }
            catch (Exception e)
            {
                throw new Exception("Unresolvable conflict: " + e.Message);
            }
        }
    }
}
