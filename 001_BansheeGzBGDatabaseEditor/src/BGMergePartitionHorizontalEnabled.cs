/*
 * Merge step reported as a Changed operation on the partition addon, for horizontal partitioning
 * being turned on.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergePartitionHorizontalEnabled : BGMergeAddonA
    {
        public BGMergePartitionHorizontalEnabled(BGRepo repo, BGRepo repo2, BGAddonPartition addon) : base(repo, repo2, addon)
        {
        }

        public override OperationEnum Operation
        {
            get { return OperationEnum.Changed; }
        }

        public override string Details
        {
            get { return "Partition.Horizontal enabled"; }
        }

        /// <summary>
        /// Apply copies the "DbPartition" meta from Repo2 into Repo through
        /// BGMergerPartition.Clone, so Repo takes Repo2's copy of that meta.
        /// </summary>
        public override void Apply()
        {
            BGMergerPartition.Clone(Repo2.GetMeta("DbPartition"), Repo);
        }
    }
}
