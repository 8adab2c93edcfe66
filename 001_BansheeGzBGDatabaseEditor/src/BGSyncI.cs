namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Initialized with a sync model, then draws its own GUI.
    /// </summary>
    public interface BGSyncI 
    {
        void Gui();
        void Init(BGSyncModel model);
    }
}
