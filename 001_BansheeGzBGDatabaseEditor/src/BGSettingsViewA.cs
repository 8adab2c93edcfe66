namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Base for settings screens that are views; Order sorts them in the list and Name is shown
    /// there.
    /// </summary>
    public abstract class BGSettingsViewA : BGView, BGSettingsViewI
    {
        public abstract int Order { get; }
        public abstract string Name { get; }
    }
}
