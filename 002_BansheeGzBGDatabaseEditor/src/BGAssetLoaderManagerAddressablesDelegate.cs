/*
 * Links Unity assets to Addressables entries inside the editor, so that a loader can store an
 * entry's guid or its address and later get the asset back without running Addressables. Choosing
 * or resolving an asset goes from its project path to its guid, and then to an entry in the
 * default Addressables settings. The loader's type decides whether the guid or the address is
 * kept. Loading goes the other way: a stored string is matched as a guid or an address, turned
 * into an asset path, and loaded through AssetDatabase. Lookups that miss the settings fall back
 * to a shared static cache of all entries, which is rebuilt lazily after imports or settings
 * changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEditor.AddressableAssets;
using UnityEditor.AddressableAssets.Settings;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Editor-side delegate that the addressables loader manager calls to pick, resolve and load
    /// asset paths.
    /// </summary>
    [BGPlugin(Version = "1.1")]
    public class BGAssetLoaderManagerAddressablesDelegate :
        BGAssetLoaderManagerAddressables.BGAssetLoaderManagerDelegate
    {
        public void ChosePath(BGAssetLoaderA loader, string extensions, Action<string> newPathAction)
        {
            // The lambda runs only once a file is picked, and each ExitIf guards a value that the
            // following step needs.
            BGEditorUtility.OpenFileInProject("Choose addressable asset", BGEditorPrefs.AssetDirectory, extensions,
                s =>
                {
                    // Remembers the picked path so that the next dialog opens from there.
                    BGEditorPrefs.AssetDirectory = s;


                    // AssetDatabase works with project-relative paths, so the path returned by the
                    // dialog is converted before loading.
                    var inProject = BGEditorUtility.GetRelativePath(s);

                    var asset = AssetDatabase.LoadAssetAtPath<Object>(inProject);
                    BGEditorUtility.ExitIf(asset == null, "Can not load asset at path $", inProject);

                    var ok = AssetDatabase.TryGetGUIDAndLocalFileIdentifier(asset, out var guid, out var localId);
                    BGEditorUtility.ExitIf(!ok, "Can not find asset GUID for path", inProject);

                    var settings = AddressableAssetSettingsDefaultObject.GetSettings(false);
                    BGEditorUtility.ExitIf(settings == null,
                        "There are no addressables settings in the project! Default location is [Assets/AddressableAssetsData/AddressableAssetSettings]");


                    // Looks in the settings first, then in the cache, which also holds sub-asset
                    // entries.
                    var entry = FindByGuid(settings, guid);
                    BGEditorUtility.ExitIf(entry == null, "Asset is not addressable!");
                    
                    // Loaders of the by-guid type receive the entry's guid, and every other loader
                    // type receives its address.
                    if (loader is BGAssetLoaderAddressablesByGuid)
                    {
                        newPathAction(entry.guid);
                    }
                    else
                    {
                        newPathAction(entry.address);
                    }

                    // Repaints the open window so that the new path shows at once.
                    if (BGRepoWindow.Active)
                    {
                        BGRepoWindow.Instance.Repaint();
                    }
                }
            );
        }

        /// <summary>
        /// One instance is shared by all delegates and by the static import hook that marks it
        /// stale.
        /// </summary>
        private static readonly SubAssetsCache cache = new SubAssetsCache();

        /// <summary>
        /// Follows the same chain as ChosePath for an object given directly, but throws BGException
        /// instead. In the by-guid case it returns the guid from AssetDatabase rather than the
        /// entry's guid.
        /// </summary>
        public string ResolvePath(BGAssetLoaderA assetLoader, Object obj)
        {
            var assetPath = AssetDatabase.GetAssetPath(obj);
            BGException.ThrowIf(assetPath == null, "Can not find asset path $", obj);

            var guid = AssetDatabase.AssetPathToGUID(assetPath);
            BGException.ThrowIf(guid == null, "Can not find asset guid: $" + assetPath);

            var settings = AddressableAssetSettingsDefaultObject.GetSettings(false);
            BGException.ThrowIf(settings == null, "There is no addressables setting in the project");
            var entry = FindByGuid(settings, guid);
            BGException.ThrowIf(entry == null, "Asset is not addressable!");


            if (assetLoader is BGAssetLoaderAddressablesByGuid)
            {
                return guid;
            }

            return entry.address;
        }

        public T TryToLoad<T>(string path) where T : Object
        {
            // A null or empty path returns null without touching the settings or the cache.
            if (string.IsNullOrEmpty(path)) return null;

            var entry = Find(path);
            if (entry == null)
            {
                return null;
            }

            var assetPath = AssetDatabase.GUIDToAssetPath(entry.guid);
            if (assetPath == null)
            {
                return null;
            }

            // LoadAssetAtPath<T> returns an object of type T from that file, or null if none fits.
            return AssetDatabase.LoadAssetAtPath<T>(assetPath);
        }

        public T[] TryToLoadAll<T>(string path) where T : Object
        {
            if (string.IsNullOrEmpty(path)) return null;

            var entry = Find(path);
            if (entry == null)
            {
                return null;
            }

            var assetPath = AssetDatabase.GUIDToAssetPath(entry.guid);

            if (assetPath == null)
            {
                return null;
            }
            
            // Loads the main asset and the sub-assets of the file, then keeps only those of type
            // T. It returns null rather than an empty array when nothing matches.
            var loadAllAssetsAtPath = AssetDatabase.LoadAllAssetsAtPath(assetPath);
            if (loadAllAssetsAtPath == null || loadAllAssetsAtPath.Length == 0)
            {
                return null;
            }

            var result = loadAllAssetsAtPath.OfType<T>().ToArray();

            return result.Length == 0 ? null : result.ToArray();
        }

        private static AddressableAssetEntry FindByGuid(AddressableAssetSettings settings, string guid)
        {
            // On a miss, the guid goes through Find, which parses it again and then falls back to
            // the cache.
            return settings.FindAssetEntry(guid) ??
                   //Try to find in cache
                   Find(guid, true);
        }

        private static AddressableAssetEntry Find(string path, bool forceCacheUpdate = false)
        {
            var result = AddressableAssetSettingsDefaultObject.GetSettings(false);
            if (result == null)
            {
                return null;
            }

            // A string that parses as a Guid is looked up only as a guid and never as an address,
            // and any other string is treated as an address.
            var isGuid = Guid.TryParse(path, out var g);
            if (isGuid)
            {
                // The lookup uses the default string form of the parsed value, not the raw input.
                var foundByGuid = result.FindAssetEntry(g.ToString());
                if (foundByGuid != null) return foundByGuid;
            }
            else
            {
                var groups = result.groups;
                // With no group list, this returns null before the cache is consulted.
                if (groups == null) return null;

                foreach (var group in groups)
                {
                    if (group.entries == null) continue;

                    {
                        foreach (var entry in group.entries)
                        {
                            // Uses an exact ordinal, case-sensitive match, and the first entry in
                            // group order wins.
                            if (string.Equals(entry.address, path)) return entry;
                        }
                    }
                }
            }

            // Reached when a guid lookup misses or when no group entry has the address.
            var foundInCache = GetFromCache(isGuid, path);
            return foundInCache;
        }

        private static AddressableAssetEntry GetFromCache(bool useGuid, string path)
        {
            if (!useGuid) return cache.GetByAddress(path);
            return cache.GetByGuid(path);
        }


        /// <summary>
        /// Extends AssetPostprocessor so that Unity's import callback can mark it stale, and the
        /// maps are rebuilt on the first read after that.
        /// </summary>
        private class SubAssetsCache : AssetPostprocessor
        {
            private readonly Dictionary<string, AddressableAssetEntry> guid2entry =
                new Dictionary<string, AddressableAssetEntry>();

            private readonly Dictionary<string, AddressableAssetEntry> address2entry =
                new Dictionary<string, AddressableAssetEntry>();

            private readonly List<AddressableAssetEntry> subAssets = new List<AddressableAssetEntry>();

            /// <summary>
            /// Starts as true so that the first lookup builds the maps.
            /// </summary>
            public bool cacheObsolete = true;
            private bool ShouldRun => cacheObsolete;

            public AddressableAssetEntry GetByGuid(string guid)
            {
                // Rebuilds the maps first if they are stale, so that every read sees current
                // entries.
                Update();
                return guid2entry.TryGetValue(guid, out var result) ? result : null;
            }

            public AddressableAssetEntry GetByAddress(string address)
            {
                Update();
                return address2entry.TryGetValue(address, out var result) ? result : null;
            }

            private void Update()
            {
                if (!ShouldRun) return;

                // The flag is cleared before the rebuild, so with no settings the maps stay empty
                // until the next import or settings change.
                cacheObsolete = false;


                guid2entry.Clear();
                address2entry.Clear();


                var settings = AddressableAssetSettingsDefaultObject.GetSettings(false);
                if (settings == null) return;

                {
                    // Removing the handler before adding it leaves a single handler however many
                    // times the cache rebuilds.
                    settings.OnModification -= OnModification;
                    settings.OnModification += OnModification;
                }
                

                subAssets.Clear();
                // The true argument keeps sub-asset entries, which the direct group scan in Find
                // does not see; that is why Find falls back to this cache.
                settings.GetAllAssets(subAssets, true);
                foreach (var entry in subAssets)
                {
                    // Entries with a null key are skipped because Dictionary throws on a null key;
                    // a sub-object shares its asset's guid, so only assets are keyed by guid;
                    // a duplicate guid or address keeps the last entry seen.
                    if (entry.address == null || entry.guid == null) continue;
                    if (!entry.IsSubAsset) guid2entry[entry.guid] = entry;
                    address2entry[entry.address] = entry;
                }
            }

            private void OnModification( AddressableAssetSettings arg1, AddressableAssetSettings.ModificationEvent arg2, object arg3)
            {
                // Any change to the settings marks the shared cache stale, and the rebuild waits
                // for the next lookup.
                cache.cacheObsolete = true;
            }

            private static void OnPostprocessAllAssets(string[] importedAssets, string[] deletedAssets,
                string[] movedAssets,
                string[] movedFromAssetPaths)
            {
                // Unity calls this after imports, deletions and moves. The paths are not
                // inspected, so any such change invalidates the whole cache.
                cache.cacheObsolete = true;
            }
        }
    }
}
