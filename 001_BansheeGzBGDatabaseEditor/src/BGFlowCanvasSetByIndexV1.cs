/*
 * Generates a setter node with the SetByIndex postfix; each access to Locator returns a new
 * LocateByIndex locator.
 */
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasSetByIndexV1 : BGFlowCanvasSetterV1
    {
        public override BGFlowCanvasLocatorV1 Locator => new BGFlowCanvasLocatorV1.LocateByIndex();
        public BGFlowCanvasSetByIndexV1(BuildContext context) : base(context, "SetByIndex")
        {
        }
    }

}
