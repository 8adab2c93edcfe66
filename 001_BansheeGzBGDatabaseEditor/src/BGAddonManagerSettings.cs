/*
 * Supplies the settings addon's editor view by returning a newly created BGPaneSettings pane on
 * every GetView call.
 */
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGAddonManagerSettings : BGAddonManagerA
    {

        public override BGView GetView()
        {
            return new BGPaneSettings();
        }
    }
}
