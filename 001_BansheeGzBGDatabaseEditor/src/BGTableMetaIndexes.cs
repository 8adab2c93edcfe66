/*
 * Shows the indexes of one entity with id, name and indexed-field columns, plus a delete button on
 * each row that asks for confirmation. Column widths are read from the shared editor settings
 * model. After each resize the new width is written back and a change is fired. The add action
 * opens a small popup for a name and a supported field, and validates them on every frame. The
 * popup shows the first error and offers Create only when both are valid. Create constructs a
 * BGIndex and then closes the popup.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableMetaIndexes:BGTableView<BGIndex>
    {
        private readonly BGMetaEntity meta;

        /// <summary>
        /// Rows are fetched through the provider from the entity's current indexes, so deleted or
        /// new indexes appear without rebuilding the table.
        /// </summary>
        public BGTableMetaIndexes(BGMetaEntity meta):base(null, ()=>meta.FindIndexes(null, null))
        {
            this.meta = meta;

            // Each width setter stores the value in the shared settings and fires a change, so the
            // width is kept outside this table instance.
            Add(new ColumnId("Id", o => o.Id)
            {
                GetWidth = () => BGSettingsEditor.Model.ColumnWidthKeyId,
                SetWidth = width =>
                {
                    BGSettingsEditor.Model.ColumnWidthKeyId = width;
                    BGSettingsEditor.FireChange();
                }
            });

            Add(new ColumnString("Name", o => o.Name, null)
            {
                GetWidth = () => BGSettingsEditor.Model.ColumnWidthKeyName,
                SetWidth = width =>
                {
                    BGSettingsEditor.Model.ColumnWidthKeyName = width;
                    BGSettingsEditor.FireChange();
                }
            });

            // An index without a field shows [None] instead of failing on the null.
            Add(new ColumnString("Field", o => o.Field?.Name ?? "[None]", null)
            {
                GetWidth = () => BGSettingsEditor.Model.ColumnWidthKeyFields,
                SetWidth = width =>
                {
                    BGSettingsEditor.Model.ColumnWidthKeyFields = width;
                    BGSettingsEditor.FireChange();
                }
            });
            // The delete action is handed to Confirm together with a message that includes the
            // index name.
            Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete, field => "", index => BGEditorUtility.Confirm(BGUtil.Format("Are you sure you want to delete ($) index?", index.Name), index.Delete))
            {
                IsServiceColumn = true,
                GetWidth = () => BGEditorUtility.MinRowHeight,
                Tooltip = () => "Delete"
            });

            OnAdd = () =>
            {
                // These locals are captured by the popup callback, so they keep the popup's input
                // between GUI frames.
                var name = "";
                BGField field = null;
                var fieldIndex = 0;
                var transferFocus = new BGTableFocusController.TransferFocus(true);
                BGPopup.Popup("Add an index", 400, 80, popup =>
                    {
                        transferFocus.Start();
                        name = EditorGUILayout.TextField("Name", name, BGStyle.Editor_textField);
                        transferFocus.End();
                        BGEditorUtility.Horizontal(() =>
                        {
                            // The option list is rebuilt on every frame. Entry 0 is "[None]", so
                            // the popup index maps to a field name. For example, with supported
                            // fields Level and Score the options are [None], Level, Score, and
                            // choosing 2 looks up "Score".
                            var availableFields = new System.Collections.Generic.List<string> {"[None]"};
                            meta.ForEachField(f => availableFields.Add(f.Name), BGIndex.IsFieldSupportedAsIndex);

                            fieldIndex = EditorGUILayout.Popup("Field", fieldIndex, availableFields.ToArray(),
                                BGStyle.Editor_MiniPopup);
                            // Index 0 clears the selection, and any other index looks the field up
                            // by name.
                            field = fieldIndex == 0 ? null : meta.GetField(availableFields[fieldIndex], true);
                        });
                        GUILayout.FlexibleSpace();

                        string err = null;
                        // The checks run in order and only the first error is shown. The name must
                        // be non-empty, a field must be chosen, and the name must not clash with
                        // fields or other meta objects.
                        if (string.IsNullOrEmpty(name)) err = "Enter the name";
                        else if (field == null) err = "Set the field";
                        else
                        {
                            try
                            {
                                meta.CheckFieldName(name);
                                BGUtil.CheckNameForNewMetaObjectWithException(name);
                            }
                            catch (Exception e)
                            {
                                err = e.Message;
                            }
                        }

                        // While there is an error, only the message is drawn and the Create button
                        // is not shown.
                        if (!String.IsNullOrEmpty(err))
                        {
                            GUILayout.Label(err, BGStyle.Attention);
                            return;
                        }

                        if (!BGEditorUtility.Button("Create", 0)) return;

                        // Close comes after the constructor, so if construction throws,
                        // CatchException handles it and the popup stays open.
                        BGEditorUtility.CatchException(() =>
                        {
                            new BGIndex(name, field);
                            popup.Close();
                        }, null, null, true);
                    }
                );
            };
        }
    }
}
