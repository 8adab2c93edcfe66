/*
 * Generates a getter node that locates an entity by row index. It adds a GetId method so the node
 * can output the entity's Id as a string alongside the shared getter outputs.
 */
using BansheeGz.BGDatabase.Editor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasGetByIndexV1 : BGFlowCanvasGetterV1
    {
        public override BGFlowCanvasLocatorV1 Locator => new BGFlowCanvasLocatorV1.LocateByIndex();

        public BGFlowCanvasGetByIndexV1(BuildContext context) : base(context, "GetByIndex")
        {
            AddGetIdMethod();
        }

        protected override void AdditionalDefinitionMethod(BGCodeGenBuilder.BuilderI b)
        {
            NewOutputWithRequirement(b, IdFieldName, "string", Locator.FunctionWithKeyParameter(GetIdMethod));
        }
    }
}
