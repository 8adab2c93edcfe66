using System;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Code generation add-on: settings of the C# classes generated for the tables of the database
    /// (generator class, source file, namespace, prefixes, reference classes postfixes, read-only mode)
    /// </summary>
    [BGAddon.AddonDescriptor(Name = "CodeGen", ManagerType = "BansheeGz.BGDatabase.Editor.BGAddonManagerCodeGen")]
    public class BGAddonCodeGen : BGAddon
    {
        public const string DefaultGeneratorClass = "BansheeGz.BGDatabase.Editor.BGExtensionClassesGenerator";

        [Serializable]
        private class Model
        {
            public string generatorClass = DefaultGeneratorClass;
            public string sourceFile;
            public string package;
            public string classesNamePrefix = "D_";
            public string fieldsNamePrefix = "f_";
            public string entitiesPrefix;
            public bool readOnly;
            public string referenceClassPostfix;
            public string referenceListClassPostfix;
            public string fieldReferenceClassPostfix;
        }

        private Model model = new Model();

        /// <summary>
        /// Full name of the editor class that generates the code
        /// </summary>
        public string GeneratorClass
        {
            get => model.generatorClass;
            set => Set(ref model.generatorClass, value);
        }

        /// <summary>
        /// Path of the generated C# file (relative to the project folder, e.g. Assets/Scripts/Db.cs)
        /// </summary>
        public string SourceFile
        {
            get => model.sourceFile;
            set => Set(ref model.sourceFile, value);
        }

        /// <summary>
        /// Namespace of the generated classes (null or empty for none)
        /// </summary>
        public string Package
        {
            get => model.package;
            set => Set(ref model.package, value);
        }

        public string ClassesNamePrefix
        {
            get => model.classesNamePrefix;
            set => Set(ref model.classesNamePrefix, value);
        }

        public string FieldsNamePrefix
        {
            get => model.fieldsNamePrefix;
            set => Set(ref model.fieldsNamePrefix, value);
        }

        /// <summary>
        /// If set, a static property for each row is generated (tables with unique row names)
        /// </summary>
        public string EntitiesPrefix
        {
            get => model.entitiesPrefix;
            set => Set(ref model.entitiesPrefix, value);
        }

        /// <summary>
        /// Read-only mode: no setters, no methods to add or delete rows
        /// </summary>
        public bool ReadOnly
        {
            get => model.readOnly;
            set => Set(ref model.readOnly, value);
        }

        public string ReferenceClassPostfix
        {
            get => model.referenceClassPostfix;
            set => Set(ref model.referenceClassPostfix, value);
        }

        public string ReferenceListClassPostfix
        {
            get => model.referenceListClassPostfix;
            set => Set(ref model.referenceListClassPostfix, value);
        }

        public string FieldReferenceClassPostfix
        {
            get => model.fieldReferenceClassPostfix;
            set => Set(ref model.fieldReferenceClassPostfix, value);
        }

        /// <summary>
        /// Name of the class generated for the table (or view) with this name
        /// </summary>
        public string GetMetaType(string metaName) => ClassesNamePrefix + metaName;

        /// <summary>
        /// Full name (with the namespace) of the class generated for the table with this name
        /// </summary>
        public string GetMetaTypeWithPackage(string metaName) => string.IsNullOrEmpty(Package) ? GetMetaType(metaName) : Package + "." + GetMetaType(metaName);

        /// <summary>
        /// Name of the property generated for the field with this name
        /// </summary>
        public string GetFieldName(string fieldName) => FieldsNamePrefix + fieldName;

        private void Set<T>(ref T field, T value)
        {
            if (Equals(field, value)) return;
            field = value;
            Repo?.Events.FireAnyChange();
        }

        public override string ConfigToString() => JsonUtility.ToJson(model);

        public override void ConfigFromString(string config) => model = string.IsNullOrEmpty(config) ? new Model() : JsonUtility.FromJson<Model>(config) ?? new Model();
    }
}
