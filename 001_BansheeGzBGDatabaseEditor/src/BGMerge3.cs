/*
 * Runs the page flow of a three-way database merge wizard in the editor. The start page loads
 * databases #0, #1 and #2, validates them and runs BGMerger3. It then routes the result: priority
 * conflicts go first, then automatic changes, then ordinary conflicts, then the result page. Each
 * page hands data forward by setting a write-only property (Result or Conflicts) on the next page
 * before calling wizard.MoveTo. A page whose table is still null sends the wizard back to the
 * start. Applying priority conflicts or automatic changes runs the merge again over the same three
 * repos, because the applied edits change what the merger finds.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;
using ValueType = System.ValueType;
using Random = UnityEngine.Random;
using System.Linq;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Table for automatic changes
    /// </summary>
    public class BGMerge3PageAutoChanges : BGMerge3PageA
    {
        /// <summary>
        /// Both tables stay null until Result is set, and ResetPage clears them. MyGui treats null
        /// as "no merge has run" and returns to the start page.
        /// </summary>
        private BGMerge3AutoChangesTable autoChangesTable;
        private BGMerge3LocalChangesTable localChangesTable;
        /// <summary>
        /// The tab lambdas read the table fields at draw time, so the tabs always show the tables
        /// built from the latest Result.
        /// </summary>
        private readonly BGTabbedViewCompact tabbedView;


        public override StateEnum Page => StateEnum.AutoChangesPage;

        /// <summary>
        /// This property is write-only. It builds the first tab from value.changes and the second
        /// from value.localChanges.
        /// </summary>
        public BGMergeResult Result
        {
            set
            {
                autoChangesTable = new BGMerge3AutoChangesTable(value.changes);
                localChangesTable = new BGMerge3LocalChangesTable(value.localChanges);
            }
        }

        public BGMerge3PageAutoChanges(BGMerge3Wizard wizard) : base(wizard)
        {
            tabbedView = new BGTabbedViewCompact(new[] { "Auto changes (DB #2 -> DB #1)", "Local changes (DB #1 -> DB #2)" }
                , new BGView[] { new BGView.DefaultView(() => autoChangesTable.Gui()), new BGView.DefaultView(() => localChangesTable.Gui()) })
            { ExpandHeight = true };

        }

        protected override WizardButton[] MyButtons()
        {
            return new[]
            {
                new WizardButton("<< EXIT", () => wizard.MoveTo(StateEnum.StartPage)),
                new WizardButton("APPLY CHANGES >>", ()=>BGEditorUtility.CatchException(()=>
                {
                    //existing changes
                    var changes = autoChangesTable.Changes;

                    //result of merging
                    BGMergeResult result = null;

                    // Runs up to three rounds. Each round applies every pending change, merges
                    // again and takes the new change list. Example: 5 changes leave 2 after the
                    // first merge and 0 after the second, so the loop stops after two rounds. If
                    // the list is empty from the start, no round runs and result stays null.
                    for (var i = 0; i < 3 && changes.Count > 0; i++)
                    {
                        foreach (var model in changes) model.Apply();

                        result = new BGMerger3(wizard.PageStart.Repo0, wizard.PageStart.Repo1, wizard.PageStart.Repo2)
                            .Merge();

                        changes = result.changes;
                    }

                    // If changes are still left after three rounds, the table is refilled with
                    // them and nothing is marked dirty or navigated.
                    if (BGEditorUtility.ShowInfo(changes.Count > 0,
                        "Unexpected error occured: can not apply all the changes automatically! Remaining changes are shown in the table"))
                    {
                        autoChangesTable.Changes = changes;
                        return;
                    }

                    //Save after changes applied
                    BGEditorUtility.FireAnyChangeAndMarkDirtyKeysAndIndexes(BGRepo.I);

                    //check is there are any other conflicts
                    var conflicts = result?.conflicts;
                    // A null result (no round ran) is treated the same as a merge with no
                    // conflicts, and the wizard goes straight to the result page.
                    if (conflicts == null || conflicts.Count == 0)
                    {
                        wizard.MoveTo(StateEnum.ResultPage);
                        return;
                    }

                    //upate model
                    wizard.PageConflicts.Conflicts = result.conflicts;

                    //move next
                    wizard.MoveTo(StateEnum.ConflictsPage);

                }))
            };
        }

        protected override void MyGui()
        {
            // The reloading check comes first. A null table means this page was reached without a
            // merge, for example after ResetPage.
            if (wizard.ShowReloading()) return;
            if (autoChangesTable == null)
            {
                wizard.MoveTo(StateEnum.StartPage, null, true);
                return;
            }
            tabbedView.Gui();
        }

        public override void ResetPage()
        {
            autoChangesTable = null;
            localChangesTable = null;
        }
    }

    /// <summary>
    /// Conflicts
    /// </summary>
    public class BGMerge3PageConflicts : BGMerge3PageA
    {
        private BGMerge3ConflictsTable conflictsTable;

        public override StateEnum Page => StateEnum.ConflictsPage;

        public List<BGMergeConflictA> Conflicts
        {
            set { conflictsTable = GetConflictTable(value); }
        }

        public BGMerge3PageConflicts(BGMerge3Wizard wizard) : base(wizard)
        {
        }

        protected override WizardButton[] MyButtons()
        {
            return new[]
            {
                new WizardButton("<< EXIT", () =>
                {
                    // The user is asked to confirm because automatic changes may already have been
                    // applied to the loaded database before this page.
                    if (!BGEditorUtility.Confirm(
                        "Are you sure you want to exit wizard? Some changes may be applied already, reload database to revert them")
                    ) return;
                    wizard.MoveTo(StateEnum.StartPage);
                }),
                new WizardButton("APPLY >>", ()=>
                {
                    // Nothing is applied until every conflict in the table is resolved.
                    if (BGEditorUtility.ShowInfo(!conflictsTable.AllResolved
                        , "Resolve all conflicts to proceed")) return;

                    // Marks the repo changed before applying the resolutions. When CatchException
                    // returns true, the wizard stays on this page.
                    if (BGEditorUtility.CatchException(()=>
                        {
                            BGEditorUtility.FireAnyChangeAndMarkDirtyKeysAndIndexes(BGRepo.I);
                            foreach (var model in conflictsTable.Models) model.Apply();

                        })) return;

                    wizard.MoveTo(StateEnum.ResultPage);
                })
            };
        }

        protected override void MyGui()
        {
            if (wizard.ShowReloading()) return;
            if (conflictsTable == null)
            {
                wizard.MoveTo(StateEnum.StartPage, null, true);
                return;
            }
            conflictsTable.Gui();
        }

        /// <summary>
        /// Shared by both conflict pages. The height follows the repo window: its height minus 80
        /// and minus two minimum row heights. For example, a 600 px window with MinRowHeight 20
        /// gives 480. BGRepoWindow.Instance must exist whenever the provider is called.
        /// </summary>
        public static BGMerge3ConflictsTable GetConflictTable(List<BGMergeConflictA> models)
        {
            return new BGMerge3ConflictsTable(models, false)
            { HeightProvider = () => (int)(BGRepoWindow.Instance.position.height - 80 - BGEditorUtility.MinRowHeight * 2) };
        }

        public override void ResetPage()
        {
            conflictsTable = null;
        }
    }

    /// <summary>
    /// Priority conflicts
    /// </summary>
    public class BGMerge3PagePriorityConflicts : BGMerge3PageA
    {
        private BGMerge3ConflictsTable conflictsTable;

        public override StateEnum Page => StateEnum.PriorityConflictsPage;

        public BGMergeResult Result
        {
            set
            {
                // The table is renamed so this page can be told apart from the ordinary conflicts
                // page, which builds its table the same way.
                conflictsTable = BGMerge3PageConflicts.GetConflictTable(value.priorityConflicts);
                conflictsTable.name = "Priority conflicts";
            }
        }

        public BGMerge3PagePriorityConflicts(BGMerge3Wizard wizard) : base(wizard)
        {
        }

        protected override WizardButton[] MyButtons()
        {
            return new[]
            {
                new WizardButton("<< EXIT", () => wizard.MoveTo(StateEnum.StartPage)),
                new WizardButton("APPLY >>", ()=>
                {
                    if (BGEditorUtility.ShowInfo(!conflictsTable.AllResolved
                        , "Resolve all conflicts to proceed")) return;

                    // After applying, the merge runs again and the result goes through
                    // PageStart.Move. Move does not check priorityConflicts, so this page is not
                    // shown a second time in the same run.
                    if (BGEditorUtility.CatchException(()=>
                    {
                        BGEditorUtility.FireAnyChangeAndMarkDirtyKeysAndIndexes(BGRepo.I);
                        foreach (var model in conflictsTable.Models) model.Apply();

                    })) return;

                    //let the next merger work, use preprocessed values
                    wizard.PageStart.Move(new BGMerger3(wizard.PageStart.Repo0, wizard.PageStart.Repo1, wizard.PageStart.Repo2).Merge());
                    
                })
            };
        }

        protected override void MyGui()
        {
            if (wizard.ShowReloading()) return;
            if (conflictsTable == null)
            {
                wizard.MoveTo(StateEnum.StartPage, null, true);
                return;
            }
            conflictsTable.Gui();
        }

    }

    /// <summary>
    /// Result
    /// </summary>
    public class BGMerge3PageResult : BGMerge3PageA
    {
        public override StateEnum Page => StateEnum.ResultPage;

        public BGMerge3PageResult(BGMerge3Wizard wizard) : base(wizard){}

        protected override WizardButton[] MyButtons()
        {
            return new[]
            {
                new WizardButton("<< TO START", () => wizard.MoveTo(StateEnum.StartPage))
            };
        }

        protected override void MyGui()
        {
            // This page only shows a message. The merged data stays unsaved in the loaded database
            // until the user saves or reloads.
            BGEditorUtility.HelpBox("Finished ok! Review the changes under 'Database' tab, press on 'Save Repo' to confirm or 'Reload' to revert", MessageType.Info);
            GUILayout.FlexibleSpace();
        }
    }

    /// <summary>
    /// Start
    /// </summary>
    public class BGMerge3PageStart : BGMerge3PageA
    {
        //repos
        protected readonly BGMergeDbProvider repoProvider1;
        /// <summary>
        /// #1 uses the default role, and #2 and #0 use the three-way merge roles. Their order here
        /// does not affect the order they are drawn in.
        /// </summary>
        protected readonly BGMergeDbProvider repoProvider2;
        protected readonly BGMergeDbProvider repoProvider0;
        public override StateEnum Page => StateEnum.StartPage;

        /// <summary>
        /// These read the providers' current repos. StartMerging loads them through EnsureRepo
        /// instead, so the merge always has them created.
        /// </summary>
        public BGRepo Repo0 => repoProvider0.Repo;
        public BGRepo Repo1 => repoProvider1.Repo;
        public BGRepo Repo2 => repoProvider2.Repo;

        public BGMerge3PageStart(BGMerge3Wizard wizard) : base(wizard)
        {
            repoProvider1 = new BGMergeDbProvider("#1", BGMergeDbProvider.RoleEnum.Default , true);
            repoProvider2 = new BGMergeDbProvider("#2", BGMergeDbProvider.RoleEnum.Merge3Db2, true);
            repoProvider0 = new BGMergeDbProvider("#0", BGMergeDbProvider.RoleEnum.Merge3Db0, true);
        }

        protected override WizardButton[] MyButtons()
        {
            return new[]{new WizardButton("START MERGING >>", StartMerging)};
        }

        /// <summary>
        /// All checks run inside CatchException, so any Throw aborts the start without merging. A
        /// declined confirmation returns just as quietly. Order: reset pages, check play mode and
        /// unsaved changes, load the three repos, compare the paths of #2 and #0, confirm empty
        /// repos, confirm pairs with no common tables, run CheckError, then merge.
        /// </summary>
        protected virtual void StartMerging()
        {
            BGEditorUtility.CatchException(() =>
            {
                // The pages are reset before any check, so tables from an earlier run are not
                // shown even if this start fails.
                wizard.PageAutoChanges.ResetPage();
                wizard.PageConflicts.ResetPage();
                BGEditorUtility.Throw(Application.isPlaying, "Exit playmode before merging");

                BGEditorUtility.Throw(BGRepoWindow.Instance.RepoChanged,
                    "Please, save or revert database changes before merging");

                //needs the latest repo, ensure repo is created
                var repo0 = GetRepo(repoProvider0);
                var repo1 = GetRepo(repoProvider1);
                var repo2 = GetRepo(repoProvider2);

                BGEditorUtility.Throw(repo0 == null, "Can not load repo #0");
                BGEditorUtility.Throw(repo1 == null, "Can not load repo #1");
                BGEditorUtility.Throw(repo2 == null, "Can not load repo #2");

                //should not use the same path
                BGEditorUtility.Throw(repoProvider2.ArePathsEqual(repoProvider0), "Database #2 and #0 use the same path");

                // An empty repo is allowed only if the user confirms it.
                if (repo0.CountMeta == 0 && !BGEditorUtility.Confirm("Database #0 is empty. Do you want to continue?"))
                    return;
                if (repo1.CountMeta == 0 && !BGEditorUtility.Confirm("Database #1 is empty. Do you want to continue?"))
                    return;
                if (repo2.CountMeta == 0 && !BGEditorUtility.Confirm("Database #2 is empty. Do you want to continue?"))
                    return;

                //possible repos we've selected are not related
                if (repo0.CountMeta != 0 && repo1.CountMeta != 0 && CommonTablesCount(repo0, repo1) == 0 &&
                    !BGEditorUtility.Confirm(
                        "Database #0 and Database#1 have no common tables. Do you want to continue?")) return;
                // The common-table check runs only for pairs where both repos are non-empty, so a
                // repo the user has already confirmed as empty is not asked about again.
                if (repo0.CountMeta != 0 && repo2.CountMeta != 0 && CommonTablesCount(repo0, repo2) == 0 &&
                    !BGEditorUtility.Confirm(
                        "Database #0 and Database#2 have no common tables. Do you want to continue?")) return;
                if (repo1.CountMeta != 0 && repo2.CountMeta != 0 && CommonTablesCount(repo1, repo2) == 0 &&
                    !BGEditorUtility.Confirm(
                        "Database #1 and Database#2 have no common tables. Do you want to continue?")) return;

                //we know it exists already
                BGMergePageStart.CheckError(repoProvider1.Repo, repoProvider2.Repo);

                //merge to repos
                var result = new BGMerger3(repo0, repo1, repo2).Merge();

                // Priority conflicts take precedence. Changes and ordinary conflicts are handled
                // only after that page applies its resolutions and merges again.
                if (result.priorityConflicts.Count > 0)
                {
                    wizard.PagePriorityConflicts.Result = result;
                    wizard.MoveTo(StateEnum.PriorityConflictsPage);
                    return;
                }

                Move(result);

            });
        }

        /// <summary>
        /// Routes with this precedence: automatic changes, then conflicts, then the result page. If
        /// there are changes, any conflicts reach their page later, through the merge that runs
        /// after the changes are applied.
        /// </summary>
        public void Move(BGMergeResult result)
        {
            //pass changes and conflicts to pages
            if (result.changes.Count > 0)
            {
                wizard.PageAutoChanges.Result = result;
                wizard.MoveTo(StateEnum.AutoChangesPage);
            }
            else if (result.conflicts.Count > 0)
            {
                wizard.PageConflicts.Conflicts = result.conflicts;
                wizard.MoveTo(StateEnum.ConflictsPage);
            }
            else wizard.MoveTo(StateEnum.ResultPage);
        }

        protected override void MyGui()
        {
            // Nothing can be set up until the default database is loaded.
            if (!BGRepo.Ok)
            {
                GUILayout.Label("Default database is not loaded!", BGStyle.Attention, GUILayout.Width(150));
                return;
            }

            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Vertical(() =>
                {
                    repoProvider1.Gui();
                    repoProvider2.Gui();
                    // The providers are drawn in the order #1, #2, #0.
                    repoProvider0.Gui();

                });

                GUILayout.Space(4);
                if (GUILayout.Button("Help", BGStyle.Button, GUILayout.Width(60), GUILayout.Height(60)))
                {
                    Application.OpenURL("www.vendor.example/BGDatabase/MergeTool#3way");
                }
                GUILayout.Space(4);
            });

            BGEditorUtility.HelpBox("Setup databases #0 and #2 and press 'START MERGING >>' button below to start merging process" + Environment.NewLine +
                                    "Two requirements must be fulfilled:" + Environment.NewLine +
                                    "1) Database #1 and Database #2 both should originate from Database #0" + Environment.NewLine +
                                    "2) Database #1 should be a first level child of Database #0", MessageType.Info);
        }

        private static BGRepo GetRepo(BGMergeDbProvider dbProvider)
        {
            return dbProvider.EnsureRepo();
        }

        /// <summary>
        /// Counts the tables of repo1 whose Id also exists in repo2, so tables match by Id, not by
        /// name. Example: repo1 has A, B, C and repo2 holds the same B and C plus D, which gives 2.
        /// </summary>
        private static int CommonTablesCount(BGRepo repo1, BGRepo repo2)
        {
            var result = 0;
            repo1.ForEachMeta(meta1 =>
            {
                if (repo2.HasMeta(meta1.Id)) result++;
            });

            return result;
        }
    }

    /// <summary>
    /// Pages of this wizards
    /// </summary>
    public class BGMerge3Wizard : BGMergeWizard<BGMerge3PageA.StateEnum>
    {
        /// <summary>
        /// Pages find each other through these typed references, for example
        /// wizard.PageConflicts.Conflicts = ...
        /// </summary>
        public BGMerge3PageStart PageStart;
        public BGMerge3PagePriorityConflicts PagePriorityConflicts;
        public BGMerge3PageAutoChanges PageAutoChanges;
        public BGMerge3PageConflicts PageConflicts;
        public BGMerge3PageResult PageResult;

        public BGMerge3Wizard(EditorWindow window) : base(window)
        {
            PageStart = new BGMerge3PageStart(this);
            PagePriorityConflicts = new BGMerge3PagePriorityConflicts(this);
            PageAutoChanges = new BGMerge3PageAutoChanges(this);
            PageConflicts = new BGMerge3PageConflicts(this);
            PageResult = new BGMerge3PageResult(this);
        }

        /// <summary>
        /// After the base class replaces the page, the matching typed field is updated so
        /// cross-page calls reach the new page. A page of the wrong class throws
        /// InvalidCastException, and an unknown state throws ArgumentOutOfRangeException.
        /// </summary>
        public override void ReplacePage(BGMerge3PageA.StateEnum t, BGMergeWizardPage page)
        {
            base.ReplacePage(t, page);
            switch (t)
            {
                case BGMerge3PageA.StateEnum.StartPage:
                    PageStart = (BGMerge3PageStart) page;
                    break;
                case BGMerge3PageA.StateEnum.PriorityConflictsPage:
                    PagePriorityConflicts = (BGMerge3PagePriorityConflicts) page;
                    break;
                case BGMerge3PageA.StateEnum.AutoChangesPage:
                    PageAutoChanges = (BGMerge3PageAutoChanges) page;
                    break;
                case BGMerge3PageA.StateEnum.ConflictsPage:
                    PageConflicts = (BGMerge3PageConflicts) page;
                    break;
                case BGMerge3PageA.StateEnum.ResultPage:
                    PageResult = (BGMerge3PageResult) page;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(t), t, null);
            }
        }
    }
}
