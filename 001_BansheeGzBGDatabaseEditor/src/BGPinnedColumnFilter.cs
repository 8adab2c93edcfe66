/*
 * Lets the user pick up to MaxPinnedColumns columns of one table to pin. The choice is stored in
 * the editor settings model as a list of column id strings keyed by the meta id. Gui lays out two
 * tables side by side, IncludedFieldsTable for pinned columns and FieldsTable for the rest.
 * FieldsTable reads the stored list on each provider call, and its add button writes the list back
 * and fires OnChange.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public partial class BGPinnedColumnFilter
    {
        public const int MaxPinnedColumns = 8;
        private FieldsTable table;
        private IncludedFieldsTable includedTable;
        private readonly BGMetaEntity meta;
        public Action OnChange { get; set; }
        
        /// <summary>
        /// Drives the [on]/[off] tab label: true while the stored pinned list for this meta is not
        /// empty.
        /// </summary>
        public bool On => !BGUtil.IsEmpty(BGSettingsEditor.Model.GetPinnedColumns(meta.Id));
        public BGPinnedColumnFilter(BGMetaEntity meta)
        {
            this.meta = meta;
        }

        public void Gui()
        {
            BGEditorUtility.HelpBox("Mark pinned column", MessageType.Info);
            BGEditorUtility.Assign(ref table, () => new FieldsTable(this) {HeightProvider = () => 500});
            BGEditorUtility.Assign(ref includedTable, () => new IncludedFieldsTable(this));
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Vertical(() => { includedTable.Gui(); });
                BGEditorUtility.Vertical(() => { table.Gui(); });
                GUILayout.FlexibleSpace();
            });
        }

        private partial class IncludedFieldsTable : BGTableView<BGObjectWithNameI>
        {
            private readonly BGPinnedColumnFilter pinnedColumns;
            private readonly BGMetaEntity meta;

            /// <summary>
            /// Exchanges two list entries in place with a tuple swap.
            /// </summary>
            private void Swap<T>(List<T> list, int index1, int index2)
            {
                (list[index2], list[index1]) = (list[index1], list[index2]);
            }
            
            
            private readonly List<BGObjectWithNameI> fieldsList;
        }

        /// <summary>
        /// Lists each column not yet pinned, each with a button that pins it.
        /// </summary>
        private class FieldsTable : BGTableView<BGObjectWithNameI>
        {
            private readonly BGPinnedColumnFilter pinnedColumns;
            private readonly BGMetaEntity meta;
            private readonly List<BGObjectWithNameI> fieldsList = new List<BGObjectWithNameI>();
            private BGObjectWithNameI selected;

            public FieldsTable(BGPinnedColumnFilter pinnedColumns) : base("Not pinned")
            {
                this.pinnedColumns = pinnedColumns;
                meta = pinnedColumns.meta;
                UseScrollView = true;
                // The provider rebuilds fieldsList on every call, so it follows the stored list at
                // that moment. The built-in pseudo-columns _id, _isValid, _index, _selected and
                // _popupEditor come first, then the meta's fields, then _deleteButton last; any
                // entry whose id string is already pinned is left out.
                Provider = () =>
                {
                    fieldsList.Clear();
                    var list = BGSettingsEditor.Model.GetPinnedColumns(meta.Id);

                    if (!IsPinned(list, BGEntityColumnOrder.IdId)) fieldsList.Add(new BGEntityColumnOrder.WannaBeField(BGEntityColumnOrder.IdId, "_id"));
                    if (!IsPinned(list, BGEntityColumnOrder.ValidId)) fieldsList.Add(new BGEntityColumnOrder.WannaBeField(BGEntityColumnOrder.ValidId, "_isValid (may be hidden)"));
                    if (!IsPinned(list, BGEntityColumnOrder.IndexId)) fieldsList.Add(new BGEntityColumnOrder.WannaBeField(BGEntityColumnOrder.IndexId, "_index"));
                    if (!IsPinned(list, BGEntityColumnOrder.SelectedId)) fieldsList.Add(new BGEntityColumnOrder.WannaBeField(BGEntityColumnOrder.SelectedId, "_selected"));
                    if (!IsPinned(list, BGEntityColumnOrder.PopupEditorId)) fieldsList.Add(new BGEntityColumnOrder.WannaBeField(BGEntityColumnOrder.PopupEditorId, "_popupEditor (may be hidden)"));

                    meta.ForEachField(field => fieldsList.Add(field), field => !IsPinned(list, field.Id));

                    if (!IsPinned(list, BGEntityColumnOrder.DeleteId)) fieldsList.Add(new BGEntityColumnOrder.WannaBeField(BGEntityColumnOrder.DeleteId, "_deleteButton"));
                    return fieldsList;
                };

                Add(new ColumnString("Name", field => field.Name) {GetWidth = () => 160});

                Add(new ColumnWithButton("A", () => BGStyle.ButtonAdd,
                        i => "", i =>
                        {
                            // A missing list is replaced by a new one, so the first pin creates
                            // the stored entry. Ids are appended, so pin order follows click
                            // order, and ExitGUI then aborts the pass that drew the old rows.
                            var list = BGSettingsEditor.Model.GetPinnedColumns(pinnedColumns.meta.Id) ?? new List<string>();
                            list.Add(i.Id.ToString());
                            BGSettingsEditor.Model.SetPinnedColumns(pinnedColumns.meta.Id, list);
                            pinnedColumns.OnChange?.Invoke();
                            GUIUtility.ExitGUI();
                        })
                    {
                        // The button is disabled once the list holds MaxPinnedColumns ids: with 7
                        // stored, 7 < 8 keeps it enabled, and with 8 it is disabled. A missing
                        // list counts as 0.
                        IsDisabled = i =>
                        {
                            var list = BGSettingsEditor.Model.GetPinnedColumns(pinnedColumns.meta.Id);
                            return !((list?.Count ?? 0) < MaxPinnedColumns);
                        },
                        GetWidth = () => BGEditorUtility.MinRowHeight
                    }
                );
            }

            /// <summary>
            /// Matches on the id's string form, because the settings store strings; a null list
            /// means nothing is pinned.
            /// </summary>
            protected bool IsPinned(List<string> list, BGId id)
            {
                return list?.Contains(id.ToString()) ?? false;
            }
        }
    }
}
