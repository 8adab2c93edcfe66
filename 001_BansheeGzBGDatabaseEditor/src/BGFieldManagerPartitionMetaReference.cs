using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    //Builtin editor to work with partition meta reference fields

    public class BGFieldManagerPartitionMetaReference : BGFieldManagerMetaReference
    {
        public override void Open(BGField field, BGEntity entity)
        {
            // base.Open must run first; it creates the list that customFilter trims.
            base.Open(field, entity);
            
            var castedField = (BGFieldMetaReference) field;
            
            //collect already configured meta
            var existing = new HashSet<BGMetaEntity>();
            field.Meta.ForEachEntity(e =>
            {
                // The edited entity's own value is skipped so its current table can still be
                // chosen.
                if(e.Index == entity.Index) return;
                var value = castedField[e.Index];
                if(value == null) return;
                existing.Add(value);
            });
            // Only tables that support vertical partitioning and are not used by another row are
            // offered.
            list.customFilter = meta =>
            {
                //if meta does not support vertical partitioning - don't show it
                if (!BGAddonPartition.IsSupportedForVerticalPartitioning(meta)) return false;
                //if meta is already used - don't show it
                if(existing.Contains(meta)) return false;
                return true;
            };
        }
    }
}
