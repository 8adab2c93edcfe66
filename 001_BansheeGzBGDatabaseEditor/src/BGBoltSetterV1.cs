/*
 * Shared base for setter units. It adds a backing field and an input port for each field in forSet
 * mode. The generated enter method first resolves the row through GetIndex, then emits one setter
 * per field.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGBoltSetterV1 : BGBoltMetaAV1
    {
        protected BGBoltSetterV1(BGBoltMetaAV1.BuildContext context, string postClassName) : base(context,postClassName)
        {
            ForEachField(processor => processor.AddField(),true);
            ForEachField(processor => processor.AddInput(),true);
        }

        /// <summary>
        /// Makes the unit an entry point whose body Enter emits.
        /// </summary>
        public override Action<BGCodeGenBuilder.BuilderI> EnterMethod => Enter;

        protected virtual void Enter(BGCodeGenBuilder.BuilderI b)
        {
            // GetIndex runs first and throws when no entity matches, so no field is written in
            // that case; the setters emitted next use this index variable.
            b.AppendLine("var index = $(flow);",  "GetIndex");
            ForEachField(processor => processor.AddSetterMethod(b),true);
        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);
            ForEachField(processor => processor.NewInput(b),true);
        }
    }
}
