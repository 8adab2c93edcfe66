/*
 * Supplies the live-update settings pane as its addon manager's view.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGAddonManagerLiveUpdate : BGAddonManagerA
    {
        public override BGView GetView()
        {
            return new BGPaneLiveUpdate();
        }
    }
}
