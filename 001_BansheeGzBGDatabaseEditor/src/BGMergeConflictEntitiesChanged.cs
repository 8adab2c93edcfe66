/*
 * Groups the per-cell value conflicts of one meta into a single conflict row keyed by (field id,
 * entity id), and draws them in a nested review table. Add stores a cell conflict, and a later one
 * for the same field and entity replaces the earlier one. Resolve and Apply pass on to every
 * stored conflict, and resolution state is computed from them. The table is built on the first
 * draw from the conflicts present at that moment and then reused. Conflicting cells show the db#0,
 * db#1 and db#2 values side by side, with 'u' buttons that choose which side wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeConflictEntitiesChanged : BGMergeConflictA
    {
        private ChangesTable table;
        /// <summary>
        /// Keyed by the db#1 field id and db#1 entity id. Tuple compares by value, so lookups built
        /// from fresh tuples find stored entries.
        /// </summary>
        private readonly Dictionary<Tuple<BGId, BGId>, BGMergeConflictEntityChanged> fieldIdEntityId2Conflict = new Dictionary<Tuple<BGId, BGId>, BGMergeConflictEntityChanged>();

        public override string Value0 => "";
        public override string Value1 => "";
        public override string Value2 => "";
        public override string Object => "Meta[" + m1.Name + "]";
        /// <summary>
        /// Shows the number of stored cell conflicts, for example 3 entries gives "View rows [3]".
        /// </summary>
        public override string Details => $"View rows [{fieldIdEntityId2Conflict.Count}]";

        private readonly BGMetaEntity m0;
        private readonly BGMetaEntity m1;
        private readonly BGMetaEntity m2;
        public int Count => fieldIdEntityId2Conflict.Count;
        public ICollection<BGMergeConflictEntityChanged> Conflicts => fieldIdEntityId2Conflict.Values;

        public void Add(BGMergeConflictEntityChanged conflict)
        {
            // Assigning through the indexer means a duplicate (field id, entity id) key replaces
            // the existing conflict instead of throwing.
            fieldIdEntityId2Conflict[Tuple.Create(conflict.Field1.Id, conflict.Entity1.Id)] = conflict;
        }

        public bool IsConflict(BGId fieldId, BGId entityId)
        {
            return fieldIdEntityId2Conflict.ContainsKey(Tuple.Create(fieldId, entityId));
        }
        public BGMergeConflictEntityChanged GetConflict(BGId fieldId, BGId entityId)
        {
            // ShowValue treats a null result from this lookup as "no conflict for this cell".
            return fieldIdEntityId2Conflict.Get(Tuple.Create(fieldId, entityId));
        }

        public BGMergeConflictEntitiesChanged(BGMetaEntity m0, BGMetaEntity m1, BGMetaEntity m2) : base(BGMergeModelA.SourceEnum.Entities)
        {
            this.m0 = m0;
            this.m1 = m1;
            this.m2 = m2;
            // Routes the base class's drawing callback to OnGui, which draws the nested table.
            Gui = OnGui;
        }

        private void OnGui(BGMergeTableContext tableContext)
        {
            // The table is created on the first draw only, so its rows and counterpart maps come
            // from the conflicts stored at that time.
            if (table == null)
            {
                table = new ChangesTable(m0, m1, m2, null, this) { name = "Meta[" + m1.Name + "] conflicts" };
            }

            // The context is reassigned on every draw, so the table always uses the latest context
            // passed in by the caller.
            table.TableContext = tableContext;
            table.Gui();
        }

        public override void Resolve(bool value)
        {
            // Records the choice on this row, then pushes the same choice to every cell conflict.
            // Following the Tools menu labels, false keeps the DB #1 value and true takes DB #2.
            base.Resolve(value);

            foreach (var conflict in fieldIdEntityId2Conflict.Values)
            {
                conflict.Resolve(value);
            }
        }

        /// <summary>
        /// With no stored conflicts, All returns true and Count returns 0, so an empty group counts
        /// as resolved.
        /// </summary>
        public override bool IsResolved => fieldIdEntityId2Conflict.Values.All(conflict => conflict.IsResolved);
        public override int UnresolvedCount => fieldIdEntityId2Conflict.Values.Count(conflict => !conflict.IsResolved);

        /// <summary>
        /// Applying the group applies each cell conflict in turn. The group has no value of its own
        /// to write, which is why ApplyInternal throws NotSupportedException.
        /// </summary>
        public override void Apply()
        {
            foreach (var conflict in fieldIdEntityId2Conflict.Values)
            {
                conflict.Apply();
            }
        }

        public override void ApplyInternal()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Review table whose rows are the db#1 entities that have at least one conflicting cell.
        /// The db#0 and db#2 counterparts are found by entity id.
        /// </summary>
        public class ChangesTable : BGMergeEntityA.ReviewTable
        {
            protected override float DefaultWidth => 200f;

            private readonly BGMetaEntity meta0;
            private readonly BGMetaEntity meta2;

            private readonly Dictionary<BGId, BGEntity> id2Entities2;
            private readonly Dictionary<BGId, BGEntity> id2Entities0;

            private readonly Func<BGMetaEntity, BGField, BGField> getMatchingField;
            private readonly BGMergeConflictEntitiesChanged model;

            /// <summary>
            /// When getMatchingField is non-null, it maps a db#1 field to its counterpart in
            /// another meta. When it is null, counterparts are looked up by the same field id.
            /// </summary>
            public ChangesTable(BGMetaEntity meta0, BGMetaEntity meta, BGMetaEntity meta2, Func<BGMetaEntity, BGField, BGField> getMatchingField, BGMergeConflictEntitiesChanged model) : base(meta, null, new List<BGEntity>())
            {
                this.meta0 = meta0;
                this.meta2 = meta2;
                this.getMatchingField = getMatchingField;
                this.model = model;

                DisableApply = true;

                // Distinct keeps one row per entity even when several of its fields conflict. For
                // example, two conflicting fields on entity E give a single row for E.
                var changedEntities = model.Conflicts.Select(changed => changed.Entity1).Distinct();
                originalEntities.AddRange(changedEntities);

                id2Entities2 = new Dictionary<BGId, BGEntity>();
                id2Entities0 = new Dictionary<BGId, BGEntity>();

                // Counterpart entities are indexed by their own ids. ShowValue looks them up with
                // the db#1 entity's id, so matching entities must share ids across databases.
                foreach (var entity in model.Conflicts)
                {
                    id2Entities2[entity.Entity2.Id] = entity.Entity2;
                    if (entity.Entity0 != null)
                    {
                        // Entity0 may be null, and such entries are skipped. ShowValue then shows
                        // "N/A" in the left column.
                        id2Entities0[entity.Entity0.Id] = entity.Entity0;
                    }
                }

                Provider();

            }


            protected override void OnHeaderDraw()
            {
                base.OnHeaderDraw();
                if (GUILayout.Button("Help", BGStyle.Button, GUILayout.Height(18f)))
                {
                    BGEditorUtility.ShowInfo("Use 'u' buttons to resolve conflicts (db#0 value to the left, db#1 and db#2 values to the right)", true);
                }
                if (GUILayout.Button("Tools", BGStyle.Button, GUILayout.Height(18f)))
                {
                    var menu = new GenericMenu();
                    // Bulk actions: Resolve(false) applies DB #1's value to every cell conflict,
                    // and Resolve(true) applies DB #2's.
                    menu.AddItem(new GUIContent("Resolve all with DB #1 value"), false, data =>
                    {
                        foreach (var conflict in model.Conflicts)
                        {
                            conflict.Resolve(false);
                        }
                    }, null);
                    menu.AddItem(new GUIContent("Resolve all with DB #2 value"), false, data =>
                    {
                        foreach (var conflict in model.Conflicts)
                        {
                            conflict.Resolve(true);
                        }
                    }, null);
                    menu.ShowAsContext();
                }
            }


            protected override void ShowValue(BGField field, BGEntity entity, BGFieldViewContext context)
            {
                var manager = BGFieldManagerA.GetManager(field.GetType(), false);
                var field2 = getMatchingField != null ? getMatchingField(meta2, field) : meta2.GetField(field.Id, false);
                var entity2 = GetMatching(id2Entities2, entity);

                var meta0Field = meta0 == null ? null : getMatchingField != null ? getMatchingField(meta0, field) : meta0.GetField(field.Id, false);
                var entity0 = GetMatching(id2Entities0, entity);

                // Cells without a conflict are edited normally. A conflicting cell is split into
                // three columns: db#0, db#1 and db#2.
                var conflict = model.GetConflict(field.Id, entity.Id);
                if (conflict == null)
                {
                    manager.Edit(EntityContext, field, entity, context);
                }
                else
                {
                    // Each column gets a third of the width; a 300px cell gives columns of
                    // 99.99px. The db#1 and db#2 columns are also reduced by MinRowHeight to make
                    // room for their 'u' buttons.
                    var newContext = new BGFieldViewContext(context.Width * .3333f, context.Height, 0, BGFieldViewContext.LayoutMode.Left);
                    // Shows "N/A" when the field or entity has no db#0 counterpart. The db#0
                    // column never gets a 'u' button.
                    if (meta0Field == null || entity0 == null)
                    {
                        GUILayout.Label("N/A", BGStyle.CellLB, newContext.Options);
                    }
                    else
                    {
                        manager.Edit(EntityContext, meta0Field, entity0, newContext);
                    }
                    newContext = new BGFieldViewContext(context.Width * .3333f - BGEditorUtility.MinRowHeight, context.Height, 0, BGFieldViewContext.LayoutMode.Left);
                    manager.Edit(EntityContext, field, entity, newContext);
                    // Highlight runs right after each value is drawn, so that GetLastRect returns
                    // that value's rectangle.
                    Highlight(conflict, field.ToString(entity.Index), true);
                    manager.Edit(EntityContext, field2, entity2, newContext);
                    Highlight(conflict, field2.ToString(entity2.Index), false);
                }
            }

            /// <summary>
            /// first is true for the db#1 column and false for db#2. Clicking 'u' calls
            /// Resolve(!first), so db#1 resolves with false and db#2 with true, matching the Tools
            /// menu.
            /// </summary>
            private static void Highlight(BGMergeConflictEntityChanged conflict, string value, bool first)
            {
                var rect = GUILayoutUtility.GetLastRect();
                // The button is enabled while the conflict is unresolved. Once resolved, only the
                // column that was not chosen stays enabled. For example, with ResolvingValue false
                // (db#1 kept), the db#1 button is disabled and the db#2 button is enabled, so the
                // user can switch sides.
                GUI.enabled = !conflict.IsResolved || conflict.ResolvingValue.Value == first;
                if (GUILayout.Button(new GUIContent("u", value ?? ""), BGStyle.CellButtonLB, BGEditorUtility.OptionsMinRect))
                {
                    conflict.Resolve(!first);
                }

                GUI.enabled = false;

                // Overlays are drawn only on repaint events. Red marks an unresolved cell. Green
                // marks the chosen column: db#1 when ResolvingValue is false, db#2 when it is
                // true.
                if (BGEditorUtility.EventIsRepaint)
                {
                    if (!conflict.IsResolved)
                    {
                        GUI.DrawTextureWithTexCoords(rect, BGMergeOverlay.RedTexture, new Rect(0, 0, 1, 1));
                    }
                    else if ((first && !conflict.ResolvingValue.Value) || (!first && conflict.ResolvingValue.Value))
                    {
                        GUI.DrawTextureWithTexCoords(rect, BGMergeOverlay.GreenTexture, new Rect(0, 0, 1, 1));
                    }
                }
            }

            private static BGEntity GetMatching(Dictionary<BGId, BGEntity> id2Entities, BGEntity entity)
            {
                return id2Entities.Get(entity.Id);
            }

            /// <summary>
            /// A field is shown only if it passes the base filter and has a db#2 counterpart of the
            /// same field type. This matters because ShowValue uses a manager picked from the db#1
            /// field's type to edit the db#2 value as well.
            /// </summary>
            protected override bool FieldsFilter(BGField field)
            {
                if (!base.FieldsFilter(field))
                {
                    return false;
                }

                var model2Field = getMatchingField != null ? getMatchingField(meta2, field) : meta2.GetField(field.Id, false);
                if (model2Field == null)
                {
                    return false;
                }

                if (field.GetType() != model2Field.GetType())
                {
                    return false;
                }

                return true;
            }

        }


    }
}
