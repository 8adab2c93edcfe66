/*
 * Loads the asset bundles that database fields refer to, so their assets can be resolved in the
 * editor outside play mode. LoadBundles uses ForEachFieldWithBundle to visit each field whose
 * asset loader is exactly the asset-bundle loader, and passes each distinct bundle name to
 * LoadBundle once. The static flag then stops later calls from repeating the work.
 */
using System;
using System.IO;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using System.Linq;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGAssetBundlesUtil
    {
        /// <summary>
        /// Scratch set used only inside LoadBundles to skip bundle names already handled; it is
        /// cleared before and after, so it holds nothing between calls.
        /// </summary>
        private static readonly HashSet<string> Set = new HashSet<string>();
        public static bool BundlesLoaded;
        public static void LoadBundles()
        {
            // Returns early once loading has run, when the repository is not ready, or in play
            // mode; LoadBundle results are ignored, so the flag is set even if a bundle was not
            // found.
            if (BundlesLoaded || !BGRepo.Ok || EditorApplication.isPlaying) return;
            
            Set.Clear();

            ForEachFieldWithBundle((field, loader) =>
            {
                //not added already 
                if (!Set.Add(loader.AssetBundle)) return;
                LoadBundle(loader.AssetBundle);
            });
            
            Set.Clear();
            BundlesLoaded = true;
        }

        public static bool LoadBundle(string bundle)
        {

            if (string.IsNullOrEmpty(bundle)) return false;
            
            //already exists
            if (AssetBundle.GetAllLoadedAssetBundles().Any(assetBundle => string.Equals(bundle, assetBundle.name))) return true;

            //find bundle in "Assets" folder
            var assets = AssetDatabase.FindAssets(bundle);
            if (assets != null)
            {
                foreach (var asset in assets)
                {
                    var assetPath = AssetDatabase.GUIDToAssetPath(asset);
                    if (string.IsNullOrEmpty(assetPath))
                    {
                        continue;
                    }

                    var assetBundle = Path.GetFileNameWithoutExtension(assetPath);
                    if (!string.Equals(bundle, assetBundle))
                    {
                        continue;
                    }

                    // Loads the file next to the matching asset, named without an extension: a hit
                    // on Assets/Bundles/ui.manifest for bundle ui loads Assets/Bundles/ui.
                    assetPath = Path.Combine(Path.GetDirectoryName(assetPath), assetBundle);
                    var loadFromFile = AssetBundle.LoadFromFile(assetPath);
                    if (loadFromFile != null) return true;
                }
            }

            return false;
        }

        public static void ForEachFieldWithBundle(Action<BGField, BGAssetLoaderAssetBundle> action)
        {
            var loaderOwnerType = typeof(BGAssetLoaderA.WithLoaderI);
            var loaderType = typeof(BGAssetLoaderAssetBundle);
            BGRepo.I.ForEachField(field1 =>
            {
                var field = (BGAssetLoaderA.WithLoaderI) field1;
                // Exact type comparison, so subclasses of the asset-bundle loader are skipped.
                if (field.AssetLoader.GetType() != loaderType) return;
                var loader = (BGAssetLoaderAssetBundle) field.AssetLoader;
                action(field1, loader);
            }, field => loaderOwnerType.IsInstanceOfType(field));
        }
    }
}
