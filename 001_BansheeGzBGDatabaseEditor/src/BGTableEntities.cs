/*
 * Base editor table that shows, filters, sorts, pages and edits the entities of one meta inside
 * the repository window. Init builds a chain of helpers: entity filter, delta filter, sorter,
 * selection, text filter and pager. It wraps their combined output in a cached provider, which Gui
 * calls every pass before drawing the header, the toolbars and the rows. Filter, sort and
 * selection changes, along with repository events, only set flags such as RefreshRequested or
 * onAnyChange. The data is then recomputed at the start of the next Gui pass. Subclasses supply
 * NewEntity and AddEntity and may extend the view through the virtual hooks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Subclasses must implement NewEntity and AddEntity, and can override Filter, OnHeaderDraw,
    /// MoreControls, ColumnProvider, GetIdMenuOptions and GetRowsForBatchDelete to change
    /// behaviour.
    /// </summary>
    public abstract class BGTableEntities : BGView, BGRepoGuiState.Statable, BGEntityViewContext.ViewSource, BGTableFocusController.FocusOwner
    {
        //–––––––––––––– constants
        internal const string IdColumnName = "Id";
        internal const string ValidColumnName = "Ok";
        internal const string IndexColumnName = "#";
        internal const string DeleteColumnName = "D";
        internal const string SelectedColumnName = "S";
        internal const string PopupEditorColumnName = "F";
        internal const string ProtectEditColumnName = "E";

        //–––––––––––––– fields


        internal BGTableShortCutsController shortCutsController;

        public readonly BGEntityViewContext Context;
        public BGMetaEntity Meta;

        internal BGEntityFilter entityFilter;
        private BGEntityDeltaFilter entityDeltaFilter;
        internal BGTableEntitiesSetting settingsGui;

        internal BGPager<BGEntity> pager;


        internal BGEntitySelection entitySelection;
        internal BGEntityTableSorter sorter;
        internal BGEntityTextFilter textFilter;
        private readonly List<BGEntity> allEntities = new List<BGEntity>();

        protected internal readonly BGTableEntityRowHighlighter rowHighLighter = new BGTableEntityRowHighlighter();

        private BGCachedEntityProvider cachedProvider;
        /// <summary>
        /// Only true when a field id was recorded during the current pass and it matches the sort
        /// field; Gui resets lastChangedFieldId to empty after every pass.
        /// </summary>
        private bool SortFieldChanged
        {
            get { return !lastChangedFieldId.IsEmpty && lastChangedFieldId == sorter.SortFieldId; }
        }

        /// <summary>
        /// In this state rows are drawn disabled (BeforeShowData), and Delete restores the shown
        /// entity instead of deleting it.
        /// </summary>
        private bool DeltaFilterOnWithRemoveState
        {
            get { return entityDeltaFilter.On && entityDeltaFilter.State == BGEntityDeltaFilter.DeltaFilterEnum.Removed; }
        }

        protected BGTableEntitiesRenderer renderer;
        protected internal BGDataProtectionUI dataProtectionUi;

        internal bool onlyNotValid;
        internal bool filterEnabled;


        public BGEntitySelection EntitySelection
        {
            get { return entitySelection; }
        }

        public BGTableFocusController FocusController
        {
            get { return focusController; }
        }

        public BGEntityFilter EntityFilter
        {
            get { return entityFilter; }
        }

        public BGEntityDeltaFilter EntityDeltaFilter
        {
            get { return entityDeltaFilter; }
        }

        public BGEntityTextFilter TextFilter
        {
            get { return textFilter; }
        }

        public bool FilterEnabled
        {
            get { return filterEnabled; }
        }

        private readonly BGTableFocusController focusController = new BGTableFocusController();

        protected internal bool BatchNotAllowed;
        protected internal bool SettingsNotAllowed;

        /// <summary>
        /// onAnyChange is raised by repository events and consumed at the start of the next Gui.
        /// onAnyChangeIgnore is true only while the table draws itself.
        /// </summary>
        private bool onAnyChange;
        private bool onAnyChangeIgnore;
        private int entitiesCount;
        private bool sortFieldValueChanged;

        private BGId lastChangedFieldId;

        /// <summary>
        /// resetRequested makes the next Gui call AddColumns. fieldsCountOnInit is compared with
        /// Meta.CountFields to notice fields that were added or removed.
        /// </summary>
        private bool resetRequested;
        private int fieldsCountOnInit;

        public bool DisableNavigationButtons;
        protected internal bool deltaOn;
        internal BGMetaEntity deltaMeta;
        internal bool deltaCurrentEntityIsAdded;
        internal BGEntity deltaCurrentEntity;
        internal bool deltaFilterOnWithRemoveState;

        /// <summary>
        /// Set by Select and consumed on the next repaint event, where the rest of the GUI pass is
        /// aborted.
        /// </summary>
        private bool requestRepaint;

        //–––––––––––––– abstract

        public abstract BGEntity NewEntity();
        public abstract void AddEntity();

        //–––––––––––––– construct

        private BGTableEntitiesBatchToolbar batchToolBar;
        private BGTableEntitiesSelectToolbar selectToolBar;
        private BGTableEntitiesFilterToolbar textToolBar;
        private BGTableEntitiesPagerToolbar pagerToolBar;

        internal bool VerticalTab;
        /// <summary>
        /// Returns the rows of the current page after every filter, the sort and the pager have
        /// been applied, served from cachedProvider.
        /// </summary>
        internal Func<List<BGEntity>> Provider;

        /// <summary>
        /// Context must be assigned before Init, because Init builds the renderer and toolbars from
        /// this view; Meta must also be set first since every helper is built from it.
        /// </summary>
        protected BGTableEntities(BGMetaEntity meta, BGEntityViewContext context)
        {
            Context = context;
            AssignToContext();
            Meta = meta;
            Init();
        }

        /// <summary>
        /// Runs again when settings change and when the meta was reloaded. On those reruns the
        /// previous text filter value and the previous pager are passed in, so search text and
        /// paging survive. The renderer must exist before AddColumns, which calls renderer.Rebuild.
        /// </summary>
        protected void Init()
        {
            var addon = Meta.Repo.Addons.Get<BGAddonModding>();
            BGModdingRepoProtection protection = null;
            if (addon != null && addon.EnableCellProtection) protection = addon.RepoProtection;
            // The lambdas let the protection UI read deltaOn when needed and request a column
            // rebuild on the next Gui.
            dataProtectionUi = new BGDataProtectionUI(Meta, protection, () => deltaOn, () => resetRequested = true);

            entityFilter = new BGEntityFilter(Meta);
            filterEnabled = BGSettingsEditor.Model.GetFilterEnabled(Meta.Id);
            // The filter's enabled state is persisted per meta id, so a table that had it on runs
            // it immediately.
            if (filterEnabled) entityFilter.Execute(false);

            entityDeltaFilter = new BGEntityDeltaFilter(Meta, MarkDataDirty);

            settingsGui = new BGTableEntitiesSetting(Meta, () =>
            {
                Init();
                BGRepoWindow.RepaintInstance();
            });

            sorter = new BGEntityTableSorter(Meta);
            sorter.SortFieldValueChanged += SortFieldValueChanged;

            entitySelection = new BGEntitySelection(Meta);
            rowHighLighter.Selection = entitySelection;
            rowHighLighter.ViewSource = this;
            VerticalTab = BGEditorPrefs.VerticalTab;

            // On the first Init textFilter is still null, so no value is passed.
            textFilter = new BGEntityTextFilter(Meta, textFilter?.Value);
            textFilter.FilterChanged += MarkDataDirtyAndRepaint;

            // Null when copy-paste mode is disabled; every use goes through ?.
            shortCutsController = BGEditorPrefs.DisableCopyPasteMode ? null : new BGTableShortCutsController(dataProtectionUi);

            // The previous pager (null on first Init) is handed over; page size lives in editor
            // settings and every change is saved and broadcast with FireChange.
            pager = new BGPager<BGEntity>(() => Meta.CountEntities, pager)
            {
                SizeGetter = () => BGSettingsEditor.Model.EntityPagerSize,
                SizeSetter = size =>
                    {
                        BGSettingsEditor.Model.EntityPagerSize = size;
                        BGSettingsEditor.FireChange();
                    }
            };
            // A page change resets row heights before the data is refreshed.
            pager.StateChanged += () =>
            {
                renderer.ResetHeight();
                MarkDataDirtyAndRepaint();
            };

            // Recomputation is requested by setting RefreshRequested (see MarkDataDirty); the list
            // it returns is the unpaged pipeline cut to the current page.
            cachedProvider = new BGCachedEntityProvider(() =>
            {
                var entities = FilteredEntitiesWithoutPager;
                entities = pager.Filter(entities);
                return entities;
            });
            Provider = cachedProvider.Provide;

            entitySelection.DataChanged += MarkDataDirtyAndRepaint;
            entityFilter.DataChanged += MarkDataDirtyAndRepaint;
            sorter.SortChanged += MarkDataDirtyAndRepaint;

            renderer = new BGTableEntitiesRenderer(this);

            AddColumns();
            // Fills the cache once so data exists before the first Gui.
            cachedProvider.Provide();

            AttachListeners();

            batchToolBar = new BGTableEntitiesBatchToolbar(this);
            selectToolBar = new BGTableEntitiesSelectToolbar(this);
            textToolBar = new BGTableEntitiesFilterToolbar(this);
            pagerToolBar = new BGTableEntitiesPagerToolbar(this);
        }

        /// <summary>
        /// Pipeline order: source list, text filter, subclass Filter hook, delta filter,
        /// invalid-only, then the sort. Example: with 10 entities, a text match on 4 and
        /// onlyNotValid set, only the invalid ones among those 4 remain and are then sorted.
        /// </summary>
        private List<BGEntity> FilteredEntitiesWithoutPager
        {
            get
            {
                List<BGEntity> list;
                // With the filter on, its own entity list is used; otherwise all entities are
                // copied into the reused allEntities list.
                if (filterEnabled) list = entityFilter.Entities;
                else
                {
                    list = Meta.EntitiesToList(allEntities);
                }

                list = textFilter.Filter(list);
                Filter(list);

                entityDeltaFilter.Filter(list);

                if (onlyNotValid) list = list.FindAll(entity => !BGValidation.IsEntityValid(entity)).ToList();
                // Sorting is skipped when the filter is on, because the filter has its own sort
                // fields.
                if (!filterEnabled) list = sorter.Sort(list);
                return list;
            }
        }
        
        /// <summary>
        /// The return value of this hook is ignored, so an override must remove entries from the
        /// passed list in place.
        /// </summary>
        public virtual void Filter(List<BGEntity> data)
        {
            //Add you own filtering here            
        }

        /// <summary>
        /// The column rebuild is deferred to the next Gui through resetRequested rather than done
        /// here.
        /// </summary>
        public override void Reset()
        {
            rowHighLighter?.Reset();
            VerticalTab = BGEditorPrefs.VerticalTab;
            resetRequested = true;
            BGRepoWindow.Instance.Repaint();
        }

        /// <summary>
        /// Unsubscribes from repository events and releases the sorter's SortFieldValueChanged
        /// subscription source.
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();
            DetachListeners();
            sorter.Dispose();
        }

        //–––––––––––––– gui methods

        public override void Gui()
        {
            //–––––– special actions
            if (Meta?. IsDeleted == true)
            {
                //problem: repo reloaded, so meta's changed
                Meta = BGRepo.I[Meta.Id];
                // After a reload the meta is looked up again by id; if it no longer exists the
                // view cannot continue, otherwise every helper is rebuilt for the new meta object.
                if (Meta == null) throw new BGSplitPaneDatabase.MetaNotFoundException();
                Init();
            }

            if (Meta == null) throw new BGSplitPaneDatabase.MetaNotFoundException();

            //–––––– gui start
            if (fieldsCountOnInit != Meta.CountFields || renderer.HasColumnWithDeletedField) resetRequested = true;
            // Columns are rebuilt when the field count changed, a shown column's field was
            // deleted, or Reset or the protection UI asked for it.
            if (resetRequested) AddColumns();


            rowHighLighter.Started();
            shortCutsController?.Started();

            // A change caused by editing a value of the sort field does not refresh the data, so
            // rows keep their order; instead the header shows a reload button (see OnHeaderDraw).
            if (onAnyChange)
            {
                if (!sortFieldValueChanged) MarkDataDirty();
                onAnyChange = false;
            }

            // Refreshes the cached rows if any dirty flag was set before drawing.
            Provider();
            try
            {
                // Events raised while drawing are ignored unless the entity count changes; for
                // example, adding or deleting a row during MyGui still sets onAnyChange.
                entitiesCount = Meta.CountEntities;
                onAnyChangeIgnore = true;

                EditorGUI.BeginChangeCheck();

                MyGui();

                var changed = EditorGUI.EndChangeCheck();

                if (changed || SortFieldChanged)
                {
                    // Makes the sort column header draw its reload button on following passes.
                    if (sortFieldValueChanged) cachedProvider.SortFieldValueChanged = true;
                }
            }
            finally
            {
                // Runs even when drawing aborts with ExitGUI, so per-pass state never leaks into
                // the next pass.
                entitiesCount = Meta.CountEntities;
                onAnyChangeIgnore = false;
                sortFieldValueChanged = false;
                lastChangedFieldId = BGId.Empty;

                // The focus row set by AfterAdding is kept through layout and cleared only after a
                // repaint has used it.
                if (BGEditorUtility.EventIsRepaint) focusController.RowId = BGId.Empty;
            }

            if (requestRepaint)
                if (BGEditorUtility.EventIsRepaint)
                {
                    requestRepaint = false;
                    // GUIUtility.ExitGUI throws to abort the remaining GUI work, so the next pass
                    // draws with the offset set by Select.
                    GUIUtility.ExitGUI();
                }
        }

        /// <summary>
        /// One header row holds navigation, table name, the header hook and the navigation button
        /// effect; below it come the toolbars and the rows.
        /// </summary>
        private void MyGui()
        {
            BGEditorUtility.Horizontal(() =>
            {
                if (!DisableNavigationButtons) BGEntityNavigation.Gui(this);

                GUILayout.Label(Meta.Name, BGStyle.TableName);

                OnHeaderDraw();

                GUILayout.FlexibleSpace();
                BGEntityNavigation.ProcessEffect(BGEntityNavigation.EffectOrigin.Buttons);
            });


            AdditionalHeader();
            renderer.Render();
        }

        public virtual void OnHeaderDraw()
        {
            //Add you own header items here...
        }

        //–––––––––––––– changes

        private void AttachListeners()
        {
            Meta.Repo.Events.OnAnyChange += OnAnyChange;
        }

        private void DetachListeners()
        {
            if (Meta == null || Meta.Repo == null) return;
            Meta.Repo.Events.OnAnyChange -= OnAnyChange;
        }

        /// <summary>
        /// Only records that something changed; the refresh itself happens at the start of the next
        /// Gui.
        /// </summary>
        private void OnAnyChange(object sender, BGEventArgsAnyChange e)
        {
            if (onAnyChangeIgnore && entitiesCount == Meta.CountEntities) return;
            onAnyChange = true;
        }


        /// <summary>
        /// Raised by the sorter; read and cleared within the current Gui pass.
        /// </summary>
        private void SortFieldValueChanged()
        {
            sortFieldValueChanged = true;
        }

        //–––––––––––––– public

        protected internal void EntityStarted(BGEntity entity)
        {
            rowHighLighter.RowStarted(entity);

            if (!deltaOn) return;
            deltaCurrentEntity = entity;
            deltaCurrentEntityIsAdded = global::BGDeltaManager.IsAdded(entity);
        }

        protected internal void EntityFinished(BGEntity entity)
        {
            rowHighLighter.RowEnded(entity);
            deltaCurrentEntity = null;
        }

        protected internal void BeforeShowData()
        {
            rowHighLighter.BeforeShowData();
            // Cached once per draw so Delete uses the same mode the rows were drawn in.
            deltaFilterOnWithRemoveState = DeltaFilterOnWithRemoveState;
            if (deltaFilterOnWithRemoveState) GUI.enabled = false;
        }

        protected internal void AfterShowData()
        {
            rowHighLighter.AfterShowData();
            shortCutsController?.PostProcess();
        }

        /// <summary>
        /// Write-only; read through SortFieldChanged during the current pass.
        /// </summary>
        public BGId LastChangedFieldId
        {
            set { lastChangedFieldId = value; }
        }

        public BGId LastEditRequestEntityId { get; set; }
        public BGId LastEditRequestFieldId { get; set; }

        public void AssignToContext()
        {
            Context.Widget = this;
        }

        //–––––––––––––– support methods
        public virtual void AddColumns()
        {
            // deltaMeta is this meta's counterpart in the saved repository, looked up only when
            // the delta indicator is on.
            resetRequested = false;
            fieldsCountOnInit = Meta.CountFields;
            deltaOn = global::BGDeltaManager.IndicatorOn;
            if (deltaOn) deltaMeta = global::BGDeltaManager.SavedRepo[Meta.Id];

            renderer.Rebuild();
            MarkDataDirty();
        }

        /// <summary>
        /// The base returns null; subclasses can return a custom column for a given field.
        /// </summary>
        public virtual BGTableView<BGEntity>.Column ColumnProvider(BGField field, BGFieldManagerA editor)
        {
            return null;
        }

        public void MarkFilterDirty()
        {
            if (filterEnabled) entityFilter.MarkDataDirty();
        }

        internal void Delete(BGEntity entity)
        {
            // In removed-delta mode the row is a stored, removed entity. A new entity with the
            // same id is created in Meta and each matching field value is copied from the stored
            // row, which restores it.
            if (deltaFilterOnWithRemoveState)
            {
                //we need to revert back changes
                //so we need to revert entity
                var revertedEntity = Meta.NewEntity(entity.Id);
                BGRepoDeltaUtils.ForEachMatchingField(Meta, entity.Meta, (field, storedField) =>
                {
                    field.CopyValue(storedField, entity.Id, entity.Index, revertedEntity.Id);
                });
            }
            else
            {
                entity.Delete();
                entitySelection.Update();
            }

            // Both the table cache and the filter's own list are refreshed, since either may still
            // hold the entity.
            MarkDataDirty();
            MarkFilterDirty();
            BGEditorUtility.ResetHotControl();
        }

        //additional header
        private void AdditionalHeader()
        {
            BGEditorUtility.Horizontal(() =>
            {
                batchToolBar.Gui();
                GUILayout.Space(3);
                selectToolBar.Gui();
                GUILayout.Space(3);
                textToolBar.Gui();
                GUILayout.Space(3);
                pagerToolBar.Gui();
                GUILayout.Space(3);

                entityDeltaFilter.Gui();
                dataProtectionUi.Gui();

                MoreControls();

                GUILayout.FlexibleSpace();
            });

            // The filter's own controls are drawn below the toolbar row only while it is enabled.
            if (filterEnabled) entityFilter.Gui();
        }

        public virtual void MoreControls()
        {
        }

        /// <summary>
        /// The range is inclusive and indexes Meta directly, not the filtered or paged list;
        /// startRow 2 and endRow 4 add three entities. Protected rows are skipped only while the
        /// delta indicator is on, and the HashSet ignores duplicates.
        /// </summary>
        public virtual void GetRowsForBatchDelete(int startRow, int endRow, HashSet<BGEntity> entities)
        {
            for (var i = startRow; i <= endRow; i++)
            {
                var entity = Meta[i];
                if (deltaOn && dataProtectionUi.IsDeleteDisabled(entity.MetaId, entity.Id)) continue;
                entities.Add(entity);
            }
        }

        public virtual BGEntity Owner => null;

        //–––––––––––––– header click
        public virtual void OnHeaderClick(int index)
        {
            // Sorting by column is refused while the filter is enabled.
            BGEditorUtility.ExitIf(filterEnabled, "You have filter enabled. Filter has it's own sort fields. Turn off the filter to be able to sort by a field");
            // The sorter returns false when the click changed nothing; otherwise the view resets
            // and the GUI pass is aborted.
            if (!sorter.OnHeaderClick(renderer.GetColumn(index).column)) return;
            Reset();
            BGEditorUtility.ExitGui();
        }

        protected internal void OnHeaderDraw(int index, Rect rect)
        {
            var column = renderer.GetColumn(index).column;
            // Service and id-menu columns are skipped, as are columns whose name matches no field.
            if (column == null || column.IsServiceColumn || column is BGColumnEntityIdWithMenu) return;
            var field = Meta.GetField(column.Name, false);
            if (field == null) return;
            if (BGValidation.On) BGValidation.ShowFieldValid(field.Id, true);

            // The reload button appears only on the sort field column, and only after one of its
            // values was edited.
            if (field.Id != sorter.SortFieldId) return;
            if (!cachedProvider.SortFieldValueChanged) return;

            //reload button
            var w = rect.height - 2;
            var reloadRect = new Rect(rect) {width = w, height = w, x = rect.xMax - w, y = rect.y + 1};
            GUI.DrawTextureWithTexCoords(reloadRect, BGBinaryResources.BGButtonReload.Texture, new Rect(0, 0, 1, 1));
            if (Event.current.type == EventType.MouseDown && reloadRect.Contains(Event.current.mousePosition))
            {
                // Marking data dirty re-sorts the rows; using the event stops the click from also
                // reaching the header itself.
                MarkDataDirty();
                BGEditorUtility.ResetHotControl();
                Event.current.Use();
            }
        }

        //–––––––––––––– bunch of public API

        protected internal void AfterAdding()
        {
            cachedProvider.RefreshRequested = true;
            cachedProvider.Provide();

            if (Meta != null && Meta.CountEntities > 0)
            {
                var entity = Meta.GetEntity(Meta.CountEntities - 1);
                focusController.RowId = entity.Id;

                BGEntityNavigation.Navigate(Meta, entity, BGEntityNavigation.EffectOrigin.Buttons);

                if (BGEditorPrefs.ShowPopupEditorOnAdd)
                    BGEntityEditWindow.OpenWindow(entity);
            }

            BGEditorUtility.ResetHotControl();
        }

        public virtual void MarkDataDirty()
        {
            cachedProvider.RefreshRequested = true;
        }

        private void MarkDataDirtyAndRepaint()
        {
            MarkDataDirty();
            BGRepoWindow.RepaintInstance();
        }

        /// <summary>
        /// Only the page is stored; nested table state is cleared.
        /// </summary>
        public virtual void To(BGRepoGuiState state)
        {
            state.DatabasePage = pager.Page;
            state.Nested = null;
        }

        public virtual void From(BGRepoGuiState state)
        {
            if (state.Nested == null || state.Nested.Length == 0)
            {
                //simple page
                pager.Page = state.DatabasePage;
                return;
            }

            // complex page
            pager.Page = state.DatabasePage;

            // Only the last nested entry is restored: its owner entity is resolved, a nested table
            // is built with that entry's page, and the parent view delegates to it. An unknown
            // meta or owner leaves just the page restored.
            var info = state.Nested[state.Nested.Length - 1];

            var metaId = info.MetaId;
            var meta = BGRepo.I.GetMeta(BGId.Parse(metaId));
            if (!(meta is BGMetaNested nested)) return;

            var owner = nested.Owner.GetEntity(BGId.Parse(info.OwnerId));
            if (owner == null) return;

            var split = new BGTableNested(Context, owner, nested.OwnerRelation, null);
            split.pager.Page = info.Page;

            if (Context.parentView != null) Context.parentView.Delegate = split;
        }

        public virtual BGColumnEntityIdWithMenu.MenuOption[] GetIdMenuOptions()
        {
            return null;
        }

        public static void ForEachSelectedObject(Action<GameObject> action)
        {
            var gameObjects = Selection.gameObjects;

            // Aborts with a message when no GameObject is selected in the editor.
            BGEditorUtility.ExitIf(gameObjects == null || gameObjects.Length == 0, "Can not execute command: no GameObject selected");

            foreach (var o in gameObjects)
            {
                action(o);
            }
        }

        /// <summary>
        /// Finds the entity in the filtered unpaged list, lets the pager move to its page, then
        /// scrolls to its row within that page. Example: index 57, PageSize 20, page 2 gives offset
        /// 17. Entities hidden by filters are ignored.
        /// </summary>
        public void Select(BGEntity entity)
        {
            BGEditorUtility.ResetHotControl();
            BGEditorUtility.ResetKeyboardControl();

            LastEditRequestEntityId = entity.Id;

            var entities = FilteredEntitiesWithoutPager;
            var index = entities.IndexOf(entity);
            if (index == -1) return;

            pager.Sync(entity, entities);
            renderer.SetOffset(index - pager.PageSize * pager.Page);
            requestRepaint = true;
        }
    }
}
