/*
 * Generates a node that searches a database index for entities whose indexed value lies between
 * two bounds. It adds four inputs: From and To, typed as the indexed field's value type, plus an
 * inclusive flag for each end. It emits a lambda that runs a between-operator search and exposes
 * the resulting entity list as the _Entities output.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasFindByIndexV1 : BGFlowCanvasMetaAV1
    {
        private const string EntitiesOutput = "_Entities", GetEntitiesMethod = "__getEntities";

        private readonly BGIndex index;

        public BGFlowCanvasFindByIndexV1(BuildContext context, BGIndex index) : base(context, "FindByIndex"+index.Name)
        {
            this.index = index;
            
            Add(new BGExtensionClassesIndex(index));

        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);
            var fieldType = index.Field.ValueType.FullName;

            NewInput(b, "From", fieldType);
            NewInput(b, "To", fieldType);
            NewInput(b, "FromInclusive", "bool");
            NewInput(b, "ToInclusive", "bool");

            //search
            var propertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(index.Name);

            b.AppendLine("ValueHandler<List<BGEntity>> $ = () =>", GetEntitiesMethod);
            using (b.Braces)
            {
                b.AppendLine(
                    "return $.FindEntitiesByIndex(new BGIndexOperatorBetween<$>(From.value, To.value, FromInclusive.value,ToInclusive.value));",
                    propertyName, fieldType);
            }
            // The semicolon closes the emitted lambda assignment; without it the generated handler
            // declaration would not compile.
            b.AppendLine(@";");

            //outputs
            NewOutput(b, EntitiesOutput, "List<"+typeof(BGEntity).FullName+">", GetEntitiesMethod);

        }
    }
}
