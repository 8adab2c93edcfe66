using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Loads engine assets by path for asset fields. A loader type carries an AssetLoaderDescriptor,
    /// has a public parameterless constructor and keeps its settings in ConfigToString/ConfigFromString.
    /// </summary>
    public abstract class BGAssetLoaderA
    {
        /// <summary>
        /// A field that loads its values with an asset loader
        /// </summary>
        public interface WithLoaderI
        {
            BGAssetLoaderA AssetLoader { get; set; }
        }

        /// <summary>
        /// Describes a loader type. Name is its display name.
        /// </summary>
        [AttributeUsage(AttributeTargets.Class, Inherited = false)]
        public class AssetLoaderDescriptor : BGAttribute
        {
        }

        private static List<Type> loaderTypes;

        /// <summary>
        /// All loader types found in the loaded assemblies
        /// </summary>
        public static List<Type> LoaderTypes => loaderTypes ?? (loaderTypes = BGUtil.GetAllSubTypes(typeof(BGAssetLoaderA)));

        /// <summary>
        /// Display name
        /// </summary>
        public virtual string Name => BGAttribute.GetName(GetType()) ?? GetType().Name;

        /// <summary>
        /// The asset at the path (null if not found)
        /// </summary>
        public abstract T Load<T>(string path) where T : Object;

        /// <summary>
        /// All assets of the type at the path (e.g. the sprites of a texture)
        /// </summary>
        public abstract T[] LoadAll<T>(string path) where T : Object;

        public virtual string ConfigToString() => null;

        public virtual void ConfigFromString(string config)
        {
        }

        /// <summary>
        /// "type full name" or "type full name|config"
        /// </summary>
        public static string ToString(BGAssetLoaderA loader)
        {
            if (loader == null) return null;
            var config = loader.ConfigToString();
            return loader.GetType().FullName + (config == null ? "" : "|" + config);
        }

        /// <summary>
        /// Loader from the ToString form (null for null/empty)
        /// </summary>
        public static BGAssetLoaderA FromString(string value)
        {
            if (string.IsNullOrEmpty(value)) return null;
            var separator = value.IndexOf('|');
            var typeName = separator < 0 ? value : value.Substring(0, separator);
            var loader = BGUtil.Create<BGAssetLoaderA>(typeName);
            if (separator >= 0) loader.ConfigFromString(value.Substring(separator + 1));
            return loader;
        }
    }

    /// <summary>
    /// Loads assets from Resources folders (path relative to a Resources folder, without extension)
    /// </summary>
    [BGAssetLoaderA.AssetLoaderDescriptor(Name = "Resources")]
    public class BGAssetLoaderResources : BGAssetLoaderA
    {
        public override T Load<T>(string path) => string.IsNullOrEmpty(path) ? null : UnityEngine.Resources.Load<T>(path);

        public override T[] LoadAll<T>(string path) => string.IsNullOrEmpty(path) ? Array.Empty<T>() : UnityEngine.Resources.LoadAll<T>(path);
    }

    /// <summary>
    /// Loads assets from an asset bundle (AssetBundle is the bundle's name)
    /// </summary>
    [BGAssetLoaderA.AssetLoaderDescriptor(Name = "AssetBundle")]
    public class BGAssetLoaderAssetBundle : BGAssetLoaderA
    {
        /// <summary>
        /// Name of the asset bundle
        /// </summary>
        public string AssetBundle;

        public override T Load<T>(string path) => throw new BGException("Asset bundles can not be loaded here: bundle $, asset $", AssetBundle, path);

        public override T[] LoadAll<T>(string path) => throw new BGException("Asset bundles can not be loaded here: bundle $, asset $", AssetBundle, path);

        public override string ConfigToString() => AssetBundle;

        public override void ConfigFromString(string config) => AssetBundle = config;
    }
}
