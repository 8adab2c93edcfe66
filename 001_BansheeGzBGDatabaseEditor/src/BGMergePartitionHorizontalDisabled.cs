/*
 * Merge step reported as a Changed operation on the partition addon, for horizontal partitioning
 * being turned off.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergePartitionHorizontalDisabled : BGMergeAddonA
    {
        public BGMergePartitionHorizontalDisabled(BGRepo repo, BGRepo repo2, BGAddonPartition addon) : base(repo, repo2, addon)
        {
        }

        public override OperationEnum Operation
        {
            get { return OperationEnum.Changed; }
        }

        /// <summary>
        /// Fixed text shown with the Changed operation to say what changed.
        /// </summary>
        public override string Details
        {
            get { return "Partition.Horizontal disabled"; }
        }

        /// <summary>
        /// Apply deletes the meta named "DbPartition" from Repo; GetMeta's result is cast to
        /// BGObject so that its Delete can be called.
        /// </summary>
        public override void Apply()
        {
            ((BGObject)Repo.GetMeta("DbPartition")).Delete();
        }
    }
}
