/*
 * Connects the modding addon to the editor. It supplies the BGPaneModding view and trims the
 * addon's data-protection settings before a save, but only when cell protection is enabled. It
 * also exposes those settings through a static property. That property returns null unless
 * BGDeltaManager.IndicatorOn is true, so callers must handle null even when the addon is present.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGAddonManagerModding : BGAddonManagerA
    {
        public override BGView GetView()
        {
            return new BGPaneModding();
        }


        public override void OnBeforeSave()
        {
            BGAddonModding addon = BGRepo.I.Addons.Get<BGAddonModding>();
            if (addon != null && addon.EnableCellProtection)
            {
                BGModdingRepoProtection repoProtection = addon.RepoProtection;
                // A null RepoProtection is skipped rather than trimmed.
                repoProtection?.Trim();
            }
        }


        public static BGModdingRepoProtection RepoProtection
        {
            get
            {
                BGModdingRepoProtection repoProtection = null;
                if (BGDeltaManager.IndicatorOn)
                {
                    BGAddonModding addon = BGRepo.I.Addons.Get<BGAddonModding>();
                    if (addon != null)
                    {
                        repoProtection = addon.RepoProtection;
                    }
                }

                return repoProtection;
            }
        }
    }
}
