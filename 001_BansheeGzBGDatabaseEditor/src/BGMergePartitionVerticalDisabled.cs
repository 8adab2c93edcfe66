/*
 * Merge step reported as a Changed operation on the partition addon, for vertical partitioning
 * being turned off.
 */
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergePartitionVerticalDisabled : BGMergeAddonA
    {
        public BGMergePartitionVerticalDisabled(BGRepo repo, BGRepo repo2, BGAddonPartition addon) : base(repo, repo2, addon)
        {
        }

        public override OperationEnum Operation
        {
            get { return OperationEnum.Changed; }
        }

        public override string Details
        {
            get { return "Partition.Vertical disabled"; }
        }

        /// <summary>
        /// Apply hands the whole removal of the vertical-partition structure in Repo to
        /// BGPartitionVerticalStructure.Delete, rather than deleting one meta by name.
        /// </summary>
        public override void Apply()
        {
            BGPartitionVerticalStructure.Delete(Repo);
        }
    }
}
