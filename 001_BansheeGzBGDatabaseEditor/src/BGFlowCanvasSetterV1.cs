/*
 * Base for generated setter nodes. The constructor adds a class property for each field.
 * RegisterPorts adds one value input per field, and the enter handler first resolves the entity
 * index through the locator and then emits each field's setter statement.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFlowCanvasSetterV1 : BGFlowCanvasMetaAV1
    {
        protected BGFlowCanvasSetterV1(BuildContext context, string postfix) : base(context, postfix)
        {
            ForEachField(processor => processor.AddField(), true);
        }

        public override Action<BGCodeGenBuilder.BuilderI> EnterMethod => Enter;

        protected virtual void Enter(BGCodeGenBuilder.BuilderI b)
        {
            // Declares the generated index variable that every processor's setter statement writes
            // through as [index].
            b.AppendLine("var index=$($);", "GetIndex", Locator.FieldName);
            ForEachField(processor => processor.AddSetterMethod(b, true), true);
        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);
            ForEachField(processor => b.AppendLine("var $ = AddValueInput<$>(\"$\");", processor.FieldName, processor.FieldType, processor.FieldName), true);
        }
    }
}
