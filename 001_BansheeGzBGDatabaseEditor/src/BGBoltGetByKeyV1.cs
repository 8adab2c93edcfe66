/*
 * Generates C# source for a unit that looks up entities through a key made of one or more fields.
 * Each key field becomes an input port, and two flow methods return either one entity or a list. A
 * single-field key passes that field's value directly. A multi-field key collects values into a
 * list and passes it as an array. DefinitionMethodInternal declares the ports with types from
 * GetFieldType and makes every key field required for both outputs.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBoltGetByKeyV1 : BGBoltMetaAV1
    {
        private const string EntityOutput  = "_Entity";
        private const string EntitiesOutput= "_Entities";

        private const string GetEntityMethod = "__getEntity";
        private const string GetEntitiesMethod = "__getEntities";


        private readonly BGKey key;

        public BGBoltGetByKeyV1(BuildContext context, BGKey key) : base(context, "GetByKey"+key.Name )
        {
            this.key = key;
            
            // One input port per key field, named after the field.
            key.ForEachField(field => AddInput(field.Name));
            
            AddOutput(EntityOutput);
            AddOutput(EntitiesOutput);

            // Adds the key's extension class, which supplies the property that the emitted
            // GetEntityByKey and GetEntitiesByKey calls go through.
            Add(new BGExtensionClassesKey(key));

            var keyPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(key.Name);
            AddFlowMethod(GetEntityMethod, typeof(BGEntity).FullName, 
                b =>
                {
                    // The emitted guard throws when the first key field's port has no valid
                    // connection, so a lookup never runs without it.
                    CheckFirstField(b, ClassName);
                    if (key.CountFields==1)
                    {
                        b.AppendLine("return $.GetEntityByKey($);", keyPropertyName, FlowGetValue(GetFieldType(key.GetField(0)), key.GetField(0).Name));
                    }
                    else
                    {
                        // Declares _list in the emitted code and fills it with the key field
                        // values, which the next line then passes as an array.
                        BuildGetKeys(b);
                        b.AppendLine("return $.GetEntityByKey(_list.ToArray());",  keyPropertyName);
                    }
                }
            );
            
            AddFlowMethod(GetEntitiesMethod, "List<"+typeof(BGEntity).FullName+">", 
                b =>
                {
                    CheckFirstField(b, ClassName);
                    if (key.CountFields==1)
                    {
                        b.AppendLine("return $.GetEntitiesByKey($);",keyPropertyName, FlowGetValue(GetFieldType(key.GetField(0)), key.GetField(0).Name));
                    }
                    else
                    {
                        BuildGetKeys(b);
                        b.AppendLine("return $.GetEntitiesByKey(_list.ToArray());", keyPropertyName);
                    }
                }
            );


        }


        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);
            
            // Inputs get a null default, so no default literal is emitted for key fields.
            key.ForEachField(field => NewInput(b, field.Name, GetFieldType(field),null));
            
            NewOutput(b,EntityOutput, typeof(BGEntity).FullName, GetEntityMethod);
            NewOutput(b,EntitiesOutput, "List<"+typeof(BGEntity).FullName+">", GetEntitiesMethod);
            
            // Every key field is required by both outputs.
            key.ForEachField(field =>
            {
                Requirement(b, field.Name, EntityOutput);
                Requirement(b, field.Name, EntitiesOutput);
            });
        }

        private static string GetFieldType(BGField field)
        {
            // Enum fields use their enum type name, so the port is typed with the enum rather than
            // the field's stored value type.
            return field is BGFieldEnumI enumI ? BGCodeGeneratorA.GetTypeName(enumI.EnumType):BGCodeGeneratorA.GetValueType(field.ValueType);
        }

        private void CheckFirstField(BGCodeGenBuilder.BuilderI b, string className)
        {
            // The arguments fill the port name, a "BGDatabase:<class name>" prefix, and the field
            // name in the message.
            b.AppendLine("if(!$.hasValidConnection) throw new Exception(\"$: Required field $ does not have a valid connection!\");", key.GetField(0).Name, "BGDatabase:"+className, key.GetField(0).Name);
        }

        private void BuildGetKeys(BGCodeGenBuilder.BuilderI b)
        {
            b.AppendLine("var _list = new  List<object>();");
            ProcessFieldKey(b, key , 0);
        }

        /// <summary>
        /// Recursive, with each field's add nested inside the braces of the previous field's
        /// connection check. For fields A, B and C where B is unconnected, the emitted code adds
        /// only A, even when C is connected. The list therefore holds the values of the leading
        /// connected fields only.
        /// </summary>
        protected static void ProcessFieldKey(BGCodeGenBuilder.BuilderI b, BGKey key, int index)
        {
            // Ends the recursion once every key field has been emitted.
            if (key.CountFields<=index)return;
            var field = key.GetField(index);
            
            b.AppendLine("if($.hasValidConnection)",field.Name);
            using (b.Braces)
            {
                b.AppendLine("_list.Add($);", FlowGetValue(GetFieldType(field), field.Name));
                ProcessFieldKey(b, key, index+1);
            }
        }
    }
}
