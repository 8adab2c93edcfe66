/*
 * Generates a getter node that locates an entity by its Id string. Beyond the shared getter
 * outputs, it exposes the entity's row index, resolved through the locator's GetIndex method.
 */
using BansheeGz.BGDatabase.Editor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasGetByIdV1 : BGFlowCanvasGetterV1
    {
        public override BGFlowCanvasLocatorV1 Locator => new BGFlowCanvasLocatorV1.LocateById();

        public BGFlowCanvasGetByIdV1(BuildContext context) : base(context, "GetById")
        {
        }

        protected override void AdditionalDefinitionMethod(BGCodeGenBuilder.BuilderI b)
        {
            NewOutputWithRequirement(b, IndexFieldName, "int", Locator.FunctionWithKeyParameter("GetIndex"));
        }
    }
}
