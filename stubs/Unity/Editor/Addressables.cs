// Stands in for UnityEditor.AddressableAssets(.Settings): addressable entries of the project, kept in Assets/AddressableAssetsData/entries.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEditor.AddressableAssets.Settings;

namespace UnityEditor.AddressableAssets
{
    /// <summary>
    /// The settings live in one file, Assets/AddressableAssetsData/entries.json: a JSON array of
    /// {"guid": asset guid, "address": text, "group": group name, "labels": [text...]}. The settings
    /// object is read again when the file changes, and raises OnModification then.
    /// </summary>
    public static class AddressableAssetSettingsDefaultObject
    {
        internal const string SettingsPath = "Assets/AddressableAssetsData/entries.json";

        private static AddressableAssetSettings settings;
        private static string loadedFrom;
        private static DateTime loadedStamp;

        public static AddressableAssetSettings Settings => GetSettings(false);

        /// <summary>The project's settings; null when the file is missing, unless create is true (then an empty file is written).</summary>
        public static AddressableAssetSettings GetSettings(bool create)
        {
            var file = AssetDatabase.Absolute(SettingsPath);
            if (!File.Exists(file))
            {
                if (!create) return null;
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // An empty array means there are no groups, so DefaultGroup stays null until
                // entries.json names an entry. The Addressables package differs: its newly created
                // settings already hold a Default Local Group.
                File.WriteAllText(file, "[]");
                AssetDatabase.ImportAsset(SettingsPath);
            }
            var stamp = File.GetLastWriteTimeUtc(file);
            if (settings != null && loadedFrom == file && loadedStamp == stamp) return settings;
            var reloaded = settings != null && loadedFrom == file;
            settings ??= new AddressableAssetSettings();
            settings.Read(File.ReadAllText(file));
            loadedFrom = file;
            loadedStamp = stamp;
            if (reloaded) settings.Raise(AddressableAssetSettings.ModificationEvent.BatchModification, null);
            return settings;
        }
    }
}

namespace UnityEditor.AddressableAssets.Settings
{
    public class AddressableAssetSettings
    {
        public enum ModificationEvent
        {
            GroupAdded,
            GroupRemoved,
            GroupRenamed,
            GroupSchemaAdded,
            GroupSchemaRemoved,
            GroupSchemaModified,
            GroupTemplateAdded,
            GroupTemplateRemoved,
            GroupTemplateSchemaAdded,
            GroupTemplateSchemaRemoved,
            EntryCreated,
            EntryAdded,
            EntryMoved,
            EntryRemoved,
            LabelAdded,
            LabelRemoved,
            ProfileAdded,
            ProfileRemoved,
            ProfileModified,
            ActiveProfileSet,
            EntryModified,
            BuildSettingsChanged,
            ActiveBuildScriptChanged,
            DataBuilderAdded,
            DataBuilderRemoved,
            InitializationObjectAdded,
            InitializationObjectRemoved,
            ActivePlayModeScriptChanged,
            BatchModification,
            HostingServicesManagerModified,
            GroupMoved,
            CertificateHandlerChanged
        }

        private sealed class Record
        {
            public string guid { get; set; }
            public string address { get; set; }
            public string group { get; set; }
            public List<string> labels { get; set; }
        }

        internal const string DefaultGroupName = "Default Local Group";

        private readonly List<AddressableAssetGroup> groupList = new List<AddressableAssetGroup>();

        public event Action<AddressableAssetSettings, ModificationEvent, object> OnModification;

        public List<AddressableAssetGroup> groups => groupList;

        public AddressableAssetGroup DefaultGroup => groupList.FirstOrDefault(g => g.Name == DefaultGroupName) ?? groupList.FirstOrDefault();

        internal void Raise(ModificationEvent e, object eventData) => OnModification?.Invoke(this, e, eventData);

