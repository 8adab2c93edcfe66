/*
 * Generates a node that finds entities through one database key, with one input per key field. It
 * emits two lambdas, one returning a single entity and one returning a list, and exposes them as
 * the _Entity and _Entities outputs. A single-field key passes its input value directly. A
 * multi-field key passes an array built from the connected inputs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase.Editor;
using UnityEngine;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGFlowCanvasGetByKeyV1 : BGFlowCanvasMetaAV1
    {
        private const string EntityOutput = "_Entity", EntitiesOutput = "_Entities", GetEntityMethod = "__getEntity", GetEntitiesMethod = "__getEntities";
        private readonly BGKey key;

        public BGFlowCanvasGetByKeyV1(BuildContext context, BGKey key) : base(context, "GetByKey" + key.Name)
        {
            this.key = key;
            // Bundles the key's extension class with this node, so the generated lambdas below can
            // call the key lookups.
            Add(new BGExtensionClassesKey(key));

        }
        
        protected override void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b)
        {
            base.DefinitionMethodInternal(b);
            key.ForEachField(field => NewInput(b, field.Name, GetFieldType(field)));

            //search
            var propertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(key.Name);
            if (key.CountFields == 1)
            {
                b.AppendLine("ValueHandler<BGEntity> $ = () =>", GetEntityMethod);
                using (b.Braces)
                {
                    b.AppendLine("return $.GetEntityByKey($.value);", propertyName, key.GetField(0).Name);
                }

                b.AppendLine(@";");
                
                
                b.AppendLine("ValueHandler<List<BGEntity>> $ = () =>", GetEntitiesMethod);
                using (b.Braces)
                {
                    b.AppendLine("return $.GetEntitiesByKey($.value);", propertyName, key.GetField(0).Name);
                }

                b.AppendLine(@";");

            }
            else
            {
                //only one entity
                b.AppendLine("ValueHandler<BGEntity> $ = () =>", GetEntityMethod);
                using (b.Braces)
                {
                    b.AppendLine("var _list = new  List<object>();");
                    ProcessFieldKey(b, key, 0);
                    b.AppendLine("return $.GetEntityByKey(_list.ToArray());", propertyName);
                }
                b.AppendLine(@";");
                
                //many entities
                b.AppendLine("ValueHandler<List<BGEntity>> $ = () =>", GetEntitiesMethod);
                using (b.Braces)
                {
                    b.AppendLine("var _list = new  List<object>();");
                    ProcessFieldKey(b, key, 0);
                    b.AppendLine("return $.GetEntitiesByKey(_list.ToArray());", propertyName);
                }
                b.AppendLine(@";");

                
            }
            
            //outputs
            NewOutput(b, EntityOutput, typeof(BGEntity).FullName, GetEntityMethod);
            NewOutput(b, EntitiesOutput, "List<"+typeof(BGEntity).FullName+">", GetEntitiesMethod);
        }

        private static string GetFieldType(BGField field)
        {
            // Enum fields use their enum type name for the input; all other fields use the field's
            // value type.
            if (field is BGFieldEnumI enumField) return BGCodeGeneratorA.GetTypeName(enumField.EnumType);
            return BGCodeGeneratorA.GetValueType(field.ValueType);
        }

        /// <summary>
        /// Emits nested if blocks, one per key field starting at index; each block adds that
        /// field's value and recurses inside its own braces. A value is therefore added only when
        /// it and every earlier field are connected. For key (A, B, C) with A and B connected and C
        /// not, the list is [A, B]. With A unconnected the list is empty, even if B is connected.
        /// </summary>
        protected static void ProcessFieldKey(BGCodeGenBuilder.BuilderI b, BGKey key, int index)
        {
            // Recursion ends once index reaches the field count, which also makes a call with an
            // out-of-range start emit nothing.
            if (key.CountFields <= index) return;
            var field = key.GetField(index);
            b.AppendLine("if($.isConnected)", field.Name);
            using (b.Braces)
            {
                b.AppendLine("_list.Add($.value);", field.Name);
                ProcessFieldKey(b, key, index + 1);
            }
            
        }

    }
}
