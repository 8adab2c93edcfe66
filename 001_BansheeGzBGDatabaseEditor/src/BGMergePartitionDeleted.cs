/*
 * Merge step that reports the partition addon as Deleted and, when applied, removes that addon
 * from Repo.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergePartitionDeleted : BGMergeAddonA
    {
        public BGMergePartitionDeleted(BGRepo repo, BGRepo repo2, BGAddonPartition addon) : base(repo, repo2, addon)
        {
        }

        public override OperationEnum Operation
        {
            get { return OperationEnum.Deleted; }
        }

        public override void Apply()
        {
            // Only Repo is changed here; Repo2 is not read.
            Repo.Addons.Remove<BGAddonPartition>();
        }
    }
}
