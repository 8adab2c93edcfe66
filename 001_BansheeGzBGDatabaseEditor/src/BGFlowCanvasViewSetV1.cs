/*
 * Generates a node class named after the view plus _Set, whose entity input port is named _Entity.
 * RegisterPorts declares one value input for each field that is not ReadonlyFinal. It then adds a
 * flow handler that writes each connected input into the entity with Set<T> and calls _out.
 */
using BansheeGz.BGDatabase;
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasViewSetV1 : BGFlowCanvasViewAV1
    {
        public BGFlowCanvasViewSetV1(BuildContext context) : base(context, "_Entity")
        {
            ClassName = context.ClassNameProvider(context.View.Name) + "_Set";
        }

        protected override void DefinitionMethod(BGCodeGenBuilder.BuilderI b)
        {
            IterateFields(field =>
            {
                // For an int field hp this emits var __hp = AddValueInput<System.Int32>("hp");,
                // and the handler below refers to that __hp variable.
                b.AppendLine("var __$ = AddValueInput<$>(\"$\");", field.Name, field.ValueType.FullName, field.Name);
            });
            b.AppendLine("var $ = AddFlowOutput(\"$\");", "_out", "_out");
            b.AppendLine("FlowHandler _enter = flow =>");
            using (b.Braces)
            {
                b.AppendLine("var entity = $.value;", entityFieldName);
                IterateFields(field =>
                {
                    b.AppendLine("if(__$.isConnected) entity.Set<$>(\"$\", __$.value);", field.Name, field.ValueType.FullName, field.Name, field.Name);
                });
                BGFlowCanvasV1.CallOut(b);
            }
            b.AppendLine(";");
            b.AppendLine("var $ = AddFlowInput(\"$\", _enter);", "_in", "_in");
        }

        /// <summary>
        /// Both loops use this filter, so the declared inputs and the written fields are the same
        /// set in the same order.
        /// </summary>
        private void IterateFields(Action<BGField> action)
        {
            view.DelegateMeta.ForEachField(action, field => !field.ReadonlyFinal);
        }
    }
}
