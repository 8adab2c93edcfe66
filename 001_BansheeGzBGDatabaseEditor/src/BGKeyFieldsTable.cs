/*
 * Edits the ordered list of fields that make up a key, and the key window reads that list back on
 * submit. Every row is drawn from the shared fields list. The up and down buttons swap a row with
 * its neighbour, and the delete button removes the row and ends the current GUI pass. The add
 * action opens a popup that lists the entity's key-capable fields not yet chosen, and picking one
 * appends it and closes the popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGKeyFieldsTable : BGTableView<BGField>
    {
        /// <summary>
        /// This table owns the list and Provider returns it. Callers fill or read it through
        /// Fields, so the order here is the key's field order.
        /// </summary>
        private readonly List<BGField> fields = new List<BGField>();

        public List<BGField> Fields => fields;

        /// <summary>
        /// The name column reads this width and writes it back when resized. It starts at 200 and
        /// is not persisted between instances.
        /// </summary>
        private float nameWidth = 200f;

        public BGKeyFieldsTable(BGMetaEntity meta):base("Key fields", null)
        {
            Provider = () => fields;

            Add(new ColumnString("Field", field => field.Name, null)
            {
                GetWidth = () => nameWidth,
                SetWidth = v => nameWidth = v
            });

            // Moving up swaps the row with the previous one. The first row's button is disabled,
            // and Swap would ignore index -1 anyway.
            Add(new ColumnWithButton("↑", () => BGStyle.ButtonMoveUp, field => "", field =>
            {
                var index = fields.IndexOf(field);
                Swap(index, index - 1);
            })
            { GetWidth = () => BGEditorUtility.MinRowHeight, IsDisabled = field => fields.IndexOf(field) == 0 });

            // Moving down swaps the row with the next one. The last row's button is disabled,
            // because index Count would be out of range.
            Add(new ColumnWithButton("↓", () => BGStyle.ButtonMoveDown, field => "", field =>
            {
                var index = fields.IndexOf(field);
                Swap(index, index + 1);
            })
            { GetWidth = () => BGEditorUtility.MinRowHeight, IsDisabled = field => fields.IndexOf(field) == fields.Count-1});
            Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete, field => "", field =>
            {
                fields.Remove(field);
                // The list has just changed while its rows are being drawn, so the rest of this
                // GUI pass is abandoned.
                BGEditorUtility.ExitGui();
            })
            { GetWidth = () => BGEditorUtility.MinRowHeight });

            OnAdd = () =>
            {
                //find all fields
                var availableFields = meta.FindFields(null, field=>field.CanBeUsedAsKey);
                // Except drops the fields already chosen, so the same field cannot be added twice.
                availableFields = availableFields.Except(fields).ToList();
                
                var list = new FieldsList(availableFields);
                
                BGPopup.Popup("Select a field",400,400, popup =>
                    {
                        // The popup callback runs on every GUI frame, so OnSelect is assigned only
                        // on the first frame and keeps that frame's popup reference.
                        if (list.OnSelect == null) list.OnSelect = field =>
                            {
                                fields.Add(field);
                                popup.Close();
                            };
                        list.Gui();
                    }
                );
            };

        }

        private void Swap(int index1, int index2)
        {
            // If either index is out of range, nothing changes. For example, moving row 0 up calls
            // Swap(0, -1) and returns.
            if (index1 < 0 || index1 >= fields.Count || index2 < 0 || index2 >= fields.Count) return;
            //swap
            var nameIndex1 = fields[index1];
            var nameIndex2 = fields[index2];
            fields[index2] = nameIndex1;
            fields[index1] = nameIndex2;
        }

        /// <summary>
        /// Lists the fields that were available when the add button was pressed; the popup does not
        /// refresh this snapshot.
        /// </summary>
        private class FieldsList : BGListView<BGField>
        {
            public FieldsList(List<BGField> availableFields) : base("Fields", () => availableFields)
            {
            }
        }
    }

}
