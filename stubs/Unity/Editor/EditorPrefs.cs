// Stands in for UnityEditor.EditorPrefs: editor preferences kept in <project>/Library/EditorPrefs.json (read on first use, written on each change).
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEditor
{
    /// <summary>
    /// The file is a JSON object: key -> {"type": "int"|"float"|"string"|"bool", "value": text}. A value
    /// read with another type than it was written with reads as the default, as in the engine.
    /// </summary>
    public static class EditorPrefs
    {
        private sealed class Entry
        {
            public string type { get; set; }
            public string value { get; set; }
        }

        private static Dictionary<string, Entry> values;
        private static string loadedFrom;

        /// <summary>
        /// Each project gets its own set of preferences, read from a file in its Library folder,
        /// and the set is loaded again when the project root changes. Unity keeps EditorPrefs per
        /// user on the machine instead, in the Windows registry or a macOS plist, and every project
        /// shares them.
        /// </summary>
        private static string FilePath => Path.Combine(AssetDatabase.ProjectRoot, "Library", "EditorPrefs.json");

        private static Dictionary<string, Entry> Values
        {
            get
            {
                var file = FilePath;
                if (values != null && loadedFrom == file) return values;
                loadedFrom = file;
                values = null;
                if (File.Exists(file))
                {
                    try
                    {
                        values = JsonSerializer.Deserialize<Dictionary<string, Entry>>(File.ReadAllText(file));
                    }
                    catch (JsonException)
                    {
                        values = null;
                    }
                }
                values ??= new Dictionary<string, Entry>();
                return values;
            }
        }

        private static void Save()
        {
            var file = FilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, JsonSerializer.Serialize(values, new JsonSerializerOptions {WriteIndented = true}));
        }

        private static string Get(string key, string type) =>
            key != null && Values.TryGetValue(key, out var entry) && entry != null && entry.type == type ? entry.value : null;

        private static void Set(string key, string type, string value)
        {
            lock (typeof(EditorPrefs))
            {
                Values[key] = new Entry {type = type, value = value};
                Save();
            }
        }

        public static bool HasKey(string key) => key != null && Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            lock (typeof(EditorPrefs))
            {
                if (key != null && Values.Remove(key)) Save();
            }
        }

        public static int GetInt(string key) => GetInt(key, 0);

        public static int GetInt(string key, int defaultValue) =>
            int.TryParse(Get(key, "int"), NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;

        public static void SetInt(string key, int value) => Set(key, "int", value.ToString(CultureInfo.InvariantCulture));

        public static float GetFloat(string key) => GetFloat(key, 0f);

        public static float GetFloat(string key, float defaultValue) =>
            float.TryParse(Get(key, "float"), NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;

        public static void SetFloat(string key, float value) => Set(key, "float", value.ToString("R", CultureInfo.InvariantCulture));

        public static string GetString(string key) => GetString(key, "");

        public static string GetString(string key, string defaultValue) => Get(key, "string") ?? defaultValue;

        public static void SetString(string key, string value) => Set(key, "string", value ?? "");

        public static bool GetBool(string key) => GetBool(key, false);

        public static bool GetBool(string key, bool defaultValue)
        {
            var value = Get(key, "bool");
            return value == null ? defaultValue : value == "true";
        }

        public static void SetBool(string key, bool value) => Set(key, "bool", value ? "true" : "false");
    }
}
