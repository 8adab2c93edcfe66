/*
 * Generates a getter node that locates an entity by name. On top of the shared getter outputs, it
 * adds the entity's row index from GetIndex and its Id string from the added GetId method.
 */
using BansheeGz.BGDatabase.Editor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasGetByNameV1 : BGFlowCanvasGetterV1
    {
        public override BGFlowCanvasLocatorV1 Locator => new BGFlowCanvasLocatorV1.LocateByName();

        public BGFlowCanvasGetByNameV1(BuildContext context) : base(context, "GetByName")
        {
            AddGetIdMethod();
        }

        protected override void AdditionalDefinitionMethod(BGCodeGenBuilder.BuilderI b)
        {
            NewOutputWithRequirement(b, IndexFieldName, "int", Locator.FunctionWithKeyParameter("GetIndex"));
            NewOutputWithRequirement(b, IdFieldName, "string", Locator.FunctionWithKeyParameter(GetIdMethod));
        }
    }
}
