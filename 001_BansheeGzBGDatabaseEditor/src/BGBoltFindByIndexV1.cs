/*
 * Generates C# source for a visual-scripting unit that returns the entities whose value for one
 * index lies between two bounds. The constructor registers four input ports and one output port,
 * adds the index's extension class, and registers a flow method whose body calls
 * FindEntitiesByIndex with a BGIndexOperatorBetween. DefinitionMethodInternal later declares those
 * ports with concrete types and defaults, binds the output to the flow method, and makes From and
 * To required for it.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltFindByIndexV1 : BGBoltMetaAV1
    {

        private const string EntitiesOutput= "_Entities";
        
        private const string GetEntitiesMethod = "__getEntities";


        private readonly BGIndex index;

        public BGBoltFindByIndexV1(BuildContext context ,BGIndex index) : base(context,"FindByIndex"+index.Name)
        {
            this.index = index;
            AddInput("From");
            AddInput("To");
            AddInput("FromInclusive");
            AddInput("ToInclusive");
            
            AddOutput(EntitiesOutput);

            Add(new BGExtensionClassesIndex(index));

            // Name of the generated property for this index, used as the receiver of the emitted
            // FindEntitiesByIndex call.
            var keyPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(index.Name);

            AddFlowMethod(GetEntitiesMethod, "List<"+typeof(BGEntity).FullName+">", 
                b => { 
                    var type = index.Field.ValueType.FullName;
                    // Each $ takes the next argument in order, so for an int field the emitted
                    // line reads new
                    // BGIndexOperatorBetween<System.Int32>(flow.GetValue<System.Int32>(From),
                    // flow.GetValue<System.Int32>(To), ...).
                    b.AppendLine("return $.FindEntitiesByIndex(new BGIndexOperatorBetween<$>(flow.GetValue<$>(From), flow.GetValue<$>(To),flow.GetValue<bool>(FromInclusive),flow.GetValue<bool>(ToInclusive)));", keyPropertyName,type, type, type);
                }
            );
        }

        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);
            
            NewInput(b,"From", index.Field.ValueType.FullName,GetDefault());
            NewInput(b,"To", index.Field.ValueType.FullName,GetDefault());
            // The inclusive flags default to exclusive bounds and are not made requirements below,
            // so they may stay unconnected.
            NewInput(b,"FromInclusive", typeof(bool).FullName,"false");
            NewInput(b,"ToInclusive", typeof(bool).FullName,"false");
            
            NewOutput(b,EntitiesOutput, "List<" +typeof(BGEntity).FullName+">", GetEntitiesMethod);

            // Only the two bounds are requirements of the entities output.
            Requirement(b,"From", EntitiesOutput);
            Requirement(b,"To", EntitiesOutput);

        }

        private string GetDefault()
        {
            // Yields the source literal for the field's value type, e.g. "0f" for float; any type
            // missing from the table gives null.
            return Type2Default.TryGetValue(index.Field.ValueType, out var res)?res:null;
        }


        /// <summary>
        /// The values are C# source literals inserted into generated code, not runtime values.
        /// </summary>
        private static Dictionary<Type, string> Type2Default = new Dictionary<Type, string>()
        {
            {typeof(bool), "false" },
            {typeof(byte), "(byte)0" },
            {typeof(decimal), "0m" },
            {typeof(int), "0" },
            {typeof(long), "0L" },
            {typeof(short), "(short)0" },
            {typeof(string), "\"\"" },
            {typeof(float), "0f" },
            {typeof(double), "0d" },
        };



    }
}
