/*
 * Serializable holder for four command and path strings, with no logic of its own.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    [Serializable]
    public class LaunchCommandConfig
    {
        public string FullServerCommand;
        public string CmShellComand;
        public string AllServerPrefixCommand;
        public string ClientPath;
    }
}
