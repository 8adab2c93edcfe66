using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Field referencing ScriptableObject assets, optionally only of ScriptableObjectType (and its subclasses if
    /// AllowSubclasses). An asset of another type reads as null.
    /// </summary>
    [BGField.FieldDescriptor(Name = "unityScriptableObject", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnityScriptableObject")]
    public class BGFieldUnityScriptableObject : BGFieldUnityAssetA<ScriptableObject>
    {
        private Type scriptableObjectType;
        private bool allowSubclasses;

        /// <summary>
        /// Type constraint of the values (null: any ScriptableObject)
        /// </summary>
        public Type ScriptableObjectType
        {
            get => scriptableObjectType;
            set
            {
                if (value != null && !typeof(ScriptableObject).IsAssignableFrom(value))
                    throw new BGException("Type $ of field $ is not a ScriptableObject", value.FullName, FullName);
                BGFieldUnityAssetsUtil.SetSetting(this, ref scriptableObjectType, value);
            }
        }

        /// <summary>
        /// May values be of subclasses of ScriptableObjectType?
        /// </summary>
        public bool AllowSubclasses
        {
            get => allowSubclasses;
            set => BGFieldUnityAssetsUtil.SetSetting(this, ref allowSubclasses, value);
        }

        public BGFieldUnityScriptableObject(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnityScriptableObject(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override ScriptableObject StoredToValue(string stored)
        {
            var asset = base.StoredToValue(stored);
            return asset == null || BGFieldUnityAssetsUtil.Fits(asset, scriptableObjectType, allowSubclasses) ? asset : null;
        }

        /// <summary>
        /// loader + "\n" + type (assembly qualified name) + "\n" + subclasses flag (1/0)
        /// </summary>
        public override string ConfigToString() =>
            base.ConfigToString() + "\n" + (scriptableObjectType == null ? "" : scriptableObjectType.AssemblyQualifiedName) + "\n" + (allowSubclasses ? "1" : "0");

        public override void ConfigFromString(string config)
        {
            if (string.IsNullOrEmpty(config)) return;
            var parts = config.Split('\n');
            base.ConfigFromString(parts[0]);
            if (parts.Length > 1) scriptableObjectType = string.IsNullOrEmpty(parts[1]) ? null : BGUtil.GetType(parts[1]);
            if (parts.Length > 2) allowSubclasses = parts[2] == "1";
        }
    }

    internal static class BGFieldUnityAssetsUtil
    {
        /// <summary>
        /// Does the asset fit the type constraint (null: any type)?
        /// </summary>
        internal static bool Fits(Object asset, Type constraint, bool allowSubclasses)
        {
            if (asset == null || constraint == null) return true;
            var type = asset.GetType();
            return type == constraint || allowSubclasses && constraint.IsAssignableFrom(type);
        }

        /// <summary>
        /// Assigns a setting of the field and fires the structure change event if it differs.
        /// </summary>
        internal static void SetSetting<T>(BGField field, ref T setting, T value)
        {
            if (EqualityComparer<T>.Default.Equals(setting, value)) return;
            setting = value;
            field.Repo.Events.FireStructureChange(field);
        }
    }

    /// <summary>
    /// Field referencing a list of assets: stores the asset paths of a row and loads them with its AssetLoader
    /// (Resources by default). AssetType (optional) constrains the assets' type (subclasses if AllowSubclasses);
    /// a path that can not be loaded (or an asset of another type) gives a null item.
    /// Settings: the loader, the asset type and the subclasses flag.
    /// </summary>
    [BGField.FieldDescriptor(Name = "unityObjectList", Folder = "Unity", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerUnityObjectList")]
    public class BGFieldUnityObjectList : BGFieldCachedA<List<Object>, List<string>>, BGAssetLoaderA.WithLoaderI
    {
        private BGAssetLoaderA assetLoader = new BGAssetLoaderResources();
        private Type assetType;
        private bool allowSubclasses;

        public BGAssetLoaderA AssetLoader
        {
            get => assetLoader;
            set => assetLoader = value ?? new BGAssetLoaderResources();
        }

        /// <summary>
        /// Type of the assets (null: any)
        /// </summary>
        public Type AssetType
        {
            get => assetType;
            set
            {
                if (value != null && !typeof(Object).IsAssignableFrom(value))
                    throw new BGException("Type $ of field $ does not derive from UnityEngine.Object", value.FullName, FullName);
                BGFieldUnityAssetsUtil.SetSetting(this, ref assetType, value);
            }
        }

        /// <summary>
        /// May assets be of subclasses of AssetType?
        /// </summary>
        public bool AllowSubclasses
        {
            get => allowSubclasses;
            set => BGFieldUnityAssetsUtil.SetSetting(this, ref allowSubclasses, value);
        }

        public BGFieldUnityObjectList(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldUnityObjectList(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        protected override List<Object> StoredToValue(List<string> stored)
        {
            if (stored == null) return null;
            var result = new List<Object>(stored.Count);
            foreach (var path in stored)
            {
                var asset = string.IsNullOrEmpty(path) ? null : assetLoader.Load<Object>(path);
                result.Add(BGFieldUnityAssetsUtil.Fits(asset, assetType, allowSubclasses) ? asset : null);
            }

            return result;
        }

        /// <summary>
        /// Only null or an empty list can be set as a value; set paths with SetStoredValue
        /// </summary>
        protected override List<string> ValueToStored(List<Object> value)
        {
            if (value == null) return null;
            if (value.Count == 0) return new List<string>();
            throw new BGException("Can not set assets to field $: set the asset paths instead", FullName);
        }

        protected override List<string> NewRowStoredValue() => null;

        protected override bool StoredValuesAreEqual(List<string> value1, List<string> value2)
        {
            if (value1 == null || value2 == null) return (value1 == null || value1.Count == 0) && (value2 == null || value2.Count == 0);
            if (value1.Count != value2.Count) return false;
            for (var i = 0; i < value1.Count; i++)
                if (!BGUtil.AreEqual(value1[i], value2[i]))
                    return false;
            return true;
        }

        protected override List<string> CloneStoredValue(List<string> value) => value == null ? null : new List<string>(value);

        public override string ValueToString(List<Object> value) => value == null ? null : BGFieldCodec.JoinList(value.ConvertAll(o => o == null ? "" : o.name));

        public override List<Object> ValueFromString(string value) => StoredToValue(PathsFromString(value));

        /// <summary>
        /// The stored paths joined by BGFieldCodec.JoinList
        /// </summary>
        public override string ToString(int entityIndex)
        {
            var stored = GetStoredValue(entityIndex);
            return stored == null ? null : BGFieldCodec.JoinList(stored);
        }

        public override void FromString(int entityIndex, string value) => SetStoredValue(entityIndex, PathsFromString(value));

        private static List<string> PathsFromString(string value)
        {
            if (value == null) return null;
            return value.Length == 0 ? new List<string>() : BGFieldCodec.SplitList(value);
        }

        protected override void WriteStored(BGBinaryWriter writer, List<string> value) => writer.AddArray(value, writer.AddString);

        protected override List<string> ReadStored(BGBinaryReader reader) => reader.ReadArray(reader.ReadString);

        /// <summary>
        /// loader + "\n" + asset type (assembly qualified name) + "\n" + subclasses flag (1/0)
        /// </summary>
        public override string ConfigToString() =>
            BGAssetLoaderA.ToString(assetLoader) + "\n" + (assetType == null ? "" : assetType.AssemblyQualifiedName) + "\n" + (allowSubclasses ? "1" : "0");

        public override void ConfigFromString(string config)
        {
            if (string.IsNullOrEmpty(config)) return;
            var parts = config.Split('\n');
            AssetLoader = BGAssetLoaderA.FromString(parts[0]);
            if (parts.Length > 1) assetType = string.IsNullOrEmpty(parts[1]) ? null : BGUtil.GetType(parts[1]);
            if (parts.Length > 2) allowSubclasses = parts[2] == "1";
        }

        public override byte[] ConfigToBytes() => Encoding.UTF8.GetBytes(ConfigToString());

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null) return;
            ConfigFromString(Encoding.UTF8.GetString(config.Array, config.Offset, config.Count));
        }
    }
}
