/*
 * Custom merge hook that checks and processes a merge context and receives repository save and
 * load callbacks.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGCustomMergerI
    {
        void Check(BGCustomMergerProcessContext context);
        void Process(BGCustomMergerProcessContext processContext);
        void OnSave(string path, BGRepo repo);
        void OnLoad(BGRepo repo);
    }
}
