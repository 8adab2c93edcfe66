// Stands in for UnityEngine.Resources: loading assets from any "Resources" folder under Assets by a path without extension.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEditor;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>Every folder named "Resources" under Assets (project-relative).</summary>
        private static List<string> ResourceFolders()
        {
            // This stub searches only under Assets. Unity also loads from Resources folders inside
            // packages.
            var assets = Path.Combine(AssetDatabase.ProjectRoot, "Assets");
            var result = new List<string>();
            if (!Directory.Exists(assets)) return result;
            foreach (var dir in Directory.EnumerateDirectories(assets, "Resources", SearchOption.AllDirectories).OrderBy(d => d, StringComparer.Ordinal))
            {
                result.Add(AssetDatabase.Normalize(dir));
            }
            return result;
        }

        /// <summary>Asset paths whose path below a Resources folder, without extension, is the given path.</summary>
        private static IEnumerable<string> Candidates(string path)
        {
            path = (path ?? "").Replace('\\', '/').Trim('/');
            foreach (var folder in ResourceFolders())
            {
                var abs = AssetDatabase.Absolute(folder + (path.Length == 0 ? "" : "/" + path));
                var dir = Path.GetDirectoryName(abs);
                if (dir == null || !Directory.Exists(dir)) continue;
                var name = Path.GetFileName(abs);
                foreach (var file in Directory.EnumerateFiles(dir).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    if (Path.GetFileNameWithoutExtension(file) == name) yield return AssetDatabase.Normalize(file);
                }
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));

        public static T Load<T>(string path) where T : Object => (T) Load(path, typeof(T));

        public static Object Load(string path, Type systemTypeInstance)
        {
            foreach (var assetPath in Candidates(path))
            {
                var asset = AssetDatabase.LoadAssetAtPath(assetPath, systemTypeInstance);
                if (asset != null) return asset;
            }
            return null;
        }

        /// <summary>All assets of the type in the folder at that path under the Resources folders (or the file at that path).</summary>
        public static Object[] LoadAll(string path, Type systemTypeInstance)
        {
            var result = new List<Object>();
            path = (path ?? "").Replace('\\', '/').Trim('/');
            foreach (var folder in ResourceFolders())
            {
                var dir = folder + (path.Length == 0 ? "" : "/" + path);
                if (!Directory.Exists(AssetDatabase.Absolute(dir))) continue;
                foreach (var file in Directory.EnumerateFiles(AssetDatabase.Absolute(dir), "*", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal))
                {
                    if (file.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                    result.AddRange(AssetDatabase.LoadAllAssetsAtPath(AssetDatabase.Normalize(file)).Where(systemTypeInstance.IsInstanceOfType));
                }
            }
            foreach (var assetPath in Candidates(path))
            {
                result.AddRange(AssetDatabase.LoadAllAssetsAtPath(assetPath).Where(o => systemTypeInstance.IsInstanceOfType(o) && !result.Contains(o)));
            }
            return result.ToArray();
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
    }
}
