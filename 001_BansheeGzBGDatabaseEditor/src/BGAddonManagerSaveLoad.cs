/*
 * Supplies the save and load pane as this addon manager's view.
 */
namespace BansheeGz.BGDatabase.Editor
{
  public class BGAddonManagerSaveLoad : BGAddonManagerA
  {
    public override BGView GetView() => new BGPaneSaveLoad();
  }
}
