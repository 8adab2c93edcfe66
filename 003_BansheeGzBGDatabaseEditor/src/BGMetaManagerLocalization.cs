/*
 * Editor manager for the "Locale" meta type. It supplies a meta pane with entity and field
 * management turned on, a localization table view, and an add handler that creates a
 * BGMetaLocalization with the field type picked in the shared popup.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMetaManagerLocalization : BGMetaManagerLocalizationA
    {
        public override string MetaTypeName => "Locale";

        public override BGPaneMeta GetMetaView(BGMetaEntity meta) =>
            new BGPaneLocalizationMeta((BGMetaLocalization) meta, true, true);

        public override BGView GetEntityView(BGMetaEntity meta, BGEntityViewContext context) =>
            new BGTableLocalization((BGMetaLocalization) meta, context);

        protected override AddHandler NewAddHandler() => new LocalizationAddHandler();

        protected class LocalizationAddHandler : LocalizationAddHandlerA
        {
            public override BGMetaEntity AddMeta(string name) =>
                new BGMetaLocalization(BGRepo.I, name, Fields[fieldTypeIndex]);
        }
    }
}
