/*
 * Removes the localization addon from the target repository during a merge.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>Merge DELETE operation on localization addon</summary>
    //==========================================================================================
    public class BGMergeLocalizationDeleted : BGMergeAddonA
    {
        public BGMergeLocalizationDeleted(BGRepo repo, BGRepo repo2, BGAddonLocalization addon) : base(repo, repo2, addon) {}

        public override OperationEnum Operation => OperationEnum.Deleted;

        public override void Apply()
        {
            // Removal goes by addon type, not by the addon instance passed to the constructor.
            Repo.Addons.Remove<BGAddonLocalization>();
        }
    }
}
