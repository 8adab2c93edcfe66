/*
 * Shows the root's sort fields as a table with the field name, a descending checkbox and a delete
 * button per row. Every column reads and writes the root's SortFields list directly.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// sort fields table
    /// </summary>
    public class BGTableViewFilterSortFields: BGTableView<BGFilterFunctionRoot.SortField>
    {

        public BGTableViewFilterSortFields(BGFilterFunctionRoot root) : base("Sort Fields")
        {

            var meta = root.Meta;

            // The provider returns the live list, so added and removed sort fields appear on the
            // next draw.
            Provider = () => root.SortFields;

            // The name column has no setter, so it is read-only.
            Add(new ColumnString("Name", field => meta.GetField(field.FieldId, true).Name, null){ GetWidth = ()=> 200});
            Add(new ColumnBool("Desc", field => field.Descending, (field, b) => field.Descending = b){GetWidth = ()=>60});
            Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete, field => "x", field =>
            {
                // Removes the row's entry from the root's sort list.
                root.SortFields.Remove(field);
            }){IsServiceColumn = true, GetWidth = ()=>BGEditorUtility.MinRowHeight});
        }
    }
}
