/*
 * Merge step reported as a Changed operation on the partition addon, for vertical partitioning
 * being turned on.
 */
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergePartitionVerticalEnabled : BGMergeAddonA
    {
        public BGMergePartitionVerticalEnabled(BGRepo repo, BGRepo repo2, BGAddonPartition addon) : base(repo, repo2, addon)
        {
        }

        public override OperationEnum Operation
        {
            get { return OperationEnum.Changed; }
        }

        public override string Details
        {
            get { return "Partition.Vertical enabled"; }
        }

        /// <summary>
        /// Apply copies the "DbPartitionVertical" meta from Repo2 into Repo via
        /// BGMergerPartition.Clone, the same helper used for the horizontal "DbPartition" meta.
        /// </summary>
        public override void Apply()
        {
            BGMergerPartition.Clone(Repo2.GetMeta("DbPartitionVertical"), Repo);
        }
    }
}
