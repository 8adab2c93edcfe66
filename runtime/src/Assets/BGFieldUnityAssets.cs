using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.U2D;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// A field referencing engine assets by path
    /// </summary>
    public interface BGFieldUnityAssetI
    {
        /// <summary>
        /// Stored path of the row's asset
        /// </summary>
        string GetAssetPath(int entityIndex);

        void SetAssetPath(int entityIndex, string path);

        Type AssetType { get; }
    }

    /// <summary>
    /// Base of asset fields: stores the asset path per row and loads the asset with its AssetLoader
    /// (Resources by default). Settings: the loader (type and settings).
    /// </summary>
    public abstract class BGFieldUnityAssetA<T> : BGFieldCachedA<T, string>, BGAssetLoaderA.WithLoaderI, BGFieldUnityAssetI where T : Object
    {
        private BGAssetLoaderA assetLoader = new BGAssetLoaderResources();

        public BGAssetLoaderA AssetLoader
        {
            get => assetLoader;
            set => assetLoader = value ?? new BGAssetLoaderResources();
        }

        /// <summary>
        /// Type of the assets (settable only for fields of any asset type)
        /// </summary>
        public virtual Type AssetType
        {
            get => typeof(T);
            set => throw new BGException("Asset type of field $ can not be changed", FullName);
        }

        protected BGFieldUnityAssetA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldUnityAssetA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public string GetAssetPath(int entityIndex) => GetStoredValue(entityIndex);

        public void SetAssetPath(int entityIndex, string path) => SetStoredValue(entityIndex, path);

        protected override T StoredToValue(string stored) => string.IsNullOrEmpty(stored) ? null : assetLoader.Load<T>(stored);

        /// <summary>
        /// Only null can be set as a value; set paths with SetStoredValue/SetAssetPath
        /// </summary>
        protected override string ValueToStored(T value)
        {
            if (value == null) return null;
            throw new BGException("Can not set asset $ to field $: set the asset path instead", value.name, FullName);
        }

        protected override string NewRowStoredValue() => null;

        public override string ValueToString(T value) => value == null ? null : value.name;

        public override T ValueFromString(string value) => StoredToValue(value);

        public override string ToString(int entityIndex) => GetStoredValue(entityIndex);

        public override void FromString(int entityIndex, string value) => SetStoredValue(entityIndex, string.IsNullOrEmpty(value) ? null : value);

        protected override void WriteStored(BGBinaryWriter writer, string value) => writer.AddString(value);

        protected override string ReadStored(BGBinaryReader reader) => reader.ReadString();

        public override string ConfigToString() => BGAssetLoaderA.ToString(assetLoader);

        public override void ConfigFromString(string config) => AssetLoader = BGAssetLoaderA.FromString(config);

        public override byte[] ConfigToBytes()
        {
            var config = ConfigToString();
            return config == null ? null : global::System.Text.Encoding.UTF8.GetBytes(config);
        }

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null) return;
            ConfigFromString(global::System.Text.Encoding.UTF8.GetString(config.Array, config.Offset, config.Count));
        }
    }

    /// <summary>
    /// Base of fields referencing all assets of a type at a path (e.g. the sprites of a texture)
    /// </summary>
    public abstract class BGFieldUnityAssetArrayA<T> : BGFieldCachedA<T[], string>, BGAssetLoaderA.WithLoaderI, BGFieldUnityAssetI where T : Object
    {
        private BGAssetLoaderA assetLoader = new BGAssetLoaderResources();

        public BGAssetLoaderA AssetLoader
        {
            get => assetLoader;
            set => assetLoader = value ?? new BGAssetLoaderResources();
        }

        public Type AssetType => typeof(T);

        protected BGFieldUnityAssetArrayA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldUnityAssetArrayA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public string GetAssetPath(int entityIndex) => GetStoredValue(entityIndex);

        public void SetAssetPath(int entityIndex, string path) => SetStoredValue(entityIndex, path);

        protected override T[] StoredToValue(string stored) => string.IsNullOrEmpty(stored) ? null : assetLoader.LoadAll<T>(stored);

        protected override string ValueToStored(T[] value)
        {
            if (value == null) return null;
            throw new BGException("Can not set assets to field $: set the asset path instead", FullName);
        }

        protected override string NewRowStoredValue() => null;

        public override string ValueToString(T[] value) => value == null ? null : string.Join(",", Array.ConvertAll(value, v => v == null ? "" : v.name));

        public override T[] ValueFromString(string value) => StoredToValue(value);

        public override string ToString(int entityIndex) => GetStoredValue(entityIndex);

        public override void FromString(int entityIndex, string value) => SetStoredValue(entityIndex, string.IsNullOrEmpty(value) ? null : value);

        protected override void WriteStored(BGBinaryWriter writer, string value) => writer.AddString(value);

        protected override string ReadStored(BGBinaryReader reader) => reader.ReadString();

        public override string ConfigToString() => BGAssetLoaderA.ToString(assetLoader);

        public override void ConfigFromString(string config) => AssetLoader = BGAssetLoaderA.FromString(config);

        public override byte[] ConfigToBytes()
        {
            var config = ConfigToString();
            return config == null ? null : global::System.Text.Encoding.UTF8.GetBytes(config);
        }

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null) return;
            ConfigFromString(global::System.Text.Encoding.UTF8.GetString(config.Array, config.Offset, config.Count));
        }
    }

    /// <summary>
    /// Field referencing Font assets
    /// </summary>
    [BGField.FieldDescriptor(Name = "unityFont", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnityFont")]
    public class BGFieldUnityFont : BGFieldUnityAssetA<Font>
    {
        public BGFieldUnityFont(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnityFont(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }

    /// <summary>
    /// Field referencing Material assets
    /// </summary>
    [BGField.FieldDescriptor(Name = "unityMaterial", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnityMaterial")]
    public class BGFieldUnityMaterial : BGFieldUnityAssetA<Material>
    {
        public BGFieldUnityMaterial(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnityMaterial(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }

    /// <summary>
    /// Field referencing GameObject assets
    /// </summary>
    [BGField.FieldDescriptor(Name = "unityPrefab", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnityPrefab")]
    public class BGFieldUnityPrefab : BGFieldUnityAssetA<GameObject>
    {
        public BGFieldUnityPrefab(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnityPrefab(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }

    /// <summary>
    /// Field referencing Sprite assets
    /// </summary>
    [BGField.FieldDescriptor(Name = "unitySprite", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnitySprite")]
    public class BGFieldUnitySprite : BGFieldUnityAssetA<Sprite>
    {
        /// <summary>
        /// Where a stored sprite lives. The numbers are the indexes of the editor's sprite editors
        /// (single file, sprite sheet, sprite atlas); the other names are the editor's names for the same places.
        /// </summary>
        public enum LocationEnum
        {
            /// <summary>The sprite is the main asset at the path (stored as "path")</summary>
            File = 0,

            /// <summary>The sprite is a sub-asset of the texture (sprite sheet) at the path (stored as "path|spriteName")</summary>
            Asset = 1,

            /// <summary>The sprite is packed into the SpriteAtlas at the path (stored as "path||spriteName")</summary>
            Atlas = 2,

            MainAsset = File,
            Direct = File,
            Child = Asset,
            FileAndName = Asset,
            AtlasAndName = Atlas
        }

        /// <summary>
        /// Sprite locations a field accepts (None: any). The editor lists the values in order and maps
        /// option i (from 1) to bit i-1, so every value but None is one bit.
        /// </summary>
        [Flags]
        public enum LocationConstraintEnum
        {
            None = 0,

            /// <summary>A single sprite file (LocationEnum.File)</summary>
            File = 1,

            /// <summary>A sprite of a sprite sheet (LocationEnum.Asset)</summary>
            Folder = 2,

            /// <summary>A sprite of a SpriteAtlas (LocationEnum.Atlas)</summary>
            Atlas = 4
        }

        /// <summary>
        /// The parse of a stored value: "path" (main asset), "path|spriteName" (a sprite of the texture at path)
        /// or "path||spriteName" (a sprite of the SpriteAtlas at path). '|' can not be a part of an asset path.
        /// </summary>
        public class SpriteLocation
        {
            public const char Separator = '|';

            public LocationEnum Location { get; }

            /// <summary>Path (for the field's loader) of the file or atlas</summary>
            public string AssetPath { get; }

            /// <summary>Sprite name inside the file or atlas (null for the main asset)</summary>
            public string SubAssetPath { get; }

            /// <summary>The stored value</summary>
            public string FullPath
            {
                get
                {
                    switch (Location)
                    {
                        case LocationEnum.Asset: return AssetPath + Separator + SubAssetPath;
                        case LocationEnum.Atlas: return AssetPath + Separator + Separator + SubAssetPath;
                        default: return AssetPath;
                    }
                }
            }

            public SpriteLocation(string storedPath)
            {
                var index = storedPath == null ? -1 : storedPath.IndexOf(Separator);
                if (index < 0)
                {
                    Location = LocationEnum.File;
                    AssetPath = storedPath;
                    return;
                }

                AssetPath = storedPath.Substring(0, index);
                var atlas = index + 1 < storedPath.Length && storedPath[index + 1] == Separator;
                Location = atlas ? LocationEnum.Atlas : LocationEnum.Asset;
                SubAssetPath = storedPath.Substring(index + (atlas ? 2 : 1));
            }

            public SpriteLocation(LocationEnum location, string assetPath, string subAssetPath)
            {
                Location = location;
                AssetPath = assetPath;
                SubAssetPath = location == LocationEnum.File ? null : subAssetPath;
            }

            public override string ToString() => FullPath;
        }

        /// <summary>
        /// Sprite locations this field accepts (kept in the field's settings)
        /// </summary>
        public LocationConstraintEnum LocationConstraint { get; set; }

        public BGFieldUnitySprite(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnitySprite(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Loads the sprite the stored location names: the main asset, the sprite of the texture with that name,
        /// or the atlas's sprite with that name
        /// </summary>
        protected override Sprite StoredToValue(string stored)
        {
            if (string.IsNullOrEmpty(stored)) return null;
            var location = new SpriteLocation(stored);
            switch (location.Location)
            {
                case LocationEnum.Asset:
                    var sprites = AssetLoader.LoadAll<Sprite>(location.AssetPath);
                    return sprites == null ? null : Array.Find(sprites, sprite => sprite != null && sprite.name == location.SubAssetPath);
                case LocationEnum.Atlas:
                    var atlas = AssetLoader.Load<SpriteAtlas>(location.AssetPath);
                    return atlas == null || string.IsNullOrEmpty(location.SubAssetPath) ? null : atlas.GetSprite(location.SubAssetPath);
                default:
                    return AssetLoader.Load<Sprite>(location.AssetPath);
            }
        }

        /// <summary>
        /// "loader" + "\n" + location constraint (a number)
        /// </summary>
        public override string ConfigToString() => base.ConfigToString() + "\n" + ((int) LocationConstraint).ToString(CultureInfo.InvariantCulture);

        public override void ConfigFromString(string config)
        {
            var parts = (config ?? "").Split('\n');
            base.ConfigFromString(parts[0]);
            LocationConstraint = parts.Length > 1 && int.TryParse(parts[1], NumberStyles.Integer, CultureInfo.InvariantCulture, out var constraint)
                ? (LocationConstraintEnum) constraint
                : LocationConstraintEnum.None;
        }
    }

    /// <summary>
    /// Field referencing Texture assets
    /// </summary>
    [BGField.FieldDescriptor(Name = "unityTexture", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnityTexture")]
    public class BGFieldUnityTexture : BGFieldUnityAssetA<Texture>
    {
        public BGFieldUnityTexture(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnityTexture(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }

    /// <summary>
    /// Field referencing Texture2D assets
    /// </summary>
    [BGField.FieldDescriptor(Name = "unityTexture2d", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnityTexture2d")]
    public class BGFieldUnityTexture2d : BGFieldUnityAssetA<Texture2D>
    {
        public BGFieldUnityTexture2d(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnityTexture2d(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }

    /// <summary>
    /// Field referencing AudioClip assets
    /// </summary>
    [BGField.FieldDescriptor(Name = "unityAudioClip", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnityAudioClip")]
    public class BGFieldUnityAudioClip : BGFieldUnityAssetA<AudioClip>
    {
        public BGFieldUnityAudioClip(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnityAudioClip(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }

    /// <summary>
    /// Field referencing assets of any type (AssetType, subclasses allowed if AllowSubclasses)
    /// </summary>
    [BGField.FieldDescriptor(Name = "unityObject", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnityObject")]
    public class BGFieldUnityObject : BGFieldUnityAssetA<Object>
    {
        private Type assetType;

        /// <summary>
        /// Type of the assets (null: any)
        /// </summary>
        public override Type AssetType
        {
            get => assetType;
            set => assetType = value;
        }

        /// <summary>
        /// May assets be of subclasses of AssetType?
        /// </summary>
        public bool AllowSubclasses { get; set; }

        /// <summary>
        /// Where a stored asset lives; PathAndName is the editor's other name for Asset
        /// </summary>
        public enum AssetLocationEnum
        {
            /// <summary>The main asset at the path (stored as "path")</summary>
            File = 0,

            /// <summary>The sub-asset with that name of the file at the path (stored as "path|name")</summary>
            Asset = 1,

            PathAndName = Asset
        }

        /// <summary>
        /// The parse of a stored value: "path" (main asset) or "path|name" (the sub-asset with that name
        /// of the file at path). '|' can not be a part of an asset path.
        /// </summary>
        public class AssetLocation
        {
            public AssetLocationEnum Location { get; }

            /// <summary>Path (for the field's loader) of the file</summary>
            public string AssetPath { get; }

            /// <summary>Sub-asset name (null for the main asset)</summary>
            public string SubAssetPath { get; }

            /// <summary>The stored value</summary>
            public string FullPath => Location == AssetLocationEnum.Asset ? AssetPath + BGFieldUnitySprite.SpriteLocation.Separator + SubAssetPath : AssetPath;

            public AssetLocation(string storedPath)
            {
                var index = storedPath == null ? -1 : storedPath.IndexOf(BGFieldUnitySprite.SpriteLocation.Separator);
                if (index < 0)
                {
                    Location = AssetLocationEnum.File;
                    AssetPath = storedPath;
                    return;
                }

                Location = AssetLocationEnum.Asset;
                AssetPath = storedPath.Substring(0, index);
                SubAssetPath = storedPath.Substring(index + 1);
            }

            public AssetLocation(AssetLocationEnum location, string assetPath, string subAssetPath)
            {
                Location = location;
                AssetPath = assetPath;
                SubAssetPath = location == AssetLocationEnum.File ? null : subAssetPath;
            }

            public override string ToString() => FullPath;
        }

        public BGFieldUnityObject(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnityObject(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        /// <summary>
        /// Loads the main asset, or for "path|name" the first asset with that name among all assets at the path
        /// </summary>
        protected override Object StoredToValue(string stored)
        {
            if (string.IsNullOrEmpty(stored)) return null;
            var location = new AssetLocation(stored);
            Object asset;
            if (location.Location == AssetLocationEnum.Asset)
            {
                var all = AssetLoader.LoadAll<Object>(location.AssetPath);
                asset = all == null ? null : Array.Find(all, o => o != null && o.name == location.SubAssetPath);
            }
            else asset = AssetLoader.Load<Object>(stored);

            return asset == null || CanBeAssigned(asset) ? asset : null;
        }

        /// <summary>
        /// Does the asset fit AssetType (subclasses only with AllowSubclasses)?
        /// </summary>
        public bool CanBeAssigned(Object asset)
        {
            if (asset == null || assetType == null) return true;
            var type = asset.GetType();
            return type == assetType || AllowSubclasses && assetType.IsAssignableFrom(type);
        }

        /// <summary>
        /// "loader|asset type|subclasses"
        /// </summary>
        public override string ConfigToString() => base.ConfigToString() + "\n" + (assetType == null ? "" : assetType.AssemblyQualifiedName) + "\n" + (AllowSubclasses ? "1" : "0");

        public override void ConfigFromString(string config)
        {
            if (string.IsNullOrEmpty(config)) return;
            var parts = config.Split('\n');
            base.ConfigFromString(parts[0]);
            if (parts.Length > 1) assetType = string.IsNullOrEmpty(parts[1]) ? null : BGUtil.GetType(parts[1]);
            if (parts.Length > 2) AllowSubclasses = parts[2] == "1";
        }
    }

    /// <summary>
    /// Field referencing all sprites at a path (e.g. of a sliced texture)
    /// </summary>
    [BGField.FieldDescriptor(Name = "unitySpriteMultiple", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnitySpriteMultiple")]
    public class BGFieldUnitySpriteMultiple : BGFieldUnityAssetArrayA<Sprite>
    {
        public BGFieldUnitySpriteMultiple(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnitySpriteMultiple(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }
    }
}
