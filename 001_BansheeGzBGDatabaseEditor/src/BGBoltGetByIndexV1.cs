/*
 * Getter unit that locates an entity by row index and, beyond the shared getter outputs, exposes
 * that entity's Id as a string.
 */
using System;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltGetByIndexV1 : BGBoltGetterV1
    {
        protected override BGBoltLocatorV1 Locator => new BGBoltLocatorV1.LocateByIndex();

        public BGBoltGetByIndexV1(BuildContext context) : base(context, "GetByIndex" )
        {
            AddOutput(IdFieldName);
            // Registers the GetId flow method that the Id output below reads.
            AddGetIdMethod();
        }

        protected override void AdditionalDefinitionMethod(BGCodeGenBuilder.BuilderI b)
        {
            NewOutputWithRequirement(b, IdFieldName,"string",  GetIdMethod,Locator.FieldName);
        }
    }
}
