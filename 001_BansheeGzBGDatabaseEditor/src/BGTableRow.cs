/*
 * Editor table for row metadata, creating entities through the meta itself.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableRow : BGTableEntities
    {
        public BGTableRow(BGMetaRow meta, BGEntityViewContext context) : base(meta, context)
        {
        }

        public override void AddEntity()
        {
            // Naming happens here, not in NewEntity, so entities created directly through
            // NewEntity get no generated name.
            NewEntity().Name = BGEditorUtility.GenerateEntityName(Meta, null);
        }

        public override BGEntity NewEntity()
        {
            return Meta.NewEntity();
        }
    }
}
