using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Editor manager for plain row tables: the table pane and the rows view.
    /// </summary>
    public class BGMetaManagerRow : BGMetaManagerA
    {
        public override string MetaTypeName => "Row";

        public override BGPaneMeta GetMetaView(BGMetaEntity meta) => new BGPaneEntityMeta(meta);

        public override BGView GetEntityView(BGMetaEntity meta, BGEntityViewContext entityViewContext)
        {
            return new BGTableRow((BGMetaRow) meta, entityViewContext);
        }
    }
}
