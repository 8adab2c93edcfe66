/*
 * Getter unit that locates an entity from an Id string and, beyond the shared getter outputs,
 * exposes the entity's row index.
 */
using System;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltGetByIdV1 : BGBoltGetterV1
    {
        protected override BGBoltLocatorV1 Locator => new BGBoltLocatorV1.LocateById();

        public BGBoltGetByIdV1(BuildContext context) : base(context, "GetById" )
        {
            AddOutput(IndexFieldName);
        }

        protected override void AdditionalDefinitionMethod(BGCodeGenBuilder.BuilderI b)
        {
            // The index output reads the GetIndex method added by the locator and requires the Id
            // input.
            NewOutputWithRequirement(b , IndexFieldName, "int",  "GetIndex",Locator.FieldName);
        }
    }
}
