/*
 * Lets a button text provider be initialized with an init request.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGButtonTextProviderInitializableI
    {
        void Init(BGButtonTextInitRequest initRequest);
    }
}
