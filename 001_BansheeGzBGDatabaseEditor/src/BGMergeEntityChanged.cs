/*
 * Builds the merge step for entities that exist in both databases but hold different field values,
 * and copies values from the second database's entities into the local ones. The constructor
 * indexes the second list by key. `OnGui` draws a lazily built `ChangesTable` that shows the two
 * values side by side. Per-field buttons call `ApplyField`, and per-row buttons call `ApplyRow`.
 * Both copy values and then call `Remove`, which drops the pair from `Entities`, `entities2` and
 * `id2Entities2`. The table reads that same dictionary, so an applied pair stops resolving in
 * later frames.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeEntityChanged<T> : BGMergeEntityChanged
    {
        /// <summary>
        /// Entities from the second database. `Apply` pairs them with `Entities` by position, and
        /// `Remove` shrinks both lists together.
        /// </summary>
        private readonly List<BGEntity> entities2;
        /// <summary>
        /// Maps each second-database entity's key to the entity. Both this class and the table use
        /// it to find the counterpart of a local entity.
        /// </summary>
        private readonly Dictionary<T, BGEntity> id2Entities2;
        /// <summary>
        /// Not assigned in this class. `Init` hands its current value to the table, so a later
        /// change is not seen by an existing table. When it is null, the table looks up
        /// counterparts by field id.
        /// </summary>
        protected Func<BGMetaEntity, BGField, BGField> getMatchingField;
        private readonly Func<BGEntity, T> getKey;
        private readonly BGMergeEntityChangedFilter filter;
        /// <summary>
        /// Created on first use by `Init`, from either `OnGui` or the `DisableApply` setter.
        /// </summary>
        private ChangesTable<T> table;

        public override BGMergeModelA.OperationEnum Operation
        {
            get { return BGMergeModelA.OperationEnum.Changed; }
        }

        public override string Details
        {
            get { return Entities.Count + " entities changed"; }
        }

        public override bool DisableApply
        {
            set
            {
                // `Init` comes first because the flag is stored on the table, which may not exist
                // yet.
                Init();
                table.DisableApply = value;
            }
        }

        public BGMergeEntityChanged(BGMetaEntity meta, BGMetaEntity meta2, List<BGEntity> entities, List<BGEntity> entities2, Func<BGEntity, T> getKey, BGMergeEntityChangedFilter filter = null) : base(meta, meta2, entities)
        {
            this.filter = filter;
            this.getKey = getKey;
            this.entities2 = entities2;
            // The dictionary is built once. After that it only shrinks, through `Remove`.
            id2Entities2 = BGMerger.Hash(entities2, getKey);

            Gui = OnGui;
        }

        private void OnGui (BGMergeTableContext context)
        {
            Init();
            var changed = table.Provider();

            // Rebuilt on every GUI pass. Each entity the table's provider returns is mapped to the
            // number of matching fields where `BGMerger.AreEqual` reports a difference.
            var id2Changes = new Dictionary<T, int>();
            if (changed != null && changed.Count > 0)
            {
                foreach (var entity in changed)
                {
                    var count = 0;
                    IterateMatchingFields(Meta, Meta2,
                        delegate(BGField field, BGField field2)
                        {
                            var matching = id2Entities2.Get(getKey(entity));
                            if (!BGMerger.AreEqual(field, field2, entity, matching, filter)) count++;
                        },
                        getMatchingField);
                    // For example, an entity whose counterpart differs in two of four matching
                    // fields stores 2 here.
                    id2Changes[getKey(entity)] = count;
                }
            }

            // With the count above, that row's button reads "Apply (2)". Entities with no entry
            // keep the plain "Apply" label.
            table.onApplyNameProvider = entity =>
            {
                int count;
                return !id2Changes.TryGetValue(getKey(entity), out count) ? "Apply" : "Apply (" + count + ")";
            };

            table.TableContext = context;
            table.Gui();
        }

        private void Init()
        {
            // Only one table is ever built per instance.
            if (table != null) return;

            // The table gets the same `Entities` list and `id2Entities2` dictionary instances,
            // plus this object's `ApplyRow` and `ApplyField`, so its actions change this object's
            // state.
            table = new ChangesTable<T>(Meta, Meta2, Entities, getKey, id2Entities2, ApplyRow, ApplyField, getMatchingField, filter);
        }

        private void ApplyField(BGField field, BGField field2, BGEntity entity, BGEntity entity2)
        {
            //filtering
            if (filter != null && filter.IsIgnored(field.Id, entity.Id)) return;

            //copy each 
            field.CopyValue(field2, entity2.Id, entity2.Index, entity.Id);
            // The change event fires per field here. `ApplyRow` raises only a repository-wide
            // event.
            field.FireValueChanged(entity);

            //After this operation local values can be equal
            //In this case we should remove this pair
            if (BGMerger.AreEqual(entity, entity2, null, filter)) Remove(entity, entity2);
        }

        /// <summary>
        /// Copies every matching, non-ignored field from `entity2` into `entity`. The same
        /// delegate/`getMatchingField` pair is used as in the count in `OnGui`.
        /// </summary>
        private void ApplyRow(BGEntity entity, BGEntity entity2, bool fireEvent)
        {
            IterateMatchingFields(Meta, Meta2,
                delegate(BGField field, BGField field2)
                {
                    //filtering
                    if (filter != null && filter.IsIgnored(field.Id, entity.Id)) return;

                    field.CopyValue(field2, entity2.Id, entity2.Index, entity.Id);
                },
                getMatchingField);
            
            // The pair is removed even if ignored fields still differ, unlike `ApplyField`, which
            // removes only when the entities compare equal.
            Remove(entity, entity2);

            //fire event
            if (fireEvent) BGEditorUtility.FireAnyChangeAndMarkDirtyKeysAndIndexes(Meta.Repo);
        }

        private void Remove(BGEntity entity, BGEntity entity2)
        {
            // The same pair must leave both lists and the dictionary, or the positional pairing in
            // `Apply` and the key lookups in the table would drift apart.
            Entities.Remove(entity);
            entities2.Remove(entity2);
            id2Entities2.Remove(getKey(entity2));
        }

        public override void Apply()
        {
            if (Entities == null || Entities.Count == 0) return;
            if (entities2 == null) return;
            // The lists are paired by index, so when their lengths differ nothing is applied.
            if (Entities.Count != entities2.Count) return;

            // The loop runs backwards because `ApplyRow` removes the current entity from
            // `Entities`. Removing index 3 of 5 shifts only indices 4 and above, which were
            // already handled.
            for (var i = Entities.Count - 1; i >= 0; i--)
            {
                var entity = Entities[i];
                var entity2 = entities2[i];
                ApplyRow(entity, entity2, false);
            }

            BGEditorUtility.FireAnyChangeAndMarkDirtyKeysAndIndexes(Meta.Repo);
        }

        /// <summary>
        /// A review table whose rows are the local entities. Each cell compares a local field with
        /// its counterpart in `meta2`.
        /// </summary>
        public class ChangesTable<T1> : BGMergeEntityA.ReviewTable
        {
            private readonly BGMetaEntity meta2;
            private readonly Dictionary<T1, BGEntity> id2Entities2;
            private readonly Action<BGEntity, BGEntity, bool> onApplyRow;
            private readonly Action<BGField, BGField, BGEntity, BGEntity> applyField;
            private readonly Func<BGEntity, T1> getKey;
            private readonly Func<BGMetaEntity, BGField, BGField> getMatchingField;
            private readonly BGMergeEntityChangedFilter filter;
            /// <summary>
            /// Kept locally because this class draws its own per-field apply button, which must
            /// honour the flag.
            /// </summary>
            private bool disableApply;

            protected override float DefaultWidth { get { return 200f; } }

            public override bool DisableApply
            {
                set
                {
                    base.DisableApply = value;
                    disableApply = value;
                }
            }

            public ChangesTable(BGMetaEntity meta, BGMetaEntity meta2, List<BGEntity> originalEntities, Func<BGEntity, T1> getKey,
                Dictionary<T1, BGEntity> id2Entities2, Action<BGEntity, BGEntity, bool> onApplyRow, Action<BGField, BGField, BGEntity, BGEntity> applyField, 
                Func<BGMetaEntity, BGField, BGField> getMatchingField, BGMergeEntityChangedFilter filter) : base(meta, null, originalEntities)
            {
                this.meta2 = meta2;
                this.getKey = getKey;
                this.id2Entities2 = id2Entities2;
                this.onApplyRow = onApplyRow;
                this.applyField = applyField;
                this.getMatchingField = getMatchingField;
                this.filter = filter;

                // A row-level apply calls the outer `ApplyRow` with `fireEvent` true, so the
                // repository event fires immediately.
                OnApply = OnApplyRow;
            }

            private BGEntity GetMatching(BGEntity entity)
            {
                return id2Entities2.Get(getKey(entity));
            }

            private void OnApplyRow(BGEntity entity)
            {
                onApplyRow(entity, GetMatching(entity), true);
            }

            /// <summary>
            /// Picks one of four cell layouts. An ignored conflicting cell gets two panes with a
            /// red "C" marker. An ignored resolved cell gets one editor. An equal cell also gets
            /// one editor, with an equal marker. A differing cell gets two panes with an apply
            /// button between them.
            /// </summary>
            protected override void ShowValue(BGField field, BGEntity entity, BGFieldViewContext context)
            {
                var manager = BGFieldManagerA.GetManager(field.GetType(), false);

                //another field
                var field2 = getMatchingField != null ? getMatchingField(meta2, field) : meta2.GetField(field.Id, false);
                var matching = GetMatching(entity);

                if (filter != null && filter.IsIgnored(field.Id, entity.Id))
                {
                    if (filter.IsConflict(field.Id, entity.Id))
                    {
                        //conflicts
                        TwoPaneView(EntityContext, field, entity, context, manager, field2, matching,
                            delegate
                            {
                                //conflicts
                                GUILayout.Label(
                                    new GUIContent("C", "This cell has conflicting values, you will need to resolve the conflict later"),
                                    BGStyle.CellLB, GUILayout.Width(BGEditorUtility.MinRowHeight),
                                    GUILayout.Height(context.Height));
                                // The texture is drawn only on repaint events, over the rectangle
                                // of the label just laid out.
                                if (BGEditorUtility.EventIsRepaint)
                                    GUI.DrawTextureWithTexCoords(GUILayoutUtility.GetLastRect(), BGMergeOverlay.RedTexture,
                                        new Rect(0, 0, 1, 1));
                            });
                    }
                    else
                    {
                        //conflicts were resolved
                        ShowEqual(field, entity, manager, context);
                    }
                    return;
                }

                //equality
                var areEqual = BGMerger.AreEqual(field, field2, entity, matching, filter);

                if (areEqual)
                {
                    ShowEqual(field, entity, manager, context);
                }
                else
                {
                    TwoPaneView(EntityContext, field, entity, context, manager, field2, matching,
                        delegate
                        {
                            var guiEnabled = GUI.enabled;
                            // `GUI.enabled` is saved and restored so that disabling apply affects
                            // only this button.
                            GUI.enabled = !disableApply;

                            if (GUILayout.Button("", BGStyle.ButtonMergeApply, GUILayout.Width(BGEditorUtility.MinRowHeight), GUILayout.Height(context.Height)))
                            {
                                // The counterpart is looked up again at click time, through the
                                // same dictionary that `Remove` updates.
                                applyField(field, field2, entity, GetMatching(entity));
                            }

                            GUI.enabled = guiEnabled;
                        });
                }
            }

            private void ShowEqual(BGField field, BGEntity entity, BGFieldManagerA manager, BGFieldViewContext context)
            {
                // The editor takes the cell width minus one row-height square, which holds the
                // equal marker.
                manager.Edit(EntityContext, field, entity, new BGFieldViewContext(context.Width - BGEditorUtility.MinRowHeight, context.Height));
                GUILayout.Label("", BGStyle.CellMergeEqual, new BGFieldViewContext(BGEditorUtility.MinRowHeight, context.Height).Options);
            }

            private static void TwoPaneView(BGEntityViewContext EntityContext, BGField field, BGEntity entity, BGFieldViewContext context, BGFieldManagerA manager, BGField field2, BGEntity entity2, Action showButton)
            {
                // Each pane gets half of what remains after the middle square. A 200-wide cell
                // with a 20-unit square gives 90 per pane.
                var viewContext = new BGFieldViewContext((context.Width - BGEditorUtility.MinRowHeight)*.5f, context.Height);
                manager.Edit(EntityContext, field, entity, viewContext);
                showButton();
                manager.Edit(EntityContext, field2, entity2, viewContext);
            }

            /// <summary>
            /// Lets a field through only when the base filter accepts it and `meta2` has a
            /// counterpart of the same runtime type, so value copies pair same-typed fields.
            /// </summary>
            protected override bool FieldsFilter(BGField field)
            {
                //parent should pass
                if (!base.FieldsFilter(field)) return false;

                //another field
                var field2 = getMatchingField != null ? getMatchingField(meta2, field) : meta2.GetField(field.Id, false);
                if (field2 == null) return false;

                //types should be the same
                if (field.GetType() != field2.GetType()) return false;

                return true;
            }
        }
    }
}
