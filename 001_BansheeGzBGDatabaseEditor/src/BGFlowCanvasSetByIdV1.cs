/*
 * Generates a setter node that locates its entity by Id; all other behaviour comes from the setter
 * base.
 */
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasSetByIdV1: BGFlowCanvasSetterV1
    {
        public override BGFlowCanvasLocatorV1 Locator => new BGFlowCanvasLocatorV1.LocateById();

        public BGFlowCanvasSetByIdV1(BGFlowCanvasMetaAV1.BuildContext context) : base(context, "SetById")
        {
        }
    }
}
