/*
 * Defines a generated "Create" unit that adds an entity to a meta and exposes the new entity's
 * index. The constructor declares a non-serialized int property starting at -1, an output, and a
 * flow method returning that property. Enter emits a NewEntity call whose callback runs each
 * field's setter, and stores the resulting index in the property. The definition method binds the
 * output to the flow method and ties the control input to the index output.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltCreateV1 : BGBoltSetterV1
    {
        public const string IndexFieldName = "__234_index";
        public const string IndexValueName = "_Index";
        public const string IndexMethodName = "__234_getindex";

        public BGBoltCreateV1(BGBoltMetaAV1.BuildContext context) : base(context, "Create")
        {
            // Starts at -1, so the index output reads -1 until the emitted Create code has stored
            // a real index.
            var property = AddNonSerializableProperty(IndexFieldName, "int");
            property.VariableValue = "-1";
            AddOutput(IndexValueName);
            AddFlowMethod(IndexMethodName, "int", b =>
            {
                b.AppendLine("return $;", IndexFieldName);
            });
        }

        protected override void Enter(BGCodeGenBuilder.BuilderI b)
        {
            // Inside the emitted callback, ___e is the entity being created. Setters for fields
            // marked forSet run there, before the outer statement reads .Index and assigns it to
            // the stored property.
            b.AppendLine("$=$.NewEntity(new BGMetaEntity.NewEntityContext(___e => {",IndexFieldName, "MetaDefault");
            b.Indent++;
            b.AppendLine("var index = ___e.Index;");
            ForEachField(processor =>
            {
                processor.AddSetterMethod(b);
            }, forSet:true);
            b.Indent--;
            b.AppendLine("})).Index;");
        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);
            
            
            //content
            BGBoltV1.NewOutput(b, IndexValueName, "int", IndexMethodName);
            
            //wire
            BGBoltV1.Assignment(b, ControlIn, IndexValueName);
            
        }
    }
}
