// Stands in for UnityEditor.AssetImporter, TextureImporter and their settings types: import settings kept in the asset's .meta file.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    public enum TextureImporterType
    {
        Default = 0,
        NormalMap = 1,
        GUI = 2,
        Cookie = 4,
        Lightmap = 6,
        Cursor = 7,
        Sprite = 8,
        SingleChannel = 10
    }

    public enum SpriteImportMode
    {
        None = 0,
        Single = 1,
        Multiple = 2,
        Polygon = 3
    }

    /// <summary>One sprite of a sprite sheet (TextureImporter.spritesheet).</summary>
    public class SpriteMetaData
    {
        public string name;
        public Rect rect;
        public int alignment;
        public Vector2 pivot;
    }

    /// <summary>The settings a TextureImporter (or an importer of layered images) holds.</summary>
    [Serializable]
    public class TextureImporterSettings
    {
        public TextureImporterType textureType;
        public int spriteMode;
        public FilterMode filterMode = FilterMode.Bilinear;
        public float spritePixelsPerUnit = 100;
    }

    /// <summary>Import settings of one asset; the settings live in the asset's .meta file.</summary>
    public class AssetImporter : Object
    {
        internal AssetMeta meta;

        public string assetPath { get; internal set; }

        public string userData
        {
            get => meta.Get("userData", "");
            set => meta.Set("userData", value);
        }

        public string assetBundleName
        {
            get => meta.Get("assetBundleName", "");
            set => meta.Set("assetBundleName", value);
        }

        public string assetBundleVariant
        {
            get => meta.Get("assetBundleVariant", "");
            set => meta.Set("assetBundleVariant", value);
        }

        /// <summary>The importer of the asset at a project path (null when there is no asset there).</summary>
        public static AssetImporter GetAtPath(string path)
        {
            path = AssetDatabase.Normalize(path);
            var meta = AssetDatabase.GetMeta(path);
            if (meta == null) return null;
            var importer = meta.Importer == "TextureImporter" ? new TextureImporter() : new AssetImporter();
            importer.meta = meta;
            importer.assetPath = path;
            importer.name = System.IO.Path.GetFileNameWithoutExtension(path);
            return importer;
        }

        /// <summary>Writes the settings to the .meta file and imports the asset again.</summary>
        public void SaveAndReimport()
        {
            AssetDatabase.WriteMeta(assetPath, meta);
            AssetDatabase.ImportAsset(assetPath, ImportAssetOptions.ForceUpdate);
        }
    }

    public class TextureImporter : AssetImporter
    {
        public TextureImporterType textureType
        {
            get => (TextureImporterType) meta.GetInt("textureType", 0);
            set => meta.Set("textureType", (int) value);
        }

        public SpriteImportMode spriteImportMode
        {
            get
            {
                var mode = (SpriteImportMode) meta.GetInt("spriteMode", 0);
                // a sprite texture with no mode written imports as a single sprite
                if (mode == SpriteImportMode.None && textureType == TextureImporterType.Sprite) return SpriteImportMode.Single;
                return mode;
            }
            set => meta.Set("spriteMode", (int) value);
        }

        public FilterMode filterMode
        {
            get => (FilterMode) meta.GetInt("filterMode", (int) FilterMode.Bilinear);
            set => meta.Set("filterMode", (int) value);
        }

        public float spritePixelsPerUnit
        {
            get => meta.GetInt("spritePixelsToUnits", 100);
            set => meta.Set("spritePixelsToUnits", (int) value);
        }

        public SpriteMetaData[] spritesheet
        {
            get => meta.Sprites.Select(s => new SpriteMetaData {name = s.name, rect = s.rect, alignment = s.alignment, pivot = s.pivot}).ToArray();
            set
            {
                meta.Sprites.Clear();
                if (value != null) meta.Sprites.AddRange(value.Select(s => new SpriteMetaData {name = s.name, rect = s.rect, alignment = s.alignment, pivot = s.pivot}));
            }
        }
    }
}
