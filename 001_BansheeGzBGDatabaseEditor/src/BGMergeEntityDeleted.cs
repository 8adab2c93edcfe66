/*
 * Builds the merge step for local entities marked for deletion. A lazily built review table lets
 * each row be deleted one at a time through the private `Apply(BGEntity)`. The public `Apply`
 * deletes every remaining entity. Both paths delete the entity and remove it from `Entities`, so
 * applied rows leave the list the table was given.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeEntityDeleted : BGMergeEntityA
    {
        public override BGMergeModelA.OperationEnum Operation
        {
            get { return BGMergeModelA.OperationEnum.Deleted; }
        }

        public override string Details
        {
            get { return Entities.Count + " entities deleted"; }
        }

        private ReviewTable table;
        
        public override bool DisableApply
        {
            set
            {
                Init();
                table.DisableApply = value;
            }
        }

        public BGMergeEntityDeleted (BGMetaEntity meta, BGMetaEntity meta2, List<BGEntity> entities) : base(meta, meta2, entities)
        {
            Gui = OnGui;
        }

        private void OnGui(BGMergeTableContext context)
        {
            Init();
            table.TableContext = context;
            table.Gui();
        }

        private void Init()
        {
            if (table != null) return;
            
            // The private single-entity `Apply` is the row action, so a per-row delete also
            // shrinks `Entities`.
            table = new ReviewTable(Meta, Apply, Entities);
        }

        private void Apply (BGEntity entity)
        {
            entity.Delete();
            Entities.Remove(entity);
        }

        public override void Apply()
        {
            if (Entities == null || Entities.Count == 0) return;
            // The loop runs backwards because each call removes the current entity from
            // `Entities`. Later indices are already done when the list shifts.
            for (var i = Entities.Count - 1; i >= 0; i--)
            {
                var entity = Entities[i];
                Apply(entity);
            }
        }
    }
}
