/*
 * A picker for rows of a nested table, with two modes: a flat list of every row, each labelled
 * with its chain of owner names, or a chain where the user picks an owner row at each level down
 * to the target table. The outer chooser holds one of the two views at a time, chosen by
 * flattenHierarchy, which is read from and written back to editor preferences. Switching modes
 * rebuilds the view, carries over the filter and the selected row, then aborts the current GUI
 * pass. Picked rows reach the caller through onSelect, which the views read only when a row is
 * chosen.
 */
using System;
using System.Linq;
using System.Text;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEntityNestedChoser : BGMetaManagerA.EntityChoser
    {
        /// <summary>
        /// Flat mode: every row of the nested table in one paged list, labelled by NameProvider
        /// with its owner chain.
        /// </summary>
        private class MetaList : BGView
        {
            public Predicate<BGEntity> Filter;

            public BGEntity Selected
            {
                get { return list.Selected; }
                // The pager gets the full unpaged, filtered list, because the paged list would not
                // contain a row that sits on another page.
                set
                {
                    list.InitSelected(value);
                    pager.Sync(value, ProviderNoPager());
                }
            }

            private readonly BGMetaNested meta;
            private readonly BGEntityList list;
            private readonly BGPager<BGEntity> pager;

            private readonly Action<BGEntity> onSelected;
            private readonly Action switchFlattenHierarchy;
            
            /// <summary>
            /// Buffer handed to EntitiesToList on each ProviderNoPager call.
            /// </summary>
            private readonly System.Collections.Generic.List<BGEntity> entities = new System.Collections.Generic.List<BGEntity>();
            
            public MetaList(BGMetaNested meta, Action<BGEntity> onSelected, Action switchFlattenHierarchy)
            {
                this.meta = meta;
                this.onSelected = onSelected;
                this.switchFlattenHierarchy = switchFlattenHierarchy;

                pager = new BGPager<BGEntity>();

                list = new BGEntityList(meta, Provider) {CustomNameProvider = NameProvider, OnSelect = onSelected};
            }

            /// <summary>
            /// Builds a label by walking up the owners and prepending each name with an arrow. For
            /// example, row "Sword" whose owner is "Hero" in a non-nested table gives "Hero→Sword":
            /// the first pass inserts "→" and "Hero", then Hero's meta is not nested, so the loop
            /// stops.
            /// </summary>
            private string NameProvider(BGEntity entity)
            {
                var i = 0;

                var result = new StringBuilder(BGEditorUtility.GetEntityName(entity));

                while (true)
                {
                    var nestedMeta = entity.Meta as BGMetaNested;
                    if (nestedMeta == null) break;

                    // Stops after 1000 levels, so an owner cycle cannot loop forever.
                    if (i++ >= 1000) break;
                    
                    var owner = nestedMeta.OwnerRelation[entity.Index];
                    
                    result.Insert(0, "→");

                    // A row with no owner is labelled "[ORPHANED]→..." and the walk ends there.
                    if (owner == null)
                    {
                        result.Insert(0, "[ORPHANED]");
                        break;
                    }
                    else result.Insert(0, BGEditorUtility.GetEntityName(owner));

                    entity = owner;
                }

                return result.ToString();
            }

            /// <summary>
            /// Source for the list: filtered rows cut down to the current page.
            /// </summary>
            private System.Collections.Generic.List<BGEntity> Provider()
            {
                return pager.Filter(ProviderNoPager());
            }

            private System.Collections.Generic.List<BGEntity> ProviderNoPager()
            {
                var entities = meta.EntitiesToList(this.entities);
                if (Filter != null)
                {
                    // Where/ToList builds a new list, so the shared buffer itself is not filtered.
                    entities = entities.Where(e => Filter(e)).ToList();
                }
                return entities;
            }

            public override void Gui()
            {
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.FlexibleSpace();
                    // The toggle is drawn on, because this view exists only in flat mode; clicking
                    // it asks the outer chooser to switch to chain mode.
                    BGEditorUtility.Toggle("Flatten hierarchy", true, _ => switchFlattenHierarchy(), GUILayout.Width(125));
                    if (BGEditorUtility.Button("Clear", 60))
                    {
                        // Clear reports null as the selection.
                        onSelected(null);
                    }
                });

                BGEditorUtility.Horizontal(BGStyle.TableBack,()=>
                {
                    pager.Gui();
                    GUILayout.FlexibleSpace();
                });

                list.Gui();
            }
        }

        /// <summary>
        /// Chain mode: pathToTarget holds the metas from the first non-nested owner down to the
        /// target table, currentPath holds the row picked at each owner level, and currentPathIndex
        /// is the level the list shows now.
        /// </summary>
        private class MetaChain : BGView
        {
            public Predicate<BGEntity> Filter;

            public BGEntity Selected
            {
                get { return list.Selected; }
                // Rebuilds the owner chain from a target row upwards. With path [Root, A, B] (B is
                // this meta), i=2 stores the row's owner from B in currentPath[1], then i=1 stores
                // that owner's owner from A in currentPath[0]; the list then jumps to the last
                // level.
                set
                {
                    if (value == null) return;
                    // Only rows of the target table are accepted; a row of another table throws.
                    if (value.MetaId != meta.Id) throw new BGException("Wrong meta");
                    var last = value;
                    var i = pathToTarget.Count - 1;
                    while (i > 0)
                    {
                        var owner = ((BGMetaNested) pathToTarget[i]).GetOwner(last);
                        currentPath[i - 1] = owner;
                        last = owner;
                        i--;
                    }

                    currentPathIndex = pathToTarget.Count - 1;
                    InitList();

                    list.InitSelected(value);
                }
            }

            private readonly BGEntityList list;
            private readonly BGPager<BGEntity> pager;
            private readonly BGMetaNested meta;
            private readonly System.Collections.Generic.List<BGMetaEntity> pathToTarget = new System.Collections.Generic.List<BGMetaEntity>();
            /// <summary>
            /// One slot per owner level; the target level stores nothing because its pick goes
            /// straight to onSelected.
            /// </summary>
            private readonly BGEntity[] currentPath;
            private int currentPathIndex;
            private readonly Action<BGEntity> onSelected;
            private readonly Action switchFlattenHierarchy;
            private readonly System.Collections.Generic.List<BGEntity> entities = new System.Collections.Generic.List<BGEntity>();

            public MetaChain(BGMetaNested meta, Action<BGEntity> onSelected, Action switchFlattenHierarchy)
            {
                this.meta = meta;
                this.onSelected = onSelected;
                this.switchFlattenHierarchy = switchFlattenHierarchy;

                pathToTarget.Add(meta);

                // Owners are prepended until a non-nested meta is reached, so index 0 is always
                // that top table.
                var current = meta.Owner;

                pathToTarget.Insert(0, current);
                while (current is BGMetaNested)
                {
                    current = ((BGMetaNested) current).Owner;
                    pathToTarget.Insert(0, current);

                    // More than 100 levels throws, which stops an owner cycle.
                    if (pathToTarget.Count > 100) throw new BGException("Recursive check: more than 100 nested metas");
                }

                currentPath = new BGEntity[pathToTarget.Count - 1];

                // The list starts without a provider; InitList sets one for level 0.
                list = new BGEntityList(meta, null);
                pager = new BGPager<BGEntity>();

                InitList();
            }

            /// <summary>
            /// Reconfigures the single list for the level at currentPathIndex: its title, row
            /// source, name provider and what picking a row does.
            /// </summary>
            private void InitList()
            {
                list.ClearSelected();
                var currentMeta = pathToTarget[currentPathIndex];

                list.Name = currentMeta.Name;

                //initial part
                if (currentPathIndex == 0)
                {
                    list.Provider = () =>
                    {
                        var list = currentMeta.EntitiesToList(entities);
                        if (Filter != null)
                        {
                            // The same Filter is applied at every level, including the owner
                            // tables' rows.
                            list = list.Where(e => Filter(e)).ToList();
                        }
                        return pager.Filter(list);
                    };
                }
                else
                {
                    list.Provider = () =>
                    {
                        // Only rows nested under the row picked one level up are shown.
                        var nested = ((BGMetaNested) currentMeta).GetNested(currentPath[currentPathIndex - 1]);
                        if (Filter != null)
                        {
                            nested = nested.Where(e => Filter(e)).ToList();
                        }
                        return pager.Filter(nested);
                    };
                }

                //last part
                if (currentPathIndex == pathToTarget.Count - 1)
                {
                    list.ExitGuiOnSelect = false;
                    list.OnSelect = e => { onSelected(e); };
                }
                else
                {
                    list.ExitGuiOnSelect = true;
                    // Picking an owner row stores it, moves one level down and rebuilds the list;
                    // ExitGUI then aborts the current IMGUI pass, because the list was replaced
                    // mid-draw.
                    list.OnSelect = e =>
                    {
                        currentPath[currentPathIndex] = e;
                        currentPathIndex++;
                        InitList();
                        GUIUtility.ExitGUI();
                    };
                }

                // A custom name provider is used only when the level's meta has a custom name
                // field.
                if (BGEditorUtility.IsMetaHasCustomNameField(currentMeta))
                {
                    list.CustomNameProvider = BGEditorUtility.GetEntityName;
                }
                else list.CustomNameProvider = null;
            }

            public override void Gui()
            {
                BGEditorUtility.Horizontal(() =>
                {
                    if (currentPathIndex > 0)
                    {
                        // The back button is labelled with the owner row picked at the previous
                        // level.
                        if (GUILayout.Button("Go back to " + BGEditorUtility.GetEntityName(currentPath[currentPathIndex - 1]), BGStyle.Button, GUILayout.ExpandWidth(true)))
                        {
                            currentPathIndex--;
                            InitList();
                            GUIUtility.ExitGUI();
                        }
                    }
                    else
                    {
                        GUILayout.Label("Choose parent object first", BGStyle.Attention);
                        GUILayout.FlexibleSpace();
                    }

                    // The toggle is drawn off, since this view exists only in chain mode; clicking
                    // it switches to flat mode.
                    BGEditorUtility.Toggle("Flatten hierarchy", false, _ => switchFlattenHierarchy(), GUILayout.Width(125));

                    if (BGEditorUtility.Button("Clear", 60))
                    {
                        onSelected(null);
                    }
                });

                BGEditorUtility.Horizontal(BGStyle.TableBack,()=>
                {
                    pager.Gui();
                    GUILayout.FlexibleSpace();
                });

                list.Gui();
            }
        }

        /// <summary>
        /// Only stores the callback; both views call onSelect through a lambda, so a callback set
        /// after the view was built is still used.
        /// </summary>
        public override Action<BGEntity> OnSelect
        {
            set { onSelect = value; }
        }

        public override BGEntity Selected
        {
            set
            {
                // Goes to whichever view is active now.
                if (flattenHierarchy)
                    metaList.Selected = value;
                else metaChain.Selected = value;
            }
        }

        public override Predicate<BGEntity> Filter
        {
            set
            {
                // Kept in a field so Init can hand it to a freshly built view after a mode switch.
                filter = value;
                if (flattenHierarchy)
                    metaList.Filter = value;
                else metaChain.Filter = value;
            }
        }

        
        private Action<BGEntity> onSelect;
        private Predicate<BGEntity> filter;
        private readonly BGMetaNested meta;
        private MetaChain metaChain;
        private MetaList metaList;
        private bool flattenHierarchy;

        public BGEntityNestedChoser(BGMetaEntity meta)
        {
            // The cast throws for a meta that is not nested.
            this.meta = (BGMetaNested) meta;

            flattenHierarchy = BGEditorPrefs.FlattenNestedHierarchy;

            Init();
        }

        /// <summary>
        /// Builds the view for the current mode and passes over the row selected in the old one.
        /// The filter is carried over too; the callback is read from the stored field.
        /// </summary>
        private void Init()
        {
            if (flattenHierarchy)
            {
                // On the first call there is no previous view, so nothing is carried over.
                var lastSelected = metaChain?.Selected;
                metaChain = null;
                metaList = new MetaList(meta, e => { onSelect?.Invoke(e); }, () => { SwitchHierarchy(false); }) {Filter = filter};
                if (lastSelected != null)
                {
                    metaList.Selected = lastSelected;
                }
            }
            else
            {
                var lastSelected = metaList?.Selected;
                metaList = null;
                metaChain = new MetaChain(meta, e => { onSelect?.Invoke(e); }, () => { SwitchHierarchy(true); }) {Filter = filter};
                if (lastSelected != null)
                {
                    metaChain.Selected = lastSelected;
                }
            }
        }


        /// <summary>
        /// Saves the mode so later choosers open the same way, rebuilds the view, then aborts the
        /// GUI pass, since the view that drew the toggle has been replaced.
        /// </summary>
        private void SwitchHierarchy(bool value)
        {
            flattenHierarchy = value;
            BGEditorPrefs.FlattenNestedHierarchy = value;
            Init();
            GUIUtility.ExitGUI();
        }

        /// <summary>
        /// Draws only the active view.
        /// </summary>
        public override void Gui()
        {
            if (flattenHierarchy)
                metaList.Gui();
            else metaChain.Gui();
        }
    }
}
