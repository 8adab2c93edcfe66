/*
 * Merge-change step for locale tables that matches entities between the two metas by entity Name
 * instead of by id.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeLocaleEntityChanged : BGMergeEntityChanged<string>
    {
        public BGMergeLocaleEntityChanged(BGMetaEntity meta, BGMetaEntity meta2, List<BGEntity> entities, List<BGEntity> entities2) : base(meta, meta2, entities, entities2, entity => entity.Name)
        {
        }
    }
}
