using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Rows table of a nested table limited to the rows of one owner row. New rows are attached to
    /// that owner. When opened from another table, a back button returns to it.
    /// </summary>
    public class BGTableNested : BGTableEntities
    {
        private readonly BGEntity owner;
        private readonly BGId ownerRelationId;
        private readonly BGTableEntities parentTable;

        /// <param name="owner">the owner row whose nested rows are shown</param>
        /// <param name="ownerRelation">the nested table's relation to its owner table</param>
        /// <param name="parentTable">the table this one was opened from, or null</param>
        public BGTableNested(BGEntityViewContext context, BGEntity owner, BGFieldRelationSingle ownerRelation, BGTableEntities parentTable = null)
            : base(ownerRelation.Meta, context)
        {
            this.owner = owner;
            ownerRelationId = ownerRelation.Id;
            this.parentTable = parentTable;
            // The base constructor built the row list before the owner was known, so it is built
            // again on the next pass.
            MarkDataDirty();
        }

        public override BGEntity Owner => owner;

        /// <summary>
        /// Keeps only the rows whose owner relation points to the owner row. The relation is looked
        /// up by id on the current table, so a reloaded table still filters.
        /// </summary>
        public override void Filter(List<BGEntity> data)
        {
            if (owner == null)
            {
                data.Clear();
                return;
            }

            var relation = Meta.GetField(ownerRelationId, false) as BGFieldRelationSingle;
            if (relation == null)
            {
                data.Clear();
                return;
            }

            var ownerId = owner.Id;
            data.RemoveAll(entity =>
            {
                var related = relation[entity.Index];
                return related == null || related.Id != ownerId;
            });
        }

        public override BGEntity NewEntity()
        {
            return ((BGMetaNested) Meta).NewEntity(owner);
        }

        public override void AddEntity()
        {
            NewEntity().Name = BGEditorUtility.GenerateEntityName(Meta, null);
        }

        /// <summary>
        /// Shows the owner row, and a back button when the table is shown inside a parent view.
        /// </summary>
        public override void OnHeaderDraw()
        {
            if (owner != null) GUILayout.Label("Owner: " + owner.Meta.Name + "." + owner.Name, BGStyle.Editor_label);

            if (Context.parentView == null || owner == null) return;
            if (!GUILayout.Button("Back to " + owner.Meta.Name, BGStyle.Button)) return;
            Back();
        }

        /// <summary>
        /// Puts the table this one was opened from (or a new table of the owner's table) back into
        /// the parent view and scrolls to the owner row.
        /// </summary>
        private void Back()
        {
            var ownerMeta = owner.Meta;
            BGView view = parentTable;
            if (view == null)
            {
                view = ownerMeta is BGMetaNested nestedOwnerMeta
                    ? new BGTableNested(Context, nestedOwnerMeta.OwnerRelation[owner.Index], nestedOwnerMeta.OwnerRelation)
                    : BGMetaManagerA.GetManager(ownerMeta.GetType()).GetEntityView(ownerMeta, Context);
            }

            Context.parentView.Delegate = view;
            if (view is BGTableEntities table)
            {
                table.AssignToContext();
                table.Select(owner);
            }
            else (view as BGEntityViewContext.ViewSource)?.AssignToContext();

            if (BGRepoWindow.Active && BGRepoWindow.Instance.TabbedView != null) BGRepoWindow.Instance.TabbedView.DatabaseMetaChanged(ownerMeta);

            BGEditorUtility.ExitGui();
        }

        /// <summary>
        /// Saves the chain of nested tables down to this one; the database page is the page of the
        /// top (not nested) table.
        /// </summary>
        public override void To(BGRepoGuiState state)
        {
            var chain = new List<BGRepoGuiState.NestedTableInfo>();
            BGTableEntities table = this;
            while (table is BGTableNested nested)
            {
                if (nested.owner == null) break;
                chain.Insert(0, new BGRepoGuiState.NestedTableInfo
                {
                    MetaId = nested.Meta.Id.ToString(),
                    OwnerId = nested.owner.Id.ToString(),
                    Page = nested.pager.Page
                });
                table = nested.parentTable;
            }

            state.DatabasePage = table == null || table is BGTableNested ? 0 : table.pager.Page;
            state.Nested = chain.ToArray();
        }
    }
}
