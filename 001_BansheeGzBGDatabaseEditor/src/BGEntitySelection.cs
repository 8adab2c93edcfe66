/*
 * Provides the selection toolbar for one meta's table: a selected-row count, move up/down,
 * duplicate, delete, and a popup to select or deselect by scope. The selection is held as ids in
 * the base class's selected collection, and each operation resolves ids through meta.GetEntity,
 * skipping ids that no longer resolve. Operations that change data raise DataChanged. Delete and
 * Update also fire the selection-changed event. Update is meant to run repeatedly and drops ids
 * the meta no longer has, so stale rows don't linger in the count. RetrieveFromActiveTable is a
 * separate static helper that finds the entities table currently shown in the open database
 * window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    //class for a selection of entities of a sigle meta
    public class BGEntitySelection : BGTableSelection
    {
        //meta
        private readonly BGMetaEntity meta;

        //content
        private readonly GUIContent labelContent, moveUpContent, moveDownContent, deleteContent, deselectContent, duplicateContent;

        //event's been fired every time something changed in data
        public event Action DataChanged;


        #region props

        public BGMetaEntity Meta => meta;

        #endregion
        
        #region construct

        /// <summary>
        /// Only the meta is stored. The GUIContent labels are built once here and reused on every
        /// Gui call.
        /// </summary>
        public BGEntitySelection(BGMetaEntity meta)
        {
            this.meta = meta;
            labelContent = new GUIContent("Selected:", "Number of selected rows. Click or Click and drag over 'S' column to select/deselect rows");
            moveUpContent = new GUIContent("", "Move selected records 1 row up");
            moveDownContent = new GUIContent("", "Move selected records 1 row down");
            duplicateContent = new GUIContent("", "Duplicate selected rows");
            deleteContent = new GUIContent("", "Delete selected rows");
            deselectContent = new GUIContent("", "Clear selection");
        }

        #endregion

        #region Gui

        /// <summary>
        /// Move buttons need a non-empty selection. Duplicate and delete are also disabled for
        /// metas that manage their own entities. The select/deselect button is always enabled.
        /// </summary>
        public void Gui(BGTableEntities tableEntities)
        {
            GUILayout.Label(labelContent, BGStyle.Editor_label);
            GUILayout.Label(selected.Count.ToString() ?? "", BGStyle.Editor_label);

            
            var options = BGEditorUtility.OptionsToolBarButton;
            using (BGUsingEditor.DisableGUI(selected.Count == 0))
            {
                if (GUILayout.Button(moveUpContent, BGStyle.ButtonMoveUp, options)) Move(true);
                if (GUILayout.Button(moveDownContent, BGStyle.ButtonMoveDown, options)) Move(false);

                using (BGUsingEditor.DisableGUI(meta.IsManagingItsOwnEntities))
                {
                    if (GUILayout.Button(duplicateContent, BGStyle.ButtonCopy, options)) Duplicate();
                }

                using (BGUsingEditor.DisableGUI(meta.IsManagingItsOwnEntities))
                {
                    if (GUILayout.Button(deleteContent, BGStyle.ButtonDeleteNB, options)) Delete();
                }
            }

            // Every candidate list is computed once when the button is clicked, and the popup
            // delegates capture these snapshots. So counts and lists reflect the data at the
            // moment of the click, not when a popup button is pressed.
            if (GUILayout.Button(deselectContent, BGStyle.ButtonDeselect, options))
            {
                //for metas that have their own entity sources we need to calculate all available entities
                var sourceList = meta.EntitiesToList();
                // Selected ids that no longer resolve are not included in this list.
                var allSelected = EntitiesToList();

                //all entities (including filtered)
                var oldProvider = tableEntities.Provider();

                //filtered entities
                var filteredOldProvider = tableEntities.FilterEnabled
                    ? tableEntities.EntityFilter.Entities
                    : new List<BGEntity>(sourceList);
                // Starts from the entity filter's result when filtering is enabled, otherwise from
                // a fresh copy of all entities so sourceList itself is not handed to the filters.
                // The text, table and delta filters are then applied in turn.
                tableEntities.TextFilter.Filter(filteredOldProvider);
                tableEntities.Filter(filteredOldProvider);
                tableEntities.EntityDeltaFilter.Filter(filteredOldProvider);

                //extract entities        
                //1 select all
                var allPlus = sourceList.Count;
                // Plus lists hold entities in a scope that are not yet selected; minus lists hold
                // the selected ones within a scope. Example: 10 entities with 3 selected, 4
                // visible and 1 of them selected shows Select ALL (10 / +7), Select visible (4 /
                // +3), Deselect ALL (10 / -3) and Deselect visible (4 / -1).
                var allPlusList = sourceList.Except(allSelected).ToList();
                var allPlusDelta = allPlusList.Count();


                //3 select visible
                var visiblePlus = oldProvider.Count;
                var visiblePlusList = oldProvider.Except(allSelected).ToList();
                var visiblePlusDelta = visiblePlusList.Count;

                //2 select filtered
                var filteredPlus = filteredOldProvider.Count;
                var filteredPlusList = filteredOldProvider.Except(allSelected).ToList();
                var filteredPlusDelta = filteredPlusList.Count;

                //4 deselect all
                var allMinus = sourceList.Count;
                var allMinusList = allSelected.ToList();
                var allMinusDelta = allMinusList.Count();

                //6 deselect visible
                var visibleMinus = oldProvider.Count;
                var visibleMinusList = allSelected.Intersect(oldProvider).ToList();
                var visibleMinusDelta = visibleMinusList.Count();

                //5 deselect filtered
                var filteredMinus = filteredOldProvider.Count;
                var filteredMinusList = allSelected.Intersect(filteredOldProvider).ToList();
                var filteredMinusDelta = filteredMinusList.Count();

                BGPopup.Popup("Select/Deselect", 500, 150, delegate(BGPopup popup)
                {
                    BGEditorUtility.UniformStyle(delegate
                    {
                        BGEditorUtility.Horizontal(BGStyle.Pane, delegate
                        {
                            // The non-selected count is derived as total entities minus the
                            // selected ones that still resolve.
                            BGEditorUtility.Label("Selected: " + allSelected.Count + " Non-selected: " + (allPlus - allSelected.Count) + " Filtered: " + filteredPlus);
                            GUILayout.FlexibleSpace();
                            if (BGEditorUtility.Button("Invert", 60))
                            {
                                // Clearing first and then adding the precomputed non-selected list
                                // flips the selection; allPlusList was built before the clear, so
                                // the clear doesn't affect it.
                                selected.Clear();
                                Add(allPlusList);
                                popup.Close();
                            }
                        });
                        BGEditorUtility.TabPanel("Select", delegate
                        {
                            BGEditorUtility.Horizontal(delegate
                            {
                                //1
                                using (BGUsingEditor.DisableGUI(allPlusDelta == 0))
                                {
                                    if (BGEditorUtility.Button("Select ALL (" + allPlus + " / +" + allPlusDelta + ")"))
                                    {
                                        Add(allPlusList);
                                        popup.Close();
                                    }
                                }

                                //3
                                using (BGUsingEditor.DisableGUI(visiblePlusDelta == 0))
                                {
                                    if (BGEditorUtility.Button("Select visible (" + visiblePlus + " / +" + visiblePlusDelta + ")"))
                                    {
                                        Add(visiblePlusList);
                                        popup.Close();
                                    }
                                }

                                //2
                                using (BGUsingEditor.DisableGUI(filteredPlusDelta == 0))
                                {
                                    if (BGEditorUtility.Button("Select filtered (" + filteredPlus + " / +" + filteredPlusDelta + ")"))
                                    {
                                        Add(filteredPlusList);
                                        popup.Close();
                                    }
                                }
                            });
                        });
                        BGEditorUtility.TabPanel("Deselect", delegate
                        {
                            BGEditorUtility.Horizontal(delegate
                            {
                                //4
                                using (BGUsingEditor.DisableGUI(allMinusDelta == 0))
                                {
                                    if (BGEditorUtility.Button("Deselect ALL (" + allMinus + " / -" + allMinusDelta + ")"))
                                    {
                                        Remove(allMinusList);
                                        popup.Close();
                                    }
                                }

                                //6
                                using (BGUsingEditor.DisableGUI(visibleMinusDelta == 0))
                                {
                                    if (BGEditorUtility.Button("Deselect visible (" + visibleMinus + " / -" + visibleMinusDelta + ")"))
                                    {
                                        Remove(visibleMinusList);
                                        popup.Close();
                                    }
                                }

                                //5
                                using (BGUsingEditor.DisableGUI(filteredMinusDelta == 0))
                                {
                                    if (BGEditorUtility.Button("Deselect filtered (" + filteredMinus + " / -" + filteredMinusDelta + ")"))
                                    {
                                        Remove(filteredMinusList);
                                        popup.Close();
                                    }
                                }
                            });
                        });
                    });
                });
            }
        }

        #endregion

        #region Add / Remove / DeleteAll

        /// <summary>
        /// Applies the single-entity Add to each item; Remove below does the same for removal.
        /// </summary>
        private void Add(List<BGEntity> entities)
        {
            foreach (var entity in entities)
            {
                Add(entity);
            }
        }
        private void Remove(List<BGEntity> entities)
        {
            foreach (var entity in entities)
            {
                Remove(entity);
            }
        }

        /// <summary>
        /// Only resolvable, delete-permitted entities are gathered, and an empty or null result
        /// goes to ExitOkIf before any confirmation. The confirmed action clears the selection,
        /// deletes, then fires the data-changed and selection-changed events.
        /// </summary>
        private void Delete()
        {
            var entities = GatherEntities(true);
            BGEditorUtility.ExitOkIf(entities == null || entities.Count == 0, "Nothing to delete");

            BGEditorUtility.Confirm("Are you sure you want to delete " + entities.Count + " entities?", delegate
            {
                selected.Clear();
                meta.DeleteEntities(entities);
                FireDataChangedEvent();
                FireSelectionChangedEvent();
            });
        }

        /// <summary>
        /// Returns null rather than an empty set when nothing qualifies: an empty selection, add
        /// protection on the meta when duplicating, or every id unresolved or protected. Add
        /// protection is checked once per meta. Delete protection is checked per entity, and
        /// protected entities are skipped without notice.
        /// </summary>
        private HashSet<BGEntity> GatherEntities(bool forDelete)
        {
            if (selected.Count == 0) return null;

            //protection
            var protection = BGAddonManagerModding.RepoProtection;
            if (!forDelete && protection != null && protection.IsAddDisabled(meta.Id)) return null;

            HashSet<BGEntity> result = null;
            foreach (var id in selected)
            {
                var entity = meta.GetEntity(id);
                if (entity == null) continue;

                if (forDelete && protection != null && protection.IsDeleteDisabled(entity.MetaId, entity.Id)) continue;

                // The set is created only when the first entity qualifies, which is what lets the
                // method return null for no matches.
                result = result ?? new HashSet<BGEntity>();
                result.Add(entity);
            }
            return result;
        }

        /// <summary>
        /// After confirmation, each gathered entity is duplicated and only DataChanged is fired;
        /// the selection is left unchanged.
        /// </summary>
        private void Duplicate()
        {
            var entities = GatherEntities(false);
            BGEditorUtility.ExitOkIf(entities == null || entities.Count == 0, "Nothing to duplicate");

            BGEditorUtility.Confirm("Are you sure you want to duplicate " + entities.Count + " entities?", delegate
            {
                foreach (var entity in entities)
                {
                    entity.Duplicate();
                }
                FireDataChangedEvent();
            });
        }

        #endregion
        
        #region Move

        //up - true - down - false
        private void Move(bool up)
        {
            //nothing to move?
            if (selected.Count == 0) return;

            //find min max
            var indexes = new List<int>(selected.Count);
            // Starting values of int.MaxValue and -1 make the first resolved entity set both
            // bounds.
            var minIndex = int.MaxValue;
            var maxIndex = -1;
            foreach (var id in selected)
            {
                var entity = meta.GetEntity(id);
                if (entity == null) continue;

                if (minIndex > entity.Index) minIndex = entity.Index;
                if (maxIndex < entity.Index) maxIndex = entity.Index;

                indexes.Add(entity.Index);
            }

            //no items?
            if (indexes.Count == 0) return;
            

            //move conditions
            BGEditorUtility.ExitIf(up && minIndex == 0, "Can not move: you reached the top");
            // If any selected row is already at an edge, nothing moves, so the block moves
            // together or not at all. Example: selected indices 0 and 3 can't move up.
            BGEditorUtility.ExitIf(!up && maxIndex == meta.CountEntities - 1, "Can not move: you reached the bottom");

            BGEditorUtility.ResetHotControl();

            // Up swaps in ascending order and down in descending, so each row moves into a slot
            // its neighbour already left. Example: rows 2 and 3 moving up give swap(2,1), then
            // swap(3,2), and both rise by one. Moving down in ascending order would swap(2,3) and
            // exchange the two selected rows with each other.
            indexes.Sort();
            if (!up) indexes.Reverse();

            foreach (var index in indexes)
            {
                //now, that moving is done via sequential entity swapping, 'up', turns to be a bit reversed; that is when you swap item 3 and item 4, you actually move 4 up
                //I want to keep UI as it is, so swap each item with element on index (up if down, down if up)
                meta.SwapEntities(index, up ? index - 1 : index + 1);
            }

            FireDataChangedEvent();
        }

        #endregion

        #region Update

        //on each repaint cleanup previously selected entities (in case something has changed in data outside of selected table)
        public void Update()
        {
            // Missing ids are gathered into a separate list and removed after the loop, because
            // the loop is enumerating selected itself.
            List<BGId> ids = null;
            foreach (var id in selected)
            {
                if (!meta.HasEntity(id))
                {
                    ids = ids ?? new List<BGId>();
                    ids.Add(id);
                }
            }

            // No event fires when every id still exists; the list is created only once a missing
            // id is found.
            if (ids == null) return;

            foreach (var id in ids)
            {
                selected.Remove(id);
            }

            FireSelectionChangedEvent();
        }
        private void FireDataChangedEvent()
        {
            DataChanged?.Invoke();
        }

        #endregion

        #region Misc

        /// <summary>
        /// Ids that no longer resolve are skipped, so the action only ever receives non-null
        /// entities.
        /// </summary>
        public void ForEachSelectedEntity(Action<BGEntity> action)
        {
            foreach (var id in selected)
            {
                var entity = meta.GetEntity(id);
                if (entity == null) continue;
                
                action(entity);
            }
        }

        /// <summary>
        /// Returns the entities table in the right view of the database tab, or null with error
        /// naming the first failed check. It needs the window active, tab 0 selected, a
        /// BGTableEntities delegate and a non-null EntitySelection.
        /// </summary>
        public static BGTableEntities RetrieveFromActiveTable(ref string error, Action SelectionChanged)
        {
            //pre checks
            error = null;

            if (!BGRepoWindow.Active)
            {
                error = "BGDatabase window is not active";
                return null;
            }

            var repoWindow = BGRepoWindow.Instance;
            if (repoWindow == null || repoWindow.TabbedView == null)
            {
                error = "Can not obtain reference to BGDatabase window";
                return null;
            }

            if (repoWindow.TabbedView.SelectedTab != 0)
            {
                error = "Database tab is currently inactive in BGDatabase window";
                return null;
            }

            var content = repoWindow.TabbedView.PaneDatabase;

            var rightDelegate = content.RightView?.Delegate;
            if (!(rightDelegate is BGTableEntities table))
            {
                error = "It looks like meta not selected or the currently selected meta does not support multiple selections";
                return null;
            }

            var leftDelegate = content.LeftView?.Delegate as BGListViewMeta;
            if (leftDelegate != null)
            {
                // Unsubscribing before subscribing keeps one subscription of this handler across
                // repeated calls. This runs before the EntitySelection check, so it also happens
                // when null is returned.
                leftDelegate.SelectionChanged -= SelectionChanged;
                leftDelegate.SelectionChanged += SelectionChanged;
            }

            if (table.EntitySelection == null)
            {
                error = "Unknown error: EntitySelection is null";
                return null;
            }

            return table;
        }

        //entities to list
        public List<BGEntity> EntitiesToList()
        {
            var list = new List<BGEntity>();
            foreach (var id in selected)
            {
                var entity = meta.GetEntity(id);
                if (entity == null) continue;
                list.Add(entity);
            }

            return list;
        }

        #endregion
    }
}
