/*
 * Produces the CodeGen addon's source file: one class per meta, one interface per view, and
 * optional reference classes. It then writes the text and either imports the asset or queues its
 * path. Settings come from the BGAddonCodeGen addon of the default repo, fetched again on each
 * access. CheckInputErrors validates those settings. GenerateInternal builds each class with a
 * per-meta builder chosen by attribute and runs the post-processing hooks before writing. Builder
 * prototypes are discovered once and cloned for every meta, so no builder state carries from one
 * meta to the next.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGExtensionClassesGenerator : BGCodeGeneratorA
    {
        /// <summary>
        /// Prototype builders keyed by meta type. The map is filled on the first lookup, and the
        /// shown code never clears it.
        /// </summary>
        private static readonly Dictionary<Type, BGExtensionClassesMeta> MetaType2Builder = new Dictionary<Type, BGExtensionClassesMeta>();

        public class FieldBuilder : Attribute
        {
            public Type[] FieldTypes;
        }

        /// <summary>
        /// Placed on BGExtensionClassesMeta subclasses to name the meta type each one builds.
        /// </summary>
        public class MetaBuilder : Attribute
        {
            public Type MetaType;
        }

        /// <summary>
        /// An empty map triggers a scan for attributed subclasses; if none are found, the scan
        /// repeats on every call. A registered builder is cloned, and an unregistered type gets a
        /// plain BGExtensionClassesMeta.
        /// </summary>
        private static BGExtensionClassesMeta GetMetaBuilder(Type type)
        {
            if (MetaType2Builder.Count == 0)
            {
                BGEditorUtility.ForEachWithAttribute<MetaBuilder>(BGUtil.GetAllSubTypes(typeof(BGExtensionClassesMeta)),
                    (t, a) => { MetaType2Builder[a.MetaType] = BGUtil.Create<BGExtensionClassesMeta>(t, false); });
            }

            var builder = BGUtil.Get(MetaType2Builder, type);
            if (builder != null) return (BGExtensionClassesMeta) builder.Clone();
            return new BGExtensionClassesMeta();
        }


        #region code generator impl

        public override string Name => "CodeGen addon generator";

        public override string GetMetaClass(BGMetaEntity meta)
        {
            return GetMetaClass(meta.Name);
        }

        public override string GetMetaClass(string metaName)
        {
            return Addon.GetMetaType(metaName);
        }

        public override string GetFieldName(BGField field)
        {
            return Addon.GetFieldName(field.Name);
        }

        public override string GetPackage()
        {
            return Addon.Package;
        }

        public string SourceFile => BGEditorUtility.GetAbsolutePath(Addon.SourceFile);

        /// <summary>
        /// True only when the prefix has non-whitespace characters, so "  " yields false.
        /// </summary>
        public bool IsGeneratingPropertyForEachEntity
        {
            get
            {
                var prefix = Addon.EntitiesPrefix;
                return prefix != null && !string.IsNullOrEmpty(prefix.Trim());
            }
        }

        /// <summary>
        /// The raw prefix is used without trimming: "E_" and "Sword" give "E_Sword".
        /// </summary>
        public string GetEntityName(string entityName)
        {
            return Addon.EntitiesPrefix + entityName;
        }

        /// <summary>
        /// Resolved on every access. It is null when the addon is not enabled, and any member that
        /// dereferences it then throws.
        /// </summary>
        public BGAddonCodeGen Addon => BGRepo.I.Addons.Get<BGAddonCodeGen>();
        public bool Readonly => Addon.ReadOnly;

        /// <summary>
        /// Either the addon-wide read-only flag or the field's own final read-only state makes the
        /// field read-only.
        /// </summary>
        public bool IsReadonly(BGField field)
        {
            return Readonly || field.ReadonlyFinal;
        }

        /// <summary>
        /// Throws at the first failed check, in this order: addon present, generator class, source
        /// file, folder, unique postfixes, name prefixes and suffixes, view status, then the
        /// optional cross check.
        /// </summary>
        public override void CheckInputErrors(bool batch, bool checkCrossErrors)
        {
            var addon = Addon;
            BGEditorUtility.Throw(addon == null, "CodeGen addon is not enabled");
            
            BGEditorUtility.Throw(string.IsNullOrEmpty(addon.GeneratorClass), " Generator class is not set");
            BGEditorUtility.Throw(string.IsNullOrEmpty(addon.SourceFile), "Source file is not set");
            BGEditorUtility.Throw(!Directory.Exists(Path.GetDirectoryName(SourceFile)),
                "Folder for source file does not exist");
            
            // Empty postfixes are skipped, so several may be empty. Non-empty postfixes must all
            // differ: with "Ref" for both rows and row lists, the second check throws.
            var postifxes = new HashSet<string>();
            BGEditorUtility.Throw(!string.IsNullOrEmpty(addon.ReferenceClassPostfix) && !postifxes.Add(addon.ReferenceClassPostfix), "'Row reference classes postfix' should be unique! Duplicate postfix=" + addon.ReferenceClassPostfix);
            BGEditorUtility.Throw(!string.IsNullOrEmpty(addon.ReferenceListClassPostfix) && !postifxes.Add(addon.ReferenceListClassPostfix), "'Rows list reference classes postfix' should be unique! Duplicate postfix=" + addon.ReferenceListClassPostfix);
            BGEditorUtility.Throw(!string.IsNullOrEmpty(addon.FieldReferenceClassPostfix) && !postifxes.Add(addon.FieldReferenceClassPostfix), "'Field reference classes postfix' should be unique! Duplicate postfix=" + addon.FieldReferenceClassPostfix);
            
            CheckPrefix("Field", addon.FieldsNamePrefix);
            CheckPrefix("Class", addon.ClassesNamePrefix);
            CheckSuffix("Class", addon.ReferenceClassPostfix);
            CheckSuffix("Class", addon.ReferenceListClassPostfix);
            CheckSuffix("Class", addon.FieldReferenceClassPostfix);
            
            addon.Repo.ForEachView(view => view.CheckStatus());

            // The cross check runs whenever it is requested, in batch and interactive mode.
            if (checkCrossErrors)
            {
                // The other generator is consulted only if its generator class is set.
                var monoGenerator = new BGMonoBehaviorClassesGenerator();
                if (!string.IsNullOrEmpty(monoGenerator.MonoSettings.GeneratorClass))
                    CheckPrefixesEqual(batch, monoGenerator, addon.ClassesNamePrefix,
                        monoGenerator.MonoSettings.ClassesNamePrefix);
            }
        }

        /// <summary>
        /// Runs generator2's own validation with cross checks off, so the two generators do not
        /// call each other back. If that validation throws, the other generator counts as
        /// unconfigured and no comparison is made.
        /// </summary>
        public static void CheckPrefixesEqual(bool batch, BGCodeGeneratorA generator2, string prefix1, string prefix2)
        {
            try
            {
                generator2.CheckInputErrors(batch, false);
            }
            catch
            {
                return;
            }

            var b1 = string.IsNullOrEmpty(prefix1);
            var b2 = string.IsNullOrEmpty(prefix2);

            // Fails when both prefixes are empty, or both are non-empty and equal. For example,
            // "DB" and "DB" throw, while "" and "DB" pass.
            var error = b1 && b2 || !(b1 || b2) && string.Equals(prefix1, prefix2);
            BGEditorUtility.Throw(error,
                "Both CodeGen addon (Addons->CodeGen) and Monobehaviour classes generator (Settings->Code generation) have the same 'Classes names prefix'=" +
                (b1 ? "[empty]" : prefix1) +
                ". This will result in classes names conflicts. Please, change one of the prefix to avoid naming collisions.");
        }

        /// <summary>
        /// Order matters here. Metas are built first so classesList holds every class name, then
        /// views. The factory properties are added next, so reference classes added afterwards do
        /// not receive them. Relation post-processing and the final hook run before the file is
        /// written.
        /// </summary>
        protected override void GenerateInternal(BGCodeGeneratorIContext context)
        {
            var addon = BGRepo.I.Addons.Get<BGAddonCodeGen>();

            var builder = new BGCodeGenClasses(GetPackage(), "System", "System.Collections.Generic", "BansheeGz.BGDatabase");
            
            //to remove warnings "private field not used" for reference fields
            builder.AddPragmaWarning(414);

            var classesList = new List<string>(BGRepo.I.CountMeta);

            BGRepo.I.ForEachMeta(meta =>
            {
                // The builder is chosen by the meta's runtime type.
                var metaBuilder = GetMetaBuilder(meta.GetType());
                metaBuilder.Init(this, meta);

                // Imports are moved to the file-level builder and cleared from the meta builder.
                var allImport = metaBuilder.AllImport;
                if (allImport != null)
                {
                    foreach (var import in allImport)
                        builder.AddImport(import);
                    metaBuilder.ClearImport();
                }


                // Registered post-processors run first, then the virtual per-meta hook.
                PostProcess(processor => processor.PostExtensionClass(meta, metaBuilder));
                PostProcess(metaBuilder, meta);

                builder.AddClass(metaBuilder);
                classesList.Add(metaBuilder.ClassName);
            });

            BGRepo.I.ForEachView(view => builder.AddInterface(new BGExtensionClassesView(this, view, builder)));

            // Every class built so far gets one static factory field per meta class, so N metas
            // yield N×N fields.
            builder.ForEachClass(classGen => { PreventFactoryFromStripping(classGen, classesList); });

            BGManyRelationsPostProcessor.Process(this, builder);

            if (!string.IsNullOrEmpty(addon.ReferenceClassPostfix))
                AddReferenceClasses(builder, addon, addon.ReferenceClassPostfix, "BGEntityReference");
            if (!string.IsNullOrEmpty(addon.ReferenceListClassPostfix))
                AddReferenceClasses(builder, addon, addon.ReferenceListClassPostfix, "BGEntityListReference");

            if (!string.IsNullOrEmpty(addon.FieldReferenceClassPostfix))
                AddFieldReferenceClasses(builder, addon, addon.FieldReferenceClassPostfix);

            PostProcess(builder);

            // Overwrites the whole file.
            File.WriteAllText(SourceFile, builder.ToCSharpContent());

            // With no path list in the context, the asset is imported at once; otherwise its
            // project-relative path is queued so the caller can import it.
            if (context.paths == null) AssetDatabase.ImportAsset(Addon.SourceFile);
            else context.paths.Add(Addon.SourceFile);
        }

        /// <summary>
        /// For each meta, adds a Serializable class named meta class plus postfix that extends
        /// extends&lt;MetaClass&gt;. It overrides TargetMetaId, which returns the meta's id rebuilt
        /// from two ulongs.
        /// </summary>
        private void AddReferenceClasses(BGCodeGenClasses builder, BGAddonCodeGen addon, string postfix, string extends)
        {
            BGRepo.I.ForEachMeta(meta =>
            {
                var metaType = GetMetaClass(meta);
                var refClass = new BGCodeGenClass(metaType + postfix)
                {
                    Extends = BGCodeGenClass.Generic(extends, metaType)
                };
                refClass.Add(new BGCodeGenClass.Attribute("Serializable"));
                meta.Id.ToULongKeys(out var part1, out var part2);

                refClass.Add(new BGCodeGenClass.Property
                {
                    ProperyName = "TargetMetaId",
                    Type = "BGId",
                    IsOverride = true,
                    Getter = b => b.AppendLine("return new BGId($UL,$UL);", part1, part2)
                });

                builder.AddClass(refClass);
            });
        }

        /// <summary>
        /// Same pattern for field references: the class extends BGFieldReference and overrides
        /// MetaIdConstraint with the meta's id.
        /// </summary>
        private void AddFieldReferenceClasses(BGCodeGenClasses builder, BGAddonCodeGen addon, string postfix)
        {
            BGRepo.I.ForEachMeta(meta =>
                {
                    var metaType = GetMetaClass(meta);
                    var refClass = new BGCodeGenClass(metaType + postfix) {Extends = "BGFieldReference"};
                    refClass.Add(new BGCodeGenClass.Attribute("Serializable"));
                    meta.Id.ToULongKeys(out var part1, out var part2);

                    refClass.Add(new BGCodeGenClass.Property
                    {
                        ProperyName = "MetaIdConstraint",
                        Type = "BGId",
                        IsOverride = true,
                        Getter = b => b.AppendLine("return new BGId($UL,$UL);", part1, part2)
                    });

                    builder.AddClass(refClass);
                }
            );
        }

        /// <summary>
        /// Empty hook for subclasses; it runs just before the file is written.
        /// </summary>
        public virtual void PostProcess(BGCodeGenClasses builder)
        {
        }

        public virtual void PostProcess(BGExtensionClassesMeta builder, BGMetaEntity meta)
        {
        }


        #endregion

        #region utility
        /// <summary>
        /// The counter spans the whole list, giving _factory0_PFS, _factory1_PFS and so on, which
        /// are unique within a class. Each field holds a static readonly instance of one class's
        /// Factory.
        /// </summary>
        private void PreventFactoryFromStripping(BGCodeGenClass classGen, List<string> classes)
        {
            var i = 0;
            foreach (var s in classes)
            {
                var factoryRefName = s + ".Factory";
                classGen.Add(new BGCodeGenClass.Property
                {
                    IsStatic = true,
                    VariableName = "_factory" + i++ + "_PFS",
                    Type = factoryRefName,
                    VariableValue = "new " + factoryRefName + "()",
                    IsReadOnly = true
                });
            }
        }

        #endregion

    }
}
