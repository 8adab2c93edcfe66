using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Where a sync job (export/import) reads and writes data: a file or a spreadsheet service.
    /// Its settings are saved as a JSON string (ConfigToString/ConfigFromString): every public field.
    /// </summary>
    public abstract class BGDataSource
    {
        /// <summary>
        /// Which directions the data source (or a job) allows
        /// </summary>
        public enum ActionsTypeEnum
        {
            ExportAndImport,
            ExportOnly,
            ImportOnly
        }

        /// <summary>
        /// Display name and whether the data source type supports merge settings
        /// </summary>
        [AttributeUsage(AttributeTargets.Class)]
        public class Descriptor : BGAttribute
        {
            public bool SupportSettings { get; set; }
        }

        private static List<Type> dataSources;

        /// <summary>
        /// All data source types, by reflection
        /// </summary>
        public static List<Type> DataSources => dataSources ?? (dataSources = BGUtil.GetAllSubTypes(typeof(BGDataSource)));

        public ActionsTypeEnum ActionsType;

        public static bool ExportAllowed(ActionsTypeEnum actions) => actions != ActionsTypeEnum.ImportOnly;
        public static bool ImportAllowed(ActionsTypeEnum actions) => actions != ActionsTypeEnum.ExportOnly;

        [JsonIgnore] public virtual bool IsExportAllowed => ExportAllowed(ActionsType);
        [JsonIgnore] public virtual bool IsImportAllowed => ImportAllowed(ActionsType);

        /// <summary>
        /// Error text if the data source can not be used as it is set up, null otherwise
        /// </summary>
        [JsonIgnore] public abstract string Error { get; }

        /// <summary>
        /// Full path of the file the data source points to (null if it is not file-based)
        /// </summary>
        [JsonIgnore] public virtual string RealPath => null;

        /// <summary>
        /// Does a job with this data source use merge settings (the type's descriptor says)
        /// </summary>
        [JsonIgnore] public virtual bool RequireMergeSettings => BGUtil.GetAttribute<Descriptor>(GetType())?.SupportSettings ?? false;

        internal static readonly JsonSerializerOptions JsonOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            IgnoreReadOnlyProperties = true,
            IgnoreReadOnlyFields = true
        };

        public virtual string ConfigToString() => JsonSerializer.Serialize(this, GetType(), JsonOptions);

        public virtual void ConfigFromString(string config)
        {
            if (string.IsNullOrEmpty(config)) return;
            var loaded = JsonSerializer.Deserialize(config, GetType(), JsonOptions);
            if (loaded == null) return;
            //copy every public instance field (settings) from the loaded copy
            for (var type = GetType(); type != null && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (field.IsInitOnly) continue;
                    field.SetValue(this, field.GetValue(loaded));
                }
            }
        }
    }

    /// <summary>
    /// Data source that is a file. Path is relative to the project folder (or absolute).
    /// </summary>
    public abstract class BGDsFileBased : BGDataSource
    {
        public string Path;

        public override string RealPath
        {
            get
            {
                if (string.IsNullOrEmpty(Path)) return Path;
                if (global::System.IO.Path.IsPathRooted(Path)) return Path;
                var projectFolder = global::System.IO.Path.GetDirectoryName(UnityEngine.Application.dataPath);
                return global::System.IO.Path.GetFullPath(global::System.IO.Path.Combine(projectFolder ?? "", Path));
            }
        }

        public override string Error => string.IsNullOrEmpty(Path) ? "File path is not set" : null;
    }

    /// <summary>
    /// A data source with a names mapping config (tables/fields names to sheets/columns names)
    /// </summary>
    public interface BGNameConfigOwner
    {
        BGSyncNameMapConfig NameMapConfig { get; set; }
        bool NameMapConfigEnabled { get; set; }
    }
}
