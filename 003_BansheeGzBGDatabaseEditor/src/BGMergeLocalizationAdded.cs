/*
 * Adds a new, empty localization addon to the target repository during a merge.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>Merge ADD operation on localization addon</summary>
    //==========================================================================================
    public class BGMergeLocalizationAdded : BGMergeAddonA
    {
        public BGMergeLocalizationAdded(BGRepo repo, BGRepo repo2, BGAddonLocalization addon) : base(repo, repo2, addon) {}

        public override OperationEnum Operation => OperationEnum.Added;

        public override void Apply()
        {
            var localization = new BGAddonLocalization();
            // Lets the new addon set itself up against the target repository before it goes into
            // that repository's addon list.
            localization.OnBeforeAdd(Repo);
            Repo.Addons.Add(localization);
        }
    }
}
