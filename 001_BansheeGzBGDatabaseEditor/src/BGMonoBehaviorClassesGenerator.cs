/*
 * Generates one partial MonoBehaviour C# source file per database table, each exposing the table's
 * fields as typed properties on the entity the component points at through Entity.Index and
 * Entity.Id. CheckInputErrors validates the target folder and the addon-related settings before
 * generation. GenerateInternal walks every table, builds a BGMonoBehaviorMeta class model, lets
 * post-processors adjust it and writes the result into SourceFolder. Property code for each field
 * comes from a BGMonoBehaviorField subclass, chosen by field type through the FieldBuilder or
 * FieldBuilderForExtensionAddon attribute and cached in static dictionaries on first use.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMonoBehaviorClassesGenerator : BGCodeGeneratorWithSettingsA
    {
        /// <summary>
        /// MonoSettings casts this value, so the model stored for this generator must be a
        /// BGCodeGenMonoBehaviourModel.
        /// </summary>
        public override BGCodeGenModel Settings => BGSettingsEditor.Model.CodeGenMonoBehaviorClasses;
        public BGCodeGenMonoBehaviourModel MonoSettings => (BGCodeGenMonoBehaviourModel) Settings;

        public bool Readonly => MonoSettings.Readonly;
        /// <summary>
        /// A field gets no generated setter when the generator-wide Readonly flag is on or the
        /// field itself is ReadonlyFinal.
        /// </summary>
        public bool IsReadonly(BGField field) => Readonly || field.ReadonlyFinal;

        public override string Name => "MonoBehaviour classes generator";

        /// <summary>
        /// Each check hands its condition and message to BGEditorUtility.Throw. The compiled addon
        /// classes are looked up only outside batch mode, and the class-name prefix comparison runs
        /// only when checkCrossErrors is set and the CodeGen addon has a generator class.
        /// </summary>
        public override void CheckInputErrors(bool batch, bool checkCrossErrors)
        {
            BGEditorUtility.Throw(!Directory.Exists(MonoSettings.SourceFolder), "Folder for source files does not exist");
            BGEditorUtility.Throw(MonoSettings.UseAddonClasses &&
                                  !BGRepo.I.Addons.Has<BGAddonCodeGen>(),
                "Use addon classes is turned on, however addon is disabled. Turn Use addon classes off or enable CodeGen addon and generate addon classes");
            if (MonoSettings.UseAddonClasses && !batch) CheckAddonClasses();

            base.CheckInputErrors(batch, checkCrossErrors);

            if (checkCrossErrors)
            {
                var codeGenAddon = BGRepo.I.Addons.Get<BGAddonCodeGen>();
                if (codeGenAddon != null && !string.IsNullOrEmpty(codeGenAddon.GeneratorClass))
                {
                    var generator = new BGExtensionClassesGenerator();
                    BGExtensionClassesGenerator.CheckPrefixesEqual(batch, generator, MonoSettings.ClassesNamePrefix, codeGenAddon.ClassesNamePrefix);
                }
            }
        }

        /// <summary>
        /// The filter passed to ForEachField admits only relation fields. For each table such a
        /// field points to, the addon's package-qualified class name is resolved and must exist as
        /// a loaded type. For example, a relation to table "Item" checks the type named by
        /// GetMetaTypeWithPackage("Item").
        /// </summary>
        private void CheckAddonClasses()
        {
            var codeGenAddon = BGRepo.I.Addons.Get<BGAddonCodeGen>();

            BGRepo.I.ForEachMeta(meta => meta.ForEachField(field =>
                {
                    switch (field)
                    {
                        case BGRelationI relationI:
                        {
                            var classWithPackage = codeGenAddon.GetMetaTypeWithPackage(relationI.RelatedMeta.Name);
                            BGEditorUtility.Throw(BGUtil.GetType(classWithPackage) == null,
                                $"You turned 'Use addon classes' parameter on, however generated addon class {classWithPackage} can not be found." +
                                                  "Please, turn off 'Use addon classes' parameter or generate addon classes first (Addons->CodeGen) ");
                            break;
                        }

                        case BGManyTablesRelationI manyTablesRelationI:
                        {
                            var metas = manyTablesRelationI.RelatedMetas;

                            foreach (var bgMetaEntity in metas)
                            {
                                var classWithPackage = codeGenAddon.GetMetaTypeWithPackage(bgMetaEntity.Name);
                                BGEditorUtility.Throw(BGUtil.GetType(classWithPackage) == null,
                                    $"You turned 'Use addon classes' parameter on, however generated addon class {classWithPackage} can not be found." +
                                                      "Please, turn off 'Use addon classes' parameter or generate addon classes first (Addons->CodeGen) ");
                            }

                            break;
                        }
                    }
                }, field => field is BGAbstractRelationI
            )
            );
        }


        /// <summary>
        /// A non-null context.paths means the caller supplies the list and does its own reimport,
        /// so written paths are appended there and ReImport is skipped.
        /// </summary>
        protected override void GenerateInternal(BGCodeGeneratorIContext context)
        {
            var generateFilePathsOnly = context.paths != null;

            var paths = generateFilePathsOnly ? context.paths : new List<string>();
            var onlyChanged = MonoSettings.OnlyChanged;
            BGRepo.I.ForEachMeta(meta =>
            {
                var builder = GetMetaBuilder(meta);
                // The Odin option only swaps the base class that the constructor set to
                // BGEntityGo.
                if (MonoSettings.EnableOdin) builder.Extends = "BGEntityOdinGo";
                // Post-processors run before the file path is computed, so a ClassName they change
                // also changes the file name.
                PostProcess(processor => processor.PostMonoClass(meta, builder));
                // For example, SourceFolder "Assets/Gen" and class "Hero" give
                // "Assets/Gen/Hero.cs".
                var path = Path.ChangeExtension(Path.Combine(MonoSettings.SourceFolder, builder.ClassName), ".cs");

                // With OnlyChanged off, every file is rewritten. With it on, a file is written
                // only when the asset is missing or the builder reports it is not up to date.
                if (!onlyChanged ||
                    AssetDatabase.LoadAssetAtPath<TextAsset>(path) == null ||
                    !builder.UpToDate)
                {
                    File.WriteAllText(path, builder.ToCSharpContent());
                    paths.Add(path);
                }
            });
            if (!generateFilePathsOnly) BGCodeGeneratorIContext.ReImport(paths);
        }

        /// <summary>
        /// FieldTypes lists the BGField types a builder class handles. This attribute registers it
        /// for the addon-classes mode, and FieldBuilder registers it for the plain mode.
        /// </summary>
        public class FieldBuilderForExtensionAddon : Attribute
        {
            public Type[] FieldTypes;
        }

        public class FieldBuilder : Attribute
        {
            public Type[] FieldTypes;
        }

        protected BGCodeGenClass GetMetaBuilder(BGMetaEntity meta) => new BGMonoBehaviorMeta(this, meta);
    }

    /// <summary>
    /// The default property builder types the property from the field's value type and reads and
    /// writes the value at Entity.Index through the generated field accessor. Subclasses override
    /// Init to retype it.
    /// </summary>
    public class BGMonoBehaviorField : BGCodeGenClass.Property, ICloneable
    {
        public virtual void Init(BGMonoBehaviorClassesGenerator generator, BGField field)
        {
            Comment = field.Comment;
            var type = BGCodeGeneratorA.GetValueType(field.ValueType);


            IsPublic = true;
            ProperyName = generator.GetFieldName(field);
            // A field named "name" gets the new modifier so the generated property hides the
            // inherited name member.
            if (string.Equals(ProperyName, "name")) IsNew = true;
            Type = type;
            var fieldProperty = GetMetaFieldPropertyName(generator, field);

            // "$" is replaced by fieldProperty, giving the accessor indexed by the component's
            // entity. Read-only fields keep Setter unset.
            if (!generator.IsReadonly(field)) Setter = (b => b.AppendLine("$[Entity.Index] = value;", fieldProperty));

            Getter = (b => b.AppendLine("return $[Entity.Index];", fieldProperty));
        }

        protected string GetMetaFieldPropertyName(BGMonoBehaviorClassesGenerator generator, BGField field) => BGExtensionClassesFieldMeta.GetFieldPropertyName(generator.GetFieldName(field));

        /// <summary>
        /// Clone returns a fresh, uninitialized instance rather than a copy, so the shared cached
        /// prototypes are never mutated. Init fills in the new object.
        /// </summary>
        public virtual object Clone() => new BGMonoBehaviorField();
    }

    public class BGMonoBehaviorMeta : BGCodeGenClass
    {
        private static readonly string ReusableRelatedInListName = "_tugjbyuhfv_reusableList";
        /// <summary>
        /// Separate caches keep the addon-mode and plain-mode registrations apart, because a field
        /// type can map to different builders in each.
        /// </summary>
        private static readonly Dictionary<Type, BGMonoBehaviorField> FieldType2BuilderForAddon = new Dictionary<Type, BGMonoBehaviorField>();
        private static readonly Dictionary<Type, BGMonoBehaviorField> FieldType2Builder = new Dictionary<Type, BGMonoBehaviorField>();

        public static BGMonoBehaviorField GetFieldBuilderForAddon(Type type) =>
            Find<BGMonoBehaviorClassesGenerator.FieldBuilderForExtensionAddon>(type, FieldType2BuilderForAddon, (dict, a, t) =>
            {
                foreach (var fieldType in a.FieldTypes) dict[fieldType] = t;
            });

        public static BGMonoBehaviorField GetFieldBuilder(Type type) =>
            Find<BGMonoBehaviorClassesGenerator.FieldBuilder>(type, FieldType2Builder, (dict, a, t) =>
            {
                foreach (var fieldType in a.FieldTypes) dict[fieldType] = t;
            });

        /// <summary>
        /// On the first call with an empty dictionary, every subtype of BGMonoBehaviorField
        /// carrying attribute T is instantiated once and registered under each type in its
        /// FieldTypes. A later registration of the same field type overwrites an earlier one.
        /// Lookup is by exact field type, and unregistered types fall back to a plain
        /// BGMonoBehaviorField.
        /// </summary>
        private static BGMonoBehaviorField Find<T>(Type type, Dictionary<Type, BGMonoBehaviorField> dict, Action<Dictionary<Type, BGMonoBehaviorField>, T, BGMonoBehaviorField> add)
                where T : System.Attribute
        {
            if (dict.Count == 0)
                BGEditorUtility.ForEachWithAttribute<T>(BGUtil.GetAllSubTypes(typeof(BGMonoBehaviorField)), (t, a) =>
                        add(dict, a, BGUtil.Create<BGMonoBehaviorField>(t)));

            var builder = BGUtil.Get(dict, type);


            // Each call returns a new builder, so every field's Init works on its own instance.
            return builder != null ? (BGMonoBehaviorField) builder.Clone() : new BGMonoBehaviorField();
        }


        public BGMonoBehaviorMeta(BGMonoBehaviorClassesGenerator generator, BGMetaEntity meta)
                : base(generator.GetMetaClass(meta))
        {
            Comment = meta.Comment;

            IsPartial = true;
            Extends = "BGEntityGo";

            Imports = new[] {"System", "System.Collections.Generic", "UnityEngine", "BansheeGz.BGDatabase"};
            Package = generator.Settings.Package;

            // Registers the generated component under a "BansheeGz/Generated/<ClassName>" path in
            // Unity's Add Component menu.
            Add(new Attribute("AddComponentMenu", "\"BansheeGz/Generated/" + ClassName + "\""));


            Add(new Property
            {
                IsOverride = true,
                ProperyName = "MetaConstraint",
                Type = nameof(BGMetaEntity),
                Getter = b => b.AppendLine("return $;", "MetaDefault")
            });

            Add(BGExtensionClassesMeta.GetMetaProperty(meta));

            Add(new Property
            {
                IsStatic = true,
                ProperyName = "Events",
                Type = "BansheeGz.BGDatabase.BGRepoEvents",
                Getter = b => b.AppendLine("return BGRepo.I.Events;")
            });


            // The mode decides which cache is consulted. Builders registered only for addon mode
            // are skipped in plain mode, and those fields get the default builder.
            var useAddonClasses = ((BGCodeGenMonoBehaviourModel) generator.Settings).UseAddonClasses;
            meta.ForEachField(field =>
            {
                var builder = !useAddonClasses
                        ? GetFieldBuilder(field.GetType())
                        : GetFieldBuilderForAddon(field.GetType());
                builder.Init(generator, field);
                Add(builder);
            });

            // These accessor members are what the property getters and setters reference through
            // GetMetaFieldPropertyName.
            meta.ForEachField(field => Add(new BGExtensionClassesFieldMeta(field, generator.GetFieldName(field))));

            meta.ForEachKey(key =>
            {
                var p = new BGExtensionClassesKey(key);
                Add(p);
            });

            meta.ForEachIndex(index =>
            {
                var p = new BGExtensionClassesIndex(index);
                Add(p);
            });

            ProcessIncomingRelations(meta, generator);

            BGExtensionClassesMeta.AddAddressablesFieldLoaderMethods(this, meta, generator.GetFieldName, "Entity.Index", "Entity.Id");
        }

        /// <summary>
        /// In addon mode, the work is delegated to the shared extension-class code keyed by
        /// Entity.Id. Otherwise, each relation pointing into this table becomes a
        /// List&lt;BGEntity&gt; property that collects the source table's entities referencing this
        /// entity's Id. The source class is reached through an imported alias.
        /// </summary>
        private void ProcessIncomingRelations(BGMetaEntity meta, BGMonoBehaviorClassesGenerator generator)
        {
            if (generator.MonoSettings.UseAddonClasses)
                BGExtensionClassesMeta.ProcessIncomingRelations(this, meta, new BGExtensionClassesGenerator(), "Entity.Id");
            else
                BGExtensionClassesMeta.ForEachIncomingRelation(meta, field =>
                {
                    var type = BGCodeGeneratorA.GetListClass(nameof(BGEntity));
                    var fieldPropertyName = BGExtensionClassesFieldMeta.GetFieldPropertyName(
                        generator.GetFieldName(field));
                    AddImport(BGExtensionClassesMeta.GetClassAliasImport(field.Meta,
                        generator.GetMetaClassWithPackage(field.Meta)));
                    Add(new Property
                    {
                        ProperyName = BGExtensionClassesMeta.GetPropertyNameForInboundRelation(field),
                        Type = type,
                        IsPublic = true,
                        Getter = b => b.AppendLine("BGCodeGenUtils.GetRelatedInbound<$>($.$, Entity.Id);",
                                typeof(BGEntity).FullName,
                                BGExtensionClassesMeta.GetClassAlias(field.Meta),
                                fieldPropertyName)
                    });
                });
        }
    }
}
