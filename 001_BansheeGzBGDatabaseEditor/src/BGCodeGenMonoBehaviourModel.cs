/*
 * Code-generation settings adding a source folder, four flags and a fixed class name constant used
 * for Odin output.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    [Serializable]
    public class BGCodeGenMonoBehaviourModel : BGCodeGenModel
    {
        public const string OdinClass = "BGEntityOdinGo";
        public bool UseAddonClasses;
        public bool OnlyChanged;
        public string SourceFolder;
        public bool EnableOdin;
        public bool Readonly;
    }
}
