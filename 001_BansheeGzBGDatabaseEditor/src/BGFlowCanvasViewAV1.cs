/*
 * Base for generators of FlowCanvas nodes bound to a meta view. Each generated class derives from
 * FlowNode and holds a ValueInput<BGEntity> field. Its RegisterPorts override first assigns that
 * input under the port name the subclass passes, then appends the subclass ports from
 * DefinitionMethod. The Category attribute text comes from the build context.
 */
using BansheeGz.BGDatabase;
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFlowCanvasViewAV1 : BGCodeGenClass
    {
        public class BuildContext
        {
            public readonly BGMetaView View;
            public readonly Func<BGField, string> FieldNameProvider;
            public readonly Func<string, string> ClassNameProvider;
            public readonly string Category;

            public BuildContext(int version, BGMetaView view, Func<BGField, string> fieldNameProvider, Func<string, string> classNameProvider, string category)
            {
                View = view;
                FieldNameProvider = fieldNameProvider;
                ClassNameProvider = classNameProvider;
                Category = category;
            }
        }

        protected readonly BGMetaView view;

        /// <summary>
        /// Name of the generated entity-input field; subclasses put it into emitted code to read
        /// the input entity.
        /// </summary>
        protected static string entityFieldName = "__entity";

        protected BGFlowCanvasViewAV1(BuildContext context, string entityPortName)
        {
            view = context.View;

            Extends = "FlowNode";

            Add(new Property { Type = "ValueInput<BGEntity>", VariableName = entityFieldName });

            Add(new Method("RegisterPorts", "void", b =>
            {
                // The entity input is assigned before the subclass ports, whose emitted code reads
                // it through entityFieldName.
                b.AppendLine("$ = AddValueInput<BGEntity>(\"$\");", entityFieldName, entityPortName);

                DefinitionMethod(b);
            })
            { IsOverride = true, AccessLevel = AccessLevel.Protected, DoNotUseExpressionBody = true });

            Add(new Attribute("Category", "\"" + context.Category + "\""));
        }
        protected abstract void DefinitionMethod(BGCodeGenBuilder.BuilderI b);
    }
}
