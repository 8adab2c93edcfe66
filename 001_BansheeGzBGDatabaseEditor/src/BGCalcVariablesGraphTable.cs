/*
 * Builds the variables table for one calc graph. Unlike its base, it lists every variable, adds a
 * delete button column and a Public column, and supplies an add popup. The popup keeps the chosen
 * type, name and type-specific add handler in captured locals across draw passes, validates the
 * name, then creates the variable either through the handler or directly from the type code.
 * Delete asks for confirmation, notifies OnBeforeVarDelete, then removes the variable by id.
 */
using System;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVariablesGraphTable : BGCalcVariablesTable
    {
        public BGCalcVariablesGraphTable(BGCalcGraph graph)
            : base(graph)
        {
            name = "Variables";
            // Replaces the public-only provider set by the base constructor.
            Provider = () => graph.GetVars(true).Variables;
            OnAdd = () =>
            {
                // Only type codes that support a default value are offered; both arrays come from
                // the same sequence, so index i in one matches index i in the other.
                var allowedCodes = BGCalcTypeCodeRegistry.TypeCodes.Where(c => c.SupportDefaultValue);
                var typeCodesArray = allowedCodes.ToArray();
                var namesArray = allowedCodes.Select(c => c.Name).ToArray();


                int namesIndex = 0;
                var newName = "";
                // A null handler, from a missing editor or one without an add handler, sends
                // creation down the plain type code path below.
                var handler = BGCalcVarEditorA.Get(typeCodesArray[namesIndex].TypeCode)?.VarAddHandler;

                BGPopup.Popup("Add a var", 400, 120, popup =>
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        GUILayout.Label("Var type", BGStyle.Editor_label);
                        var newNamesIndex = EditorGUILayout.Popup(namesIndex, namesArray, BGStyle.Editor_MiniPopup
                        );
                        // The handler is replaced only when the selection changes, so its own
                        // popup state survives repaints.
                        if (newNamesIndex != namesIndex)
                        {
                            namesIndex = newNamesIndex;
                            handler = BGCalcVarEditorA.Get(typeCodesArray[namesIndex].TypeCode)?.VarAddHandler;
                        }
                    });


                    BGEditorUtility.Horizontal(() =>
                    {
                        GUILayout.Label("Var name", BGStyle.Editor_label);
                        newName = EditorGUILayout.TextField(newName, BGStyle.Editor_textField);
                    });

                    handler?.Gui();


                    if (!BGEditorUtility.Button("Add a variable")) return;
                    BGCalcTypeCode typeCode = null;

                    // Checks run only after the button is pressed: an empty name first, then a
                    // name already used in the graph; each shows a message and keeps the popup
                    // open.
                    if (BGEditorUtility.ShowInfo(string.IsNullOrEmpty(newName), "Name can not be empty")) return;
                    if (BGEditorUtility.ShowInfo(graph.GetVars(true).GetVar(newName) != null,
                        "Name should be unique. Var with such name '" + newName + "' already exists")) return;
                    BGEditorUtility.CatchException(() =>
                        {
                            if (handler != null)
                            {
                                handler.Create(graph, newName);
                            }
                            else
                            {
                                BGCalcVar.Create(graph, newName, typeCode ?? typeCodesArray[namesIndex]);
                            }

                            // Reached only if creation did not throw, so a failed add leaves the
                            // popup open for correction.
                            MarkDirtyRepaint?.Invoke();

                            popup.Close();
                        }
                    );
                });
            };
        }

        protected override void AddColumns()
        {
            Add(new ColumnWithButton(
                "D",
                () => BGStyle.ButtonDelete,
                v => "",
                v =>
                {
                    BGEditorUtility.Confirm(
                        "Are you sure you want to delete " + v.Name + " variable?",
                        () =>
                        {
                            // Listeners run before removal, while the variable is still in the
                            // graph.
                            OnBeforeVarDelete?.Invoke(v);
                            graph.GetVars(true).RemoveVar(v.Id);
                        });
                })
            {
                IsServiceColumn = true,
                GetWidth = () => BGEditorUtility.MinRowHeight
            });

            AddColumnName();
            AddColumnType();
            AddColumnPublic();
            AddColumnValue();

            // Relies on AddColumnName having registered a ColumnString titled Name; a rename that
            // throws is caught and its message shown instead.
            var column = (ColumnString) FindColumn(c => c.Name == "Name");
            column.Setter = (v, s) =>
            {
                try
                {
                    v.Name = s;
                }
                catch (Exception e)
                {
                    BGEditorUtility.ShowInfo(true, e.Message);
                }
            };
        }
    }
}
