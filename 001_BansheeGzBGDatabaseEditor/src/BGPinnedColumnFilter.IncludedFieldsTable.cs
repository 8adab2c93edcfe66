using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public partial class BGPinnedColumnFilter
    {
        private partial class IncludedFieldsTable
        {
            /// <summary>
            /// The pinned columns in their stored order, each movable up or down and removable.
            /// </summary>
            public IncludedFieldsTable(BGPinnedColumnFilter pinnedColumns) : base("Pinned")
            {
                this.pinnedColumns = pinnedColumns;
                meta = pinnedColumns.meta;
                fieldsList = new List<BGObjectWithNameI>();
                UseScrollView = true;
                // Rebuilt on every call from the stored ids; an id whose field was deleted is not shown.
                Provider = () =>
                {
                    fieldsList.Clear();
                    var list = BGSettingsEditor.Model.GetPinnedColumns(meta.Id);
                    if (list == null) return fieldsList;
                    foreach (var idString in list)
                    {
                        var column = GetColumn(BGId.Parse(idString));
                        if (column != null) fieldsList.Add(column);
                    }

                    return fieldsList;
                };

                Add(new ColumnString("Name", field => field.Name) {GetWidth = () => 160});
                Add(new ColumnWithButton("U", () => BGStyle.ButtonMoveUp, i => "", i => Move(i, true)) {GetWidth = () => BGEditorUtility.MinRowHeight, Tooltip = () => "Move up"});
                Add(new ColumnWithButton("D", () => BGStyle.ButtonMoveDown, i => "", i => Move(i, false)) {GetWidth = () => BGEditorUtility.MinRowHeight, Tooltip = () => "Move down"});
                Add(new ColumnWithButton("X", () => BGStyle.ButtonDelete, i => "", i =>
                {
                    var list = BGSettingsEditor.Model.GetPinnedColumns(meta.Id);
                    if (list == null || !list.Remove(i.Id.ToString())) return;
                    Save(list);
                }) {GetWidth = () => BGEditorUtility.MinRowHeight, Tooltip = () => "Unpin"});
            }

            /// <summary>
            /// The service column with this id (named as in the not pinned table), or the meta's field.
            /// </summary>
            private BGObjectWithNameI GetColumn(BGId id)
            {
                if (id == BGEntityColumnOrder.IdId) return new BGEntityColumnOrder.WannaBeField(id, "_id");
                if (id == BGEntityColumnOrder.ValidId) return new BGEntityColumnOrder.WannaBeField(id, "_isValid (may be hidden)");
                if (id == BGEntityColumnOrder.IndexId) return new BGEntityColumnOrder.WannaBeField(id, "_index");
                if (id == BGEntityColumnOrder.SelectedId) return new BGEntityColumnOrder.WannaBeField(id, "_selected");
                if (id == BGEntityColumnOrder.PopupEditorId) return new BGEntityColumnOrder.WannaBeField(id, "_popupEditor (may be hidden)");
                if (id == BGEntityColumnOrder.DeleteId) return new BGEntityColumnOrder.WannaBeField(id, "_deleteButton");
                return meta.GetField(id, false);
            }

            /// <summary>
            /// Swaps the column with its neighbour in the stored list; the first can not go up nor the last down.
            /// </summary>
            private void Move(BGObjectWithNameI column, bool up)
            {
                var list = BGSettingsEditor.Model.GetPinnedColumns(meta.Id);
                if (list == null) return;
                var index = list.IndexOf(column.Id.ToString());
                if (index < 0) return;
                var other = up ? index - 1 : index + 1;
                if (other < 0 || other >= list.Count) return;
                Swap(list, index, other);
                Save(list);
            }

            private void Save(List<string> list)
            {
                BGSettingsEditor.Model.SetPinnedColumns(meta.Id, list);
                pinnedColumns.OnChange?.Invoke();
                // The rows just changed; the next pass lays out the new list.
                GUIUtility.ExitGUI();
            }
        }
    }
}
