/*
 * Supplies the lazy-load settings pane as its addon manager's view.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGAddonManagerLazyLoad : BGAddonManagerA
    {
        public override BGView GetView()
        {
            return new BGPaneLazyLoad();
        }
    }
}
