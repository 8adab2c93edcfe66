// Stands in for the engine's .meta files: an asset's guid and its importer settings, read from and written to "<asset>.meta".
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace UnityEditor
{
    /// <summary>
    /// One .meta file. The reader takes the engine's own layout (a "guid: &lt;32 hex&gt;" line, an importer
    /// section with "key: value" lines at any depth, a spriteSheet/sprites list); the writer writes the
    /// same layout, holding only the keys kept here.
    /// </summary>
    internal class AssetMeta
    {
        public string Guid;
        public string Importer = "DefaultImporter";
        public bool FolderAsset;

        /// <summary>Importer keys (textureType, spriteMode, filterMode, userData, assetBundleName...), first occurrence wins.</summary>
        public readonly Dictionary<string, string> Settings = new Dictionary<string, string>();

        public readonly List<SpriteMetaData> Sprites = new List<SpriteMetaData>();

        public string Get(string key, string defaultValue = null) => Settings.TryGetValue(key, out var value) ? value : defaultValue;

        public int GetInt(string key, int defaultValue)
        {
            var value = Get(key);
            return value != null && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : defaultValue;
        }

        public void Set(string key, string value) => Settings[key] = value ?? "";

        public void Set(string key, int value) => Settings[key] = value.ToString(CultureInfo.InvariantCulture);

        /// <summary>
        /// Extensions not listed here, such as .fbx or .shader, get DefaultImporter in this stub,
        /// whereas Unity gives them ModelImporter and ShaderImporter.
        /// </summary>
        public static string ImporterFor(string assetPath, bool folder)
        {
            if (folder) return "DefaultImporter";
            switch (Path.GetExtension(assetPath).ToLowerInvariant())
            {
                case ".png":
                case ".jpg":
                case ".jpeg":
                case ".tga":
                case ".bmp":
                case ".gif":
                case ".psd":
                case ".tif":
                case ".tiff":
                case ".exr":
                case ".hdr":
                    return "TextureImporter";
                case ".txt":
                case ".json":
                case ".bytes":
                case ".xml":
                case ".csv":
                case ".html":
                case ".htm":
                case ".yaml":
                case ".fnt":
                    return "TextScriptImporter";
                case ".prefab":
                    return "PrefabImporter";
                case ".asset":
                case ".mat":
                case ".spriteatlas":
                    return "NativeFormatImporter";
                case ".ttf":
                case ".otf":
                    return "TrueTypeFontImporter";
                case ".wav":
                case ".mp3":
                case ".ogg":
                case ".aif":
                case ".aiff":
                    return "AudioImporter";
                case ".cs":
                    return "MonoImporter";
                default:
                    return "DefaultImporter";
            }
        }

        public static AssetMeta CreateNew(string assetPath, bool folder)
        {
            var meta = new AssetMeta
            {
                Guid = System.Guid.NewGuid().ToString("N"),
                FolderAsset = folder,
                Importer = ImporterFor(assetPath, folder)
            };
            // A new texture .meta gets only these four settings here, while Unity writes a much
            // longer TextureImporter section with mipmap, wrap mode, platform settings and more.
            if (meta.Importer == "TextureImporter")
            {
                meta.Set("textureType", (int) TextureImporterType.Default);
                meta.Set("spriteMode", (int) SpriteImportMode.None);
                meta.Set("filterMode", (int) UnityEngine.FilterMode.Bilinear);
                meta.Set("spritePixelsToUnits", 100);
            }
            meta.Set("userData", "");
            meta.Set("assetBundleName", "");
            meta.Set("assetBundleVariant", "");
            return meta;
        }

        // ------------------------------------------------------------------ reading

        public static AssetMeta Read(string metaFile)
        {
            var meta = new AssetMeta();
            var lines = File.ReadAllLines(metaFile);
            var inSprites = false;
            var spritesIndent = 0;
            SpriteMetaData current = null;
            var itemKeyIndent = -1;
            var itemSubKey = "";
            var importerSet = false;

            for (var lineIndex = 0; lineIndex < lines.Length; lineIndex++)
            {
                var raw = lines[lineIndex];
                if (raw.Trim().Length == 0) continue;
                var indent = raw.Length - raw.TrimStart(' ').Length;
                var text = raw.Trim();

                if (inSprites)
                {
                    var isItem = text.StartsWith("- ", StringComparison.Ordinal);
                    if (indent < spritesIndent || indent == spritesIndent && !isItem)
                    {
                        inSprites = false;
                        current = null;
                    }
                    else
                    {
                        if (isItem)
                        {
                            current = new SpriteMetaData {pivot = new UnityEngine.Vector2(0.5f, 0.5f)};
                            meta.Sprites.Add(current);
                            text = text.Substring(2).Trim();
                            indent += 2;
                            itemKeyIndent = indent;
                            itemSubKey = "";
                        }
                        if (current != null && SplitKey(text, out var itemKey, out var itemValue))
                        {
                            if (indent <= itemKeyIndent)
                            {
                                itemSubKey = itemKey;
                                ReadSpriteKey(current, itemKey, itemValue);
                            }
                            else if (itemSubKey == "rect")
                            {
                                var rect = current.rect;
                                var number = ParseFloat(itemValue);
                                if (itemKey == "x") rect.x = number;
                                else if (itemKey == "y") rect.y = number;
                                else if (itemKey == "width") rect.width = number;
                                else if (itemKey == "height") rect.height = number;
                                current.rect = rect;
                            }
                        }
                        continue;
                    }
                }

                if (!SplitKey(text, out var key, out var value)) continue;
                if (indent == 0)
                {
                    if (key == "guid") meta.Guid = value;
                    else if (key == "folderAsset") meta.FolderAsset = value == "yes";
                    else if (value.Length == 0 && !importerSet)
                    {
                        meta.Importer = key;
                        importerSet = true;
                    }
                    continue;
                }
                if (key == "sprites")
                {
                    inSprites = true;
                    spritesIndent = indent;
                    continue;
                }
                // a key whose value is the indented block below it is a section, not a setting
                if (value.Length == 0 && NextIndent(lines, lineIndex) > indent) continue;
                // Keys at every depth of the importer section go into one flat dictionary, and the
                // first occurrence wins. A later nested key with the same name is therefore
                // dropped, whereas Unity keeps each nested setting in its own place.
                if (!meta.Settings.ContainsKey(key)) meta.Settings[key] = Unquote(value);
            }
            return meta;
        }

        private static int NextIndent(string[] lines, int index)
        {
            for (var i = index + 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0) continue;
                return lines[i].Length - lines[i].TrimStart(' ').Length;
            }
            return 0;
        }

        private static void ReadSpriteKey(SpriteMetaData sprite, string key, string value)
        {
            switch (key)
            {
                case "name":
                    sprite.name = Unquote(value);
                    break;
                case "alignment":
                    sprite.alignment = (int) ParseFloat(value);
                    break;
                case "rect":
                    if (value.StartsWith("{", StringComparison.Ordinal))
                    {
                        var map = ParseInline(value);
                        sprite.rect = new UnityEngine.Rect(Pick(map, "x"), Pick(map, "y"), Pick(map, "width"), Pick(map, "height"));
                    }
                    break;
                case "pivot":
                    if (value.StartsWith("{", StringComparison.Ordinal))
                    {
                        var map = ParseInline(value);
                        sprite.pivot = new UnityEngine.Vector2(Pick(map, "x"), Pick(map, "y"));
                    }
                    break;
            }
        }

        private static float Pick(Dictionary<string, string> map, string key) => map.TryGetValue(key, out var value) ? ParseFloat(value) : 0;

        private static Dictionary<string, string> ParseInline(string value)
        {
            var result = new Dictionary<string, string>();
            foreach (var part in value.Trim('{', '}', ' ').Split(','))
            {
                if (SplitKey(part.Trim(), out var key, out var v)) result[key] = v;
            }
            return result;
        }

        private static bool SplitKey(string text, out string key, out string value)
        {
            var colon = text.IndexOf(':');
            if (colon <= 0)
            {
                key = value = null;
                return false;
            }
            key = text.Substring(0, colon).Trim();
            value = text.Substring(colon + 1).Trim();
            return true;
        }

        private static string Unquote(string value)
        {
            if (value.Length >= 2 && (value[0] == '"' && value[value.Length - 1] == '"' || value[0] == '\'' && value[value.Length - 1] == '\''))
                return value.Substring(1, value.Length - 2);
            return value;
        }

        private static float ParseFloat(string value) =>
            float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : 0;

        // ------------------------------------------------------------------ writing

        public void Write(string metaFile)
        {
            var b = new StringBuilder();
            b.Append("fileFormatVersion: 2\n");
            b.Append("guid: ").Append(Guid).Append('\n');
            if (FolderAsset) b.Append("folderAsset: yes\n");
            // The importer section is written flat, one level deep. Nested keys read from a Unity
            // file come back as top-level keys, and the names of the sections that held them are
            // lost.
            b.Append(Importer).Append(":\n");
            foreach (var pair in Settings)
            {
                b.Append("  ").Append(pair.Key).Append(": ").Append(Quote(pair.Value)).Append('\n');
            }
            if (Importer == "TextureImporter")
            {
                b.Append("  spriteSheet:\n");
                b.Append("    sprites:");
                b.Append(Sprites.Count == 0 ? " []\n" : "\n");
                foreach (var sprite in Sprites)
                {
                    // Each sprite gets only name, rect, alignment and pivot, whereas Unity's
                    // sprite entries also carry fields such as border, outline and spriteID.
                    b.Append("    - name: ").Append(Quote(sprite.name)).Append('\n');
                    b.Append("      rect:\n");
                    b.Append("        x: ").Append(Num(sprite.rect.x)).Append('\n');
                    b.Append("        y: ").Append(Num(sprite.rect.y)).Append('\n');
                    b.Append("        width: ").Append(Num(sprite.rect.width)).Append('\n');
                    b.Append("        height: ").Append(Num(sprite.rect.height)).Append('\n');
                    b.Append("      alignment: ").Append(sprite.alignment.ToString(CultureInfo.InvariantCulture)).Append('\n');
                    b.Append("      pivot: {x: ").Append(Num(sprite.pivot.x)).Append(", y: ").Append(Num(sprite.pivot.y)).Append("}\n");
                }
            }
            File.WriteAllText(metaFile, b.ToString());
        }

        private static string Num(float value) => value.ToString("R", CultureInfo.InvariantCulture);

        private static string Quote(string value)
        {
            value ??= "";
            if (value.IndexOfAny(new[] {':', '#', '{', '}', '[', ']', '\'', '"', '\n'}) < 0 && value.Trim() == value) return value;
            return "'" + value.Replace("'", "''").Replace("\n", " ") + "'";
        }
    }
}
