/*
 * Draws the right-hand editor for a group of filter functions: an OR/AND toggle and buttons to
 * delete the group or add a child group or function. Structural edits mutate the group and then
 * call onStructureChanged with the item that should become selected. Subclasses append content
 * through OnGui.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// group of filter functions
    /// </summary>
    public class BGPaneFilterFunctionGroup : BGPaneFilterFunctionA
    {
        /// <summary>
        /// onStructureChanged receives the new child after an add, or null after a delete.
        /// </summary>
        public BGPaneFilterFunctionGroup(BGFilterFunctionGroup group, Action<BGFilterFunctionA> onStructureChanged)
        {
            // The content scrolls inside the pane.
            UseScrollView = true;

            //Ui layout
            Add(new DefaultView(() =>
            {
                //Header - select "or"\"and", [add]
                BGEditorUtility.Horizontal(BGStyle.Pane, () =>
                {
                    // Unchecked means children are combined with AND.
                    group.Or = EditorGUILayout.Toggle("Use OR (not AND)", group.Or, BGStyle.Editor_Toggle);
                    GUILayout.FlexibleSpace();

                    //[Delete group]
                    using (BGUsingEditor.DisableGUI(group.Parent == null))
                    {
                        // The button is disabled when the group has no parent, which is the case
                        // for the root.
                        if (GUILayout.Button("Delete Group", BGStyle.Button))
                        {
                            group.Parent?.Remove(group);
                            onStructureChanged(null);
                        }
                    }
                    //[add group]
                    if (GUILayout.Button("Add Group", BGStyle.Button))
                    {
                        // Parent is set before Add so the child can reach the root's meta id.
                        var child = new BGFilterFunctionGroup {Parent = group};
                        @group.Add(child);
                        onStructureChanged(child);
                    }
                    //[add function]
                    if (GUILayout.Button("Add Function", BGStyle.Button))
                    {
                        var child = new BGFilterFunction {Parent = group};
                        @group.Add(child);
                        onStructureChanged(child);
                    }
                });

                //customize
                OnGui();
            }));
        }

        /// <summary>
        /// customize
        /// </summary>
        protected virtual void OnGui()
        {
        }
    }
}
