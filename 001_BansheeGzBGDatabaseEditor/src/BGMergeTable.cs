/*
 * Top-level list of differences between two repositories that are supplied through callbacks. A
 * rebuild is requested at construction and runs on the next Gui call or Valid read. The merge
 * itself runs in a delayed callback, and its result list becomes the table's provider. Each row's
 * Apply applies one model to the first repository, fires change notifications and rebuilds the
 * list.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeTable : BGMergeTableA
    {
        private readonly Func<BGRepo> repo1Provider;
        private readonly Func<BGRepo> repo2Provider;
        /// <summary>
        /// Set by RequestUpdate and cleared by Rebuild. Gui and Valid check it, so requested
        /// updates run on the next draw.
        /// </summary>
        private bool updateRequested;

        public bool Rebuilding => rebuilding;

        public int Count => list?.Count ?? 0;

        private bool showChangedOrder;

        private readonly GUIContent showChangedOrderContent;

        public bool Valid
        {
            get
            {
                // Rebuild clears updateRequested before it reads Valid, so this does not recurse.
                if (updateRequested)
                {
                    Rebuild();
                }

                // The result only says whether both providers currently return a repository.
                return repo1Provider() != null && repo2Provider() != null;
            }
        }

        private bool rebuilding;

        public BGMergeTable(Func<BGRepo> repo1Provider, Func<BGRepo> repo2Provider) : base("List of changes")
        {
            this.repo1Provider = repo1Provider;
            this.repo2Provider = repo2Provider;
            AddColumns();
            RequestUpdate();
            showChangedOrderContent = new GUIContent("Show changes in ordering",
                "Search for changes in physical order of Metas, Fields and Entities");
            OnReturn = Rebuild;
        }

        protected override void AdditionalHeader()
        {
            // While customGui is set, the ordering toggle row is not drawn.
            if (customGui != null)
            {
                return;
            }

            BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)}, () =>
            {
                // Show changed order toggle
                BGEditorUtility.Toggle(showChangedOrderContent, showChangedOrder, b =>
                {
                    showChangedOrder = b;
                    // Toggling re-runs the comparison, because BGMerger receives the flag only
                    // when it is constructed.
                    Rebuild();
                }, GUILayout.Width(140));

                GUILayout.FlexibleSpace();
            });
        }

        public void RequestUpdate()
        {
            updateRequested = true;
        }

        private void Rebuild()
        {
            updateRequested = false;

            // Clearing customGui also brings back the toggle header.
            customGui = null;

            // clear prev data 
            list?.Clear();

            if (!Valid)
            {
                return;
            }

            updateRequested = false;
            rebuilding = true;

            // Until the delayed merge finishes, rebuilding stays true, so Gui shows "searching..."
            // instead of the table.
            BGEditorUtility.InvokeDelayed(1, () =>
            {
                try
                {
                    list = new BGMerger(showChangedOrder).Merge(repo1Provider(), repo2Provider());

                    Provider = () => list; // force filter again (otherwise changes are not displayed) 

                    updateRequested = false;
                }
                catch (Exception e)
                {
                    // A failed merge is only logged; the list keeps its cleared contents, and the
                    // finally block still ends rebuilding and repaints.
                    Debug.LogException(e);
                }
                finally
                {
                    rebuilding = false;
                    BGRepoWindow.RepaintInstance();
                }
            });
        }

        public override void Gui()
        {
            if (updateRequested)
            {
                Rebuild();
            }

            if (rebuilding)
            {
                GUILayout.Label("searching...", BGStyle.Attention);
                return;
            }

            if (!Valid)
            {
                GUILayout.Label("Please, choose both databases", BGStyle.Attention);
                return;
            }

            base.Gui();
        }

        private void AddColumns()
        {
            AddColumn(
                new Column("Apply")
                {
                    GetWidth = () => 80,
                    Tooltip = () => "Click to apply the changes",
                    Gui = (model, context) =>
                    {
                        if (!GUILayout.Button("Apply", BGStyle.CellButton, context.Options))
                        {
                            return;
                        }

                        BGEditorUtility.CatchException(() =>
                        {
                            // Row count taken before the apply, to compare with the count after
                            // the rebuild.
                            int count = Provider().Count;

                            model.Apply();

                            // The model changed the first repository directly, so change events
                            // are fired and its keys and indexes are marked dirty.
                            BGEditorUtility.FireAnyChangeAndMarkDirtyKeysAndIndexes(repo1Provider());

                            Rebuild();
                            int count2 = Provider().Count;

                            BGEditorUtility.ExitOkIf(count2 != 0 && count2 != count - 1,
                                "Rows changed. Please, review carefully");
                        });
                        // The current GUI pass is aborted because the rows being drawn were
                        // cleared by the rebuild.
                        GUIUtility.ExitGUI();
                    }
                }
            );
        }
    }
}
