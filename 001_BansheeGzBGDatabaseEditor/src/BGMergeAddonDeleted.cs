/*
 * Merge entry whose Apply removes an addon reported as Deleted from Repo.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeAddonDeleted : BGMergeAddonA
    {
        public override BGMergeModelA.OperationEnum Operation => BGMergeModelA.OperationEnum.Deleted;

        public BGMergeAddonDeleted(BGRepo repo, BGRepo repo2, BGAddon addon) : base(repo, repo2, addon) { }

        /// <summary>
        /// Removal looks the addon up by its runtime type rather than by this instance.
        /// </summary>
        public override void Apply() => Repo.Addons.Remove(Addon.GetType());
    }
}
