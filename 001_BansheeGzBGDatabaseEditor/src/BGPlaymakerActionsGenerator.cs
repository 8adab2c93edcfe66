/*
 * Generates C# source for PlayMaker state actions for every database meta and writes it to the
 * configured source file. GenerateInternal walks each meta and, for each enabled setting, asks a
 * builder method for a Count, Create, Delete, or get/set class keyed by id, index or name. Most
 * builders share GetBase for the class skeleton and emit OnEnter bodies as text through
 * BGCodeGenBuilder. Each database field is mapped to a PlaymakerType through two static tables
 * filled in the static constructor, and that entry decides the property type plus any custom
 * getter, setter or attribute code. Generated bodies share local names (VarIndex, VarId, entity,
 * MetaDefault), so a lookup emitter must run before the field getters or setters that read them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BansheeGz.BGDatabase;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPlaymakerActionsGenerator : BGCodeGeneratorWithSettingsA
    {
        /// <summary>
        /// Names of locals written into generated OnEnter bodies: VarId holds the parsed row id,
        /// and VarIndex holds the row index that every default and custom field getter or setter
        /// indexes with.
        /// </summary>
        public const string VarId = "as_dfa_fghsafa475_fasdfr3wetjr_id";
        public const string VarIndex = "as_dfa_fghsafa475_fasdfr3wetjr_index";

        /// <summary>
        /// Keyed by the BGField subclass. ForEachField checks this table before Type2PlaymakerType,
        /// so an entry here overrides the value-type mapping for that field class.
        /// </summary>
        private static readonly Dictionary<Type, PlaymakerType> FieldType2PlaymakerType = new Dictionary<Type, PlaymakerType>();
        /// <summary>
        /// Keyed by the field's ValueType. Register uses Dictionary.Add, which throws on a second
        /// entry for the same type, so each CLR type maps to exactly one PlaymakerType.
        /// </summary>
        private static readonly Dictionary<Type, PlaymakerType> Type2PlaymakerType = new Dictionary<Type, PlaymakerType>();

        /// <summary>
        /// Fills both tables once. Entries built with isReadonly true are left out of set and
        /// create actions. Entries with castIsNeeded get an ObjectType attribute naming their
        /// concrete type.
        /// </summary>
        static BGPlaymakerActionsGenerator()
        {
            Register(new PlaymakerType("FsmInt", typeof(int)));
            Register(new PlaymakerType("FsmFloat", typeof(float)));
            Register(new PlaymakerType("FsmBool", typeof(bool)));
            Register(new PlaymakerType("FsmString", typeof(string)));
            Register(new PlaymakerType("FsmColor", typeof(Color)));
            Register(new PlaymakerType("FsmRect", typeof(Rect)));
            Register(new PlaymakerType("FsmVector2", typeof(Vector2)));
            Register(new PlaymakerType("FsmVector3", typeof(Vector3)));
            Register(new PlaymakerType("FsmQuaternion", typeof(Quaternion)));

            // Object-reference wrappers are readonly, so these fields appear only in get actions.
            Register(new PlaymakerType("FsmGameObject", typeof(GameObject), true));
            Register(new PlaymakerType("FsmMaterial", typeof(Material), true));
            Register(new PlaymakerType("FsmTexture", typeof(Texture), true));

            // Several asset types share the FsmObject wrapper. castIsNeeded makes GetBase add
            // ObjectType typeof(<type>) so each property still records its concrete type.
            Register(new PlaymakerType("FsmObject", typeof(AudioClip), true, true));
            Register(new PlaymakerType("FsmObject", typeof(Font), true, true));
            Register(new PlaymakerType("FsmObject", typeof(Texture2D), true, true));
            Register(new PlaymakerType("FsmObject", typeof(Sprite), true, true));

            // Registered by field class rather than value type, so every BGFieldUnityObject uses
            // FsmObject whatever its ValueType. When the field has an AssetType, an ObjectType
            // attribute names it.
            RegisterField(typeof(BGFieldUnityObject), new PlaymakerType("FsmObject", typeof(Object), true)
            {
                customPropertyProcessor = (generator, field, property) =>
                {
                    var f = (BGFieldUnityObject) field;
                    if (f.AssetType != null) property.Attributes.Add(new BGCodeGenClass.Attribute("ObjectType", "typeof(" + GetTypeName(f.AssetType) + ")"));
                },
            });

            Register(new PlaymakerType("FsmArray", typeof(Sprite[]), true)
            {
                customGetter = (generator, field, playmakerType, b) =>
                {
                    // The generated getter copies the stored array into the FsmArray only when it
                    // has elements, so a null or empty array leaves the FsmArray's earlier Values
                    // untouched. No setter exists because the entry is readonly.
                    var fieldName = generator.GetFieldName(field);
                    var name = GetFieldPropertyName(fieldName);
                    b.AppendLine("var list = $[$];", name, VarIndex);
                    b.AppendLine("if (list != null && list.Length > 0) $.Values = list;", fieldName);
                },
                customPropertyProcessor = (generator, field, property) => { property.Attributes.Add(new BGCodeGenClass.Attribute("ArrayEditor", "VariableType.Object")); },
            });

            // A single relation is exposed as the related row's index in an FsmInt, with -1
            // meaning no row. SupportedFields limits this entry to BGFieldRelationSingle, so other
            // BGEntity-valued fields are skipped by ForEachField.
            Register(new PlaymakerType("FsmInt", typeof(BGEntity))
                {
                    SupportedFields = new List<Type> {typeof(BGFieldRelationSingle)},
                    customSetter = (generator, field, playmakerType, b) =>
                    {
                        var fieldName = generator.GetFieldName(field);
                        var name = GetFieldPropertyName(fieldName);
                        // The generated setter clears the relation when the value is -1. Any other
                        // value is resolved in the related meta, and any exception from GetEntity
                        // is caught and also stores null.
                        b.AppendLine("var v = $.Value;", fieldName);
                        b.AppendLine("if (v == -1) $[$] = null;", name, VarIndex);
                        b.AppendLine("else");
                        using (b.Braces)
                        {
                            b.AppendLine("var r = (BGRelationI) $;", name);
                            b.AppendLine("try");
                            using (b.Braces) b.AppendLine("$[$] = r.RelatedMeta.GetEntity(v);", name, VarIndex);
                            b.AppendLine("catch");
                            using (b.Braces)
                            {
                                b.AppendLine("$[$] = null;", name, VarIndex);
                            }
                        }
                    },
                    customGetter = (generator, field, playmakerType, b) =>
                    {
                        var fieldName = generator.GetFieldName(field);
                        var name = GetFieldPropertyName(fieldName);
                        // Mirrors the setter's convention: a related row at index 3 writes 3, and
                        // no related row writes -1.
                        b.AppendLine("var e = $[$];", name, VarIndex);
                        b.AppendLine("if (e != null) $.Value = e.Index;", fieldName);
                        b.AppendLine("else $.Value = -1;", fieldName);
                    },
                }
            );

            // Multiple relations and nested fields become an int FsmArray of row indexes, which
            // matches the ArrayEditor VariableType.Int attribute added below.
            Register(new PlaymakerType("FsmArray", typeof(List<BGEntity>))
                {
                    SupportedFields = new List<Type> {typeof(BGFieldRelationMultiple), typeof(BGFieldNested)},
                    customGetter = (generator, field, playmakerType, b) =>
                    {
                        var fieldName = generator.GetFieldName(field);
                        var name = GetFieldPropertyName(fieldName);
                        b.AppendLine("var list = $[$];", name, VarIndex);
                        // For a non-empty list the generated code resizes the array, copies each
                        // row's index and calls SaveChanges; rows at indexes 2 and 5 give [2, 5].
                        // A null or empty list resets the array instead.
                        b.AppendLine("if (list != null && list.Count > 0)");
                        using (b.Braces)
                        {
                            b.AppendLine("$.Resize(list.Count);", fieldName);
                            b.AppendLine("for (var i = 0; i < list.Count; i++)");
                            using (b.Braces)
                            {
                                b.AppendLine("var e = list[i];");
                                b.AppendLine("$.Set(i, e.Index);", fieldName);
                            }
                            b.AppendLine("$.SaveChanges();", fieldName);
                        }
                        b.AppendLine("else $.Reset();", fieldName);
                    },
                    customPropertyProcessor = (generator, field, property) => { property.Attributes.Add(new BGCodeGenClass.Attribute("ArrayEditor", "VariableType.Int")); },
                    customSetter = (generator, field, playmakerType, b) =>
                    {
                        var fieldName = generator.GetFieldName(field);
                        var name = GetFieldPropertyName(fieldName);
                        // An empty array clears the relation to null. Otherwise each value is cast
                        // to int and resolved. Values that resolve to null or throw are dropped
                        // silently, so only the rows that resolve end up in the stored list.
                        b.AppendLine("if ($.Length == 0) $[$] = null;", fieldName, name, VarIndex);
                        b.AppendLine("else");
                        using (b.Braces)
                        {
                            b.AppendLine("var r = (BGRelationI) $;", name);
                            b.AppendLine("var l = new List<BGEntity>();");
                            b.AppendLine("foreach (var v in $.Values)", fieldName);
                            using (b.Braces)
                            {
                                b.AppendLine("try");
                                using (b.Braces)
                                {
                                    b.AppendLine("var e = r.RelatedMeta.GetEntity((int)v);", name);
                                    b.AppendLine("if(e!=null) l.Add(e);");
                                }
                                b.AppendLine("catch{}");
                            }
                            b.AppendLine("$[$] = l;", name, VarIndex);
                        }
                    },
                }
            );

            // One instance is shared by all three enum field classes. Generated code casts between
            // the stored value and the enum type name from BGExtensionClassesFieldEnum, and the
            // ObjectType attribute uses the same name.
            var playmakerTypeEnum = new PlaymakerType("FsmEnum", typeof(Enum))
            {
                customGetter = (generator, field, playmakerType, b) =>
                {
                    var fieldName = generator.GetFieldName(field);
                    var fieldPropertyName = GetFieldPropertyName(fieldName);
                    b.AppendLine("$.Value = ($) $[$];", fieldName, BGExtensionClassesFieldEnum.GetEnumTypeName(((BGFieldEnumI) field).EnumType), fieldPropertyName, VarIndex);
                },
                customSetter = (generator, field, playmakerType, b) =>
                {
                    var fieldName = generator.GetFieldName(field);
                    var fieldPropertyName = GetFieldPropertyName(fieldName);
                    b.AppendLine("$[$] = ($) $.Value;", fieldPropertyName, VarIndex, BGExtensionClassesFieldEnum.GetEnumTypeName(((BGFieldEnumI) field).EnumType), fieldName);
                },
                customPropertyProcessor = (generator, field, property) =>
                {
                    var f = (BGFieldEnumI) field;
                    property.Attributes.Add(new BGCodeGenClass.Attribute("ObjectType", "typeof(" + BGExtensionClassesFieldEnum.GetEnumTypeName(((BGFieldEnumI) field).EnumType) + ")"));
                }
            };
            RegisterField(typeof(BGFieldEnum), playmakerTypeEnum);
            RegisterField(typeof(BGFieldEnumByte), playmakerTypeEnum);
            RegisterField(typeof(BGFieldEnumShort), playmakerTypeEnum);
            // List fields map by field class to a ListType over the element type. BGFieldCalcList
            // uses object elements, so its property gets no ArrayEditor type.
            RegisterField(typeof(BGFieldListBool), new ListType(typeof(BGFieldListBool), typeof(bool)));
            RegisterField(typeof(BGFieldListColor), new ListType(typeof(BGFieldListColor), typeof(Color)));
            RegisterField(typeof(BGFieldListFloat), new ListType(typeof(BGFieldListFloat), typeof(float)));
            RegisterField(typeof(BGFieldListInt), new ListType(typeof(BGFieldListInt), typeof(int)));
            RegisterField(typeof(BGFieldListString), new ListType(typeof(BGFieldListString), typeof(string)));
            RegisterField(typeof(BGFieldListVector2), new ListType(typeof(BGFieldListVector2), typeof(Vector2)));
            RegisterField(typeof(BGFieldListVector3), new ListType(typeof(BGFieldListVector3), typeof(Vector3)));
            RegisterField(typeof(BGFieldCalcList), new ListType(typeof(BGFieldCalcList), typeof(object)));

            // BGWithId values become readonly FsmObject properties that carry a cast attribute.
            Register(new PlaymakerType("FsmObject", typeof(BGWithId), true, true));
            RegisterField(typeof(BGFieldReferenceToUnityObjectList), new ListType(typeof(BGFieldReferenceToUnityObjectList), typeof(Object)));

            // Static field initializers run before this constructor body, so MetaClass2Processor
            // already exists here even though it is declared further down. GetCustomProcessor
            // later reads whatever entries the dictionary holds.
            BGLocalizationEditorUglyHacks.PlaymakerCustomProcessors(MetaClass2Processor);
        }

        /// <summary>
        /// Gives the name of the generated field-meta member that indexes rows, kept apart from the
        /// public Fsm property named by GetFieldName. GetBase sets ProperyName with this same call,
        /// so the member and the generated accessors always agree.
        /// </summary>
        private static string GetFieldPropertyName(string fieldName) => "__generatedField__" + BGExtensionClassesFieldMeta.GetFieldPropertyName(fieldName);

        /// <summary>
        /// Describes how one kind of database field appears in a generated action. Name is the Fsm
        /// wrapper written as the property type, and Type is the CLR type it is registered under.
        /// When a delegate is set it replaces the default getter line, setter line or attribute
        /// setup. A non-null SupportedFields limits which field classes may use the entry.
        /// </summary>
        private class PlaymakerType
        {
            public readonly string Name;
            public readonly Type Type;
            /// <summary>
            /// When true, the forSet filter in ForEachField skips fields of this kind, so they get
            /// no property, no Reset line and no setter code in set or create actions.
            /// </summary>
            public readonly bool isReadonly;
            /// <summary>
            /// Makes GetBase add an ObjectType attribute and makes SetFields emit an explicit cast
            /// from the Fsm value to Type.
            /// </summary>
            public readonly bool castIsNeeded;
            public Action<BGPlaymakerActionsGenerator, BGField, PlaymakerType, BGCodeGenBuilder.BuilderI> customGetter;
            public Action<BGPlaymakerActionsGenerator, BGField, PlaymakerType, BGCodeGenBuilder.BuilderI> customSetter;
            public Action<BGPlaymakerActionsGenerator, BGField, BGCodeGenClass.Property> customPropertyProcessor;
            public List<Type> SupportedFields;

            public PlaymakerType(string name, Type type)
            {
                Name = name;
                Type = type;
            }

            public PlaymakerType(string name, Type type, bool isReadonly) : this(name, type)
            {
                this.isReadonly = isReadonly;
            }

            public PlaymakerType(string name, Type type, bool isReadonly, bool castIsNeeded) : this(name, type, isReadonly)
            {
                this.castIsNeeded = castIsNeeded;
            }
        }

        /// <summary>
        /// Maps a list field to FsmArray and converts between the database List&lt;T&gt; and the
        /// FsmArray's object[] Values in both directions.
        /// </summary>
        private class ListType : PlaymakerType
        {
            public ListType(Type fieldType, Type listType) : base("FsmArray", typeof(List<>).MakeGenericType(listType))
            {
                customGetter = (generator, field, playmakerType, b) =>
                {
                    var fieldName = generator.GetFieldName(field);
                    var name = GetFieldPropertyName(fieldName);
                    b.AppendLine("var _rtzxxdzzsdf_fieldValue = $[$];", name, VarIndex);
                    // The object[] takes its size from the list, or zero when the list is null. A
                    // null list therefore yields an empty array instead of keeping old Values, and
                    // SaveChanges follows the assignment.
                    b.AppendLine("var _rtzxxdzzsdf_values = new object[_rtzxxdzzsdf_fieldValue == null ? 0 : _rtzxxdzzsdf_fieldValue.Count];");
                    b.AppendLine("if (_rtzxxdzzsdf_fieldValue != null)");
                    using (b.Braces) b.AppendLine("for (var i = 0; i < _rtzxxdzzsdf_fieldValue.Count; i++) _rtzxxdzzsdf_values[i] = _rtzxxdzzsdf_fieldValue[i];");
                    b.AppendLine("$.Values = _rtzxxdzzsdf_values;", fieldName);
                    b.AppendLine("$.SaveChanges();", fieldName);
                };
                customSetter = (generator, field, playmakerType, b) =>
                {
                    var fieldName = generator.GetFieldName(field);
                    var name = GetFieldPropertyName(fieldName);
                    // The setter starts from null and builds a List<T> only when the FsmArray has
                    // elements, so a null or empty array stores null. Each element is cast to the
                    // element type's full name, which for BGFieldCalcList is System.Object.
                    b.AppendLine("List<$> _rtzxxdzzsdf_values = null;", listType.FullName);
                    b.AppendLine("var _rtzxxdzzsdf_arrayValue = $.Values;", fieldName);
                    b.AppendLine("if (_rtzxxdzzsdf_arrayValue != null && _rtzxxdzzsdf_arrayValue.Length > 0)");
                    using (b.Braces)
                    {
                        b.AppendLine("_rtzxxdzzsdf_values = new List<$>(_rtzxxdzzsdf_arrayValue.Length);", listType.FullName);
                        b.AppendLine("foreach (var o in _rtzxxdzzsdf_arrayValue) _rtzxxdzzsdf_values.Add(($) o);", listType.FullName);
                    }
                    b.AppendLine("$[$] = _rtzxxdzzsdf_values;", name, VarIndex);
                };
                customPropertyProcessor = (generator, field, property) =>
                {
                    // An empty type string means no ArrayEditor attribute is added;
                    // BGFieldCalcList is the only registered list class that ends up this way.
                    var type = "";
                    if (fieldType == typeof(BGFieldListBool)) type = "VariableType.Bool";
                    else if (fieldType == typeof(BGFieldListColor)) type = "VariableType.Color";
                    else if (fieldType == typeof(BGFieldListFloat)) type = "VariableType.Float";
                    else if (fieldType == typeof(BGFieldListInt)) type = "VariableType.Int";
                    else if (fieldType == typeof(BGFieldListString)) type = "VariableType.String";
                    else if (fieldType == typeof(BGFieldListVector2)) type = "VariableType.Vector2";
                    else if (fieldType == typeof(BGFieldListVector3)) type = "VariableType.Vector3";
                    else if (fieldType == typeof(BGFieldReferenceToUnityObjectList)) type = "VariableType.Object";

                    // Get actions already carry UIHint.Variable from GetBase, and the Find check
                    // keeps it from being added twice. Set actions receive it here.
                    if (property.Attributes.Find(attribute => string.Equals(attribute.Name, "UIHint")) == null) property.Attributes.Add(new BGCodeGenClass.Attribute("UIHint", "UIHint.Variable"));
                    if (type != "") property.Attributes.Add(new BGCodeGenClass.Attribute("ArrayEditor", type));
                };
            }
        }

        /// <summary>
        /// A per-meta hook looked up by the meta's runtime type name. Supported decides whether it
        /// applies, and Created may add members after the field properties. The OnEnter methods
        /// append code after the field getters and before Finish, and Reset appends to the
        /// generated Reset body.
        /// </summary>
        public interface CustomPlaymakerProcessor
        {
            bool Supported(BGMetaEntity meta);
            void Created(BGCodeGenClass builder);
            void OnEnterGetById(BGCodeGenBuilder.BuilderI builder);
            void OnEnterGetByName(BGCodeGenBuilder.BuilderI builder);
            void OnEnterGetByIndex(BGCodeGenBuilder.BuilderI builder);
            void Reset(BGCodeGenBuilder.BuilderI builder);
        }

        /// <summary>
        /// Names of generated members: the not-found FsmEvent, plus the _Index and _Id properties.
        /// Those two serve as lookup inputs, delete input or extra outputs depending on the action.
        /// </summary>
        private const string NotFoundEventName = "_NotFoundEvent";

        private const string IndexFieldName = "_Index";
        private const string IdFieldName = "_Id";


        /// <summary>
        /// Keyed by the FullName of the BGMetaEntity subclass, as GetCustomProcessor looks it up.
        /// </summary>
        private static readonly Dictionary<string, CustomPlaymakerProcessor> MetaClass2Processor = new Dictionary<string, CustomPlaymakerProcessor>();

        private static void RegisterField(Type fieldType, PlaymakerType playmakerType)
        {
            FieldType2PlaymakerType.Add(fieldType, playmakerType);
        }

        private static void Register(PlaymakerType playmakerType)
        {
            Type2PlaymakerType.Add(playmakerType.Type, playmakerType);
        }

        /// <summary>
        /// The Create and Delete builders return null unless this returns true for the meta.
        /// </summary>
        public static bool IsMetaCreateDeleteSupported(BGMetaEntity meta) => BGLocalizationEditorUglyHacks.PlaymakerIsSupported(meta);

        public override string Name => "Playmaker actions generator";

        public override BGCodeGenModel Settings => BGSettingsEditor.Model.CodeGenPlaymaker;
        public BGCodeGenPlaymakerModel RepoSettings => (BGCodeGenPlaymakerModel) Settings;
        /// <summary>
        /// The absolute path is used for writing. The repo-relative RepoSettings.SourceFile is what
        /// gets imported or added to context.paths.
        /// </summary>
        public string SourceFile => BGEditorUtility.GetAbsolutePath(RepoSettings.SourceFile);

        /// <summary>
        /// Each Throw fires when its condition is true: an empty path, a missing target directory,
        /// or every action toggle switched off. Key and index finders are not counted, so they
        /// cannot satisfy the last check on their own.
        /// </summary>
        public override void CheckInputErrors(bool batch, bool checkCrossErrors)
        {
            BGEditorUtility.Throw(string.IsNullOrEmpty(RepoSettings.SourceFile), "Source File is not defined");
            BGEditorUtility.Throw(!Directory.Exists(Path.GetDirectoryName(SourceFile)), "Folder for source file does not exist");

            BGEditorUtility.Throw(!RepoSettings.GenerateCount
                                  && !RepoSettings.GenerateGetById
                                  && !RepoSettings.GenerateGetByIndex
                                  && !RepoSettings.GenerateGetByName
                                  && !RepoSettings.GenerateSetById
                                  && !RepoSettings.GenerateSetByIndex
                                  && !RepoSettings.GenerateSetByName
                                  && !RepoSettings.GenerateCreate
                                  && !RepoSettings.GenerateDelete
                , "You did not choose any actions to generate");

            base.CheckInputErrors(batch, checkCrossErrors);
        }

        protected override void GenerateInternal(BGCodeGeneratorIContext context)
        {
            // Holds every generated class under one set of PlayMaker and database usings with the
            // PLAYMAKER directive. The whole text is written in one call at the end.
            var classes = new BGCodeGenClasses(Settings.Package, "System", "System.Collections.Generic", "BansheeGz.BGDatabase", "HutongGames.PlayMaker.Actions", "HutongGames.PlayMaker", "UnityEngine") {IfDirective = "PLAYMAKER"};

            classes.AddPragmaWarning(414);
            // Set, create and delete classes are skipped for metas marked UserDefinedReadonly,
            // while get and count classes are still generated for them.
            BGRepo.I.ForEachMeta(meta =>
            {
                if (RepoSettings.GenerateGetById) classes.AddClass(GetByIdMetaBuilder(meta));
                if (RepoSettings.GenerateSetById && !meta.UserDefinedReadonly) classes.AddClass(SetByIdMetaBuilder(meta));

                if (RepoSettings.GenerateGetByIndex) classes.AddClass(GetByIndexMetaBuilder(meta));
                if (RepoSettings.GenerateSetByIndex && !meta.UserDefinedReadonly) classes.AddClass(SetByIndexMetaBuilder(meta));

                if (RepoSettings.GenerateGetByName) classes.AddClass(GetByNameMetaBuilder(meta));
                if (RepoSettings.GenerateSetByName && !meta.UserDefinedReadonly) classes.AddClass(SetByNameMetaBuilder(meta));

                if (RepoSettings.GenerateCount) classes.AddClass(CountMetaBuilder(meta));
                if (RepoSettings.GenerateCreate && !meta.UserDefinedReadonly)
                {
                    var create = CreateMetaBuilder(meta);
                    if (create != null) classes.AddClass(create);
                }

                if (RepoSettings.GenerateDelete && !meta.UserDefinedReadonly)
                {
                    var delete = DeleteMetaBuilder(meta);
                    if (delete != null) classes.AddClass(delete);
                }

                // Key and index finders are added regardless of the toggles, once for each key or
                // index that passes its IsSupported filter.
                meta.ForEachKey(key => classes.AddClass(new BGPlaymakerGetByKey(this, key)), BGPlaymakerGetByKey.IsSupported);
                meta.ForEachIndex(index => classes.AddClass(new BGPlaymakerFindByIndex(this, index)), BGPlaymakerFindByIndex.IsSupported);
            });

            File.WriteAllText(SourceFile, classes.ToCSharpContent());
            
            // When the context has no path list, the asset is imported immediately. Otherwise the
            // repo-relative path is collected for the caller to handle.
            if (context.paths == null) AssetDatabase.ImportAsset(RepoSettings.SourceFile);
            else context.paths.Add(RepoSettings.SourceFile);
        }

        private BGCodeGenClass CountMetaBuilder(BGMetaEntity meta)
        {
            // Count builds its class directly instead of going through GetBase, because it has no
            // per-field properties. Its only output is Count.
            var builder = new BGCodeGenClass(GetMetaClass(meta) + "Count") {IsPartial = true, Extends = "FsmStateAction",};

            AddActionCategoryWithTooltip(builder, "\"Get the number of rows for " + meta.Name + " meta\"");

            builder.Add(BGExtensionClassesMeta.GetMetaProperty(meta));
            builder.Add(new BGCodeGenClass.Property {IsPublic = true, VariableName = "Count", Type = "FsmInt", Attributes = new List<BGCodeGenClass.Attribute>(new[] {new BGCodeGenClass.Attribute("UIHint", "UIHint.Variable"), new BGCodeGenClass.Attribute("HutongGames.PlayMaker.Tooltip", "\"Entities count\"")})});

            builder.Add(new BGCodeGenClass.Method("OnEnter", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCCountOnEnterStart);
                b.AppendLine("if(Count != null)");
                using (b.Braces)
                {
                    // Writes MetaDefault.CountEntities only when a Count variable is bound.
                    b.AppendLine("Count.Value = $.CountEntities;", "MetaDefault");
                }

                // Finish is emitted before the end snippet, so custom end code runs after Finish()
                // in the generated method. The same order is used in every OnEnter below.
                Finish(b);
                AppendNotNull(b, RepoSettings.CCCountOnEnterEnd);
            }) {IsOverride = true});
            builder.Add(new BGCodeGenClass.Method("Reset", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCCountResetStart);
                b.AppendLine("Count = null;");
                AppendNotNull(b, RepoSettings.CCCountResetEnd);
            }) {IsOverride = true});
            return builder;
        }

        private BGCodeGenClass CreateMetaBuilder(BGMetaEntity meta)
        {
            if (!IsMetaCreateDeleteSupported(meta)) return null;

            var customProcessor = GetCustomProcessor(meta);

            // Builds the class through GetBase in set mode, so every writable field gets a
            // UseVariable property. Create needs no lookup input, so it passes null for both the
            // input and reset callbacks.
            var builder = GetBase(meta, GetMetaClass(meta) + "Create", "Create new row", null, null, RepoSettings.CCCreateResetStart, RepoSettings.CCCreateResetEnd, customProcessor, true);

            AddAdditionalIndexField(builder);

            builder.Add(new BGCodeGenClass.Method("OnEnter", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCCreateOnEnterStart);
                // Field writes are emitted inside the NewEntityContext callback, where VarIndex is
                // bound to the new row's index, so SetFields and the optional _Index output target
                // that row.
                b.AppendLine("$.NewEntity(new BGMetaEntity.NewEntityContext(___e => {", "MetaDefault");
                // Indent is raised and lowered by hand because the callback's closing '}));' is
                // written as a literal line rather than through Braces.
                b.Indent++;
                {
                    b.AppendLine("var $ = ___e.Index;", VarIndex);
                    GetAdditionalIndexField(b, VarIndex);
                    SetFields(b, meta);
                }
                b.Indent--;
                b.AppendLine("}));");
                Finish(b);
                AppendNotNull(b, RepoSettings.CCCreateOnEnterEnd);
            }) {IsOverride = true});
            return builder;
        }

        private BGCodeGenClass DeleteMetaBuilder(BGMetaEntity meta)
        {
            if (!IsMetaCreateDeleteSupported(meta)) return null;

            var builder = new BGCodeGenClass(GetMetaClass(meta) + "Delete") {IsPartial = true, Extends = "FsmStateAction",};

            AddActionCategoryWithTooltip(builder, "\"Delete the row by its index for " + meta.Name + " meta\"");

            builder.Add(BGExtensionClassesMeta.GetMetaProperty(meta));
            builder.Add(new BGCodeGenClass.Property {IsPublic = true, VariableName = IndexFieldName, Type = "FsmInt", Attributes = new List<BGCodeGenClass.Attribute>(new[] {new BGCodeGenClass.Attribute("RequiredField", null), new BGCodeGenClass.Attribute("HutongGames.PlayMaker.Tooltip", "\"Entity index\"")})});

            builder.Add(new BGCodeGenClass.Method("OnEnter", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCDeleteOnEnterStart);
                // Three guards in order: an unset variable, a negative index, and an index at or
                // past CountEntities. Each logs, finishes and returns. With 4 rows, index 4 is
                // rejected and index 3 deletes the last row.
                b.AppendLine("if ($.IsNone)", IndexFieldName);
                using (b.Braces)
                {
                    b.AppendLine("Debug.LogWarning(\"Required field $ is not set\");", IndexFieldName);
                    ReturnWithFinish(b);
                }

                b.AppendLine("if ($.Value < 0)", IndexFieldName);
                using (b.Braces)
                {
                    b.AppendLine("Debug.LogWarning(\"Unable to delete, index is less than zero: \" + $.Value);", IndexFieldName);
                    ReturnWithFinish(b);
                }

                b.AppendLine("if ($.Value >= $.CountEntities)", IndexFieldName, "MetaDefault");
                using (b.Braces)
                {
                    b.AppendLine("Debug.LogWarning(\"Unable to delete, index is equal or greater than number of rows: \" + $.Value +\">=\" + $.CountEntities);", IndexFieldName, "MetaDefault");
                    ReturnWithFinish(b);
                }

                b.AppendLine("var entity = $.GetEntity($.Value);", "MetaDefault", IndexFieldName);
                b.AppendLine("entity.Delete();");
                Finish(b);
                AppendNotNull(b, RepoSettings.CCDeleteOnEnterEnd);
            }) {IsOverride = true});
            builder.Add(new BGCodeGenClass.Method("Reset", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCDeleteResetStart);
                b.AppendLine("$ = null;", IndexFieldName);
                AppendNotNull(b, RepoSettings.CCDeleteResetEnd);
            }) {IsOverride = true});
            return builder;
        }

        protected BGCodeGenClass GetByIdMetaBuilder(BGMetaEntity meta)
        {
            var customProcessor = GetCustomProcessor(meta);

            // Order inside OnEnter matters: GetEntityById declares the VarIndex and entity locals
            // that the index output and the field getters read.
            var builder = ByIdBase(meta, GetMetaClass(meta) + "GetById", "Fetch row data for $ meta from GameRepo database by row's id", RepoSettings.CCGetByIdResetStart, RepoSettings.CCGetByIdResetEnd, customProcessor, false);

            AddAdditionalIndexField(builder);
            AddNotFoundEvent(builder);

            builder.Add(new BGCodeGenClass.Method("OnEnter", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCGetByIdOnEnterStart);
                // Passing false selects the not-found branch that writes -1 to _Index and fires
                // _NotFoundEvent instead of logging a warning.
                GetEntityById(b, meta, false);
                GetAdditionalIndexField(b, VarIndex);
                GetFields(b, meta);
                customProcessor?.OnEnterGetById(b);
                Finish(b);
                AppendNotNull(b, RepoSettings.CCGetByIdOnEnterEnd);
            }) {IsOverride = true});
            return builder;
        }

        protected BGCodeGenClass SetByIdMetaBuilder(BGMetaEntity meta)
        {
            // No custom processor and no extra outputs are used here, and a missing row only logs
            // a warning.
            var builder = ByIdBase(meta, GetMetaClass(meta) + "SetById", "Set row data for $ meta from GameRepo database by row's id", RepoSettings.CCSetByIdResetStart, RepoSettings.CCSetByIdResetEnd, null, true);
            builder.Add(new BGCodeGenClass.Method("OnEnter", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCSetByIdOnEnterStart);
                GetEntityById(b, meta, true);
                SetFields(b, meta);
                Finish(b);
                AppendNotNull(b, RepoSettings.CCSetByIdOnEnterEnd);
            }) {IsOverride = true});
            return builder;
        }

        /// <summary>
        /// The emitted code rejects an unset or null _Id and parses it inside try, so a malformed
        /// id logs and finishes instead of throwing. It then looks the row up through MetaDefault's
        /// id indexer and, on success, binds VarIndex to the row's index.
        /// </summary>
        private void GetEntityById(BGCodeGenBuilder.BuilderI b, BGMetaEntity meta, bool useWarningIfNotFound)
        {
            b.AppendLine("if (_Id.IsNone || _Id.Value==null)");
            using (b.Braces)
            {
                b.AppendLine("Debug.LogWarning(\"Required field _Id is not set\");");
                ReturnWithFinish(b);
            }

            b.AppendLine("var $ = BGId.Empty;", VarId);
            b.AppendLine("try");
            using (b.Braces) b.AppendLine("$ = new BGId(_Id.Value);", VarId);
            b.AppendLine("catch");
            using (b.Braces)
            {
                b.AppendLine("Debug.LogWarning(\"Unable to parse id \" + _Id.Value);");
                ReturnWithFinish(b);
            }

            b.AppendLine("var entity = $[$];", "MetaDefault", VarId);
            b.AppendLine("if (entity == null)");
            using (b.Braces)
            {
                // Set actions log a warning, while get actions report -1 and fire the event. Both
                // then finish and return.
                if (useWarningIfNotFound) b.AppendLine("Debug.LogWarning(\"No entity found, id=\" + $);", VarId);
                else
                {
                    GetAdditionalIndexField(b, "-1");
                    FireNotFoundEvent(b);
                }

                ReturnWithFinish(b);
            }

            b.AppendLine("var $ = entity.Index;", VarIndex);
        }

        private BGCodeGenClass ByIdBase(BGMetaEntity meta, string className, string tooltip, string beforeReset, string afterReset, CustomPlaymakerProcessor customProcessor, bool forSet)
        {
            // Adds the required _Id FsmString before the field properties. The reset callback
            // reinitialises it as a UseVariable wrapper.
            return GetBase(meta, className, tooltip,
                b => b.Add(new BGCodeGenClass.Property {IsPublic = true, VariableName = IdFieldName, Type = "FsmString", Attributes = new List<BGCodeGenClass.Attribute>(new[] {new BGCodeGenClass.Attribute("RequiredField", null), new BGCodeGenClass.Attribute("HutongGames.PlayMaker.Tooltip", "\"Entity id\"")})}),
                b =>
                {
                    b.AppendLine("_Id = new FsmString{UseVariable = true};");
                }, beforeReset, afterReset, customProcessor, forSet);
        }

        private BGCodeGenClass SetByIndexMetaBuilder(BGMetaEntity meta)
        {
            var builder = ByIndexBase(meta, GetMetaClass(meta) + "SetByIndex", "Set row data for $ meta from GameRepo database by row's index", RepoSettings.CCSetByIndexResetStart, RepoSettings.CCSetByIndexResetEnd, null, true);
            builder.Add(new BGCodeGenClass.Method("OnEnter", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCSetByIndexOnEnterStart);
                // Passing false means an out-of-range index in a set action logs an error without
                // firing an event. Set classes declare no _NotFoundEvent.
                GetEntityByIndex(b, meta, false);
                SetFields(b, meta);
                Finish(b);
                AppendNotNull(b, RepoSettings.CCSetByIndexOnEnterEnd);
            }) {IsOverride = true});
            return builder;
        }

        private BGCodeGenClass GetByIndexMetaBuilder(BGMetaEntity meta)
        {
            var customProcessor = GetCustomProcessor(meta);
            var builder = ByIndexBase(meta, GetMetaClass(meta) + "GetByIndex", "Fetch row data for $ meta from GameRepo database by row's index", RepoSettings.CCGetByIndexResetStart, RepoSettings.CCGetByIndexResetEnd, customProcessor, false);
            // Adds an _Id output but no extra _Index, because _Index is already this action's
            // input.
            AddAdditionalIdField(builder);

            AddNotFoundEvent(builder);

            builder.Add(new BGCodeGenClass.Method("OnEnter", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCGetByIndexOnEnterStart);
                GetEntityByIndex(b, meta, true);
                // GetEntityByIndex binds no entity local, so the id output looks the row up again
                // through MetaDefault instead of using GetAdditionalIdField.
                GetAdditionalIdFieldUsingMeta(b);
                GetFields(b, meta);
                customProcessor?.OnEnterGetByIndex(b);
                Finish(b);
                AppendNotNull(b, RepoSettings.CCGetByIndexOnEnterEnd);
            }) {IsOverride = true});
            return builder;
        }

        private BGCodeGenClass ByIndexBase(BGMetaEntity meta, string className, string tooltip, string beforeReset, string afterReset, CustomPlaymakerProcessor customProcessor, bool forSet)
        {
            return GetBase(meta, className, tooltip,
                b => b.Add(new BGCodeGenClass.Property {IsPublic = true, VariableName = IndexFieldName, Type = "FsmInt", Attributes = new List<BGCodeGenClass.Attribute>(new[] {new BGCodeGenClass.Attribute("RequiredField", null), new BGCodeGenClass.Attribute("HutongGames.PlayMaker.Tooltip", "\"Entity index\"")})}),
                b =>
                {
                    b.AppendLine("_Index = new FsmInt{UseVariable = true};");
                }, beforeReset, afterReset, customProcessor, forSet);
        }

        /// <summary>
        /// Validates _Index and binds VarIndex. The valid range is 0 to CountEntities-1, so with 3
        /// rows both -1 and 3 are out of range.
        /// </summary>
        private void GetEntityByIndex(BGCodeGenBuilder.BuilderI b, BGMetaEntity meta, bool fireEventIfNotFound)
        {
            b.AppendLine("if (_Index.IsNone)");
            using (b.Braces)
            {
                b.AppendLine("Debug.LogWarning(\"Required field _Index is not set\");");
                ReturnWithFinish(b);
            }

            b.AppendLine("var $ = _Index.Value;", VarIndex);

            b.AppendLine("if ($ < 0 || $ >= $.CountEntities)", VarIndex, VarIndex, "MetaDefault");
            using (b.Braces)
            {
                b.AppendLine("Debug.LogError(\"_Index is out of range, it's < 0 or >= entities count.\");");
                if (fireEventIfNotFound) FireNotFoundEvent(b);
                ReturnWithFinish(b);
            }
        }

        private BGCodeGenClass SetByNameMetaBuilder(BGMetaEntity meta)
        {
            // Same shape as the other set actions, but the input is the row's name and a missing
            // row only logs a warning.
            var builder = ByNameBase(meta, GetMetaClass(meta) + "SetByName", "Set row data for $ meta from GameRepo database by row's name", RepoSettings.CCSetByNameResetStart, RepoSettings.CCSetByNameResetEnd, null, true);
            builder.Add(new BGCodeGenClass.Method("OnEnter", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCSetByNameOnEnterStart);
                GetEntityByName(b, meta, true);
                SetFields(b, meta);
                Finish(b);
                AppendNotNull(b, RepoSettings.CCSetByNameOnEnterEnd);
            }) {IsOverride = true});
            return builder;
        }

        private BGCodeGenClass GetByNameMetaBuilder(BGMetaEntity meta)
        {
            var customProcessor = GetCustomProcessor(meta);
            var builder = ByNameBase(meta, GetMetaClass(meta) + "GetByName", "Fetch row data for $ meta from GameRepo database by row's name", RepoSettings.CCGetByNameResetStart, RepoSettings.CCGetByNameResetEnd, customProcessor, false);
            AddAdditionalIndexField(builder);
            AddAdditionalIdField(builder);

            AddNotFoundEvent(builder);

            builder.Add(new BGCodeGenClass.Method("OnEnter", "void", b =>
            {
                AppendNotNull(b, RepoSettings.CCGetByNameOnEnterStart);
                GetEntityByName(b, meta, false);
                GetAdditionalIndexField(b, VarIndex);
                GetAdditionalIdField(b);
                GetFields(b, meta);
                customProcessor?.OnEnterGetByName(b);
                Finish(b);
                AppendNotNull(b, RepoSettings.CCGetByNameOnEnterEnd);
            }) {IsOverride = true});
            return builder;
        }

        private BGCodeGenClass ByNameBase(BGMetaEntity meta, string className, string tooltip, string beforeReset, string afterReset, CustomPlaymakerProcessor customProcessor, bool forSet)
        {
            // Adds the required _Name FsmString input and reinitialises it as a UseVariable
            // wrapper in Reset.
            return GetBase(meta, className, tooltip, b => b.Add(new BGCodeGenClass.Property {IsPublic = true, VariableName = "_Name", Type = "FsmString", Attributes = new List<BGCodeGenClass.Attribute>(new[] {new BGCodeGenClass.Attribute("RequiredField", null), new BGCodeGenClass.Attribute("HutongGames.PlayMaker.Tooltip", "\"Entity Name\"")})}), b => { b.AppendLine("_Name = new FsmString{UseVariable = true};"); }, beforeReset, afterReset, customProcessor, forSet);
        }

        /// <summary>
        /// Unlike the id and index paths, the emitted code resolves the meta at run time by name
        /// through BGRepo.I.GetMeta, warning and finishing if it is absent. It then finds the row
        /// by the meta's name indexer and binds VarIndex. The entity local it declares is what
        /// GetAdditionalIdField reads.
        /// </summary>
        private void GetEntityByName(BGCodeGenBuilder.BuilderI b, BGMetaEntity meta, bool useWarningIfNotFound)
        {
            b.AppendLine("if (_Name.IsNone)");
            using (b.Braces)
            {
                b.AppendLine("Debug.LogWarning(\"Required field _Name is not set\");");
                ReturnWithFinish(b);
            }

            b.AppendLine("var meta = BGRepo.I.GetMeta(\"$\");", meta.Name);
            b.AppendLine("if (meta == null)");
            using (b.Braces)
            {
                b.AppendLine("Debug.LogWarning(\"No meta found, name=$\");", meta.Name);
                ReturnWithFinish(b);
            }

            b.AppendLine("var entity = meta[_Name.Value];");
            b.AppendLine("if (entity == null)");
            using (b.Braces)
            {
                if (useWarningIfNotFound) b.AppendLine("Debug.LogWarning(\"No entity found, name=\" + _Name.Value);");
                else
                {
                    GetAdditionalIndexField(b, "-1");
                    FireNotFoundEvent(b);
                }

                ReturnWithFinish(b);
            }

            b.AppendLine("var $ = entity.Index;", VarIndex);
        }

        /// <summary>
        /// In set mode, fields marked ReadonlyFinal and entries flagged isReadonly are dropped,
        /// while get mode passes everything through. GetBase and SetFields use this same filter, so
        /// the properties, Reset lines and setter code cover the same fields.
        /// </summary>
        private static void ForEachField(BGMetaEntity meta, Action<BGField, PlaymakerType> action, bool forSet)
        {
            ForEachField(meta, (field, playmakerType) =>
            {
                if (forSet)
                    if (field.ReadonlyFinal || playmakerType.isReadonly) return;
                action(field, playmakerType);
            });
        }

        private static void ForEachField(BGMetaEntity meta, Action<BGField, PlaymakerType> action)
        {
            meta.ForEachField(field =>
            {
                // Looks up the field class first and the value type second, so a
                // BGFieldUnityObject uses its own entry whatever its ValueType. Fields with no
                // match in either table are skipped silently.
                if (!FieldType2PlaymakerType.TryGetValue(field.GetType(), out var playmakerType)) Type2PlaymakerType.TryGetValue(field.ValueType, out playmakerType);
                if (playmakerType == null) return;

                // An entry with SupportedFields rejects every other field class. For example, a
                // BGEntity-valued field that is not BGFieldRelationSingle is skipped instead of
                // getting an FsmInt.
                if (playmakerType.SupportedFields != null && !playmakerType.SupportedFields.Contains(field.GetType())) return;

                action(field, playmakerType);
            });
        }

        /// <summary>
        /// Assembles the shared class skeleton in a fixed order: attributes, the meta property, a
        /// field-meta member for each field, the lookup input from beforeAddingFields, one public
        /// Fsm property per field, the custom processor's additions, then Reset. forSet chooses
        /// both the readonly filter and how Reset initialises the field properties.
        /// </summary>
        private BGCodeGenClass GetBase(BGMetaEntity meta, string className, string tooltip, Action<BGCodeGenClass> beforeAddingFields, Action<BGCodeGenBuilder.BuilderI> reset, string beforeReset, string afterReset, CustomPlaymakerProcessor customProcessor, bool forSet)
        {
            var builder = new BGCodeGenClass(className) {IsPartial = true, Extends = "FsmStateAction",};

            AddActionCategoryWithTooltip(builder, "\"" + tooltip + "\"");

            builder.Add(BGExtensionClassesMeta.GetMetaProperty(meta));
            ForEachField(meta, (field, playmakerType) => { builder.Add(new BGExtensionClassesFieldMeta(field, GetFieldName(field)) {ProperyName = GetFieldPropertyName(GetFieldName(field))}); }, forSet);

            beforeAddingFields?.Invoke(builder);

            ForEachField(meta, (field, playmakerType) =>
            {
                var property = new BGCodeGenClass.Property
                {
                    IsPublic = true,
                    VariableName = GetFieldName(field),
                    Type = playmakerType.Name,
                };
                // Get properties act as output variables, so only they get UIHint.Variable here.
                // The custom processor and the cast attribute below append to this list.
                if (!forSet) property.Attributes = new List<BGCodeGenClass.Attribute>(new[] {new BGCodeGenClass.Attribute("UIHint", "UIHint.Variable"),});

                playmakerType.customPropertyProcessor?.Invoke(this, field, property);
                if (playmakerType.castIsNeeded) property.Attributes.Add(new BGCodeGenClass.Attribute("ObjectType", "typeof(" + playmakerType.Type.FullName + ")"));

                builder.Add(property);
            }, forSet);

            customProcessor?.Created(builder);

            builder.Add(new BGCodeGenClass.Method("Reset", "void", b =>
            {
                AppendNotNull(b, beforeReset);

                // Get actions clear both _Id and _Index. Each get class built here declares both,
                // whether as input or as output.
                if (!forSet)
                {
                    b.AppendLine("$ = null;", IdFieldName);
                    b.AppendLine("$ = null;", IndexFieldName);
                }

                reset?.Invoke(b);

                ForEachField(meta, (field, playmakerType) =>
                {
                    var fieldName = GetFieldName(field);
                    // Set mode re-creates each property as a UseVariable wrapper of its Fsm type,
                    // for example 'hp = new FsmFloat{UseVariable = true};'. Get mode sets it to
                    // null.
                    if (forSet) b.AppendLine("$ = new ${UseVariable = true};", fieldName, playmakerType.Name);
                    else b.AppendLine("$ = null;", fieldName);
                }, forSet);

                customProcessor?.Reset(b);
                AppendNotNull(b, afterReset);
            }) {IsOverride = true});

            return builder;
        }

        /// <summary>
        /// The category comes from settings. The tooltip must arrive already quoted, which is why
        /// callers wrap it in escaped quotes.
        /// </summary>
        public void AddActionCategoryWithTooltip(BGCodeGenClass builder, string tooltip)
        {
            builder.Add(new BGCodeGenClass.Attribute("ActionCategory", "\"" + RepoSettings.ActionCategory + "\""));
            builder.Add(new BGCodeGenClass.Attribute("HutongGames.PlayMaker.Tooltip", tooltip));
        }

        /// <summary>
        /// For each field, emits a block that runs only when the property is bound. By default it
        /// copies 'prop.Value = member[VarIndex]', and a customGetter replaces that line. The
        /// return leaves only the lambda, and disposing Braces still closes the emitted block.
        /// </summary>
        private void GetFields(BGCodeGenBuilder.BuilderI b, BGMetaEntity meta)
        {
            ForEachField(meta, (field, playmakerType) =>
            {
                var fieldName = GetFieldName(field);
                b.AppendLine("if(!$.IsNone)", fieldName);
                using (b.Braces)
                {
                    var name = GetFieldPropertyName(fieldName);

                    if (playmakerType.customGetter != null)
                    {
                        playmakerType.customGetter(this, field, playmakerType, b);
                        return;
                    }

                    b.AppendLine("$.Value = $[$];", fieldName, name, VarIndex);
                }
            });
        }

        /// <summary>
        /// Uses the set-mode filter, so readonly kinds never reach the cast or the plain assignment
        /// emitted here.
        /// </summary>
        private void SetFields(BGCodeGenBuilder.BuilderI b, BGMetaEntity meta)
        {
            ForEachField(meta, (field, playmakerType) =>
            {
                var fieldName = GetFieldName(field);
                var name = GetFieldPropertyName(fieldName);
                b.AppendLine("if(!$.IsNone)", fieldName);
                using (b.Braces)
                {
                    if (playmakerType.customSetter != null)
                    {
                        playmakerType.customSetter(this, field, playmakerType, b);
                        return;
                    }

                    if (playmakerType.castIsNeeded) b.AppendLine("$[$] = ($) $.Value;", name, VarIndex, playmakerType.Type.FullName, fieldName);
                    else b.AppendLine("$[$] = $.Value;", name, VarIndex, fieldName);
                }
            }, true);
        }

        private static void AddAdditionalIndexField(BGCodeGenClass builder)
        {
            builder.Add(new BGCodeGenClass.Property {IsPublic = true, VariableName = IndexFieldName, Type = "FsmInt", Attributes = new List<BGCodeGenClass.Attribute>(new[] {new BGCodeGenClass.Attribute("UIHint", "UIHint.Variable"), new BGCodeGenClass.Attribute("HutongGames.PlayMaker.Tooltip", "\"Entity index\"")})});
        }

        /// <summary>
        /// Writes value into the optional _Index output only when it is bound. value is code text:
        /// VarIndex on success, or the literal -1 on a miss.
        /// </summary>
        private static void GetAdditionalIndexField(BGCodeGenBuilder.BuilderI builder, string value)
        {
            builder.AppendLine("if(!$.IsNone)", IndexFieldName);
            using (builder.Braces)
            {
                builder.AppendLine("$.Value = $;", IndexFieldName, value);
            }
        }

        private static void AddAdditionalIdField(BGCodeGenClass builder)
        {
            builder.Add(new BGCodeGenClass.Property {IsPublic = true, VariableName = IdFieldName, Type = "FsmString", Attributes = new List<BGCodeGenClass.Attribute>(new[] {new BGCodeGenClass.Attribute("UIHint", "UIHint.Variable"), new BGCodeGenClass.Attribute("HutongGames.PlayMaker.Tooltip", "\"Entity id\"")})});
        }

        /// <summary>
        /// Relies on an 'entity' local, which exists only after GetEntityById or GetEntityByName
        /// has run.
        /// </summary>
        private static void GetAdditionalIdField(BGCodeGenBuilder.BuilderI builder)
        {
            builder.AppendLine("if(!$.IsNone)", IdFieldName);
            using (builder.Braces)
            {
                builder.AppendLine("$.Value = entity.Id.ToString();", IdFieldName);
            }
        }

        private static void GetAdditionalIdFieldUsingMeta(BGCodeGenBuilder.BuilderI b)
        {
            b.AppendLine("if(!$.IsNone)", IdFieldName);
            using (b.Braces)
            {
                b.AppendLine("$.Value = $.GetEntity($).Id.ToString();", IdFieldName, "MetaDefault", VarIndex);
            }
        }

        private static void Finish(BGCodeGenBuilder.BuilderI b)
        {
            b.AppendLine("Finish();");
        }

        /// <summary>
        /// Returns null when no processor is registered for the meta's class or when its Supported
        /// check fails, which is why callers invoke it with ?.
        /// </summary>
        private static CustomPlaymakerProcessor GetCustomProcessor(BGMetaEntity meta)
        {
            MetaClass2Processor.TryGetValue(meta.GetType().FullName, out var customProcessor);
            if (customProcessor != null && !customProcessor.Supported(meta)) customProcessor = null;
            return customProcessor;
        }

        /// <summary>
        /// Settings snippets may be null or empty, and only non-empty ones are emitted.
        /// </summary>
        private static void AppendNotNull(BGCodeGenBuilder.BuilderI builder, string s)
        {
            if (!string.IsNullOrEmpty(s)) builder.AppendLine(s);
        }

        /// <summary>
        /// Only get builders add the _NotFoundEvent property, so this is emitted only on their
        /// not-found paths.
        /// </summary>
        public static void FireNotFoundEvent(BGCodeGenBuilder.BuilderI b)
        {
            b.AppendLine("Fsm.Event($);", NotFoundEventName);
        }

        public static void AddNotFoundEvent(BGCodeGenClass b)
        {
            b.Add(new BGCodeGenClass.Property {IsPublic = true, VariableName = NotFoundEventName, Type = "FsmEvent", Attributes = new List<BGCodeGenClass.Attribute>(new[] {new BGCodeGenClass.Attribute("HutongGames.PlayMaker.Tooltip", "\"Event is fired if entity was not found\"")})});
        }

        /// <summary>
        /// Every early exit emits Finish before return, so a failed guard still ends the action.
        /// </summary>
        private static void ReturnWithFinish(BGCodeGenBuilder.BuilderI b)
        {
            Finish(b);
            b.AppendLine("return;");
        }
    }
}
