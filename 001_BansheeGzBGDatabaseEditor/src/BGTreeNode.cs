using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// One node of a BGTreeView: the model, its parent and children, and whether its children are
    /// shown. A node without a parent is one of the tree's roots once it is added to Roots.
    /// </summary>
    public class BGTreeNode<T> where T : BGObjectWithNameI
    {
        private const int Indent = 12;

        private readonly BGTreeView<T> tree;
        private readonly T model;
        private readonly List<BGTreeNode<T>> children = new List<BGTreeNode<T>>();
        private BGTreeNode<T> parent;

        public bool Collapsed;

        public BGTreeNode(BGTreeView<T> tree, T model)
        {
            this.tree = tree;
            this.model = model;
        }

        public T Model => model;

        public List<BGTreeNode<T>> Children => children;

        public bool HasChildren => children.Count > 0;

        /// <summary>
        /// Setting a parent moves the node from its old place (the old parent's children or the
        /// tree's roots) to the end of the new parent's children; null moves it back to the roots.
        /// </summary>
        public BGTreeNode<T> Parent
        {
            get => parent;
            set
            {
                if (value == parent) return;
                if (parent == null) tree.Roots.Remove(this);
                else parent.children.Remove(this);
                parent = value;
                if (parent == null) tree.Roots.Add(this);
                else parent.children.Add(this);
            }
        }

        private int Depth
        {
            get
            {
                var depth = 0;
                for (var node = parent; node != null; node = node.parent) depth++;
                return depth;
            }
        }

        public BGTreeNode<T> Find(Predicate<T> func)
        {
            if (func(model)) return this;
            foreach (var child in children)
            {
                var node = child.Find(func);
                if (node != null) return node;
            }

            return null;
        }

        public void OnGui(BGTreeRenderContext context)
        {
            var viewport = context as BGTreeRenderViewportContext;
            viewport?.ProcessNode(this);

            // Rows outside the viewport are only counted; the viewport adds the space they take.
            if (viewport == null || viewport.state == BGTreeRenderViewportContext.ViewPortState.ShowingData)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.Space(Depth * Indent);
                    if (HasChildren)
                    {
                        var icon = Collapsed ? BGBinaryResources.BGTreeNodeCollapsed : BGBinaryResources.BGTreeNodeExpanded;
                        if (GUILayout.Button(new GUIContent(icon.Texture, Collapsed ? "Expand" : "Collapse"), GUIStyle.none, GUILayout.Width(Indent), GUILayout.Height(BGEditorUtility.MinRowHeight)))
                        {
                            Collapsed = !Collapsed;
                            BGEditorUtility.ExitGui();
                        }
                    }
                    else GUILayout.Label(BGBinaryResources.BGTreeNodeLeaf.Texture, GUIStyle.none, GUILayout.Width(Indent), GUILayout.Height(BGEditorUtility.MinRowHeight));

                    tree.OnGui(context, model);
                });
            }

            context.CurrentRow++;

            if (Collapsed) return;
            foreach (var child in children) child.OnGui(context);
        }
    }
}
