/*
 * Base for classes that generate FlowCanvas node source code for database fields. The constructor
 * marks the generated class partial, derives it from FlowNode, tags it with a Category attribute
 * and registers an overriding RegisterPorts method whose body comes from DefinitionMethod.
 * DefinitionMethod first lets the subclass emit its ports. If the subclass supplies EnterMethod,
 * it then wraps that code in a flow handler between _in and _out control ports. Per-field code
 * comes from FieldProcessor classes, keyed by field class in fieldType2Processor, which write
 * getter methods, setter statements and output ports.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase.Editor;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{

    public abstract class BGFlowCanvasV1 : BGCodeGenClass
    {
        public class BuildContext
        {
            public readonly string Category;

            public BuildContext(string category)
            {
                Category = category;
            }
        }
        #region Field Processors

        /// <summary>
        /// Maps a field class to the processor class that emits its code. The three single-value
        /// enum field classes share FieldProcessorEnum, and both view relation fields map to the
        /// plain FieldProcessor.
        /// </summary>
        protected static readonly Dictionary<Type, Type> fieldType2Processor = new Dictionary<Type, Type>
        {
            {typeof(BGFieldRelationSingle), typeof(FieldProcessorRelationSingle)},
            {typeof(BGFieldRelationMultiple), typeof(FieldProcessorRelationMultiple)},

            {typeof(BGFieldNested), typeof(FieldProcessorRelationNested)},

            {typeof(BGFieldEnum), typeof(FieldProcessorEnum)},
            {typeof(BGFieldEnumByte), typeof(FieldProcessorEnum)},
            {typeof(BGFieldEnumShort), typeof(FieldProcessorEnum)},
            {typeof(BGFieldEnumList), typeof(FieldProcessorEnumList)},

            {typeof(BGFieldUnityObject), typeof(FieldProcessorUnityObject)},

            {typeof(BGFieldViewRelationSingle), typeof(FieldProcessor)},
            {typeof(BGFieldViewRelationMultiple), typeof(FieldProcessor)},
        };

        /// <summary>
        /// Set once in the constructor and exposed through Context.
        /// </summary>
        protected readonly BuildContext buildContext;

        /// <summary>
        /// Emits the generated code for one field. FlowCanvas, Field and FieldName must be set
        /// before any member is used, because FieldType and every emitted name read them.
        /// </summary>
        public class FieldProcessor
        {
            public BGFlowCanvasV1 FlowCanvas;
            public BGField Field;
            public string FieldName;

            /// <summary>
            /// The nested-relation and Unity object processors override this to true.
            /// </summary>
            public virtual bool DoNoSupportSetter => false;

            /// <summary>
            /// The default port type is the field's value type as rendered by BGCodeGeneratorA.
            /// </summary>
            public virtual string FieldType => BGCodeGeneratorA.GetValueType(Field.ValueType);

            /// <summary>
            /// Declares a value output of FieldType whose value source is the __get method, passed
            /// through the locator's FunctionWithKeyParameter.
            /// </summary>
            public virtual void NewOutput(BGCodeGenBuilder.BuilderI b, BGFlowCanvasLocatorV1 locator)
            {
                BGFlowCanvasV1.NewOutput(b, FieldName, FieldType, locator.FunctionWithKeyParameter(GetterMethodName()));
            }

            /// <summary>
            /// For FieldName hp this yields __gethp, the same name AddGetterMethod defines and
            /// NewOutput references, so the two must stay in step.
            /// </summary>
            protected string GetterMethodName()
            {
                return "__get" + FieldName;
            }

            public void AddField()
            {
                // The property name comes from BGExtensionClassesFieldMeta.GetFieldPropertyName,
                // the same call the getters and setters use to reach the field.
                FlowCanvas.Add((Property) new BGExtensionClassesFieldMeta(Field, FieldName));
            }

            public virtual void AddGetterMethod(BGFlowCanvasLocatorV1 locator)
            {
                // The generated getter indexes the field property with the locator's key-to-index
                // expression and returns the stored value unconverted.
                locator.AddMethodWithKeyParameter(FlowCanvas, GetterMethodName(), FieldType, b =>
                {
                    b.AppendLine("return $[$];", BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), locator.KeyParameterToIndex());
                });
            }

            public virtual void AddSetterMethod(BGCodeGenBuilder.BuilderI b, bool checkConnection)
            {
                // With checkConnection, an unconnected input leaves the stored value as it is. For
                // hp the line reads if(hp.isConnected) <property>[index]=hp.value; where index is
                // the variable declared by the setter node's enter code.
                if (checkConnection)
                    b.AppendLine("if($.isConnected) $[index]=$.value;", FieldName, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), FieldName);
                else
                    b.AppendLine("$[index]=$.value;", BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), FieldName);
            }
        }

        /// <summary>
        /// A single relation crosses the port as the related entity's index, with -1 meaning no
        /// entity.
        /// </summary>
        public class FieldProcessorRelationSingle : FieldProcessor
        {
            public override string FieldType => "int";

            public override void AddGetterMethod(BGFlowCanvasLocatorV1 locator)
            {
                locator.AddMethodWithKeyParameter(FlowCanvas, GetterMethodName(), FieldType, b =>
                {
                    b.AppendLine("var e = $[$];", BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), locator.KeyParameterToIndex());

                    // A missing related entity is reported as -1 rather than null, because the
                    // port type is int.
                    b.AppendLine("if(e==null) return -1;");
                    b.AppendLine("return e.Index;");
                });
            }

            public override void AddSetterMethod(BGCodeGenBuilder.BuilderI b, bool checkConnection)
            {
                // When checkConnection is true, the braced block below becomes the if body;
                // otherwise it is a plain block that always runs.
                if (checkConnection) b.AppendLine("if($.isConnected)", FieldName);
                using (b.Braces)
                {
                    var entityVariable = BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName);
                    b.AppendLine("var _333_relatedIndex = $.value;", FieldName);
                    // Any negative index clears the relation.
                    b.AppendLine("if(_333_relatedIndex < 0) $[index]=null;", entityVariable);
                    b.AppendLine("else");
                    using (b.Braces)
                    {
                        b.AppendLine("var rel = (BGRelationI) $;", entityVariable);
                        b.AppendLine("var relMeta = rel.RelatedMeta;");

                        // The index must be below the related meta's entity count. With 3
                        // entities, indices 0 to 2 resolve and 3 throws.
                        b.AppendLine("if(_333_relatedIndex>=relMeta.CountEntities) throw new Exception(\"Can not set relation value, cause index to set (\"+_333_relatedIndex+\") is greater or equal to the number of entities (\"+relMeta.CountEntities+\")!\");");

                        b.AppendLine("$[index]=relMeta.GetEntity(_333_relatedIndex);", entityVariable);
                    }
                }
            }
        }

        /// <summary>
        /// A multiple relation crosses the port as a list of related entity indices.
        /// </summary>
        public class FieldProcessorRelationMultiple : FieldProcessor
        {
            public override string FieldType => "List<int>";

            public override void AddGetterMethod(BGFlowCanvasLocatorV1 locator)
            {
                locator.AddMethodWithKeyParameter(FlowCanvas, GetterMethodName(), FieldType, b =>
                {
                    b.AppendLine("var list = $[$];", BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), locator.KeyParameterToIndex());

                    // Both a null and an empty stored list come back as null, not as an empty
                    // list.
                    b.AppendLine("if(list==null || list.Count==0) return null;");

                    b.AppendLine("else");
                    using (b.Braces)
                    {
                        b.AppendLine("var result = new List<int>();");
                        b.AppendLine("foreach(var e in list) result.Add(e.Index);");
                        b.AppendLine("return result;");
                    }
                });
            }

            public override void AddSetterMethod(BGCodeGenBuilder.BuilderI b, bool checkConnection)
            {
                if (checkConnection) b.AppendLine("if($.isConnected)", FieldName);
                using (b.Braces)
                {
                    var entityVariable = BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName);

                    b.AppendLine("var list = $.value;", FieldName);
                    // A null or empty input list clears the field.
                    b.AppendLine("if(list==null || list.Count==0) $[index]=null;", entityVariable);

                    b.AppendLine("else");
                    using (b.Braces)
                    {
                        b.AppendLine("var result = new List<BGEntity>();");

                        b.AppendLine("var rel = (BGRelationI) $;", entityVariable);
                        b.AppendLine("var relMeta = rel.RelatedMeta;");

                        b.AppendLine("var count = relMeta.CountEntities;");

                        b.AppendLine("foreach(var eIndex in list)");
                        using (b.Braces)
                        {
                            // An out-of-range index throws before the field is written, because
                            // result is assigned only after the loop finishes.
                            b.AppendLine("if(eIndex>=count) throw new Exception(\"Can not set relation value, cause index to set (\"+eIndex+\") is greater or equal to the number of entities (\"+count+\")!\");");
                            b.AppendLine("result.Add(relMeta.GetEntity(eIndex));");
                        }
                        b.AppendLine("$[index]=result;", entityVariable);
                    }
                }
            }
        }

        /// <summary>
        /// Reuses the list-of-indices getter, but its DoNoSupportSetter is true.
        /// </summary>
        public class FieldProcessorRelationNested : FieldProcessorRelationMultiple
        {
            public override bool DoNoSupportSetter => true;
        }

        public class FieldProcessorEnum : FieldProcessor
        {
            /// <summary>
            /// The port type is the enum's type name, so values cross the port as the enum itself.
            /// </summary>
            public override string FieldType => BGExtensionClassesFieldEnum.GetEnumTypeName(((BGFieldEnumI)Field).EnumType);

            public override void AddGetterMethod(BGFlowCanvasLocatorV1 locator)
            {
                locator.AddMethodWithKeyParameter(FlowCanvas, GetterMethodName(), FieldType, b =>
                {
                    // The stored value is cast to the enum type on read.
                    b.AppendLine("return ($) $[$];", FieldType, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), locator.KeyParameterToIndex());
                });
            }

            public override void AddSetterMethod(BGCodeGenBuilder.BuilderI b, bool checkConnection)
            {
                if (checkConnection)
                    b.AppendLine("if($.isConnected) $[index] = $.value;", FieldName, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), FieldName);
                else
                    b.AppendLine("$[index] = $.value;", BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), FieldName);
            }
        }

        public class FieldProcessorEnumList : FieldProcessor
        {
            /// <summary>
            /// The port type is the list class built for the enum type.
            /// </summary>
            public override string FieldType => BGCodeGeneratorA.GetListClass(EnumType);

            public override void AddGetterMethod(BGFlowCanvasLocatorV1 locator)
            {
                locator.AddMethodWithKeyParameter(FlowCanvas, GetterMethodName(), FieldType, b =>
                {
                    BGExtensionClassesFieldEnumList.BuildGetter(b, EnumType, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), locator.KeyParameterToIndex());
                });
            }

            public override void AddSetterMethod(BGCodeGenBuilder.BuilderI b, bool checkConnection)
            {
                if (checkConnection) b.AppendLine("if($.isConnected)", FieldName);
                using (b.Braces)
                {
                    var enumType = BGExtensionClassesFieldEnum.GetEnumTypeName(((BGFieldEnumList) Field).EnumType);
                    // The input value is cast to a list of the enum type before BuildSetter writes
                    // it at index.
                    b.AppendLine("var value = (List<$>) $.value;", enumType, FieldName);
                    BGExtensionClassesFieldEnumList.BuildSetter(b, EnumType, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), "index");
                }
            }

            private string EnumType => BGExtensionClassesFieldEnum.GetEnumTypeName(((BGFieldEnumList) Field).EnumType);
        }

        public class FieldProcessorUnityObject : FieldProcessor
        {
            /// <summary>
            /// True when the field has a specific asset type.
            /// </summary>
            private bool HasCustomType => ((BGFieldUnityObject) Field).AssetType != null;

            public override bool DoNoSupportSetter => true;

            public override string FieldType
            {
                get
                {
                    var asseType = ((BGFieldUnityObject) Field).AssetType;
                    // Without an asset type, the port is typed UnityEngine.Object and the getter
                    // returns the stored value without a cast.
                    return asseType == null ? "UnityEngine.Object" : BGCodeGeneratorA.GetTypeName(asseType);
                }
            }

            public override void AddGetterMethod(BGFlowCanvasLocatorV1 locator)
            {
                locator.AddMethodWithKeyParameter(FlowCanvas, GetterMethodName(), FieldType, b =>
                    {
                        if (HasCustomType)
                            b.AppendLine("return ($) $[$];", FieldType, BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), locator.KeyParameterToIndex());
                        else
                            b.AppendLine("return $[$];", BGExtensionClassesFieldMeta.GetFieldPropertyName(FieldName), locator.KeyParameterToIndex());
                    }
                );
            }
        }

        #endregion

        #region methods

        #region common names

        /// <summary>
        /// Reserved names for generated fields and ports. ControlIn and ControlOut name the flow
        /// ports that DefinitionMethod and CallOut emit.
        /// </summary>
        public const string IndexFieldName = "_Index";
        public const string IdFieldName = "_Id";
        public const string NameFieldName = "_Name";

        public const string ControlIn = "_in";
        public const string ControlOut = "_out";

        #endregion


        /// <summary>
        /// Null means the node gets no flow ports. A subclass that returns a delegate gets _in,
        /// _out and an enter handler that runs it.
        /// </summary>
        public virtual Action<BGCodeGenBuilder.BuilderI> EnterMethod => null;

        public bool RequireControls => EnterMethod != null;

        protected abstract void DefinitionMethodInternal(BGCodeGenBuilder.BuilderI b);

        /// <summary>
        /// Read inside the base constructor, so an override runs before the subclass constructor
        /// body and cannot rely on fields that body sets.
        /// </summary>
        protected virtual bool RegisterMethodDoNotUseExpressionBody => false;

        public BuildContext Context => buildContext;

        /// <summary>
        /// The emitted order matters. It reads var _out = AddFlowOutput("_out"); then FlowHandler
        /// _enter = flow =&gt; { enter code; _out.Call(flow); }; then var _in = AddFlowInput("_in",
        /// _enter);. _out must exist before the handler uses it, and _in comes last because it
        /// takes _enter.
        /// </summary>
        public void DefinitionMethod(BGCodeGenBuilder.BuilderI b)
        {
            DefinitionMethodInternal(b);
            if (RequireControls)
            {
                b.AppendLine("var $ = AddFlowOutput(\"$\");", ControlOut, ControlOut);
                b.AppendLine("FlowHandler _enter = flow =>");
                using (b.Braces)
                {
                    EnterMethod(b);
                    CallOut(b);
                }
                // Ends the statement that assigns the lambda to _enter.
                b.AppendLine(";");
                b.AppendLine("var $ = AddFlowInput(\"$\", _enter);", ControlIn, ControlIn);
            }
        }
        #endregion
        #region utility methods

        /// <summary>
        /// Adds a public property with the given name and type, and returns it so the caller can
        /// adjust it further.
        /// </summary>
        public BGCodeGenClass.Property AddNonSerializableProperty(string name, string type)
        {
            var property = new BGCodeGenClass.Property {IsPublic = true, VariableName = name, Type = type};
            Add(property);
            return property;
        }

        /// <summary>
        /// For name hp and type int this emits var hp = AddValueInput&lt;int&gt;("hp");
        /// </summary>
        public static void NewInput(BGCodeGenBuilder.BuilderI builder, string name, string type)
        {
            builder.AppendLine("var $ = AddValueInput<$>(\"$\");", name, type, name);
        }

        /// <summary>
        /// methodName is passed as the output's value source, so it must name a method the
        /// generated class defines.
        /// </summary>
        public static void NewOutput(BGCodeGenBuilder.BuilderI builder, string name, string type, string methodName)
        {
            builder.AppendLine("var $ = AddValueOutput<$>(\"$\", $);", name, type, name, methodName);
        }

        private static void HintMethod(string methodName, BGCodeGenBuilder.BuilderI b, string arg1, string arg2)
        {
            b.AppendLine("$($, $);", methodName, arg1, arg2);
        }
        /// <summary>
        /// Emits _out.Call(flow);, which compiles only inside a handler with a flow parameter after
        /// _out has been declared.
        /// </summary>
        public static void CallOut(BGCodeGenBuilder.BuilderI b)
        {
            b.AppendLine("$.Call(flow);", ControlOut);
        }

        #endregion

        protected BGFlowCanvasV1(BuildContext context)
        {
            buildContext = context;
            IsPartial = true;
            Extends = "FlowNode";
            // The category is wrapped in quotes so the attribute argument becomes a string
            // literal.
            Add(new Attribute("Category", "\"" + context.Category + "\""));

            Add(new Method("RegisterPorts", "void", DefinitionMethod)
            {
                IsOverride = true,
                AccessLevel = AccessLevel.Protected,
                DoNotUseExpressionBody = RegisterMethodDoNotUseExpressionBody
            });
        }
    }
}
