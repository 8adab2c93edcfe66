/*
 * Shows a popup for managing meta list views: picking the active view or the default list,
 * creating, renaming and deleting views, choosing the GUI meta order for the default list, and
 * editing the chosen view's rows in a table. The table changes the BGMetaListModel's Metas in
 * place by selecting, moving, hiding and renaming rows and by adding or deleting separators. After
 * each edit it calls Flush to save the view and then the update callback. Button edits are stored
 * in action and run after the whole table has been drawn, and list changes end the GUI pass with
 * ExitGui. Warnings appear as a floating effect, started at the mouse position on the next table
 * Gui call.
 */
using System;
using System.Linq;
using BansheeGz.BGDatabase;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor{
    public class BGMetaListView{
        private const int availableHeight = 600;
        private const string DefaultName = "Default"; 
        
        private readonly MetaTable metaTable;
        private readonly System.Action update;
        
        private static Texture2D selectedTexture;
        /// <summary>
        /// Cached 1x1 texture in the selected-row color, drawn over the cells of selected rows.
        /// </summary>
        private static Texture2D SelectedTexture => BGEditorUtility.Texture1X1(ref selectedTexture, () => BGEditorPrefs.SelectedRowColor);

        public BGMetaListView(System.Action update){
            this.update = update;
            // The table always builds its model with skipHidden false, so hidden metas stay in the
            // list and Flush is allowed. The table height is the popup height minus two minimum
            // row heights.
            metaTable = new MetaTable(update, new BGMetaListModel(BGSettingsEditor.Model.MetaListViewModelActiveModel, false)){
                HeightProvider = () => availableHeight - BGEditorUtility.MinRowHeight * 2
            };
        }

        public void Show() => BGPopup.Popup("Meta list settings", 510, availableHeight, Gui);

        private void Gui(BGPopup popup){
            metaTable.Window = popup;
            BGSettingsEditorModel model = BGSettingsEditor.Model;

            //constnts first lines 
            BGEditorUtility.Toggle("Show meta name filter", BGSettingsEditor.Model.ShowMetaListFilter,
                b => {
                    BGSettingsEditor.Model.ShowMetaListFilter = b;
                    BGSettingsEditor.FireChange();
                    update();
                });

            // Popup index 0 is the default list and the view stored at position i appears at i +
            // 1, so the second stored view is option 2. When the active view is not found, the
            // selector stays on 0.
            int selectedViewIndex = 0;
            BGMetaListViewModel activeView = model.MetaListViewModelActiveModel;

            //enumerate views
            System.Collections.Generic.List<string> viewsOptions = new System.Collections.Generic.List<string>{DefaultName};
            for (var i = 0; i < model.MetaListViewModels.Count; i++){
                BGMetaListViewModel viewModel = model.MetaListViewModels[i];
                string viewName = string.IsNullOrEmpty(viewModel.Name) ? "[No name]" : viewModel.Name;
                viewsOptions.Add(viewName);
                if (activeView == viewModel) selectedViewIndex = i + 1;
            }

            using (BGUsingEditor.LabelWidth(110)){
                //files view selector and 'new' button
                BGEditorUtility.Horizontal(() => {
                    int i = EditorGUILayout.Popup("View", selectedViewIndex, viewsOptions.ToArray(), BGStyle.Editor_MiniPopup);
                    // On a change, the new active view id is stored (null for default), the table
                    // gets a freshly built model, and the current GUI pass is ended.
                    if (selectedViewIndex != i){
                        if (i == 0){
                            model.MetaListViewModelActive = null;
                            metaTable.Model = new BGMetaListModel(null, false);
                        }else{
                            BGMetaListViewModel viewModel = model.MetaListViewModels[i - 1];
                            model.MetaListViewModelActive = viewModel.Id;
                            metaTable.Model = new BGMetaListModel(viewModel, false);
                        }
                        update();
                        BGSettingsEditor.FireChange();
                        BGEditorUtility.ExitGui();
                    }

                    if (BGEditorUtility.Button("Create new", 82)){
                        // A new view starts with no Objects, so its model lists all top-level
                        // metas in repository order until the first Flush.
                        BGMetaListViewModel viewModel = new BGMetaListViewModel{Id = BGId.NewId.ToString(), Name = "NewView"};
                        // The view list can be null before the first view is created.
                        model.MetaListViewModels = model.MetaListViewModels ?? new System.Collections.Generic.List<BGMetaListViewModel>();
                        model.MetaListViewModels.Add(viewModel);
                        model.MetaListViewModelActive = viewModel.Id;
                        metaTable.Model = new BGMetaListModel(viewModel, false);
                        update();
                        BGSettingsEditor.FireChange();
                    }
                });

                // The name field and the Delete button are disabled for the default list, which
                // has no stored name.
                using (BGUsingEditor.DisableGUI(activeView == null)){
                    BGEditorUtility.Horizontal(() => {
                        string newValue = EditorGUILayout.TextField("View name", activeView == null ? "Default" : activeView.Name, BGStyle.Editor_textField);
                        if (activeView != null && !String.Equals(newValue, activeView?.Name)){
                            activeView.Name = newValue;
                            BGSettingsEditor.FireChange();
                        }

                        //'delete' button
                        if (BGEditorUtility.Button("Delete", 80)){
                            BGMetaListViewModel activeModel = model.MetaListViewModelActiveModel;
                            // This guard blocks deleting the default list even if the disabled GUI
                            // is bypassed.
                            BGEditorUtility.ExitIf(activeModel == null, "Can not delete default model");
                            model.MetaListViewModels = model.MetaListViewModels ?? new System.Collections.Generic.List<BGMetaListViewModel>();
                            // Removes every stored view with the active id, then falls back to the
                            // default list.
                            model.MetaListViewModels.RemoveAll(viewModel => String.Equals(activeModel.Id, viewModel.Id));
                            model.MetaListViewModelActive = null;
                            metaTable.Model = new BGMetaListModel(null, false);
                            update();
                            BGSettingsEditor.FireChange();
                        }
                    });
                }

                //meta order app level
                if (activeView == null){
                    BGEditorUtility.Horizontal(() => {
                        BGEditorUtility.Label(new GUIContent("Order for GUI",
                            "Metas order affects the order, metas are shown under Database or Configuration tabs (and in some other places) "), 
                            (int) EditorGUIUtility.labelWidth);
                        BGSettingsEditorModel.MetaOrderEnum order = (BGSettingsEditorModel.MetaOrderEnum) EditorGUILayout.EnumPopup(BGSettingsEditor.Model.MetasOrder, BGStyle.Editor_MiniPopup);
                        if (BGSettingsEditor.Model.MetasOrder != order){
                            BGSettingsEditor.Model.MetasOrder = order;
                            // Only a default list is sorted again here, since custom lists take
                            // their order from the view.
                            if (metaTable.Model.IsDefault) metaTable.Model.Sort();
                            BGSettingsEditor.FireChange();
                            update();
                        }
                    });
                }
            }

            metaTable.Gui();
        }

        /// <summary>
        /// Table over the current model's rows. Every edit except Select all and Unselect all
        /// writes straight to the view through FlushAndUpdate.
        /// </summary>
        private class MetaTable : BGTableView<BGMetaListModel.MetaListItemModel>{
            private BGPopup window;
            private BGMetaListModel model;
            private readonly BGTableSelection selection = new RowsSelection();
            public readonly System.Action update;

            /// <summary>
            /// Deferred button edit. It runs in Gui after base.Gui so that rows are not inserted or
            /// removed while the table is being drawn.
            /// </summary>
            public System.Action action;
            private BGEditorUtility.EditorFloatingEffect effect;
            private bool startEffect;
            private readonly BGPager<BGMetaListModel.MetaListItemModel> pager;
            private string filter;
            private int pageSize;

            /// <summary>
            /// Keeps an existing effect pointed at the current popup window, which Gui assigns on
            /// every draw.
            /// </summary>
            public BGPopup Window{
                set{
                    if (effect != null && effect.Window != value){
                        effect.Window = value;
                    }
                    window = value;
                }
            }

            public BGMetaListModel Model{
                get => model;
                // Selection is cleared because the selected ids belong to the previous list.
                set{
                    model = value;
                    selection.Clear();
                }
            }

            /// <summary>
            /// Created on first use with the window known at that time and shown as an error.
            /// </summary>
            private BGEditorUtility.EditorFloatingEffect Effect{
                get{
                    if (effect != null) return effect;
                    effect = new BGEditorUtility.EditorFloatingEffect(window, "", 0.6f){Error = true};
                    return effect;
                }
            }

            public MetaTable(System.Action update, BGMetaListModel model) : base("Metas"){
                this.model = model;
                this.update = update;
                // The pager's item count is taken from the whole model list, and the page size
                // starts at 20.
                pager = new BGPager<BGMetaListModel.MetaListItemModel>(() => this.model.Metas.Count){
                    SizeGetter = () => pageSize,
                    SizeSetter = i => pageSize = i,
                    PageSize = 20
                };

                // Rows are filtered by an ordinal, case-sensitive substring match on meta names or
                // separator names, where a separator with a null name never matches. The pager
                // then cuts the current page from the filtered rows.
                Provider = () => {
                    System.Collections.Generic.List<BGMetaListModel.MetaListItemModel> list = this.model.Metas;
                    //filter
                    if (!string.IsNullOrEmpty(filter)){
                        list = list
                            .Where(item => item.IsSeparator ? item.SeparatorName != null && item.SeparatorName.IndexOf(filter, StringComparison.Ordinal) != -1 :
                                item.Meta.Name.IndexOf(filter, StringComparison.Ordinal) != -1)
                            .ToList();
                    }

                    //pagination  
                    list = pager.Filter(list);
                    return list;
                };

                AddColumns();
            }


            protected override void OnHeaderDraw(){
                //counter and buttons          
                GUILayout.Space(2);
                BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack){padding = new RectOffset(0, 0, 0, 0)}, () => {
                    BGEditorUtility.Label("Selected:", GUILayout.Height(BGEditorUtility.MinRowHeight));
                    BGEditorUtility.Label(selection.Count + "", GUILayout.Height(BGEditorUtility.MinRowHeight),
                        GUILayout.MinWidth(20));
                    // All editing buttons are disabled for the default list, whose order comes
                    // from the settings and which Flush does not save.
                    using (BGUsingEditor.DisableGUI(model.IsDefault)){
                        if (GUILayout.Button("Select all ", BGStyle.Button, GUILayout.Height(BGEditorUtility.MinRowHeight))){
                            // Selects every item in the model, including rows hidden by the filter
                            // or on other pages.
                            foreach (BGMetaListModel.MetaListItemModel item in model.Metas){
                                selection.Add(item);
                            }
                        }

                        if (GUILayout.Button("Unselect all ", BGStyle.Button, GUILayout.Height(BGEditorUtility.MinRowHeight))){
                            selection.Clear();
                        }

                        GUILayout.Space(4);
                        if (GUILayout.Button("", BGStyle.ButtonMoveUp, GUILayout.Height(BGEditorUtility.MinRowHeight))){
                            Move(true);
                        }

                        if (GUILayout.Button("", BGStyle.ButtonMoveDown, GUILayout.Height(BGEditorUtility.MinRowHeight))){
                            Move(false);
                        }

                        if (GUILayout.Button("Hide", BGStyle.Button, GUILayout.Height(BGEditorUtility.MinRowHeight))){
                            SetSelectionHidden(true);
                        }

                        if (GUILayout.Button("UnHide", BGStyle.Button, GUILayout.Height(BGEditorUtility.MinRowHeight))){
                            SetSelectionHidden(false);
                        }
                    }
                });
            }

            /// <summary>
            /// Only selected meta rows change; separators have no hidden flag.
            /// </summary>
            private void SetSelectionHidden(bool value){
                foreach (BGMetaListModel.MetaListItemModel item in model.Metas){
                    if (!selection.IsSelected(item) || item.IsSeparator) continue;
                    item.Hidden = value;
                }

                FlushAndUpdate();
            }

            protected override void AdditionalHeader(){
                BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack){padding = new RectOffset(0, 0, 1, 1)}, () => {
                    GUILayout.Label("Filter", BGStyle.Editor_label);
                    filter = GUILayout.TextField(filter, BGStyle.Editor_textField, GUILayout.Width(60));
                    if (GUILayout.Button("", string.IsNullOrEmpty(filter) ? BGStyle.ButtonClearFilter : BGStyle.ButtonClearFilterActive,
                        BGEditorUtility.MinRowHeightOption)){
                        filter = "";
                    }

                    GUILayout.Space(4);
                    pager.Gui();
                    GUILayout.FlexibleSpace();
                });
            }


            /// <summary>
            /// Each selected row swaps places with its neighbor above (up) or below (down). Indexes
            /// are handled from the top for up and from the bottom for down, so a block of adjacent
            /// rows moves together. Example with rows a,b,c,d,e and d,e selected, moving up: index
            /// 3 swaps with 2 giving a,b,d,c,e, then index 4 swaps with 3 giving a,b,d,e,c. In the
            /// other order, e would first swap with d and then jump over c, breaking the block.
            /// </summary>
            private void Move(bool up){
                if (selection.Count == 0){
                    StartEffect("Select row(s) first");
                    return;
                }

                System.Collections.Generic.List<int> indexes = new System.Collections.Generic.List<int>(selection.Count);
                int minIndex = int.MaxValue, maxIndex = -1;
                foreach (BGId id in selection.Selected){
                    // Selected ids no longer in the list are ignored.
                    int index = model.Metas.FindIndex(o => o.Id == id);
                    if (index == -1) continue;
                    if (minIndex > index) minIndex = index;
                    if (maxIndex < index) maxIndex = index;
                    indexes.Add(index);
                }


                // If any selected row is already at the edge, the whole move is refused and
                // nothing changes.
                if (indexes.Count == 0) return;

                if (up){
                    if (minIndex == 0){
                        StartEffect("Can not move: you reached the top");
                        return;
                    }
                }else if (maxIndex == model.Metas.Count - 1){
                    StartEffect("Can not move: you reached the bottom");
                    return;
                }


                indexes.Sort();
                if (!up) indexes.Reverse();


                System.Collections.Generic.List<BGMetaListModel.MetaListItemModel> list = model.Metas;

                foreach (int i in indexes){
                    BGMetaListModel.MetaListItemModel value = list[i];
                    if (up){
                        list[i] = list[i - 1];
                        list[i - 1] = value;
                    }else{
                        list[i] = list[i + 1];
                        list[i + 1] = value;
                    }
                }

                FlushAndUpdate();
                // Ends the GUI pass because the rows drawn so far no longer match the list.
                BGEditorUtility.ExitGui();
            }

            /// <summary>
            /// Only records the message; Gui starts the effect on its next call, where the current
            /// mouse position is available.
            /// </summary>
            private void StartEffect(string message){
                Effect.Message = message;
                startEffect = true;
            }


            private void AddColumns(){
                //Service
                Add(new Column("S"){
                    IsServiceColumn = true,
                    GetWidth = () => BGEditorUtility.MinRowHeight,
                    Tooltip = () => "Click or Click-And-Drag over this column to select/deselect rows ",
                    Gui = (entity, context) => selection.ColumnGui(entity, context, context.ColumnIndex == context.ColumnsCount - 1),
                    IsDisabled = o => model.IsDefault
                });
                //Meta Name
                Add(new ColumnString("Name", o => o.IsSeparator ? o.SeparatorName : o.Meta.Name, (o, s) => {
                    // Only separators reach this setter, because the column is disabled for meta
                    // rows.
                    o.SeparatorName = s;
                    FlushAndUpdate();
                }){IsDisabled = o => model.IsDefault || !o.IsSeparator, GetWidth = () => 300});
                //Hidden flag
                Add(new ColumnBool("Hidden", o => !model.IsDefault && !o.IsSeparator && o.Hidden, (o, b) => {
                    o.Hidden = b;
                    FlushAndUpdate();
                }){IsDisabled = o => model.IsDefault || o.IsSeparator, GetWidth = () => 50});
                //add separator button
                Add(new ColumnWithButton("Add separator", () => BGStyle.CellButtonLB, o => "Add separator", o => {
                    action = () => {
                        BGMetaEntity metaEntity = o.Meta;
                        System.Collections.Generic.List<BGMetaListModel.MetaListItemModel> list = model.Metas;

                        //find index
                        int index = list.FindIndex(item => !item.IsSeparator && item.Meta.Id == metaEntity.Id);
                        list.Insert(index, new BGMetaListModel.MetaListItemModel("NewSeparator"));

                        FlushAndUpdate();
                    };
                }){IsDisabled = o => model.IsDefault || o.IsSeparator, GetWidth = () => 100});
                //delete separator
                Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete, o => "", o => {
                    action = () => {
                        // Removes this exact separator item by reference.
                        model.Metas.Remove(o);
                        FlushAndUpdate();
                    };
                }){IsDisabled = o => model.IsDefault || !o.IsSeparator, GetWidth = () => BGEditorUtility.MinRowHeight});


                //render selection
                int columnCount = ColumnCount;
                // Starts at 1 to skip the service column and adds a selected-color overlay to
                // every other column's cell of a selected row.
                for (var i = 1; i < columnCount; i++){
                    Column column = GetColumn(i);
                    column.AddGui((o, context) => {
                        if (selection.Selected.Contains(o.Id)){
                            GUI.DrawTextureWithTexCoords(context.LastRect, SelectedTexture, new Rect(0, 0, 1, 1));
                        }
                    });
                }
            }


            public override void Gui(){
                base.Gui();

                // Runs the deferred button edit once the table has been drawn, clears it so it
                // runs only once, and ends the GUI pass because the rows changed.
                if (action != null){
                    action();
                    action = null;
                    BGEditorUtility.ExitGui();
                }


                if (startEffect){
                    startEffect = false;
                    Effect.Start(Event.current.mousePosition);
                }

                // effect stays null until the first warning creates it.
                effect?.Process();
            }

            private void Flush() => model.Flush();
            
            /// <summary>
            /// Flush would throw if hidden metas had been skipped; this table always uses
            /// skipHidden false.
            /// </summary>
            private void FlushAndUpdate(){
                model.Flush();
                update();
            }
        }

        private class RowsSelection : BGTableSelection{
        }
    }
}
