using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Save/Load add-on: which data of the database is saved and loaded at play mode (a game's saved state),
    /// as merge settings: the default ones and any number of named configurations
    /// </summary>
    [BGAddon.AddonDescriptor(Name = "SaveLoad", ManagerType = "BansheeGz.BGDatabase.Editor.BGAddonManagerSaveLoad")]
    public class BGAddonSaveLoad : BGAddon
    {
        [Serializable]
        private class Model
        {
            public BGMergeSettingsEntity mergeSettings = new BGMergeSettingsEntity();
            public List<string> names = new List<string>();
            public List<BGMergeSettingsEntity> settings = new List<BGMergeSettingsEntity>();
        }

        private BGMergeSettingsEntity mergeSettings = new BGMergeSettingsEntity();
        private readonly Dictionary<string, BGMergeSettingsEntity> name2Setting = new Dictionary<string, BGMergeSettingsEntity>();

        /// <summary>
        /// The default settings
        /// </summary>
        public BGMergeSettingsEntity MergeSettings => mergeSettings;

        /// <summary>
        /// Named configurations (the editor adds, renames and removes them, then calls FireChange)
        /// </summary>
        public Dictionary<string, BGMergeSettingsEntity> Name2Setting => name2Setting;

        /// <summary>
        /// Settings by configuration name (null or "Default" for the default ones); null if not found
        /// </summary>
        public BGMergeSettingsEntity GetSettings(string name)
        {
            if (string.IsNullOrEmpty(name) || name == "Default") return mergeSettings;
            return name2Setting.TryGetValue(name, out var settings) ? settings : null;
        }

        /// <summary>
        /// Tells the database the settings were changed
        /// </summary>
        public void FireChange() => Repo?.Events.FireAnyChange();

        public override string ConfigToString()
        {
            var model = new Model {mergeSettings = mergeSettings};
            foreach (var pair in name2Setting)
            {
                model.names.Add(pair.Key);
                model.settings.Add(pair.Value);
            }

            return JsonUtility.ToJson(model);
        }

        public override void ConfigFromString(string config)
        {
            name2Setting.Clear();
            var model = string.IsNullOrEmpty(config) ? null : JsonUtility.FromJson<Model>(config);
            mergeSettings = model?.mergeSettings ?? new BGMergeSettingsEntity();
            if (model?.names == null || model.settings == null) return;
            for (var i = 0; i < model.names.Count && i < model.settings.Count; i++)
            {
                var name = model.names[i];
                if (string.IsNullOrEmpty(name) || model.settings[i] == null) continue;
                name2Setting[name] = model.settings[i];
            }
        }
    }

    /// <summary>
    /// Version control of the Save/Load add-on's saved data. The database's version is kept in the table SYS_PROPERTY:
    /// the row named "version", field "value". The settings must save that value along with the tables they include.
    /// </summary>
    public class BGSaveLoadAddonVersionHandler
    {
        public const string MetaName = "SYS_PROPERTY";
        public const string VersionRowName = "version";
        public const string ValueFieldName = "value";

        /// <summary>
        /// Reads the database version from SYS_PROPERTY
        /// </summary>
        public class VersionProvider
        {
            private readonly BGMetaEntity meta;
            private readonly BGField valueField;

            /// <summary>
            /// Why the version can not be read (null if it can)
            /// </summary>
            public readonly string Error;

            public VersionProvider(BGRepo repo)
            {
                if (repo == null)
                {
                    Error = "database is null";
                    return;
                }

                meta = repo.GetMeta(MetaName);
                if (meta == null)
                {
                    Error = "meta " + MetaName + " is not found";
                    return;
                }

                valueField = meta.GetField(ValueFieldName, false);
                if (valueField == null)
                {
                    Error = "meta " + MetaName + " has no field " + ValueFieldName;
                    return;
                }

                if (meta.GetEntity(VersionRowName) == null) Error = "meta " + MetaName + " has no row named " + VersionRowName;
            }

            /// <summary>
            /// The version as a string (null if there is an error)
            /// </summary>
            public string Version
            {
                get
                {
                    if (Error != null) return null;
                    var entity = meta.GetEntity(VersionRowName);
                    return entity == null ? null : valueField.ToString(entity.Index);
                }
            }

            /// <summary>
            /// Do the settings save and load the version (the SYS_PROPERTY table and its value field)?
            /// </summary>
            public bool AreSettingsOk(BGMergeSettingsEntity settings)
            {
                if (Error != null || settings == null) return false;
                return settings.IsMetaIncluded(meta.Id) && settings.IsFieldIncluded(valueField);
            }
        }

        /// <summary>
        /// The tables (except SYS_PROPERTY) whose saved rows are bound to the version: those the settings include
        /// </summary>
        public static List<BGMetaEntity> GetProviders(BGRepo repo, BGMergeSettingsEntity settings)
        {
            var result = new List<BGMetaEntity>();
            if (repo == null || settings == null) return result;
            repo.ForEachMeta(meta =>
            {
                if (meta.Name == MetaName || !settings.IsMetaIncluded(meta.Id)) return;
                result.Add(meta);
            });
            return result;
        }
    }
}
