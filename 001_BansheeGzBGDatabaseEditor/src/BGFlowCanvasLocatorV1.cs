/*
 * Strategies for turning a node's key input into an entity position in generated code, one for
 * each lookup kind: by Id, by row index and by name. Each strategy names and types the key input,
 * adds methods whose single parameter is a ValueInput of the key, and emits the body of an
 * existence check. It also supplies the expression that converts its key parameter into an index.
 * The owning node calls AddGetIndexMethod during construction and builds output lambdas with
 * FunctionWithKeyParameter, so the method and parameter names here must match those lambdas and
 * bodies.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFlowCanvasLocatorV1
    {
        public const string GetIndexMethod = "GetIndex";
        public abstract string FieldName { get; }
        public abstract string FieldType { get; }
        public abstract void AddGetIndexMethod(BGFlowCanvasV1 builder);
        public abstract void ExistMethod(BGCodeGenBuilder.BuilderI builderI);
        public abstract BGCodeGenClass.Method AddMethodWithKeyParameter(BGFlowCanvasV1 builder, string name, string returnType, Action<BGCodeGenBuilder.BuilderI> body);
        public abstract string KeyParameterToIndex();

        /// <summary>
        /// Builds a parameterless lambda that calls the named method with the key input, for
        /// example "() =&gt; GetIndex(_Id)" for the Id locator. The argument is the input the meta
        /// node declares under FieldName.
        /// </summary>
        public string FunctionWithKeyParameter(string methodName)
        {
            return BGUtil.Format("() => $($)", methodName,FieldName);
        }

        public class LocateById : BGFlowCanvasLocatorV1
        {
            private const string IdVar = "_idVar";

            public override string FieldName => "_Id";
            public override string FieldType => "string";

            public override void AddGetIndexMethod(BGFlowCanvasV1 builder)
            {
                // Two per-node cache fields whose names are repeated literally in the emitted
                // lines below, so both must change together. _lastIndex starts at -1, so the first
                // call always takes the full lookup by id.
                var lastIndexVar = "_lastIndex";
                var lastIdVar = "_lastId";

                builder.Add(new BGCodeGenClass.Property {VariableName = lastIndexVar, Type = "int", VariableValue = "-1"});
                builder.Add(new BGCodeGenClass.Property {VariableName = lastIdVar, Type = "BGId", VariableValue = "BGId.NewId"});

                AddMethodWithKeyParameter(builder, GetIndexMethod, "int", b =>
                {
                    b.AppendLine("BGEntity e;");

                    b.AppendLine("var id = BGId.Parse($.value);", IdVar);
                    b.AppendLine("if (id.IsEmpty) throw new Exception(\"required Id parameter is not set or invalid!\");");

                    // The cached index is reused only while it is below the entity count. Entities
                    // can be deleted between calls, so without this a stale index could point past
                    // the end.
                    b.AppendLine("if ($ >= 0 && id == $ && $ < $.CountEntities)", lastIndexVar, lastIdVar, lastIndexVar, "MetaDefault");
                    using (b.Braces)
                    {
                        b.AppendLine("e = $.GetEntity($);", "MetaDefault", lastIndexVar);
                        
                        //in case index is the same, but values are different
                        b.AppendLine("if (e.Id == id) return $;", lastIndexVar);
                    }


                    // On a cache miss, the code searches by id, throws when the entity is absent,
                    // and then remembers both the index and the id for the next call.
                    b.AppendLine("e = $.GetEntity(id);", "MetaDefault");
                    b.AppendLine("if (e == null) throw new Exception(\"Can not find entity with id=\" + id + \"!\");");

                    b.AppendLine("_lastIndex = e.Index;");
                    b.AppendLine("_lastId = id;");
                    
                    
                    b.AppendLine("return _lastIndex;");

                });


            }

            public override void ExistMethod(BGCodeGenBuilder.BuilderI b)
            {
                b.AppendLine("var id = BGId.Parse($.value);", IdVar);
                // An empty parsed id yields false here instead of the exception GetIndex throws.
                b.AppendLine("if (id.IsEmpty) return false;");
                b.AppendLine("var e = $.GetEntity(id);", "MetaDefault");
                b.AppendLine("return e != null;");

            }

            public override BGCodeGenClass.Method AddMethodWithKeyParameter(BGFlowCanvasV1 builder, string name, string returnType, Action<BGCodeGenBuilder.BuilderI> body)
            {
                var method = new BGCodeGenClass.Method(name, returnType, body, new BGCodeGenClass.MethodArg(IdVar, "ValueInput<string>"));
                builder.Add(method);
                return method;
            }

            /// <summary>
            /// Produces "GetIndex(_idVar)", so code inside a key-parameter method resolves the id
            /// through the cached lookup above.
            /// </summary>
            public override string KeyParameterToIndex() => BGUtil.Format("$($)", GetIndexMethod, IdVar);
        }

        public class LocateByIndex : BGFlowCanvasLocatorV1
        {
            private const string IndexVar = "_indexVar";

            public override string FieldName => "_Index";
            public override string FieldType => "int";

            public override void AddGetIndexMethod(BGFlowCanvasV1 builder)
            {
                AddMethodWithKeyParameter(builder, GetIndexMethod, "int", b =>
                {
                    // KeyParameterToIndex is the raw input value here. The check below throws for
                    // negatives and for anything at or beyond CountEntities. For example, with 3
                    // entities, index 3 fails and the message cites the range (0, 2).
                    b.AppendLine("var index = $;",KeyParameterToIndex());
                    b.AppendLine("if (index < 0 || index >= $.CountEntities) throw new Exception(\"Can not find entity by index: index is out of range! Valid range is (0, \"+($.CountEntities-1)+\"), index value is\" + index);","MetaDefault",  "MetaDefault");
                    b.AppendLine("return index;", FieldName);
                });

            }


            public override void ExistMethod(BGCodeGenBuilder.BuilderI b)
            {
                b.AppendLine("var index = $.value;", IndexVar);
                // Uses the same bounds as GetIndex, but an out-of-range index gives false instead
                // of throwing.
                b.AppendLine("return index>=0 && index<$.CountEntities;", "MetaDefault");

            }

            public override BGCodeGenClass.Method AddMethodWithKeyParameter(BGFlowCanvasV1 builder, string name, string returnType, Action<BGCodeGenBuilder.BuilderI> body)
            {
                var method = new BGCodeGenClass.Method(name, returnType, body, new BGCodeGenClass.MethodArg(IndexVar, "ValueInput<int>"));
                builder.Add(method);
                return method;
            }

            /// <summary>
            /// Index lookups use the input value directly rather than calling GetIndex.
            /// </summary>
            public override string KeyParameterToIndex() => BGUtil.Format("$.value", IndexVar);
        }

        public class LocateByName : BGFlowCanvasLocatorV1
        {
            private const string NameVar = "_nameVar";

            public override string FieldName => "_Name";
            public override string FieldType => "string";

            public override void AddGetIndexMethod(BGFlowCanvasV1 builder)
            {
                AddMethodWithKeyParameter(builder, GetIndexMethod, "int", b =>
                {
                    b.AppendLine("var name = $.value;", NameVar);
                    // A name lookup that finds nothing throws here, while ExistMethod reports the
                    // same case as false.
                    b.AppendLine("var e = $.GetEntity(name);", "MetaDefault");
                    b.AppendLine("if (e == null) throw new Exception(\"Can not find entity with name=\" + name + \"!\");");
                    b.AppendLine("return e.Index;");
                });

            }

            public override void ExistMethod(BGCodeGenBuilder.BuilderI b)
            {
                b.AppendLine("var name = $.value;", NameVar);
                b.AppendLine("var e = $.GetEntity(name);", "MetaDefault");
                b.AppendLine("return e!=null;");
            }

            public override BGCodeGenClass.Method AddMethodWithKeyParameter(BGFlowCanvasV1 builder, string name, string returnType, Action<BGCodeGenBuilder.BuilderI> body)
            {
                var method = new BGCodeGenClass.Method(name, returnType, body, new BGCodeGenClass.MethodArg(NameVar, "ValueInput<string>"));
                builder.Add(method);
                return method;
            }

            /// <summary>
            /// Produces "GetIndex(_nameVar)", so every name-based method resolves through the one
            /// lookup above.
            /// </summary>
            public override string KeyParameterToIndex() => BGUtil.Format("$($)", GetIndexMethod, NameVar);
        }

    }
}
