/*
 * Generates a setter node with the SetByName postfix; each access to Locator returns a new
 * LocateByName locator.
 */
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasSetByNameV1 : BGFlowCanvasSetterV1
    {
        public override BGFlowCanvasLocatorV1 Locator => new BGFlowCanvasLocatorV1.LocateByName();
        public BGFlowCanvasSetByNameV1(BuildContext context) : base(context, "SetByName")
        {
        }
    }

}
