// Stands in for UnityEngine.AssetBundle: a bundle here is a plain text file listing project asset paths, one a line.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;

namespace UnityEngine
{
    /// <summary>
    /// Bundle file format: one project asset path a line ("Assets/Art/Hero.png"); empty lines and lines
    /// starting with '#' are skipped. The bundle's name is the file name; assets are found by their
    /// path or by their file name with or without extension (ignoring case), as the engine allows.
    /// </summary>
    public class AssetBundle : Object
    {
        private static readonly List<AssetBundle> loadedBundles = new List<AssetBundle>();

        private readonly List<string> assetPaths = new List<string>();

        public static IEnumerable<AssetBundle> GetAllLoadedAssetBundles()
        {
            lock (loadedBundles) return loadedBundles.ToList();
        }

        /// <summary>Loads a bundle file (absolute, or relative to the project folder); null if it is missing or already loaded.</summary>
        public static AssetBundle LoadFromFile(string path)
        {
            var full = Path.IsPathRooted(path) ? path : Path.Combine(AssetDatabase.ProjectRoot, path);
            if (!File.Exists(full))
            {
                Debug.LogError("Unable to open archive file: " + path);
                return null;
            }
            var bundleName = Path.GetFileName(full);
            lock (loadedBundles)
            {
                if (loadedBundles.Any(b => b.name == bundleName))
                {
                    Debug.LogError("The AssetBundle '" + path + "' can't be loaded because another AssetBundle with the same files is already loaded.");
                    return null;
                }
                var bundle = new AssetBundle {name = bundleName};
                foreach (var line in File.ReadAllLines(full))
                {
                    var text = line.Trim();
                    if (text.Length == 0 || text.StartsWith("#", StringComparison.Ordinal)) continue;
                    bundle.assetPaths.Add(AssetDatabase.Normalize(text));
                }
                loadedBundles.Add(bundle);
                return bundle;
            }
        }

        public string[] GetAllAssetNames() => assetPaths.Select(p => p.ToLowerInvariant()).ToArray();

        public bool Contains(string name) => Find(name) != null;

        private string Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            name = name.Replace('\\', '/');
            return assetPaths.FirstOrDefault(p => string.Equals(p, name, StringComparison.OrdinalIgnoreCase))
                   ?? assetPaths.FirstOrDefault(p => string.Equals(Path.GetFileName(p), name, StringComparison.OrdinalIgnoreCase))
                   ?? assetPaths.FirstOrDefault(p => string.Equals(Path.GetFileNameWithoutExtension(p), name, StringComparison.OrdinalIgnoreCase));
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));

        public T LoadAsset<T>(string name) where T : Object => (T) LoadAsset(name, typeof(T));

        public Object LoadAsset(string name, Type type)
        {
            var path = Find(name);
            return path == null ? null : AssetDatabase.LoadAssetAtPath(path, type);
        }

        public Object[] LoadAssetWithSubAssets(string name, Type type)
        {
            var path = Find(name);
            return path == null ? new Object[0] : AssetDatabase.LoadAllAssetsAtPath(path).Where(type.IsInstanceOfType).ToArray();
        }

        public T[] LoadAssetWithSubAssets<T>(string name) where T : Object => LoadAssetWithSubAssets(name, typeof(T)).Cast<T>().ToArray();

        public void Unload(bool unloadAllLoadedObjects)
        {
            lock (loadedBundles) loadedBundles.Remove(this);
        }
    }
}
