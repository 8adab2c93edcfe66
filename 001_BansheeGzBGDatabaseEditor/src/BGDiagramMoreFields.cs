/*
 * A button shown when a table has more than MaxFields plain fields. Clicking it opens a popup
 * table listing the hidden fields, with a toggle to list all of them. It keeps a reference to the
 * node's full field list, and the table slices that list from index MaxFields onward.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase.Editor;
using UnityEngine;
using UnityEngine.UIElements;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGDiagramMoreFields : Button
    {
        private const int PopupHeight = 400;
        private readonly List<BGField> fields;

        public BGDiagramMoreFields(BGMetaEntity meta, List<BGField> fields)
        {
            this.fields = fields;
            // For example, 14 fields give "4 more...".
            text = $"{fields.Count-BGDiagramMetaNode.MaxFields} more...";

            // Naming by meta id plus "more" keeps the button's name distinct from port names.
            name = meta.Id +"more";

            style.marginTop = 4;
            style.marginLeft = 4;
            style.marginBottom = 4;
            style.marginRight = 4;
            style.unityTextAlign = TextAnchor.MiddleRight;

            clicked += OnClick;
        }

        private void OnClick()
        {
            // A new table is built on each click, so "Show all" starts off again every time.
            var table = new FieldsTable(fields);

            BGPopup.Popup("Fields",300,PopupHeight,popup =>
            {
                table.Gui();
            });
        }

        private class FieldsTable : BGTableView<BGField>
        {
            private readonly List<BGField> fields;
            private readonly List<BGField> result = new List<BGField>();
            private bool showAll;

            public FieldsTable(List<BGField> fields) : base("Fields", null)
            {
                // With showAll on, the full list is returned. Otherwise the reused result list is
                // refilled with fields from index MaxFields onward, for example indices 10 to 13
                // of 14. The button only exists when there are more than MaxFields fields, so the
                // count is positive.
                Provider = () =>
                {
                    if (showAll) return fields;
                    result.Clear();
                    result.AddRange(fields.GetRange(BGDiagramMetaNode.MaxFields, fields.Count-BGDiagramMetaNode.MaxFields));
                    return result;
                };

                Add(new ColumnString("name", field => field.Name, null)
                    {GetWidth = () => 150});

                Add(new ColumnString("type", BGDiagramField.GetFieldType, null)
                    {GetWidth = () => 130});


                HeightProvider = () => PopupHeight;
            }

            protected override void AdditionalHeader()
            {
                BGEditorUtility.Horizontal(
                    new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)}, () =>
                    {
                        // When collapsed, the label states how many leading fields are left out.
                        BGEditorUtility.Toggle($"Show all{(showAll ? "" : $" ({BGDiagramMetaNode.MaxFields} is hidden)")}",
                            showAll, b => showAll = b);
                    });
            }
        }
    }
}
