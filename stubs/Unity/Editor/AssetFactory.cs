// Stands in for the engine's importers: turns an asset file into its objects by extension, and writes .asset/.prefab/.spriteatlas files back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.U2D;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    /// <summary>
    /// File formats: text files (.txt .json .bytes .xml .csv .cs ...) -> TextAsset; images -> a blank
    /// Texture2D of the size in the PNG/JPEG header, plus Sprites when the importer says Sprite;
    /// .asset -> {"type": full type name, "name", "fields": {...}}; .prefab -> see PrefabUtility;
    /// .spriteatlas -> {"packables": [asset paths], "filterMode": n}; .mat/.ttf/.wav/... -> an object
    /// of that kind named after the file; .unity -> SceneAsset; folders and the rest -> DefaultAsset.
    /// </summary>
    internal static class AssetFactory
    {
        private static readonly HashSet<string> TextExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt", ".md", ".cs", ".uss", ".uxml"
        };

        private static readonly HashSet<string> ImageExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".png", ".jpg", ".jpeg", ".tga", ".bmp", ".gif", ".psd", ".tif", ".tiff", ".exr", ".hdr"
        };

        private static readonly HashSet<string> AudioExtensions = new HashSet<string>(StringComparer.OrdinalIgnoreCase)
        {
            ".wav", ".mp3", ".ogg", ".aif", ".aiff"
        };

        internal static bool IsImage(string path) => ImageExtensions.Contains(Path.GetExtension(path));

        public static void Create(string path, string abs, bool isDir, AssetMeta meta, out Object main, List<Object> representations, List<Object> all)
        {
            var name = isDir ? Path.GetFileName(path) : Path.GetFileNameWithoutExtension(path);
            var extension = isDir ? "" : Path.GetExtension(path).ToLowerInvariant();
            if (isDir)
            {
                main = new DefaultAsset {name = name};
                return;
            }
            if (TextExtensions.Contains(extension))
            {
                // Unity imports .cs files as MonoScript, a subclass of TextAsset, but this stub
                // gives a plain TextAsset for .cs as for every other extension in the text set.
                main = new TextAsset(File.ReadAllBytes(abs)) {name = name};
                return;
            }
            if (ImageExtensions.Contains(extension))
            {
                main = CreateTexture(path, abs, name, meta, representations);
                return;
            }
            if (AudioExtensions.Contains(extension))
            {
                // The clip is empty here, with no samples, length or channels read from the file,
                // whereas Unity decodes the audio data on import.
                main = new AudioClip {name = name};
                return;
            }
            switch (extension)
            {
                // Unity stores .asset, .prefab and .spriteatlas files as serialized YAML text,
                // while this stub reads and writes JSON, so files in the two formats are not
                // interchangeable.
                case ".asset":
                    main = ReadAsset(File.ReadAllText(abs), name);
                    return;
                case ".prefab":
                    main = PrefabUtility.ReadPrefab(File.ReadAllText(abs), all);
                    if (main != null) main.name = name;
                    return;
                case ".spriteatlas":
                    main = ReadAtlas(File.ReadAllText(abs), name);
                    return;
                case ".mat":
                    // The .mat file's contents are ignored here and every material gets the
                    // Standard shader with default properties, whereas Unity restores the saved
                    // shader and property values.
                    main = new Material(Shader.Find("Standard")) {name = name};
                    return;
                case ".ttf":
                case ".otf":
                case ".fontsettings":
                    // The font is built from its name alone with no glyph data from the file,
                    // whereas Unity imports the font file's contents.
                    main = new Font(name);
                    return;
                case ".shader":
                    main = new Shader {name = name};
                    return;
                case ".mesh":
                    // The mesh has no vertices or triangles here, unlike Unity, which loads the
                    // stored mesh data.
                    main = new Mesh {name = name};
                    return;
                case ".unity":
                    main = new SceneAsset {name = name};
                    return;
                default:
                    main = new DefaultAsset {name = name};
                    return;
            }
        }

        /// <summary>The types of the main object and representations of an asset known without reading it, or null (.asset, .prefab).</summary>
        internal static Type[] KnownTypes(string path, bool isDir, AssetMeta meta)
        {
            if (isDir) return new[] {typeof(DefaultAsset)};
            var extension = Path.GetExtension(path).ToLowerInvariant();
            if (TextExtensions.Contains(extension)) return new[] {typeof(TextAsset)};
            if (ImageExtensions.Contains(extension))
            {
                var sprites = meta != null && meta.Importer == "TextureImporter" && meta.GetInt("textureType", 0) == (int) TextureImporterType.Sprite;
                return sprites ? new[] {typeof(Texture2D), typeof(Sprite)} : new[] {typeof(Texture2D)};
            }
            if (AudioExtensions.Contains(extension)) return new[] {typeof(AudioClip)};
            switch (extension)
            {
                case ".asset":
                case ".prefab":
                    return null;
                case ".spriteatlas":
                    return new[] {typeof(SpriteAtlas)};
                case ".mat":
                    return new[] {typeof(Material)};
                case ".ttf":
                case ".otf":
                case ".fontsettings":
                    return new[] {typeof(Font)};
                case ".shader":
                    return new[] {typeof(Shader)};
                case ".mesh":
                    return new[] {typeof(Mesh)};
                case ".unity":
                    return new[] {typeof(SceneAsset)};
                default:
                    return new[] {typeof(DefaultAsset)};
            }
        }

        // ------------------------------------------------------------------ textures

        private static Texture2D CreateTexture(string path, string abs, string name, AssetMeta meta, List<Object> representations)
        {
            ReadImageSize(abs, out var width, out var height);
            // Only the size comes from the file; no pixel data is decoded, so the texture's pixels
            // are blank, whereas Unity imports the image's actual pixels.
            var texture = new Texture2D(width, height) {name = name};
            var importer = AssetImporter.GetAtPath(path) as TextureImporter;
            if (importer == null) return texture;
            texture.filterMode = importer.filterMode;
            if (importer.textureType != TextureImporterType.Sprite) return texture;
            var pixelsPerUnit = importer.spritePixelsPerUnit;
            if (importer.spriteImportMode == SpriteImportMode.Multiple)
            {
                foreach (var data in meta.Sprites)
                {
                    var sprite = Sprite.Create(texture, data.rect, data.pivot, pixelsPerUnit);
                    sprite.name = data.name;
                    representations.Add(sprite);
                }
            }
            else
            {
                // In Single mode the pivot is always the center here, whereas Unity takes the
                // sprite's pivot from the importer's alignment and pivot settings.
                var sprite = Sprite.Create(texture, new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f), pixelsPerUnit);
                sprite.name = name;
                representations.Add(sprite);
            }
            return texture;
        }

        /// <summary>Reads the image size from a PNG or JPEG header; other images (and unreadable headers) are 32x32.</summary>
        private static void ReadImageSize(string abs, out int width, out int height)
        {
            width = height = 32;
            var bytes = File.ReadAllBytes(abs);
            if (bytes.Length >= 24 && bytes[0] == 0x89 && bytes[1] == (byte) 'P' && bytes[2] == (byte) 'N' && bytes[3] == (byte) 'G')
            {
                width = BigEndian(bytes, 16);
                height = BigEndian(bytes, 20);
                return;
            }
            if (bytes.Length > 4 && bytes[0] == 0xFF && bytes[1] == 0xD8)
            {
                var i = 2;
                while (i + 9 < bytes.Length)
                {
                    if (bytes[i] != 0xFF)
                    {
                        i++;
                        continue;
                    }
                    var marker = bytes[i + 1];
                    var length = (bytes[i + 2] << 8) | bytes[i + 3];
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                    {
                        height = (bytes[i + 5] << 8) | bytes[i + 6];
                        width = (bytes[i + 7] << 8) | bytes[i + 8];
                        return;
                    }
                    i += 2 + length;
                }
            }
        }

        private static int BigEndian(byte[] b, int offset) => (b[offset] << 24) | (b[offset + 1] << 16) | (b[offset + 2] << 8) | b[offset + 3];

        // ------------------------------------------------------------------ .asset

        private static Object ReadAsset(string text, string name)
        {
            var root = JsonNode.Parse(text) as JsonObject;
            if (root == null) return new DefaultAsset {name = name};
            var type = AssetSerialization.FindType(root["type"]?.ToString());
            if (type == null || !typeof(Object).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogWarning("The type of asset " + name + " can not be found: " + root["type"]);
                return new DefaultAsset {name = name};
            }
            var fields = root["fields"] as JsonObject;
            Object result;
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                // fields are read before Awake/OnEnable run, as the engine does
                result = ScriptableObject.CreateInstance(type, so => AssetSerialization.ReadFields(so, fields, null));
            }
            else
            {
                result = (Object) Activator.CreateInstance(type, true);
                AssetSerialization.ReadFields(result, fields, null);
            }
            if (result != null) result.name = name;
            return result;
        }

        /// <summary>The .asset text of any object (its serialized fields).</summary>
        internal static string SerializeObject(Object asset)
        {
            var root = new JsonObject
            {
                ["type"] = asset.GetType().FullName,
                ["name"] = asset.name,
                ["fields"] = AssetSerialization.WriteFields(asset, null)
            };
            return root.ToJsonString(AssetSerialization.Indented);
        }

        /// <summary>The file text of an asset whose format is written here (.asset, .prefab, .spriteatlas), else null.</summary>
        internal static string Serialize(string path, Object main)
        {
            if (main == null) return null;
            var extension = Path.GetExtension(path).ToLowerInvariant();
            switch (extension)
            {
                case ".asset":
                    return main is DefaultAsset ? null : SerializeObject(main);
                case ".prefab":
                    return main is GameObject go ? PrefabUtility.WritePrefab(go) : null;
                case ".spriteatlas":
                    return main is SpriteAtlas atlas ? WriteAtlas(atlas) : null;
                default:
                    return null;
            }
        }

        // ------------------------------------------------------------------ .spriteatlas

        private static SpriteAtlas ReadAtlas(string text, string name)
        {
            var atlas = new SpriteAtlas {name = name};
            var root = JsonNode.Parse(text) as JsonObject;
            if (root == null) return atlas;
            if (root["filterMode"] is JsonValue filter && int.TryParse(filter.ToString(), out var mode)) atlas.FilterModeInternal = (FilterMode) mode;
            if (root["packables"] is JsonArray packables)
            {
                foreach (var node in packables)
                {
                    var packablePath = node?.ToString();
                    if (string.IsNullOrEmpty(packablePath)) continue;
                    Object packable = null;
                    if (IsImage(packablePath) && (AssetImporter.GetAtPath(packablePath) as TextureImporter)?.spriteImportMode == SpriteImportMode.Single)
                        packable = AssetDatabase.LoadAssetAtPath<Sprite>(packablePath);
                    packable ??= AssetDatabase.LoadMainAssetAtPath(packablePath);
                    if (packable == null) continue;
                    atlas.PackablesInternal.Add(packable);
                }
            }
            Pack(atlas);
            return atlas;
        }

        /// <summary>Fills the atlas' packed sprites from its packables (sprites, textures' sprites, folders' textures).</summary>
        internal static void Pack(SpriteAtlas atlas)
        {
            atlas.SpritesInternal.Clear();
            foreach (var packable in atlas.PackablesInternal)
            {
                if (packable is Sprite sprite)
                {
                    atlas.SpritesInternal.Add(sprite);
                    continue;
                }
                var path = AssetDatabase.GetAssetPath(packable);
                if (string.IsNullOrEmpty(path)) continue;
                var paths = AssetDatabase.IsValidFolder(path)
                    ? AssetDatabase.FindAssets("t:Texture2D", new[] {path}).Select(AssetDatabase.GUIDToAssetPath)
                    : new[] {path};
                foreach (var texturePath in paths)
                {
                    atlas.SpritesInternal.AddRange(AssetDatabase.LoadAllAssetRepresentationsAtPath(texturePath).OfType<Sprite>());
                }
            }
        }

        private static string WriteAtlas(SpriteAtlas atlas)
        {
            var packables = new JsonArray();
            foreach (var packable in atlas.PackablesInternal)
            {
                var path = AssetDatabase.GetAssetPath(packable);
                if (!string.IsNullOrEmpty(path)) packables.Add(path);
            }
            var root = new JsonObject {["packables"] = packables, ["filterMode"] = (int) atlas.FilterModeInternal};
            return root.ToJsonString(AssetSerialization.Indented);
        }
    }
}
