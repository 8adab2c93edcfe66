/*
 * Keeps short-lived lookups from an asset location's full path to a loaded object, with its parent
 * and location, kept apart by loader kind. Add stores entries. Get first empties every dictionary
 * when the instance's period has passed since the last clear, then looks in the dictionary for
 * that loader kind. So a stored entry survives at most about one and a half seconds of editor time
 * before a Get drops it.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGUnityObjectCache
    {
        /// <summary>
        /// Expiry period in seconds of EditorApplication.timeSinceStartup, drawn once per instance
        /// between 1.4 and 1.6.
        /// </summary>
        private readonly double Period = UnityEngine.Random.Range(1.4f, 1.6f);

        private double lastUpdated;
        
        private readonly Dictionary<string, BGFieldManagerUnityObject.BGObjectWithAttributes> path2AssetResources = new Dictionary<string, BGFieldManagerUnityObject.BGObjectWithAttributes>();
        private readonly Dictionary<string, BGFieldManagerUnityObject.BGObjectWithAttributes> path2AssetAddressables = new Dictionary<string, BGFieldManagerUnityObject.BGObjectWithAttributes>();
        private readonly Dictionary<string, BGFieldManagerUnityObject.BGObjectWithAttributes> path2AssetOther = new Dictionary<string, BGFieldManagerUnityObject.BGObjectWithAttributes>();

        internal bool Get(string fullPath, BGAssetLoaderA loader, out BGFieldManagerUnityObject.BGObjectWithAttributes result)
        {
            // Expiry is checked only on reads; Add never clears. Because lastUpdated starts at 0,
            // the first Get after the editor has run longer than the period clears all three
            // dictionaries.
            if (EditorApplication.timeSinceStartup > lastUpdated + Period) Clear();
            
            Dictionary<string, BGFieldManagerUnityObject.BGObjectWithAttributes> dict = GetDict(loader);

            return dict.TryGetValue(fullPath, out result);
        }
        
        private Dictionary<string, BGFieldManagerUnityObject.BGObjectWithAttributes> GetDict(BGAssetLoaderA loader)
        {
            // Resources and Addressables loaders each get their own dictionary. All other loader
            // types share path2AssetOther, keyed only by full path.
            Dictionary<string, BGFieldManagerUnityObject.BGObjectWithAttributes> dict = loader switch
            {
                BGAssetLoaderResources _ => path2AssetResources,
                BGAssetLoaderAddressables _ => path2AssetAddressables,
                _ => path2AssetOther,
            };
            return dict;
        }

        private void Clear()
        {
            lastUpdated = EditorApplication.timeSinceStartup;
            path2AssetResources.Clear();
            path2AssetAddressables.Clear();
            path2AssetOther.Clear();
        }
        
        public void Add(BGAssetLoaderA loader, BGFieldUnityObject.AssetLocation location, Object parent, Object obj)
        {
            Dictionary<string, BGFieldManagerUnityObject.BGObjectWithAttributes> dict = GetDict(loader);

            // Replaces any existing entry for the same full path.
            dict[location.FullPath] = new BGFieldManagerUnityObject.BGObjectWithAttributes(obj, parent, location);
        }        
    }
}
