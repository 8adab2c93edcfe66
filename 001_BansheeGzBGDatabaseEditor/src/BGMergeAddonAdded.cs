/*
 * Merge entry for an addon reported as Added, built from two repos and the addon.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeAddonAdded : BGMergeAddonA
    {
        public override BGMergeModelA.OperationEnum Operation => BGMergeModelA.OperationEnum.Added;

        public BGMergeAddonAdded(BGRepo repo, BGRepo repo2, BGAddon addon) : base(repo, repo2, addon) { }

        /// <summary>
        /// The addon's CloneAndAddTo receives Repo, not repo2, as its destination.
        /// </summary>
        public override void Apply() => Addon.CloneAndAddTo(Repo);
    }
}
