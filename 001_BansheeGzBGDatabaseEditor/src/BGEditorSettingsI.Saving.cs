/*
 * Adds a BeforeSave hook to the editor settings interface.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public partial interface BGEditorSettingsI
    {
        void BeforeSave();
    }
}
