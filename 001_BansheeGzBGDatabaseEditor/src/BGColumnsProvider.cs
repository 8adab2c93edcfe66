/*
 * Builds the ordered list of columns for one meta's entity grid. The list starts with an id column
 * and service columns for selection, validation, an optional popup-editor button and the physical
 * index. Then comes one column per visible field, and last either two data-protection paint
 * columns or a delete button. Column widths are read from BGSettingsEditor.Model and held in
 * captured locals, and each resize updates the local and writes the setting back. Field columns
 * come from the optional provider delegate when it returns one; otherwise a delta-aware or plain
 * field column is built, depending on whether delta mode is on. Meta and dataProtectionUi are
 * copied from the table in the constructor, so later changes to those table members are not seen
 * here.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColumnsProvider
    {
        private readonly BGTableEntities table;
        private readonly BGMetaEntity Meta;
        private readonly BGDataProtectionUI dataProtectionUi;
        /// <summary>
        /// Optional hook tried first for every field column; a null delegate or a null result makes
        /// GetColumn build the default column.
        /// </summary>
        private readonly Func<BGField, BGFieldManagerA, BGTableView<BGEntity>.Column> GetColumnProvider;

        public BGColumnsProvider(BGTableEntities table, Func<BGField, BGFieldManagerA, BGTableView<BGEntity>.Column> GetColumnProvider = null)
        {
            this.table = table;
            this.GetColumnProvider = GetColumnProvider;
            Meta = table.Meta;
            dataProtectionUi = table.dataProtectionUi;
        }

        /// <summary>
        /// Creates new column objects on every call, and the order of the Add calls is the display
        /// order. The "#" column's width grows with the digit count of the highest index: 250
        /// entities give "249", 3 characters, so 30 px, unless MinRowHeight is larger.
        /// </summary>
        public List<BGTableView<BGEntity>.Column> GetColumns()
        {
            var list = new List<BGTableView<BGEntity>.Column>();

            //id colum width
            var idColumnWidth = BGSettingsEditor.Model.GetColumnWidthId(Meta.Id, 40);

            //entity id column
            var idColumn = new BGColumnEntityIdWithMenu(table, Meta, table.GetIdMenuOptions(), !Meta.IsManagingItsOwnEntities)
            {
                Tooltip = () => "Unique row's id",
                GetWidth = () => idColumnWidth,
                SetWidth = i =>
                {
                    // Updating the captured local keeps GetWidth in step with the stored setting
                    // without reading the settings each time it is asked.
                    idColumnWidth = i;
                    BGSettingsEditor.Model.SetColumnWidthId(Meta.Id, i);
                },
                IsGuiEnabled = () => !dataProtectionUi.PaintEnabled
            };

            // When the id column raises DataChanged, the table is marked dirty so its data is
            // refreshed.
            idColumn.DataChanged += table.MarkDataDirty;
            list.Add(idColumn);


            //selected column
            list.Add(new BGTableView<BGEntity>.Column("S")
            {
                IsServiceColumn = true,
                GetWidth = () => BGEditorUtility.MinRowHeight,
                Tooltip = () => "Click or Click-And-Drag over this column to select/deselect rows ",
                Gui = (entity, context) => table.entitySelection.ColumnGui(entity, context, context.ColumnIndex == context.ColumnsCount - 1)
            });

            //legit column
            list.Add(new BGTableView<BGEntity>.Column("Ok")
            {
                IsServiceColumn = true,
                GetWidth = () => BGEditorUtility.MinRowHeight,
                IsHidden = () => !BGValidation.On,
                Tooltip = () => "This column shows if the row is valid or not",
                Gui = (entity, context) =>
                {
                    // The empty label takes the cell's layout space with the given options, then
                    // ShowEntityValid is called for this row's id.
                    GUILayout.Label("", BGStyle.Cell, context.Options);
                    BGValidation.ShowEntityValid(entity.Id);
                }
            });

            //open entity editor
            if (BGEditorPrefs.ShowPopupEditorColumn)
            {
                // Added only when the editor preference is on, so the number and positions of the
                // later columns depend on it.
                list.Add(new BGTableView<BGEntity>.Column("F")
                {
                    IsServiceColumn = true,
                    GetWidth = () => BGEditorUtility.MinRowHeight,
                    Tooltip = () => "Click on button to open popup row editor",
                    Gui = (entity, context) =>
                    {
                        // The last column uses CellButton and any other position uses
                        // CellButtonLB.
                        if (GUILayout.Button("f", context.Last ? BGStyle.CellButton : BGStyle.CellButtonLB, context.Options))
                            BGEntityEditWindow.OpenWindow(entity);
                    }
                });
            }

            //index column 
            list.Add(new BGTableView<BGEntity>.ColumnInt("#", entity => entity.Index)
            {
                IsServiceColumn = true,
                Tooltip = () => "Physical row index",
                GetWidth = () => Mathf.Max(BGEditorUtility.MinRowHeight, (Meta.CountEntities - 1).ToString().Length * 10)
            });

            //fields column
            AddFieldsColumns(list);

            //data protection paint columns
            if (dataProtectionUi.PaintEnabled)
            {
                // In paint mode the D and E columns replace the delete button, and each cell is
                // handled by dataProtectionUi for delete or edit rules.
                list.Add(new BGTableView<BGEntity>.Column("D")
                {
                    IsServiceColumn = true,
                    GetWidth = () => BGEditorUtility.MinRowHeight,
                    Tooltip = () => "Paint row delete rules",
                    Gui = (entity, context) => dataProtectionUi.ProcessRowDelete(entity, context)
                });
                list.Add(new BGTableView<BGEntity>.Column("E")
                {
                    IsServiceColumn = true,
                    GetWidth = () => BGEditorUtility.MinRowHeight,
                    Tooltip = () => "Paint row edit rules",
                    Gui = (entity, context) => dataProtectionUi.ProcessRowEdit(entity, context)
                });
            }
            else
            {
                //delete column

                var deleteButtonColumn = new BGTableView<BGEntity>.ColumnWithButton("D", () => table.deltaFilterOnWithRemoveState ? BGStyle.ButtonRevert : BGStyle.ButtonDelete, entity => "",
                        entity =>
                        {
                            // With the warning disabled the row is deleted at once; otherwise
                            // Delete runs only inside the Confirm callback.
                            if (BGEditorPrefs.DisableDeleteWarning)
                                table.Delete(entity);
                            else
                            {
                                var name = BGEditorUtility.GetEntityName(entity);
                                // The entity name is shown in brackets only when it is non-empty,
                                // so a nameless entity gets a plain question.
                                BGEditorUtility.Confirm("Are you sure you want to delete entity " + (string.IsNullOrEmpty(name) ? "" : "[" + name + "]") + "? (You can disable this popup under Settings->Preferences->Disable warning popup on entity deleting)", () =>
                                {
                                    table.Delete(entity);
                                });
                            }
                        })
                    {
                        Tooltip = () => "Delete",
                        IsServiceColumn = true,
                        GetWidth = () => BGEditorUtility.MinRowHeight,
                        BeforeGui = () =>
                        {
                            // In the delta removed-state view the button uses the revert style;
                            // GUI.enabled is forced on just for this button and set back to false
                            // in AfterGui.
                            if (table.deltaFilterOnWithRemoveState)
                                GUI.enabled = true;
                        },
                        AfterGui = () =>
                        {
                            if (table.deltaFilterOnWithRemoveState)
                                GUI.enabled = false;
                        },
                        IsDisabled = (e) => table.deltaOn && dataProtectionUi.IsDeleteDisabled(e.MetaId, e.Id)
                    }
                   ;
                list.Add(deleteButtonColumn);
            }
            return list;
        }

        /// <summary>
        /// Appends columns in ForEachField order. It skips fields in the saved hidden list, the
        /// entity-name field when the meta's EmptyName is set, and fields with no editor manager,
        /// which are only logged.
        /// </summary>
        public void AddFieldsColumns(List<BGTableView<BGEntity>.Column> columns)
        {
            var meta = Meta;
            var hidden = BGSettingsEditor.Model.GetHiddenFieldsList(meta.Id);

            meta.ForEachField(field =>
            {
                // A null hidden list means no field is hidden.
                if (hidden != null && hidden.Contains(field.Id)) return;
                if (Meta.EmptyName && field is BGFieldEntityName) return;

                var editor = BGFieldManagerA.GetManager(field.GetType(), true);
                if (editor == null)
                {
                    Debug.Log(BGUtil.Format("Unable to find field editor for $ field type: field name is $", field.GetType(), field.Name));
                    return;
                }

                // Managers that show a button get this field's text provider before the column is
                // built.
                var managerI = editor as BGFieldManagerWithButtonI;
                if (managerI != null)
                    managerI.ButtonTextProvider = BGButtonTextProviderFactory.GetButtonTextProvider(field);

                var fieldColumn = GetColumn(field, editor);
                AssignColumnWidthHandlers(fieldColumn, meta, field.Id);
                columns.Add(fieldColumn);
            });
        }

        /// <summary>
        /// In delta mode the state values are passed as lambdas, so the column reads the table's
        /// current delta state on each use rather than a value fixed at construction.
        /// </summary>
        public BGTableView<BGEntity>.Column GetColumn(BGField field, BGFieldManagerA editor)
        {
            var column = GetColumnProvider?.Invoke(field, editor);
            if (column != null) return column;

            BGColumnField columnField;

            // deltaMeta may be null, and then the delta column gets a null field.
            if (table.deltaOn)
                columnField = new BGColumnDelta(table.Context, field, editor, table.entitySelection, dataProtectionUi, table.shortCutsController,
                    () => table.deltaFilterOnWithRemoveState,
                    () => table.deltaCurrentEntityIsAdded,
                    table.deltaMeta?.GetField(field.Id, false),
                    () => table.deltaCurrentEntity
                    );
            else
                columnField = new BGColumnField(table.Context, field, editor, table.entitySelection, dataProtectionUi, table.shortCutsController);
                
            // Both column kinds share the table's row highlighter.
            columnField.rowHighLighter = table.rowHighLighter;

            return columnField;
        }

        /// <summary>
        /// Static so any field column can be given persisted widths; 100 is the width used when
        /// nothing is stored. GetWidth and SetWidth share the captured width, so a resize changes
        /// what GetWidth returns at once and also saves it.
        /// </summary>
        public static void AssignColumnWidthHandlers(BGTableView<BGEntity>.Column fieldColumn, BGMetaEntity meta, BGId fieldId)
        {
            var width = BGSettingsEditor.Model.GetColumnWidth(meta.Id, fieldId, 100);
            fieldColumn.GetWidth = () => width;
            fieldColumn.SetWidth = i =>
            {
                width = i;
                BGSettingsEditor.Model.SetColumnWidth(meta.Id, fieldId, i);
            };
        }
    }
}
