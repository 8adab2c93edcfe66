/*
 * Merge-change step for localization tables that matches entities by Id and fields by name,
 * passing false to GetField.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeLocalizationEntityChanged : BGMergeEntityChanged<BGId>
    {
        public BGMergeLocalizationEntityChanged(BGMetaLocalizationA meta, BGMetaLocalizationA meta2, List<BGEntity> entities, List<BGEntity> entities2) : base(meta, meta2, entities, entities2, entity => entity.Id)
        {
            getMatchingField = (m, field) => m.GetField(field.Name, false);
        }
    }
}
