/*
 * Code-generation settings adding a source file and a unit category.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    [Serializable]
    public class BGCodeGenFlowCanvasModel : BGCodeGenModel
    {
        public string SourceFile;
        public string UnitCategory = "BansheeGz";
    }
}
