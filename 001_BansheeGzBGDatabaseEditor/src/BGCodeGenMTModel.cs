/*
 * Code-generation settings that add only a source file to the base.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    [Serializable]
    public class BGCodeGenMTModel : BGCodeGenModel
    {
        public string SourceFile;
    }
}
