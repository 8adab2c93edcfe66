/*
 * Callback that receives a status context when an editor job starts.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGEditorJobStartedCallbackI
    {
        void OnStarted(BGEditorJobStatusContext context);
    }
}
