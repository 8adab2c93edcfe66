/*
 * Editor drawing for calculated database fields, whose values come from a calculation graph,
 * generic over the result type T that subclasses display. In a table cell, Edit evaluates the
 * field for one entity and shows the result or the error as a button. Clicking it opens a popup
 * where the entity can get its own graph, fall back to the field's graph, or override that graph's
 * public variables. GetEditSettings edits the field-level graph itself. Both popups show a
 * variables table from GetTable. In the per-entity table, a value change that creates or clears
 * the entity's stored value sets a static flag; the Value column then throws
 * TableRebuildException, which the popup catches to build a fresh table that matches the new
 * stored state.
 */
using System;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = System.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFieldManagerCalcA<T> : BGFieldManagerA
    {
        /// <summary>
        /// Set by the variable change handlers when the entity's stored value is created or
        /// cleared, then read and reset by the Value column on the next repaint. Being static in a
        /// generic class, there is one flag per closed type T, shared by every open table of that
        /// type.
        /// </summary>
        private static bool throwException;

        /// <summary>
        /// Graph type passed to the graph window; the base returns the enum's default and
        /// subclasses such as the action manager override it.
        /// </summary>
        protected virtual BGCalcGraphTypeEnum ContextType => default(BGCalcGraphTypeEnum);

        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var calcField = (BGFieldCalcA<T>)field;
            // The stored value is the entity's own data for this field: either a separate graph or
            // a set of variable overrides. Null means the entity uses the field's graph unchanged.
            var calcValue = calcField.GetStoredValue(entity.Index);
            string text;
            string tooltip;
            T calculatedValue=default;
            GUIStyle style;
            // Evaluating the graph may throw; the cell then shows the error instead of a value, so
            // a failing graph still leaves the cell clickable.
            try
            {
                calculatedValue = calcField[entity.Id];
                text = tooltip = GetValueText(calculatedValue);
                // The style depends on whether this cell is last in the row and whether the entity
                // has its own stored value.
                style = BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, calcValue != null);
            }
            catch (Exception e)
            {
                // The exception may carry the failing unit under key "u"; with it the tooltip
                // reads "ERROR  at [unit] unit: message", without it "ERROR : message".
                var unit = e.Data["u"] as String;
                text = e.Message;
                tooltip = "ERROR " + (unit == null ? ":" : (" at [" + unit + "] unit: ")) + e.Message;
                style = fieldContext.Last ? BGStyle.CellButtonInvalid : BGStyle.CellButtonInvalidLB;
            }


            // Everything after this runs only on the frame in which the cell button is clicked.
            if (!GUILayout.Button(new GUIContent(text, tooltip), style, fieldContext.Options)) return;
            context.SetLastEditRequestEntityId(entity.Id, field.Id);

            BGEditorUtility.ResetKeyboardControl();


            // Built before the popup opens and reassigned from inside the popup closures, so a
            // rebuild replaces the table that later frames draw.
            var table = GetTable(entity, calcField);

            BGPopup.Popup("Edit", 340, 240, popup =>
            {
                // calculatedValue is the result captured when the button was clicked; the Value
                // tab does not evaluate it again.
                BGEditorUtility.TabPanel("Value", () => ShowValue(calculatedValue));
                GUILayout.Space(4);
                BGEditorUtility.TabPanel("Graph", () =>
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        // Edit opens the graph window with a getter rather than a graph, so the
                        // window rereads the entity's stored graph and gets null once the field is
                        // deleted or the graph removed.
                        if (calcValue?.Graph != null)
                        {
                            if (BGEditorUtility.Button("Edit [" + calcValue.Graph.UnitsCount + " nodes]", 0))
                            {
                                popup.Close();
                                BGCalcWindow.OpenWindow(new BGCalcGraphViewContext(() => !calcField.IsDeleted ? calcField.GetStoredValue(entity.Index)?.Graph : null, calcField.ResultCode, ContextType), null);
                            }
                        }

                        if (calcValue?.Graph != null)
                        {
                            // Deleting clears the entity's stored value so it falls back to the
                            // field's graph; the table is rebuilt for that state and ExitGUI
                            // abandons the rest of this GUI pass.
                            if (BGEditorUtility.Button("Delete", 50))
                            {
                                //clicked for created graph
                                field.ClearValue(entity.Index);
                                calcValue = null;
                                table = GetTable(entity, calcField);
                                GUIUtility.ExitGUI();
                            }
                        }
                        else if (calcField.Graph != null)
                        {
                            //inherited graph                     
                            BGEditorUtility.Label("[Inherited from field]");
                            // The entity has no graph of its own but the field has one; Create
                            // gives the entity a new empty graph with the field's result code,
                            // replacing any stored variable overrides.
                            if (BGEditorUtility.Button("Create", 50))
                            {
                                calcValue = new BGFieldCalcValue(field, entity) {Graph = BGCalcGraph.NewGraph(calcField.ResultCode)};
                                calcField.SetStoredValue(entity.Index, calcValue);
                                table = GetTable(entity, calcField);
                                GUIUtility.ExitGUI();
                            }
                        }
                        else
                        {
                            //nothing                         
                            BGEditorUtility.Label("[None]");
                            if (BGEditorUtility.Button("Create", 50))
                            {
                                calcValue = new BGFieldCalcValue(field, entity) {Graph = BGCalcGraph.NewGraph(calcField.ResultCode)};
                                calcField.SetStoredValue(entity.Index, calcValue);
                                table = GetTable(entity, calcField);
                                GUIUtility.ExitGUI();
                            }
                        }


                        GUILayout.FlexibleSpace();
                    });
                });

                try
                {
                    // Drawing can throw TableRebuildException from the Value column when the table
                    // no longer matches the entity's stored value; the table is then rebuilt and
                    // the pass abandoned.
                    table?.Gui();
                }
                catch (TableRebuildException)
                {
                    table = GetTable(entity, calcField);
                    GUIUtility.ExitGUI();
                }
            }, null, null, null);
        }

        /// <summary>
        /// Thrown only by the Value column built in GetTable(entity, field), and caught only around
        /// table.Gui() in Edit's popup.
        /// </summary>
        private class TableRebuildException : Exception
        {
        }

        /// <summary>
        /// Draws the calculated value in the popup's Value tab; the base draws nothing.
        /// </summary>
        protected virtual void ShowValue(T value)
        {
        }

        /// <summary>
        /// Cell text: null gives "N/A", anything else its ToString through string concatenation.
        /// Value-type results such as int are never null.
        /// </summary>
        protected virtual String GetValueText(T calculatedValue)
        {
            return calculatedValue != null ? "" + calculatedValue : "N/A";
        }

        public override string SettingsToString(BGField field)
        {
            var calcField = (BGFieldCalcA<T>) field;
            return calcField.Graph != null ? "Graph" : "No graph";
        }

        /// <summary>
        /// Field settings editor working on the field-level graph used by entities without their
        /// own graph; its table edits that graph's variables directly, without per-entity
        /// overrides.
        /// </summary>
        public override Action<BGField> GetEditSettings()
        {
            return field =>
            {
                var calcField = (BGFieldCalcA<T>)field;

                var table = GetTable(calcField);

                BGPopup2.Popup("Edit graph field settings", 300, 200, popup =>
                    {
                        BGEditorUtility.Horizontal(() =>
                        {
                            // Delete asks for confirmation before dropping the field's graph.
                            if (calcField.Graph != null && BGEditorUtility.Button("Delete", 50)) BGEditorUtility.Confirm("Are you sure you want to delete a graph?", () => { calcField.Graph = null; });

                            BGEditorUtility.Label("Graph");
                            if (BGEditorUtility.Button((calcField.Graph == null ? "Create" : "Edit [" + calcField.Graph.UnitsCount + " nodes]"), 0))
                            {
                                // Creating a graph also builds the variables table, which was null
                                // while there was no graph.
                                if (calcField.Graph == null)
                                {
                                    calcField.Graph = BGCalcGraph.NewGraph(calcField.ResultCode);
                                    table = GetTable(calcField);
                                }

                                popup.Close();


                                var fieldCalcA = calcField;

                                // The captured getter lets the graph window see the current graph,
                                // returning null after the graph is removed or the field deleted.
                                BGCalcWindow.OpenWindow(new BGCalcGraphViewContext(() =>
                                {
                                    var calcGraph = fieldCalcA.Graph;

                                    return calcGraph != null && !fieldCalcA.IsDeleted ? calcGraph : null;
                                }, calcField.ResultCode, ContextType), null);
                            }

                            // Reload round-trips the graph through its byte form: serialize,
                            // clear, then deserialize into the same object, rebuilding it against
                            // the current database structure.
                            if (calcField.Graph != null && BGEditorUtility.Button(new GUIContent("Reload", "Close the graph window and press on this button to reload the graph.Reloading the graph can be required after database structure changes"), 60))
                            {
                                var bytes = calcField.Graph.ToBytes();
                                calcField.Graph.Clear();
                                calcField.Graph.FromBytes(new ArraySegment<Byte>(bytes));
                            }

                            
                        });

                        table?.Gui();
                    }, null, null,null
                );
            };
        }

        /// <summary>
        /// Table over the field graph's own variables; null when the field has no graph.
        /// </summary>
        private static BGCalcVariablesTable GetTable(BGFieldCalcA<T> calcField)
        {
            var graph = calcField.Graph;
            if (graph == null) return null;

            var table = new BGCalcVariablesTable(graph);
            return table;
        }

        /// <summary>
        /// Per-entity table, with three cases. With no stored value, the field graph is shown. With
        /// a stored value without a graph, the field graph is shown with the entity's overrides
        /// applied (usingOverrides). With a stored value holding its own graph, no table is built,
        /// since that graph is edited in the graph window. The result is also null when the field
        /// has no graph.
        /// </summary>
        private static BGCalcVariablesTable GetTable(BGEntity entity, BGFieldCalcA<T> calcField)
        {
            bool usingOverrides = false;

            BGCalcGraph graph;
            var calcFieldCalc = calcField.GetStoredValue(entity.Index);
            if (calcFieldCalc != null)
            {
                if (calcFieldCalc.Graph == null)
                {
                    usingOverrides = true;
                    graph = calcField.Graph;
                }
                else return null;
            }
            else graph = calcField.Graph;

            if (graph == null) return null;

            var table = new BGCalcVariablesTable(graph);

            // Here graph is the field's graph, so this block runs whenever a table is built.
            if (calcField.Graph != null)
            {
                // Public variables are cloned into a private owner so table edits change the
                // copies, never the field graph's own variables.
                var varsOwner = new BGVarsOwner();
                calcField.Graph.GetVars(true).CloneTo(varsOwner);

                table.Provider = () => varsOwner.GetVars().Variables.Where(v => v.IsPublic).ToList();

                //ok, now we need to fill it with overidden values
                var storedOverrides = calcField.GetStoredValue(entity.Index);
                // Seeds each copy with the entity's override, if any, so the table shows the
                // values the entity uses. Example: a graph variable of 5 with a stored override of
                // 8 shows 8.
                foreach (var calcVar in table.Provider())
                {
                    if (storedOverrides != null)
                    {
                        //we need to set variables values
                        var fv = storedOverrides.GetVar(calcVar.Id);
                        if (fv != null)
                            calcVar.Value = fv.Value;
                    }

                    // Keeps overrides minimal. A value equal to the graph's drops its override,
                    // and an empty override set clears the stored value. A different value creates
                    // the stored value if needed and writes the override. Either creating or
                    // clearing the stored value sets throwException, since the table was built for
                    // the other state. Example: override 8 edited back to the graph's 5 removes
                    // the only override, clears the stored value and sets the flag.
                    calcVar.OnValueChange += () =>
                    {
                        //if we get here, it means we are editing field, using override graph
                        var calculatedVar = calcField.Graph.GetVars().GetVar(calcVar.Id);
                        var overrides = calcField.GetStoredValue(entity.Index);


                        if (Equals(calculatedVar.Value, calcVar.Value))
                        {
                            //value is the same as in graph - we need to remove it from overrides
                            if (overrides != null)
                            {
                                overrides.RemoveVar(calculatedVar.Id);
                                if (overrides.IsEmpty)
                                {
                                    //delete field - it will reset and rebuild table
                                    calcField.ClearValue(entity.Index);
                                    throwException = true;
                                }
                            }
                        }
                        else
                        {
                            if (overrides == null)
                            {
                                overrides = new BGFieldCalcValue(calcField, entity);
                                calcField.SetStoredValue(entity.Index, overrides);

                                throwException = true;
                            }

                            var overridesVar = overrides.GetVar(calculatedVar.Id) ?? overrides.AddVar(calculatedVar.Id);

                            overridesVar.Value = calcVar.Value;
                        }
                    };
                }

                // Narrow revert column. Its button is drawn over the empty cell's rect and is
                // enabled only when the entity overrides this variable with a value that differs
                // from the graph's.
                table.Add(new BGTableView<BGCalcVar>.Column("R")
                {
                    IsServiceColumn=true,
                    GetWidth = () => BGEditorUtility.MinRowHeight,
                    Gui = (variable, context) =>
                    {
                        GUILayout.Label("", BGStyle.Cell, context.Options);

                        var calcVar = calcField.Graph.GetVars(true).GetVar(variable.Id);
                        var overrides = calcField.GetStoredValue(entity.Index);

                        var isStyle = true;

                        if (overrides != null)
                        {
                            //ok, looks like it was overriden
                            var overriddenValue = overrides.GetVar(calcVar.Id);
                            if (overriddenValue != null && !Equals(overriddenValue.Value, calcVar.Value)) 
                                isStyle = false;
                        }

                        using (BGUsingEditor.DisableGUI(isStyle))
                        {
                            //can only restore if value was overriden
                            if (GUI.Button(GUILayoutUtility.GetLastRect(), "", BGStyle.ButtonRevert))
                            {
                                // Revert copies the graph value into the table copy and removes
                                // the override. It clears the stored value once no overrides
                                // remain, then exits the GUI pass.
                                variable.Value = calcVar.Value;

                                if (overrides != null)
                                {
                                    overrides.RemoveVar(variable.Id);
                                    if (overrides.IsEmpty)
                                        calcField.ClearValue(entity.Index);                                    
                                }

                                BGEditorUtility.ExitGui();
                            }
                        }
                    }
                });

            }

            //special edit for Value column:  may rebuild table
            var column = table.FindColumn(col => string.Equals(col.Name, "Value"));
            // Replaces the Value column's drawing so it first checks that the table still matches
            // the stored value, throwing TableRebuildException for Edit to catch when it does not.
            column.Gui = (v, viewContext) =>
            {
                // A pending flag is acted on only during a repaint event, then reset, so one
                // rebuild follows each change.
                if (throwException && BGEditorUtility.EventIsRepaint)
                {
                    throwException=false;
                    throw new TableRebuildException();
                }

                var field = calcField.GetStoredValue(entity.Index);
                // No stored value: a table built for overrides is stale because the stored value
                // was cleared; otherwise the variable is edited normally.
                if (field == null)
                {
                    if (usingOverrides) throw new TableRebuildException();
                    BGCalcVarEditorA.Get(v.TypeCode.TypeCode).Edit(variable: v, options: viewContext);
                    return;
                }

                // With a stored value, the table must have been built for overrides and the stored
                // value must hold no graph of its own; either mismatch forces a rebuild.
                if (!usingOverrides) throw new TableRebuildException();
                if (field.Graph != null) throw new TableRebuildException();
                BGCalcVarEditorA.Get(v.TypeCode.TypeCode).Edit(variable: v, options: viewContext);
            };
            return table;
        }


        /// <summary>
        /// Minimal owner for the cloned variables. It holds one container, returns it whatever
        /// createIfMissing says, and ignores change notifications, so nothing outside the table
        /// reacts to edits of the copies.
        /// </summary>
        private class BGVarsOwner : BGCalcVarsOwnerI
        {
            private readonly BGCalcVarContainer container;

            public BGVarsOwner()
            {
                container = new BGCalcVarContainer(this);
            }

            public BGCalcVarContainer GetVars(bool createIfMissing = false)
            {
                return container;
            }

            public void OnVarsChange()
            {
            }
        }
    }
}
