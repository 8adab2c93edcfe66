using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Holder of right-left pane: left pane - (tree) view of the filter structure (Functions are nested within the functions group and root objects), right - selected filter function
    /// </summary>
    public class BGSplitPaneFilter : BGSplitPane<BGTreeViewFilter, BGPaneFilterFunctionA>
    {
        /// <summary>
        /// Both views start null; the tree is created here and the right pane is set on selection.
        /// </summary>
        public BGSplitPaneFilter(BGFilterFunctionRoot root, Func<float> heightGetter) : base(null, null)
        {
            HeightGetter = heightGetter;
            LeftView = new BGTreeViewFilter(root, "Filter") { OnSelect = SelectedChanged };
        }


        /// <summary>
        /// Left width is stored in editor settings so it is kept across windows and sessions.
        /// </summary>
        public override float GetLeftWidth()
        {
            return BGSettingsEditor.Model.FilterLeftWidth;
        }

        public override void SetLeftWidth(float width)
        {
            BGSettingsEditor.Model.FilterLeftWidth = width;
            BGSettingsEditor.FireChange();
        }

        private void SelectedChanged(BGFilterFunctionA functionA)
        {
            //handle changed structure
            void ONStructureChanged(BGFilterFunctionA f)
            {
                LeftView.ReConstruct();
                LeftView.Selected = f;
                SelectedChanged(f);
                GUIUtility.ExitGUI();
            }

            //define right
            switch (functionA)
            {
                //if nothing is selected - clear right pane
                case null:
                    AssignRight(null);
                    break;

                //if we selected a group or root - show it in GUI (BGPaneFilterFunctionRoot may contain additional elements - like definition of a meta, etc)                
                case BGFilterFunctionGroup functionGroup:
                {
                    // The root check has to come first, since the root is also a group.
                    BGPaneFilterFunctionGroup sel = functionGroup is BGFilterFunctionRoot root
                        ? new BGPaneFilterFunctionRoot(root, ONStructureChanged)
                        : new BGPaneFilterFunctionGroup(functionGroup, ONStructureChanged);
                    AssignRight(sel);
                    break;
                }
                // single function - functin gui
                default:
                    AssignRight(new BGPaneFilterFunction((BGFilterFunction)functionA));
                    break;
            }

            // Ends the current GUI pass so the new right pane is laid out from the next event.
            GUIUtility.ExitGUI();
        }

        /// <summary>
        /// Move focus from pane to pane
        /// </summary>
        /// <param name="pane"></param>
        public void AssignRight(BGPaneFilterFunctionA pane)
        {
            // The old pane is detached before replacing it so only the shown pane can report
            // deletes.
            if (RightView != null) RightView.OnDelete = null;
            RightView = pane;
            if (pane != null) pane.OnDelete = DeleteFunction;
        }

        /// <summary>
        /// Right filter pane notifies on function delete
        /// </summary>
        /// <param name="obj"></param>
        private void DeleteFunction(BGFilterFunctionA obj)
        {
            LeftView.ReConstruct();
            // After a delete the parent group is selected in the tree, but the right pane is left
            // empty.
            LeftView.Selected = obj.Parent;
            RightView = null;
            GUIUtility.ExitGUI();
        }
    }
}
