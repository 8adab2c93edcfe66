/*
 * Represents a conflict over entity ordering within one meta. It has no per-side values to show.
 * Applying it creates a BGMergeEntityOrderChanged from meta #1 and meta #2 and applies that.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeConflictEntityOrder : BGMergeConflictA
    {
        private readonly BGMetaEntity meta1;
        private readonly BGMetaEntity meta2;

        public BGMergeConflictEntityOrder(BGMetaEntity meta1, BGMetaEntity meta2) : base(BGMergeModelA.SourceEnum.Entities)
        {
            this.meta1 = meta1;
            this.meta2 = meta2;
        }

        public override string Value0 => "";
        public override string Value1 => "";
        public override string Value2 => "";
        public override string Object => "Order";
        public override string Details => "entities order changed";

        public override void ApplyInternal()
        {
            new BGMergeEntityOrderChanged(meta1, meta2).Apply();
        }

    }
}
