/*
 * Generates a node that adds a new entity to the meta and then exposes the new row's index. The
 * entry code creates the entity through NewEntity with a callback. That callback records the new
 * index into a generated field and writes every settable field. The _Index output reads that field
 * back through a getter method.
 */
using System;
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasCreateV1 : BGFlowCanvasSetterV1
    {
        public const string IndexFieldName = "__234_index";
        public const string IndexValueName = "_Index";
        public const string IndexMethodName = "__234_getindex";

        public BGFlowCanvasCreateV1(BGFlowCanvasMetaAV1.BuildContext context) : base(context, "Create")
        {
            var indexProperty = AddNonSerializableProperty(IndexFieldName, "int");
            // Starts at -1, so the _Index output reads -1 until the node has run once.
            indexProperty.VariableValue = "-1";

            Add(new BGCodeGenClass.Method(IndexMethodName, "int", b => b.AppendLine("return $;", IndexFieldName)));

        }

        protected override void Enter(BGCodeGenBuilder.BuilderI b)
        {
            b.AppendLine("$.NewEntity(new BGMetaEntity.NewEntityContext(___e => {", "MetaDefault");
            b.Indent++;
            b.AppendLine("var index = ___e.Index;");

            b.AppendLine("$=index;", IndexFieldName);

            // Passing true to ForEachField skips read-only and setter-less fields, so only
            // writable fields get setter code inside the callback.
            ForEachField(processor => processor.AddSetterMethod(b, false), true);

            b.Indent--;
            b.AppendLine("}));");
        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);
            NewOutput(b, IndexValueName, "int", IndexMethodName);
        }
    }
}
