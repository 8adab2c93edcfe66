/*
 * Callback that receives a status context when an editor job finishes.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGEditorJobStatusCallbackI
    {
        void OnFinished(BGEditorJobStatusContext context);
    }
}
