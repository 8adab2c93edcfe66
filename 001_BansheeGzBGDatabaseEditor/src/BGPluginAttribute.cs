using System;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Marks a plugin class with its installed version as "major.minor", e.g. [BGPlugin(Version = "1.1")].
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class BGPluginAttribute : Attribute
    {
        public string Version { get; set; }
    }
}
