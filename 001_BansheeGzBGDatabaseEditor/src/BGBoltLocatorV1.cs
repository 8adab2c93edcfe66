/*
 * Three strategies for turning a unit input into an entity row index in generated code: by Id, by
 * row index and by name. Each strategy names and types its input port and emits a GetIndex flow
 * method that throws when no entity matches. It also emits an exists body that returns false in
 * the same case. BGBoltMetaAV1 asks the subclass for a locator, adds its input port, and calls
 * AddGetIndexMethod from its constructor.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGBoltLocatorV1
    {
        public const string GetIndexMethod = "GetIndex";
        
        /// <summary>
        /// Name of the input port the locator reads; getters and setters also use it as the
        /// requirement for their outputs.
        /// </summary>
        public abstract string FieldName {get;}
        /// <summary>
        /// Type name of that port; BGBoltMetaAV1 maps "int" to a default of -1 and "string" to an
        /// empty string.
        /// </summary>
        public abstract string FieldType {get;}
        
        public abstract void AddGetIndexMethod(BGBoltV1 builder);
        public abstract void ExistMethod(BGCodeGenBuilder.BuilderI builderI);

        public class LocateById : BGBoltLocatorV1
        {
            public override string FieldName => "_Id";
            public override string FieldType => "string";

            public override void AddGetIndexMethod(BGBoltV1 builder)
            {
                // Per-unit cache of the last resolved row index and Id, added to the generated
                // class as DoNotSerialize properties.
                var lastIndexVar = "_lastIndex";
                var lastIdVar = "_lastId";
                
                // Starting at -1 makes the first call skip the cache.
                builder.Add(new BGCodeGenClass.Property {VariableName = lastIndexVar, Type = "int", VariableValue = "-1", Attributes = new List<BGCodeGenClass.Attribute>{new BGCodeGenClass.Attribute("DoNotSerialize")}});
                builder.Add(new BGCodeGenClass.Property {VariableName = lastIdVar, Type = "BGId", VariableValue = "BGId.NewId", Attributes = new List<BGCodeGenClass.Attribute>{new BGCodeGenClass.Attribute("DoNotSerialize")}});
                
                builder.AddFlowMethod(GetIndexMethod, "int",
                    b =>
                    {
                        b.AppendLine("BGEntity e;");
                        b.AppendLine("var id = BGId.Parse(flow.GetValue<string>($));", FieldName);
                        // An unset or unparsable Id throws in GetIndex, while the exists body
                        // below returns false for it.
                        b.AppendLine("if (id.IsEmpty) throw new Exception(\"required Id parameter is not set or invalid!\");");
                        // The cache is used only when it holds a row, the Id matches and the row
                        // is still within CountEntities.
                        b.AppendLine("if ($ >= 0 && id == $ && $ < $.CountEntities)", lastIndexVar, lastIdVar, lastIndexVar,"MetaDefault");
                        using (b.Braces)
                        {
                            b.AppendLine("e = $.GetEntity($);","MetaDefault", lastIndexVar);
                            // Rows can shift after entities are removed, so the cached row's Id is
                            // checked again. For example, if the entity cached at row 5 moved to
                            // row 4, row 5 holds another Id and the code falls through to the full
                            // lookup.
                            b.AppendLine("if (e.Id == id) return $;", lastIndexVar);
                        }
                        // Full lookup by Id; the result refreshes both cache properties.
                        b.AppendLine("e = $.GetEntity(id);","MetaDefault");
                        b.AppendLine("if (e == null) throw new Exception(\"Can not find entity with id=\" + id + \"!\");");
                        b.AppendLine("_lastIndex = e.Index;");
                        b.AppendLine("_lastId = id;");
                        b.AppendLine("return _lastIndex;");
                    }
                );
            }

            public override void ExistMethod(BGCodeGenBuilder.BuilderI b)
            {
                b.AppendLine("var id = BGId.Parse(flow.GetValue<string>($));",  FieldName);
                b.AppendLine("if (id.IsEmpty) return false;");
                b.AppendLine("var e = $.GetEntity(id);","MetaDefault");
                b.AppendLine("return e != null;");
            }
        }
        
        public class LocateByIndex: BGBoltLocatorV1
        {
            public override string FieldName => "_Index";
            public override string FieldType => "int";

            public override void AddGetIndexMethod(BGBoltV1 builder)
            {
                builder.AddFlowMethod(GetIndexMethod, "int",
                    b =>
                    {
                        b.AppendLine("var index = flow.GetValue<int>($);", FieldName);
                        // Valid rows are 0 to CountEntities-1; with 3 entities, index 3 throws.
                        b.AppendLine("if (index < 0 || index >= $.CountEntities) throw new Exception(\"Can not find entity by index: index is out of range! Valid range is (0, \"+($.CountEntities-1)+\"), index value is\" + index);","MetaDefault","MetaDefault");
                        b.AppendLine("return index;",FieldName);
                    }
                );
            }
            
            public override void ExistMethod(BGCodeGenBuilder.BuilderI b)
            {
                b.AppendLine("var index = flow.GetValue<int>($);", FieldName);
                // Same range test as GetIndex, but returns false instead of throwing.
                b.AppendLine("return index>=0 && index<$.CountEntities;","MetaDefault");
            }
        }
        
        public class LocateByName: BGBoltLocatorV1
        {
            public override string FieldName => "_Name";
            public override string FieldType => "string";
            public override void AddGetIndexMethod(BGBoltV1 builder)
            {
                builder.AddFlowMethod(GetIndexMethod, "int",
                    b =>
                    {
                        b.AppendLine("var name = flow.GetValue<string>($);", FieldName);
                        // No cache here: every call looks the entity up by name.
                        b.AppendLine("var e = $.GetEntity(name);","MetaDefault");
                        b.AppendLine("if (e == null) throw new Exception(\"Can not find entity with name=\" + name + \"!\");");
                        b.AppendLine("return e.Index;");
                    }
                );
            }

            public override void ExistMethod(BGCodeGenBuilder.BuilderI b)
            {
                b.AppendLine("var name = flow.GetValue<string>($);", FieldName);
                b.AppendLine("var e = $.GetEntity(name);","MetaDefault");
                b.AppendLine("return e!=null;");
            }
        }    
    }
}
