/*
 * Generates a node that removes one entity chosen by row index. The index locator supplies a
 * range-checked GetIndex method, and the entry code calls it and deletes the entity at that
 * position.
 */
using System;
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasDeleteV1 : BGFlowCanvasMetaAV1
    {

        public BGFlowCanvasDeleteV1(BuildContext context) : base(context, "Delete")
        {

        }

        public override Action<BGCodeGenBuilder.BuilderI> EnterMethod => Enter;

        private void Enter(BGCodeGenBuilder.BuilderI b)
        {
            b.AppendLine("var index = $($);", "GetIndex", IndexFieldName);
            b.AppendLine("$.GetEntity(index).Delete();", "MetaDefault");
        }

        //Overriding ...
        public override BGFlowCanvasLocatorV1 Locator => new BGFlowCanvasLocatorV1.LocateByIndex();
    }
}
