/*
 * Represents a conflict over field ordering within one meta. It shows no per-side values. Applying
 * it builds a BGMergeFieldOrderChanged from meta #1 and meta #2 and applies that.
 */
using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeConflictFieldOrder : BGMergeConflictA
    {
        readonly BGMetaEntity meta1;
        readonly BGMetaEntity meta2;

        public BGMergeConflictFieldOrder(BGMetaEntity meta1, BGMetaEntity meta2) : base(BGMergeModelA.SourceEnum.Fields)
        {
            this.meta1 = meta1;
            this.meta2 = meta2;
        }

        public override string Value0 => "";
        public override string Value1 => "";
        public override string Value2 => "";
        public override string Object => "Order";
        public override string Details => "fields order changed";

        public override void ApplyInternal()
        {
            new BGMergeFieldOrderChanged(meta1, meta2).Apply();
        }
    }
}
