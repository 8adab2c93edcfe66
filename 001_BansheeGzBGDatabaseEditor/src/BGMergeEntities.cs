/*
 * Merge entries for entities of one meta that differ between two repositories, plus a read-only,
 * paged table for reviewing them. The base pairs a meta from each repository with a list of
 * entities, and IterateMatchingFields pairs their fields by id or by a supplied matcher, skipping
 * pairs whose field classes differ. The added entry builds a ReviewTable over the second meta's
 * pending entities the first time it is needed. Either a row's Apply button or the entry's own
 * Apply creates the entity in the first meta under the same id, copies matching field values into
 * it and removes it from the pending list. The table reads that list again on every draw.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergeEntityA : BGMergeModelA
    {
        private readonly BGMetaEntity meta;
        private readonly BGMetaEntity meta2;

        private readonly List<BGEntity> entities;

        public BGMetaEntity Meta => meta;

        public BGMetaEntity Meta2 => meta2;

        public List<BGEntity> Entities => entities;

        public override SourceEnum Source => SourceEnum.Entities;

        /// <summary>
        /// One name is shown when both metas share it; metas named Items and Goods give "Items
        /// (Goods)".
        /// </summary>
        public override string SourceName => string.Equals(meta.Name, meta2.Name) ? meta.Name : meta.Name + " (" + meta2.Name + ")";

        public override string SourceId => Meta.Id.ToString();

        public override int Order => 30;

        /// <summary>
        /// Both repositories are read from the metas, so neither meta may be null.
        /// </summary>
        protected BGMergeEntityA(BGMetaEntity meta, BGMetaEntity meta2, List<BGEntity> entities) : base(meta.Repo,
            meta2.Repo)
        {
            this.meta = meta;
            this.meta2 = meta2;
            this.entities = entities;
        }

        /// <summary>
        /// Only the first meta's fields are walked, so a field that exists only in the second meta
        /// is never passed to the action.
        /// </summary>
        public static void IterateMatchingFields(BGMetaEntity meta, BGMetaEntity meta2, System.Action<BGField, BGField> action
            , System.Func<BGMetaEntity, BGField, BGField> getMatchingField)
        {
            meta.ForEachField(field =>
            {
                // Without a matcher, fields are paired by id, so a field renamed in one repository
                // but keeping its id still matches.
                BGField field2 = getMatchingField != null
                    ? getMatchingField(meta2, field)
                    : meta2.GetField(field.Id, false);
                if (field2 == null)
                {
                    return;
                }

                // A pair of different field classes is skipped rather than copied, for example an
                // int field in one repository and a string field with the same id in the other.
                if (field.GetType() != field2.GetType())
                {
                    return;
                }

                action(field, field2);
            });
        }

        /// <summary>
        /// Table of entities with an optional Apply column, an Id column that copies the id, and
        /// one disabled column per field. Its rows come from the pager filtering originalEntities.
        /// </summary>
        public class ReviewTable : BGTableView<BGEntity>
        {
            private readonly BGColumnWidthHandler<BGId, BGEntity> columnWidthHandler;
            private readonly BGPager<BGEntity> pager;
            private readonly BGMetaEntity meta;
            protected readonly List<BGEntity> originalEntities;

            private readonly BGEntityViewContext entityContext =
                new BGEntityViewContext(BGEntityViewContext.ModeEnum.Table);

            private System.Action<BGEntity> onApply;

            /// <summary>
            /// The effect is created on the first Id click and reused for every later one.
            /// </summary>
            private BGEditorUtility.EditorFloatingEffect Effect
            {
                get
                {
                    if (effect != null)
                    {
                        return effect;
                    }

                    effect = new BGEditorUtility.EditorFloatingEffect(BGRepoWindow.Instance, "Id is copied!", 0.3f);
                    return effect;
                }
            }

            public System.Func<BGEntity, string> onApplyNameProvider;
            private BGEditorUtility.EditorFloatingEffect effect;
            public BGMergeTableContext TableContext;

            private bool disableApply;

            /// <summary>
            /// Setting true removes an existing Apply column. Setting false only clears the flag;
            /// the column reappears only when AddColumns runs again, which happens once the table
            /// has no columns.
            /// </summary>
            public virtual bool DisableApply
            {
                set
                {
                    disableApply = value;
                    if (value)
                    {
                        var column = FindColumn(c => c.Name == "Apply");
                        if (column != null)
                        {
                            Delete(column);
                        }
                    }
                }
            }

            public BGEntityViewContext EntityContext => entityContext;

            public BGMetaEntity Meta => meta;

            protected System.Action<BGEntity> OnApply
            {
                get => onApply;
                set => onApply = value;
            }

            private Vector2 mousePos;
            protected virtual float DefaultWidth => 100;

            public ReviewTable(BGMetaEntity meta, System.Action<BGEntity> onApply, List<BGEntity> originalEntities) : base(
                "[" + meta.Name + "] entities")
            {
                this.meta = meta;
                this.onApply = onApply;
                this.originalEntities = originalEntities;

                columnWidthHandler = new BGColumnWidthHandler<BGId, BGEntity>(DefaultWidth);

                // The pager gets the live count, and Provider re-filters the same list, so
                // entities removed from it vanish from the table on the next draw.
                pager = new BGPager<BGEntity>(() => originalEntities.Count);

                Provider = () => pager.Filter(originalEntities);
                HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight * 4;

                // Filter
                Provider();
            }

            public override void Gui()
            {
                // The position is stored because the Id button callback starts the copy effect at
                // it later in the pass.
                mousePos = Event.current.mousePosition;

                // Columns are built on the first draw, and again whenever the column list has been
                // emptied.
                if (ColumnCount == 0)
                {
                    AddColumns();
                }

                base.Gui();

                Effect.Process();
            }

            protected override void OnHeaderDraw()
            {
                TableContext?.Header?.Invoke();
            }

            protected override void AdditionalHeader()
            {
                BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)}, () =>
                {
                    pager.Gui();

                    GUILayout.FlexibleSpace();
                });
            }

            private void AddColumns()
            {
                // Any existing columns are dropped first, so a rebuild does not duplicate them.
                Clear();

                if (!disableApply)
                {
                    // Apply
                    Column columnApply = NewColumn("Apply", BGId.NewId, 80);
                    columnApply.Gui = (entity, context) =>
                    {
                        if (!GUILayout.Button(onApplyNameProvider == null ? "Apply" : onApplyNameProvider(entity), BGStyle.CellButtonLB,
                            context.Options))
                        {
                            return;
                        }

                        // GUIUtility.ExitGUI aborts the rest of this GUI pass after the apply,
                        // which may have removed this very row from the list being drawn.
                        onApply(entity);
                        GUIUtility.ExitGUI();
                    };
                    Add(columnApply);
                }

                // Id
                Column columnId = NewColumn("Id", BGId.NewId, 80);
                columnId.Gui = (entity, context) =>
                {
                    if (!GUILayout.Button(entity.Id.ToString(), BGStyle.CellButtonLB, context.Options))
                    {
                        return;
                    }

                    BGEditorUtility.CopyToClipboard(entity.Id.ToString());
                    Effect.Start(mousePos);
                };
                Add(columnId);

                // Only fields passing FieldsFilter get a column; by default nested fields are left
                // out.
                meta.ForEachField(field =>
                {
                    Column column = NewColumn(field.Name, field.Id);
                    column.Gui = (entity, context) =>
                    {
                        // Values use the field's regular editor manager, but with GUI disabled, so
                        // cells can be seen but not edited.
                        using (BGUsingEditor.DisableGUI(true))
                        {
                            ShowValue(field, entity, context);
                        }
                    };
                    Add(column);
                }, FieldsFilter);
            }

            protected virtual void ShowValue(BGField field, BGEntity entity, BGFieldViewContext context)
            {
                BGFieldManagerA
                    .GetManager(field.GetType())
                    .Edit(entityContext, field, entity, context);
            }

            protected virtual bool FieldsFilter(BGField field)
            {
                return !(field is BGFieldNested);
            }

            /// <summary>
            /// Widths are bound to the column id: field columns use the field id, while Apply and
            /// Id get a fresh id each time AddColumns runs.
            /// </summary>
            private Column NewColumn(string name, BGId id, int defaultWidth = 0)
            {
                return columnWidthHandler.Bind(new Column(name), id, defaultWidth);
            }
        }
    }


    /// <summary>
    /// Entities that exist in the second meta but not in the first; applying adds them to the first
    /// repository.
    /// </summary>
    public class BGMergeEntityAdded : BGMergeEntityA
    {
        /// <summary>
        /// When null, fields are paired by id; subclasses may assign a different matcher.
        /// </summary>
        protected System.Func<BGMetaEntity, BGField, BGField> getMatchingField;

        private ReviewTable table;
        public override OperationEnum Operation => OperationEnum.Added;

        public override string Details => Entities.Count + " entities added";

        /// <summary>
        /// The table is built first, so the flag reaches it even before the first draw.
        /// </summary>
        public override bool DisableApply
        {
            set
            {
                Init();
                table.DisableApply = value;
            }
        }

        public BGMergeEntityAdded(BGMetaEntity meta, BGMetaEntity meta2, List<BGEntity> entities) : base(meta, meta2, entities)
        {
            Gui = OnGui;
        }

        private void OnGui(BGMergeTableContext context)
        {
            Init();
            table.TableContext = context;
            table.Gui();
        }

        /// <summary>
        /// The table is built once and keeps referencing Entities, so later removals show up in it.
        /// </summary>
        private void Init()
        {
            if (table != null)
            {
                return;
            }

            // Rows show the second meta's entities, and each row's button calls the per-entity
            // Apply below.
            table = new ReviewTable(Meta2, Apply, Entities);
        }

        private void Apply(BGEntity entity2)
        {
            // The new entity keeps the source id, so the same entity has one id in both
            // repositories.
            BGEntity entity = Meta.NewEntity(entity2.Id);

            AfterAdd(entity);

            IterateMatchingFields(Meta, Meta2, (field, field2) =>
                {
                    // Values are read from the source entity by its id and index and written into
                    // the new entity by its id.
                    field.CopyValue(field2, entity2.Id, entity2.Index, entity.Id);
                }, getMatchingField
            );

            // Removing the entity drops its row from the review table and lowers the count shown
            // in Details.
            Entities.Remove(entity2);
        }

        protected virtual void AfterAdd(BGEntity entity)
        {
        }


        /// <summary>
        /// An empty or null list is a no-op.
        /// </summary>
        public override void Apply()
        {
            if (Entities == null || Entities.Count == 0)
            {
                return;
            }

            //reverse iterator to avoid indexes changes conflict
            for (int i = Entities.Count - 1; i >= 0; i--)
            {
                BGEntity entity = Entities[i];
                // Each call removes exactly the entity it is given, so lower indexes still point
                // at unapplied entities.
                Apply(entity);
            }
        }
    }

    /// <summary>
    /// Shared base for entries describing changed entities; it adds nothing to BGMergeEntityA.
    /// </summary>
    public abstract class BGMergeEntityChanged : BGMergeEntityA
    {
        protected BGMergeEntityChanged(BGMetaEntity meta, BGMetaEntity meta2, List<BGEntity> entities) : base(meta, meta2,
            entities)
        {
        }
    }
}
