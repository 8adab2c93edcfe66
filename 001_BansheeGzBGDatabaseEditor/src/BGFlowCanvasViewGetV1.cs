/*
 * Generates a node class named after the view plus _Get, with a generic Get<T>(name) method that
 * reads a named field from the input entity. RegisterPorts outputs the entity's meta name, index
 * and ID, then one output per field of the view's delegate meta. Each field output reads its value
 * through Get by field name.
 */
using BansheeGz.BGDatabase;
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasViewGetV1 : BGFlowCanvasViewAV1
    {
        public BGFlowCanvasViewGetV1(BuildContext context) : base(context, "Entity")
        {
            ClassName = context.ClassNameProvider(context.View.Name) + "_Get";

            var getMethod = new Method("Get", "T", b =>
            {
                b.AppendLine("$.value.Get<T>(name);", entityFieldName);
            }, new MethodArg("name", "string"));
            getMethod.Add(new GenericParameter("T"));
            Add(getMethod);
        }

        protected override void DefinitionMethod(BGCodeGenBuilder.BuilderI b)
        {
            b.AppendLine("AddValueOutput<string>(\"_metaName\", () => $.value.MetaName);", entityFieldName);
            b.AppendLine("AddValueOutput<int>(\"_index\", () => $.value.Index);", entityFieldName);
            b.AppendLine("AddValueOutput<string>(\"_ID\", () => $.value.Id.ToString());", entityFieldName);
            view.DelegateMeta.ForEachField(field =>
            {
                // The port type uses the field value type's FullName; for an int field that is
                // System.Int32.
                b.AppendLine("AddValueOutput<$>(\"$\", ()=> Get<$>(\"$\"));", field.ValueType.FullName, field.Name, field.ValueType.FullName, field.Name);
            });
        }
    }

}
