/*
 * Getter unit that locates an entity by name and, beyond the shared getter outputs, exposes both
 * its Id string and its row index.
 */
using System;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltGetByNameV1 : BGBoltGetterV1
    {
        protected override BGBoltLocatorV1 Locator => new BGBoltLocatorV1.LocateByName();

        public BGBoltGetByNameV1(BuildContext context) : base(context, "GetByName" )
        {
            AddOutput(IdFieldName);
            AddOutput(IndexFieldName);
            AddGetIdMethod();
        }

        protected override void AdditionalDefinitionMethod(BGCodeGenBuilder.BuilderI b)
        {
            // Both extra outputs require the name input.
            NewOutputWithRequirement(b , IndexFieldName, "int",  "GetIndex",Locator.FieldName);
            NewOutputWithRequirement(b, IdFieldName,"string",  GetIdMethod,Locator.FieldName);
        }
    }
}
