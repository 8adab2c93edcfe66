/*
 * Shows a meta's keys as a table with id, name, comma-joined field names and config columns, plus
 * edit and delete buttons. Rows come from meta.FindKeys each time the base view calls its source
 * lambda. Each data column reads its width from the editor settings, and a resize writes the width
 * back and calls FireChange. Adding and editing both open BGKeyWindow, which receives a null key
 * when the + button is used.
 */
using System.Text;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableMetaKeys : BGTableView<BGKey>
    {
        #region  Fields
        private readonly BGMetaEntity meta;
        #endregion

        #region ================== Instance methods :)

        public BGTableMetaKeys(BGMetaEntity meta) : base(null, () => meta.FindKeys(null, null))
        {
            this.meta = meta;

            Add(new ColumnId("Id", o => o.Id)
            {
                GetWidth = () => BGSettingsEditor.Model.ColumnWidthKeyId, 
                SetWidth = (width) =>
                {
                    BGSettingsEditor.Model.ColumnWidthKeyId = width;
                    // The width is stored in the settings model before FireChange is called, so
                    // the notification sees the new value. The same order repeats for every data
                    // column.
                    BGSettingsEditor.FireChange();
                }
            });
            Add(new ColumnString(
                "Name", o => o.Name, null)
            {
                GetWidth = () => BGSettingsEditor.Model.ColumnWidthKeyName, 
                SetWidth = (width) =>
                {
                    BGSettingsEditor.Model.ColumnWidthKeyName = width;
                    BGSettingsEditor.FireChange();
                }
            });
            Add(new ColumnString(
                "Fields",
                o =>
                {
                    // Inserts a separator only between names, so fields A and B give "A, B". A key
                    // without fields shows an empty cell.
                    var fields = o.FindFields(null, null);
                    var sb = new StringBuilder();
                    foreach (var field in fields)
                    {
                        if (sb.Length != 0)
                        {
                            sb.Append(", ");
                        }

                        sb.Append(field.Name);
                    }

                    return sb.ToString();
                }, null)
            {
                GetWidth = () => BGSettingsEditor.Model.ColumnWidthKeyFields, 
                SetWidth = (width) =>
                {
                    BGSettingsEditor.Model.ColumnWidthKeyFields = width;
                    BGSettingsEditor.FireChange();
                }
            });

            Add(new ColumnString("Config", o => o.ConfigToString(), null)
            {
                GetWidth = () => BGSettingsEditor.Model.ColumnWidthKeyConfig, 
                SetWidth = (width) =>
                {
                    BGSettingsEditor.Model.ColumnWidthKeyConfig = width;
                    BGSettingsEditor.FireChange();
                }
            });

            // Service button column with a fixed 60 px width that opens the key editor for the
            // row's key.
            Add(new ColumnWithButton("Edit",
                () => BGStyle.CellButtonLB,
                k => "edit",
                key => BGKeyWindow.Open(meta, key))
            {
                IsServiceColumn = true, 
                GetWidth = () => 60, 
                Tooltip = () 
                    => "Edit key"
            });

            // Deletion runs only after the user confirms a dialog naming the key, with key.Delete
            // passed as the confirm action. The column is one row height wide.
            Add(new ColumnWithButton("D",
                () => BGStyle.ButtonDelete,
                k => "",
                key => BGEditorUtility.Confirm(
                    BGUtil.Format("Are you sure you want to delete ($) key?", key.Name),
                    key.Delete))
            {
                IsServiceColumn = true, 
                GetWidth = () => BGEditorUtility.MinRowHeight, 
                Tooltip = () 
                    => "Delete"
            });

            //run delegate added on click on + button
            OnAdd = () => BGKeyWindow.Open(meta, null);
        }
        #endregion
    }
}
