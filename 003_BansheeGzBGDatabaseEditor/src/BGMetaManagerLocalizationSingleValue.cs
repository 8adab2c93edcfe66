/*
 * Editor manager for "Locale-S" single-value localization metas. Its meta pane has entity and
 * field management off, its table is the same localization table, and its add handler creates a
 * BGMetaLocalizationSingleValue with the selected locale field type.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMetaManagerLocalizationSingleValue : BGMetaManagerLocalizationA
    {
        public override string MetaTypeName => "Locale-S";

        /// <summary>
        /// With both flags false, the pane shows no "manages its own" warning and keeps adding
        /// fields enabled.
        /// </summary>
        public override BGPaneMeta GetMetaView(BGMetaEntity meta) =>
            new BGPaneLocalizationMeta((BGMetaLocalizationSingleValue) meta, false, false);
        
        public override BGView GetEntityView(BGMetaEntity meta, BGEntityViewContext context) =>
            new BGTableLocalization((BGMetaLocalizationSingleValue) meta, context);


        protected override AddHandler NewAddHandler() => new LocalizationSingleValueAddHandler();

        protected class LocalizationSingleValueAddHandler : LocalizationAddHandlerA
        {
            public override BGMetaEntity AddMeta(string name) =>
                new BGMetaLocalizationSingleValue(BGRepo.I, name, Fields[fieldTypeIndex]);
        }
    }
}
