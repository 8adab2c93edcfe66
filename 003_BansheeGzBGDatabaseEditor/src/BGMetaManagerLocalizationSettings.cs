/*
 * Supplies the editor views for localization-settings metadata. Both the meta view and the entity
 * view cast the incoming meta to BGMetaLocalizationSettings and wrap it in the matching pane.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

    public class BGMetaManagerLocalizationSettings : BGMetaManagerA
    {
        public override BGPaneMeta GetMetaView(BGMetaEntity meta)
        {
            return new BGPaneEntityMeta((BGMetaLocalizationSettings) meta);
        }


        public override BGView GetEntityView(BGMetaEntity meta, BGEntityViewContext context)
        {
            return new BGPaneLocalizationSettings((BGMetaLocalizationSettings) meta, context);
        }

    }
}
