/*
 * Generates a node class that reports how many entities the meta holds. The constructor adds a
 * Count method that returns CountEntities of the MetaDefault member, and the definition exposes
 * that method as an int output named "count".
 */
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasCountV1 : BGFlowCanvasMetaAV1
    {
        public const string CountFieldName = "count";
        public const string CountMethodName = "Count";

        protected override bool RegisterMethodDoNotUseExpressionBody => true;

        public BGFlowCanvasCountV1(BuildContext context) : base(context, "Count")
        {
            Add(new BGCodeGenClass.Method(CountMethodName, "int", builder => builder.AppendLine("return $.CountEntities;", "MetaDefault")));
        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);
            NewOutput(b, CountFieldName, "int", CountMethodName);
        }
    }
}
