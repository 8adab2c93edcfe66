/*
 * Draws the right-hand editor for a single filter function. It shows the function's error and a
 * delete button, a button that opens a field chooser popup, an operator dropdown limited to
 * operators the chosen field supports, and then the operator's own GUI and description. Edits are
 * written straight into the BGFilterFunction, and deletion is reported through the inherited
 * OnDelete callback.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{

    /// <summary>
    /// View, representing filter function (single operation on a single field)
    /// </summary>
    public class BGPaneFilterFunction : BGPaneFilterFunctionA
    {
        private GUIStyle errorStyle;
        private readonly BGFilterFunction function;

        public BGPaneFilterFunction(BGFilterFunction function)
        {
            this.function = function;
        }

        public override void Gui()
        {
            // The red label style is built once and reused on later frames.
            errorStyle = BGEditorUtility.Assign(ref errorStyle, () => new GUIStyle {normal = {textColor = Color.red}});
           

            BGEditorUtility.Vertical(BGStyle.Pane, () =>
            {
                //Error & [Delete] row
                
                BGEditorUtility.Horizontal(() =>
                {
                    var error = function.Error;
                    if (error != null) GUILayout.Label(error, errorStyle);
                    GUILayout.FlexibleSpace();
                    if (GUILayout.Button("Delete Function", BGStyle.Button))
                    {
                        // The function is removed from its group first; OnDelete then lets the
                        // owning split pane rebuild the tree.
                        function.Parent.Remove(function);
                        OnDelete(function);
                    }
                });

                // Meta and field are looked up fresh each frame, so a null field shows as the
                // "None" error button.
                var meta = BGRepo.I.GetMeta(function.Root.MetaId);
                var field = meta.GetField(function.FieldId, false);

                using (BGUsingEditor.LabelWidth(80))
                {

                    //Field row
                    //label
                    //[select field]
                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label("Field", 80);
                        if (GUILayout.Button(field == null ? "None" : field.Name, field == null ? BGStyle.ButtonError : BGStyle.Button))
                        {
                            // The current field, if any, is passed as the initial path of the
                            // chooser.
                            var listView = new BGFBFieldsList(meta
                                , field == null ? null : new BGDBField.FieldPath(field), null);
                            // Choosing nothing clears the field; choosing a field stores its
                            // target field id and drops the operator when the new field cannot
                            // support it.
                            listView.OnSelect = (f) =>
                            {
                                if (f == null)
                                {
                                    function.FieldId = BGId.Empty;
                                }
                                else
                                {
                                    var targetField = f.TargetField;
                                    function.FieldId = targetField.Id;
                                    if (function.Operator != null && !function.Operator.Support(targetField)) function.Operator = null;
                                }
                                listView.Close();
                            };

                            BGPopup.Popup("Choose a field", 400, 500, g => listView.Gui(g));
                        }
                    });
                    //Operator row
                    if (!function.FieldId.IsEmpty && meta.HasField(function.FieldId))
                    {
                        //for current field get all of the supported operators
                        var operators = BGFilterOperatorA.GetOperators(meta.GetField(function.FieldId, true));
                        //set current operator as a drop down list bookmark
                        var i = function.Operator == null ? 0 : operators.FindIndex(o => o.Equals(function.Operator))+1;
                        //create operator options (first option - no operator)
                        var options = operators.ConvertAll(o => o.Name);
                        // Dropdown index 0 is "None", so list index k is shown at k+1; e.g.
                        // operators [A,B,C] with B current gives i = 2, and an operator not found
                        // gives -1+1 = 0.
                        options.Insert(0, "None");

                        //ui field - operator
                        var index = EditorGUILayout.Popup("Operator", i, options.ToArray(), BGStyle.Editor_MiniPopup);
                        // A new operator instance of the picked type is created, so choosing index
                        // 3 in the example yields a fresh C with default config.
                        if (index != i) function.Operator = index == 0 ? null : BGFilterOperatorA.Create(operators[index-1].GetType());
                    }

                    //Gui per operator
                    if (!function.FieldId.IsEmpty && function.Operator != null) function.Operator.Gui(function);
                    // The description help box is shown whenever an operator exists, even if no
                    // field is set.
                    if (function.Operator != null && function.Operator.Description != null) BGEditorUtility.HelpBox(function.Operator.Description, MessageType.Info);
                }
            });

        }
           
    }
}
