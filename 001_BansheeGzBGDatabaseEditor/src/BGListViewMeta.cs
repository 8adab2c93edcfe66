/*
 * Draws the editor's list of metas as a scrollable, optionally filtered column of rows. Each row
 * is either a separator label or a meta name with its type label at the right edge. The rows are
 * built lazily from the active saved view model in the settings. They are then narrowed by a
 * case-insensitive name filter, which also drops separators. Rows are drawn either directly or
 * through a single project-wide renderer that calls back into RenderItem through one reused
 * context. Type labels come from a per-index cache that is rebuilt when the meta count, or the
 * meta at an index, changes.
 */
using System;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using UnityEngine.Serialization;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGListViewMeta : BGListView<BGMetaListModel.MetaListItemModel>
    {
        #region  Fields
        private BGMetaListModel listModel;

        private string filterValue;

        private readonly GUILayoutOption[] itemOptions = {GUILayout.Height(BGEditorUtility.MinRowHeight)};

        /// <summary>
        /// Upper-cased type names indexed by meta index. Each entry keeps the meta it was built
        /// for, so DrawMetaTypeCached can tell that an index now holds a different meta.
        /// </summary>
        private Tuple<BGMetaEntity, string>[] MetaTypes;

        private BGMetaListItemRendererContext rendererContext;
        #endregion

        #region ================== Instance methods :)

        public BGListViewMeta() : base("Metas", null)
        {
            // Builds the model on first use, so after Reset nulls listModel the next call rebuilds
            // it. With the filter shown and non-empty, "item" keeps "Items" and "BigItem" and
            // drops every separator, since separators carry no meta.
            Provider = () =>
            {
                if (listModel == null) Calculate();
                var list = listModel.Metas;
                if (BGSettingsEditor.Model.ShowMetaListFilter && !string.IsNullOrEmpty(filterValue))
                {
                    list = list.Where(meta =>
                        !meta.IsSeparator &&
                        meta.Meta.Name.IndexOf(filterValue, StringComparison.OrdinalIgnoreCase) >= 0).ToList();
                }

                return list;
            };

            HeightProvider = () =>
            {
                // Height left for rows is the split pane height minus 25, minus one more row when
                // the filter bar takes a row. SelectAndNavigate uses it to count the visible rows.
                var height = BGRepoWindow.Instance.SplitPaneHeight - 25;
                if (BGSettingsEditor.Model.ShowMetaListFilter) height -= BGEditorUtility.MinRowHeight;

                return height;
            };

            FillMetaTypes();
        }

        private void FillMetaTypes()
        {
            var size = BGRepo.I.CountMeta;
            MetaTypes = new Tuple<BGMetaEntity, string>[size];

            for (int i = 0; i < size; i++)
            {
                var meta = BGRepo.I.GetMeta(i);
                MetaTypes[i] = new Tuple<BGMetaEntity, string>(meta, BGMetaManagerA.GetManager(meta.GetType())
                    .MetaTypeName.ToUpper());
            }
        }

        /// <summary>
        /// Recalculate view model
        /// </summary>
        public void Calculate()
        {
            BGMetaListViewModel viewModel = null;
            if (!string.IsNullOrEmpty(BGSettingsEditor.Model.MetaListViewModelActive) &&
                BGSettingsEditor.Model.MetaListViewModels != null)
            {
                // The active model is matched by id. If the id is set but no saved model matches,
                // Find returns null and the list is built as if no view model were active.
                viewModel = BGSettingsEditor.Model.MetaListViewModels.Find(viewModel =>
                    string.Equals(BGSettingsEditor.Model.MetaListViewModelActive, viewModel.Id));
            }

            listModel = new BGMetaListModel(viewModel, true);

            BGRepoWindow.RepaintInstance();
        }

        /// <summary>
        /// Render item
        /// </summary>
        protected override void ItemUi(
            BGMetaListModel.MetaListItemModel meta, GUIStyle guiStyle, bool isCurrent)
        {
            if (listModel == null) Calculate();

            if (meta.IsSeparator)
            {
                //separator
                BGEditorUtility.Horizontal(
                    () => GUILayout.Label(meta.SeparatorName,
                        new GUIStyle(BGStyle.TableName) {fixedWidth = 0, fixedHeight = 0, fontStyle = FontStyle.Normal}),
                    Array.Empty<GUILayoutOption>());
            }
            else
            {
                var renderer = BGMetaListItemRendererProvider.Renderer;

                if (renderer == null)
                {
                    RenderItem(meta.Meta, guiStyle, isCurrent);
                }
                else
                {
                    // A single context is created lazily and reused for every row, and its Meta
                    // and IsCurrent are overwritten before each render call.
                    rendererContext ??= new BGMetaListItemRendererContext(this);

                    rendererContext.Meta = meta.Meta;
                    rendererContext.IsCurrent = isCurrent;
                    renderer.RenderItem(rendererContext);
                }
            }
        }

        internal void RenderItem(BGMetaEntity meta, GUIStyle guiStyle, bool isCurrent)
        {
            BGEditorUtility.Horizontal(() =>
                {
                    if (string.IsNullOrEmpty(meta.Comment))
                    {
                        GUILayout.Label(meta.Name, guiStyle, itemOptions);
                    }

                    else
                    {
                        GUILayout.Label(new GUIContent(meta.Name, meta.Comment), guiStyle, itemOptions);
                    }

                    // Drawn after the name label because DrawMetaType places itself against the
                    // last layout rect, which is that label.
                    DrawMetaTypeCached(meta, isCurrent);

                    if (BGValidation.On) BGValidation.ShowMetaValid(meta.Id);
                },
                Array.Empty<GUILayoutOption>());
        }

        /// <summary>
        /// Draw meta type label using cached meta type name (ex.: “SCRIPTABLE”, “STRUCTURE”, “JSON”, etc)
        /// </summary>
        public void DrawMetaTypeCached(BGMetaEntity meta, bool isCurrent)
        {
            // Only repaint events draw anything, so layout events never touch or rebuild the
            // cache.
            if (!BGEditorUtility.EventIsRepaint) return;
            //could be another meta count;
            if (MetaTypes.Length <= meta.Index) FillMetaTypes();


            var tuple = MetaTypes[meta.Index];
            //could be another meta
            if (tuple.Item1 != meta)
            {
                FillMetaTypes();
                tuple = MetaTypes[meta.Index];
            }

            DrawMetaType(tuple.Item2, isCurrent);
        }

        /// <summary>
        /// Draw meta type label, ex.: “SCRIPTABLE”, “STRUCTURE”, “JSON”, etc
        /// </summary>
        public static void DrawMetaType(BGMetaEntity meta, bool isCurrent)
        {
            DrawMetaType(BGMetaManagerA.GetManager(meta.GetType())
                .MetaTypeName.ToUpper(), isCurrent);
        }


        /// <summary>
        /// Draw meta type label, ex.: “SCRIPTABLE”, “STRUCTURE”, “JSON”, etc
        /// </summary>
        public static void DrawMetaType(string metaType, bool isCurrent)
        {
            if (!BGEditorUtility.EventIsRepaint) return;

            var lastRect = GUILayoutUtility.GetLastRect();

            // The selected row gets brighter text only when GuiSkin is 0. With any other skin
            // value, both states use the same gray.
            var style = new GUIStyle(BGStyle.Editor_label)
            {
                fontStyle = FontStyle.Bold,
                normal =
                {
                    textColor = BGStyle.GuiSkin == 0 ? isCurrent ? new Color(0.95f, 0.95f, 0.95f) : new Color(0.77f, 0.77f, 0.77f) : new Color(0.77f, 0.77f, 0.77f)
                }
            };
            var content = new GUIContent(metaType);
            var size = style.CalcSize(content);
            var width = size.x;
            var height = size.y;
            // Right-aligns the label 4 px inside the last rect and centers it vertically. For a
            // rect at y=10 with height 20 and text 16 high, y = 10 + (20 - 16) * 0.5 = 12.
            GUI.Label(new Rect(lastRect.xMax - width - 4, lastRect.y + (lastRect.height - height) * 0.5f, width, height),
                content, style);
        }

        #endregion

        protected override void CustomHeader()
        {
            var guiStyle = BGStyle.Settings;
            var model = BGSettingsEditor.Model.MetaListViewModelActiveModel;
            // The settings button turns red when the active view model has at least one entry in
            // Hidden.
            if (model != null && model.Hidden != null && model.Hidden.Count > 0) guiStyle = BGStyle.SettingsRed;

            if (!GUILayout.Button("", guiStyle, BGEditorUtility.OptionsMinRect)) return;
            var window = new BGMetaListView(Calculate);
            window.Show();
        }

        /// <summary>
        /// Nulling listModel makes the next Provider or ItemUi call rebuild it through Calculate.
        /// The filter text is cleared as well.
        /// </summary>
        public override void Reset()
        {
            listModel = null;
            filterValue = null;
        }

        protected override void AdditionalHeader()
        {
            if (!BGSettingsEditor.Model.ShowMetaListFilter) return;

            BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)}, () =>
            {
                BGEditorUtility.SimpleFilter(ref filterValue, 0);
            });
        }

        internal void SelectAndNavigate(BGMetaEntity value)
        {
            var models = Provider();
            // Index of the first non-separator row for this meta within the filtered list. It is
            // -1 when the meta is filtered out or absent.
            var first = models.FindIndex(model =>
                !model.IsSeparator && model.Meta.Id == value.Id);

            var current = Selected;
            // The current selection is kept only if it is a live, non-deleted meta and the same
            // object as the target. Otherwise it is cleared and reselected below.
            var isValid = current != null && current.Meta?.IsDeleted == false && value == current.Meta;

            var inside = false;
            if (first >= 0 && HeightProvider != null)
            {
                var height = HeightProvider();
                //select & navigate only first match
                var start = Mathf.Floor(scrollView.Position.y / BGEditorUtility.MinRowHeight);
                // Visible rows come from the scroll offset. With 20 px rows, a scroll y of 95 and
                // a height of 200, start is 4 and end is 14, so only rows 5 to 13 count as inside.
                // Because both bounds are exclusive, row 4 still causes a scroll.
                var end = start + Mathf.Floor((float)height / BGEditorUtility.MinRowHeight);
                inside = first > start && first < end;
            }

            if (!isValid)
            {
                selected = null;
            }

            if (first >= 0 && BGRepoWindow.Active)
            {
                if (!inside)
                {
                    // Scrolls to the row, passing one extra row height of offset when the filter
                    // bar occupies the top of the list.
                    BGRepoWindow.Instance.Offset(scrollView, first,
                        BGSettingsEditor.Model.ShowMetaListFilter ? BGEditorUtility.MinRowHeight : 0); //scroll
                }

                if (!isValid)
                {
                    // Selection reads the same filtered list the index came from, so models[first]
                    // is the target row.
                    Selected = models[first]; //select
                }
            }
        }

        public BGMetaListModel.MetaListItemModel FindMetaModel(BGId metaId)
        {
            // Searches the filtered list, so a meta hidden by the name filter yields null.
            return Provider()
                .FirstOrDefault(model => !model.IsSeparator && model.Meta.Id == metaId);
        }
    }
}
