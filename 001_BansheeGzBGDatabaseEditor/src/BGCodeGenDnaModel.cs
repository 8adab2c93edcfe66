/*
 * Code-generation settings adding a repo class, a source file and an instance name.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    [Serializable]
    public class BGCodeGenDnaModel : BGCodeGenModel
    {
        public string RepoClass;
        public string SourceFile;
        public string InstanceName = "I";
    }
}
