/*
 * Serializable field settings: a mode picking Class or Graph, a provider class name, a graph name
 * and a string-to-string parameter map.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    [Serializable]
    public class BGFieldConfigModel
    {
        [Serializable]
        public enum BTModeEnum : byte
        {
            Class,
            Graph,
        }
        
        /// <summary>
        /// Class is the first enum member, value 0, so a new model starts in Class mode.
        /// </summary>
        public BTModeEnum BTMode;
        public string BTProviderClass;
        public string BTGraph;
        public BGSettingsEditor.BGHashtableString2String BTParameters = new BGSettingsEditor.BGHashtableString2String();
    }
}
