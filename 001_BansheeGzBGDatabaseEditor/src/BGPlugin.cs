namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// A plugin class that reports its installed version itself. Plugins can instead carry
    /// BGPluginAttribute, which the plugins list reads first.
    /// </summary>
    public interface BGPlugin
    {
        /// <summary>
        /// Installed version as "major.minor", e.g. "1.1".
        /// </summary>
        string Version { get; }
    }
}
