using System;
using System.Collections.Generic;
using System.Linq;
using Object = UnityEngine.Object;
#if UNITY_EDITOR
using UnityEditor;
using UnityEditor.AddressableAssets;
using UnityEditor.AddressableAssets.Settings;
#endif

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Loads addressable assets by address. Loading itself is done by LoaderDelegate (in the editor: the
    /// project's addressables settings and AssetDatabase).
    /// </summary>
    [BGAssetLoaderA.AssetLoaderDescriptor(Name = "Addressables", ManagerType = "BansheeGz.BGDatabase.Editor.BGAssetLoaderManagerAddressables")]
    public class BGAssetLoaderAddressables : BGAssetLoaderA
    {
        /// <summary>
        /// Loads addressable assets (key: an address, or an asset guid for the by-guid loader)
        /// </summary>
        public interface LoaderDelegateI
        {
            T Load<T>(string key) where T : Object;
            T[] LoadAll<T>(string key) where T : Object;
        }

        private static LoaderDelegateI loaderDelegate;
        private static bool defaultDelegateCreated;

        /// <summary>
        /// The loading delegate (null if addressables are not available)
        /// </summary>
        public static LoaderDelegateI LoaderDelegate
        {
            get
            {
                if (loaderDelegate != null || defaultDelegateCreated) return loaderDelegate;
                defaultDelegateCreated = true;
#if UNITY_EDITOR
                loaderDelegate = new BGAddressablesEditorLoader();
#endif
                return loaderDelegate;
            }
            set => loaderDelegate = value;
        }

        public override T Load<T>(string path)
        {
            if (string.IsNullOrEmpty(path)) return null;
            return RequireDelegate(path).Load<T>(path);
        }

        public override T[] LoadAll<T>(string path)
        {
            if (string.IsNullOrEmpty(path)) return Array.Empty<T>();
            return RequireDelegate(path).LoadAll<T>(path) ?? Array.Empty<T>();
        }

        private LoaderDelegateI RequireDelegate(string path)
        {
            var result = LoaderDelegate;
            if (result == null) throw new BGException("Can not load addressable asset $: addressables loader is not available", path);
            return result;
        }
    }

    /// <summary>
    /// Loads addressable assets by the asset's guid
    /// </summary>
    [BGAssetLoaderA.AssetLoaderDescriptor(Name = "AddressablesByGuid", ManagerType = "BansheeGz.BGDatabase.Editor.BGAssetLoaderManagerAddressables")]
    public class BGAssetLoaderAddressablesByGuid : BGAssetLoaderAddressables
    {
    }

#if UNITY_EDITOR
    /// <summary>
    /// Addressables loading in the editor: the key (address, sub-asset address "address[name]", or asset guid) is
    /// found in the project's addressables settings and the asset is loaded with AssetDatabase.
    /// </summary>
    internal class BGAddressablesEditorLoader : BGAssetLoaderAddressables.LoaderDelegateI
    {
        public T Load<T>(string key) where T : Object
        {
            var entry = Find(key);
            if (entry == null) return null;
            var assetPath = entry.AssetPath;
            if (string.IsNullOrEmpty(assetPath)) return null;
            var subName = SubAssetName(entry);
            if (subName == null) return AssetDatabase.LoadAssetAtPath<T>(assetPath);
            return AssetDatabase.LoadAllAssetsAtPath(assetPath).OfType<T>().FirstOrDefault(o => o.name == subName);
        }

        public T[] LoadAll<T>(string key) where T : Object
        {
            var entry = Find(key);
            if (entry == null) return null;
            var assetPath = entry.AssetPath;
            if (string.IsNullOrEmpty(assetPath)) return null;
            var subName = SubAssetName(entry);
            var all = AssetDatabase.LoadAllAssetsAtPath(assetPath).OfType<T>();
            return (subName == null ? all : all.Where(o => o.name == subName)).ToArray();
        }

        private static string SubAssetName(AddressableAssetEntry entry)
        {
            if (!entry.IsSubAsset) return null;
            var address = entry.address;
            var start = address.LastIndexOf('[');
            return start < 0 || !address.EndsWith("]", StringComparison.Ordinal) ? null : address.Substring(start + 1, address.Length - start - 2);
        }

        private static AddressableAssetEntry Find(string key)
        {
            if (string.IsNullOrEmpty(key)) return null;
            var settings = AddressableAssetSettingsDefaultObject.GetSettings(false);
            if (settings == null) return null;

            var isGuid = Guid.TryParse(key, out var guid);
            if (isGuid)
            {
                var byGuid = settings.FindAssetEntry(guid.ToString("N"));
                if (byGuid != null) return byGuid;
            }

            foreach (var group in settings.groups)
            {
                if (group.entries == null) continue;
                foreach (var entry in group.entries)
                    if (string.Equals(entry.address, key))
                        return entry;
            }

            //folder entries' files and sub-assets
            var all = new List<AddressableAssetEntry>();
            settings.GetAllAssets(all, true);
            if (isGuid)
            {
                var normalized = guid.ToString("N");
                var found = all.Find(e => !e.IsSubAsset && string.Equals(e.guid, normalized, StringComparison.OrdinalIgnoreCase));
                if (found != null) return found;
            }

            return all.Find(e => string.Equals(e.address, key));
        }
    }
#endif
}
