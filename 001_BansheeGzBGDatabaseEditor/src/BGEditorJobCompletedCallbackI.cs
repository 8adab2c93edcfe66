/*
 * Callback that receives a context when an editor job completes.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGEditorJobCompletedCallbackI
    {
        void OnCompleted(BGEditorJobCompletedContext context);
    }
}
