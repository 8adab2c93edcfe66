/*
 * Builds and draws the left-hand tree of a filter, with the root at the top and groups and
 * functions nested below. ReConstruct rebuilds the tree from the model each time it is called, and
 * ItemUi paints functions with validation errors in red.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Filter tree
    /// </summary>
    public class BGTreeViewFilter : BGTreeView<BGFilterFunctionA>
    {
        /// <summary>
        /// The only top-level node of the tree; every ReConstruct starts from it.
        /// </summary>
        private readonly BGFilterFunctionRoot root;

        public BGTreeViewFilter(BGFilterFunctionRoot root, string name) : base(name)
        {
            this.root = root;
            // The tree is built once here and again only when ReConstruct is called after a
            // structural change.
            ReConstruct();
        }


        protected override void ItemUi(BGFilterFunctionA obj, GUIStyle style, bool isCurrent)
        {
            
            // Groups and the root always use the default drawing; any other item is assumed to be
            // a BGFilterFunction.
            if (!(obj is BGFilterFunctionGroup))
            {
                var function = (BGFilterFunction) obj;
                if (function.Error != null) {
                    // Name returns "error" when Error is set, so that is the text shown.
                    var s = obj.Name;
                    GUIStyle redStyle;
                    // A copy of the selected-cell style is used for the current selection, so it
                    // stays highlighted while turning red.
                    if (!Equals(Selected, obj))
                    {
                        redStyle = new GUIStyle(BGStyle.Cell);
                        redStyle.normal.textColor = Color.red;
                    }
                    else
                    {
                        redStyle = new GUIStyle(BGStyle.CellSelected);
                        redStyle.normal.textColor = Color.red;
                    }

                    GUILayout.Label(s, redStyle);
                    return;
                }
            }

            
            base.ItemUi(obj, style, isCurrent);
        }

        /// <summary>
        /// creates tree by recursively nesting functions
        /// </summary>
        public void ReConstruct()
        {
            // Clearing Roots first discards nodes from an earlier build.
            Roots.Clear();

            //gather from root
            var rootNode = new BGTreeNode<BGFilterFunctionA>(this, root);
            Gather(rootNode);
            Roots.Add(rootNode);
        }

        
        /// <summary>
        /// Nodes attach to their parent through the Parent assignment. Groups recurse, while
        /// functions become leaf nodes.
        /// </summary>
        private void Gather(BGTreeNode<BGFilterFunctionA> current)
        {
            var model = current.Model;
            if (model is BGFilterFunctionGroup functionGroup)
            {
                // Child group nodes are created before function nodes.
                functionGroup.ForEachFunctionGroup(childFunctionGroup => Gather(new BGTreeNode<BGFilterFunctionA>(this,childFunctionGroup) {Parent = current}));
                functionGroup.ForEachFunction(function =>
                {
                    var node = new BGTreeNode<BGFilterFunctionA>(this,function);
                    node.Parent = current;                    
                });
            }
        }


       
    }
}
