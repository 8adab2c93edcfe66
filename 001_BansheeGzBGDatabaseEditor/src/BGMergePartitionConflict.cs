/*
 * Wraps a partition addon's merge action as a merge conflict. It shows empty side values and "N/A"
 * as the base value, uses the addon's details as the object, and applying it runs the addon's
 * Apply.
 */
using JetBrains.Annotations;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergePartitionConflict : BGMergeConflictA
    {
        private readonly BGMergeAddonA Delegate;


        public override string Value1 => "";


        public override string Value2 => "";

        public override string Value0 => "N/A";


        public override string Object => Delegate.Details;

        public BGMergePartitionConflict(BGMergeAddonA Delegate) : base(BGMergeModelA.SourceEnum.Addon) => this.Delegate = Delegate;

        public override void ApplyInternal() => Delegate.Apply();
    }
}