        internal void Read(string json)
        {
            var records = JsonSerializer.Deserialize<List<Record>>(json) ?? new List<Record>();
            groupList.Clear();
            foreach (var record in records)
            {
                if (string.IsNullOrEmpty(record.guid)) continue;
                var groupName = string.IsNullOrEmpty(record.group) ? DefaultGroupName : record.group;
                var group = groupList.FirstOrDefault(g => g.Name == groupName);
                if (group == null)
                {
                    group = new AddressableAssetGroup(groupName, this);
                    groupList.Add(group);
                }
                var entry = new AddressableAssetEntry(AssetDatabase.NormalizeGuid(record.guid), record.address ?? "", group, false);
                if (record.labels != null) foreach (var label in record.labels) entry.labels.Add(label);
                group.EntryList.Add(entry);
            }
        }

        /// <summary>The entry of an asset guid, in any group; null when the asset is not addressable.</summary>
        public AddressableAssetEntry FindAssetEntry(string guid)
        {
            if (string.IsNullOrEmpty(guid)) return null;
            guid = AssetDatabase.NormalizeGuid(guid);
            foreach (var group in groupList)
            {
                var entry = group.EntryList.FirstOrDefault(e => e.guid == guid);
                if (entry != null) return entry;
            }
            return null;
        }

        /// <summary>
        /// All entries: those of the groups and, for a folder entry, one entry a file under it (address
        /// "folderAddress/relative path"); with includeSubObjects, one more a sub-asset ("address[name]").
        /// </summary>
        public void GetAllAssets(List<AddressableAssetEntry> assets, bool includeSubObjects,
            Func<AddressableAssetGroup, bool> groupFilter = null, Func<AddressableAssetEntry, bool> entryFilter = null)
        {
            foreach (var group in groupList)
            {
                if (groupFilter != null && !groupFilter(group)) continue;
                foreach (var entry in group.EntryList)
                {
                    foreach (var gathered in entry.Gather(includeSubObjects))
                    {
                        if (entryFilter == null || entryFilter(gathered)) assets.Add(gathered);
                    }
                }
            }
        }
    }

    public class AddressableAssetGroup
    {
        internal readonly List<AddressableAssetEntry> EntryList = new List<AddressableAssetEntry>();

        internal AddressableAssetGroup(string name, AddressableAssetSettings settings)
        {
            Name = name;
            Settings = settings;
        }

        public string Name { get; }

        public AddressableAssetSettings Settings { get; }

        public ICollection<AddressableAssetEntry> entries => EntryList;
    }

    public class AddressableAssetEntry
    {
        internal AddressableAssetEntry(string guid, string address, AddressableAssetGroup group, bool isSubAsset)
        {
            this.guid = guid;
            this.address = address;
            parentGroup = group;
            IsSubAsset = isSubAsset;
        }

        public string guid { get; }

        /// <summary>
        /// This is a plain setter. The new address is not written to entries.json and
        /// OnModification is not raised, unlike the package, whose setter marks the entry changed
        /// and notifies the settings.
        /// </summary>
        public string address { get; set; }

        public HashSet<string> labels { get; } = new HashSet<string>();

        public AddressableAssetGroup parentGroup { get; }

        public bool IsSubAsset { get; }

        public string AssetPath => AssetDatabase.GUIDToAssetPath(guid);

        public UnityEngine.Object MainAsset => AssetDatabase.LoadMainAssetAtPath(AssetPath);

        internal IEnumerable<AddressableAssetEntry> Gather(bool includeSubObjects)
        {
            var path = AssetPath;
            if (string.IsNullOrEmpty(path)) yield break;
            if (!AssetDatabase.IsValidFolder(path))
            {
                yield return this;
                if (!includeSubObjects) yield break;
                foreach (var sub in AssetDatabase.LoadAllAssetRepresentationsAtPath(path))
                {
                    yield return new AddressableAssetEntry(guid, address + "[" + sub.name + "]", parentGroup, true);
                }
                yield break;
            }
            foreach (var childGuid in AssetDatabase.FindAssets("", new[] {path}))
            {
                var childPath = AssetDatabase.GUIDToAssetPath(childGuid);
                if (AssetDatabase.IsValidFolder(childPath)) continue;
                var child = new AddressableAssetEntry(childGuid, address + childPath.Substring(path.Length), parentGroup, false);
                foreach (var gathered in child.Gather(includeSubObjects)) yield return gathered;
            }
        }
    }
}
