/*
 * Builds the editor tree of tables, plus views and fields if configured, from the open repository,
 * draws each item with a type badge, and handles arrow-key navigation. Rebuild gathers metas into
 * a shared static buffer, sorts them alphabetically if that setting is on, makes each a root node,
 * adds field nodes under table roots, then lets every meta manager adjust the tree. Arrow keys
 * don't change Selected directly; they report the next item, in visible tree order, to
 * config.KeysNavigationSelect.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTreeViewMeta : BGTreeView<BGMetaObject>
    {
        /// <summary>
        /// Options for building the tree; a null config is replaced with one where every option is
        /// off.
        /// </summary>
        public class TreeConfig
        {
            public bool IncludeFields;
            public Predicate<BGField> fieldFilter;
            public Predicate<BGMetaEntity> metaFilter;
            public bool IncludeViews;
            public Action<BGMetaObject> KeysNavigationSelect;
        }

        private readonly TreeConfig config;
        private readonly GUILayoutOption[] itemOptions = {GUILayout.Height(BGEditorUtility.MinRowHeight)};
        /// <summary>
        /// Static buffer shared by every tree, cleared before and after each use.
        /// </summary>
        private static readonly List<BGMetaObject> TempList = new List<BGMetaObject>();
        
        public BGTreeViewMeta(TreeConfig config) : base("Metas")
        {
            this.config = config ?? new TreeConfig();
            Rebuild();
        }

        public void Rebuild()
        {
            // Without an open repository, the existing roots are left unchanged.
            if (!BGRepo.Ok) return;

            Roots.Clear();
            TempList.Clear();

            BGRepo.I.ForEachMeta(meta =>
                {
                    TempList.Add(meta);
                }, 
                config.metaFilter);

            if (config.IncludeViews)
                BGRepo.I.ForEachView(view =>
                {
                    TempList.Add(view);
                });

            if (BGSettingsEditor.Model.MetasOrder == BGSettingsEditorModel.MetaOrderEnum.Alphabetical)
                TempList.Sort((meta1, meta2) => string.Compare(meta1.Name, meta2.Name, StringComparison.Ordinal));

            foreach (var metaObject in TempList)
            {
                Roots.Add(new BGTreeNode<BGMetaObject>(this, metaObject));
            }

            TempList.Clear();

            if (config.IncludeFields)
            {
                ForEachRoot(node =>
                {
                    // Only table roots get field children; view roots are skipped.
                    var metaEntity = node.Model as BGMetaEntity;
                    if (metaEntity == null) return;
                    metaEntity.ForEachField(field => { new BGTreeNode<BGMetaObject>(this, field) {Parent = node}; }, config.fieldFilter);
                });
            }

            // Runs after all nodes exist, so managers such as the nested one can reparent nodes.
            BGMetaManagerA.ForEachManager(manager => { manager.PostProcess(this); });
        }

        protected override void ItemUi(BGMetaObject meta, GUIStyle style, bool isCurrent)
        {
            GUILayout.Label(meta.Name, style, itemOptions);

            //if not a repaint event - then this is key event
            if (!BGEditorUtility.EventIsRepaint)
            {
                if (config.KeysNavigationSelect != null)
                {
                    var @event = Event.current;

                    //press key
                    if (Selected != null && @event.type == EventType.KeyDown && GUIUtility.keyboardControl == 0)
                    {
                        switch (@event.keyCode)
                        {
                            case KeyCode.UpArrow:
                                MoveUp();
                                break;
                            case KeyCode.DownArrow:
                                MoveDown();
                                break;
                            case KeyCode.LeftArrow:
                                Collapse();
                                break;
                            case KeyCode.RightArrow:
                                Expand();
                                break;
                        }
                    }
                }

                return;
            }

            // On repaint, a type badge follows the name: the meta type for tables, "VIEW" for
            // views.
            var entityMeta = meta as BGMetaEntity;
            if (entityMeta != null)
            {
                BGListViewMeta.DrawMetaType(entityMeta, isCurrent);
                return;
            }
            
            var metaView = meta as BGMetaView;
            if (metaView != null)
            {
                BGListViewMeta.DrawMetaType("VIEW", isCurrent);
            }
        }

        /// <summary>
        /// Acts only when the state would change and the node has children; ExitGui then ends the
        /// current pass so the tree is redrawn.
        /// </summary>
        private void Collapse()
        {
            var node = Find(o => o == Selected);
            if (node != null && !node.Collapsed && node.HasChildren)
            {
                node.Collapsed = true;
                BGEditorUtility.ExitGui();
            }
        }

        private void Expand()
        {
            var node = Find(o => o == Selected);
            if (node != null && node.Collapsed && node.HasChildren)
            {
                node.Collapsed = false;
                BGEditorUtility.ExitGui();
            }
        }

        /// <summary>
        /// Moves to the item drawn above. For siblings A (expanded, with children a1 and a2) and B,
        /// Up from B selects a2, the deepest last visible node under A.
        /// </summary>
        private void MoveUp()
        {
            var node = Find(o => o == Selected);
            
            if (node == null) return;

            var brothers = node.Parent == null ? Roots : node.Parent.Children;
            var index = brothers.FindIndex(n => n == node);

            if (index == -1) return;
            
            //first brother, then select parent if exists
            if (index == 0)
            {
                // The first child selects its parent; the first root wraps to the last root.
                var mostRight = node.Parent ?? Roots[Roots.Count-1];
                config.KeysNavigationSelect(mostRight.Model);
                return;
            }

            var left = brothers[index - 1];

            //most right child of the preceding brother
            var current = left;
            // The descent is capped at 1000 steps.
            for (var i = 0; !current.Collapsed && current.HasChildren && i++ < 1000; current = current.Children[current.Children.Count-1]);

            config.KeysNavigationSelect(current.Model);
        }

        /// <summary>
        /// Moves to the item drawn below: the first child if expanded, else the next sibling, else
        /// the next sibling of the nearest ancestor that has one, else the tree wraps.
        /// </summary>
        private void MoveDown()
        {
            var node = Find(o => o == Selected);
            
            if (node == null) return;

            var brothers = node.Parent == null ? Roots : node.Parent.Children;
            var index = brothers.FindIndex(n => n == node);

            if (index == -1) return;

            //first child, if exists
            if (!node.Collapsed && node.HasChildren)
            {
                config.KeysNavigationSelect(node.Children[0].Model);
                return;
            }
            
            //not the last brother, go to the next brother
            if (index < brothers.Count - 1)
            {
                config.KeysNavigationSelect(brothers[index + 1].Model);
                return;
            }
            
            BGTreeNode<BGMetaObject> brother = null;
            
            //next brother of the nearest parent
            var currentNode = node;
            for (var i = 0; currentNode.Parent != null && i++ < 1000; currentNode = currentNode.Parent)
            {
                var parentIndex = currentNode.Parent.Children.FindIndex(n => n == currentNode);
                if (parentIndex < currentNode.Parent.Children.Count-1)
                {
                    brother = currentNode.Parent.Children[parentIndex + 1];
                    break;
                }
            }

            if (brother != null)
            {
                config.KeysNavigationSelect(brother.Model);
                return;
            }

            // If the loop ran out of parents, currentNode is the top root above the node; Down
            // from the last item of the last root then wraps to the first root.
            var rootIndex = Roots.FindIndex(n => n == currentNode);
            
            if (rootIndex != -1) config.KeysNavigationSelect(rootIndex == Roots.Count-1 ? Roots[0].Model : Roots[rootIndex+1].Model);
        }
    }
}
