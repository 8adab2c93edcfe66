// Stands in for UnityEditor.AssetDatabase: the assets under <project>/Assets, their .meta guids, loading by extension (cached per path), and asset file operations.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityEditor
{
    [Flags]
    public enum ImportAssetOptions
    {
        Default = 0,
        ForceUpdate = 1,
        ForceSynchronousImport = 8,
        ImportRecursive = 256,
        DontDownloadFromCacheServer = 8192,
        ForceUncompressedImport = 16384
    }

    /// <summary>
    /// Works on the project folder (UnityStub.HostState.ProjectFolder, else the current directory). Asset
    /// paths are project-relative with forward slashes ("Assets/Data/x.json"). Every asset has a .meta
    /// file beside it holding its guid; an asset found without one gets one, as the engine's import does.
    /// A loaded asset stays the same instance until its file changes on disk.
    /// </summary>
    public static class AssetDatabase
    {
        private sealed class Loaded
        {
            public Object Main;
            public readonly List<Object> Representations = new List<Object>();
            public readonly List<Object> All = new List<Object>();
            public DateTime Stamp;
            public long Length;
        }

        private static readonly object sync = new object();
        private static string root;
        private static readonly Dictionary<string, AssetMeta> metas = new Dictionary<string, AssetMeta>();
        private static readonly Dictionary<string, string> guidToPath = new Dictionary<string, string>();
        private static readonly Dictionary<string, DateTime> stamps = new Dictionary<string, DateTime>();
        private static readonly Dictionary<string, Loaded> loaded = new Dictionary<string, Loaded>();
        private static readonly Dictionary<Object, string> objectPaths = new Dictionary<Object, string>(ReferenceEqualityComparer.Instance);
        private static readonly Dictionary<int, Object> byInstanceId = new Dictionary<int, Object>();
        private static readonly HashSet<string> loading = new HashSet<string>();

        // changes found by a look-up's scan, reported to the postprocessors by the next Refresh
        private static readonly List<string> pendingImported = new List<string>();
        private static readonly List<string> pendingDeleted = new List<string>();

        // ================================================================== paths

        internal static string ProjectRoot
        {
            get
            {
                var folder = UnityStub.HostState.ProjectFolder;
                if (string.IsNullOrEmpty(folder)) folder = Directory.GetCurrentDirectory();
                return Path.GetFullPath(folder).TrimEnd('/', '\\');
            }
        }

        /// <summary>Project-relative path with forward slashes; an absolute path inside the project is made relative.</summary>
        internal static string Normalize(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            path = path.Replace('\\', '/');
            if (Path.IsPathRooted(path))
            {
                var rootPath = ProjectRoot.Replace('\\', '/') + "/";
                var full = Path.GetFullPath(path).Replace('\\', '/');
                if (full.StartsWith(rootPath, StringComparison.Ordinal)) path = full.Substring(rootPath.Length);
            }
            while (path.StartsWith("./", StringComparison.Ordinal)) path = path.Substring(2);
            return path.TrimEnd('/');
        }

        internal static string Absolute(string path) => Path.Combine(ProjectRoot, Normalize(path));

        private static bool IsIgnoredName(string name) => name.StartsWith(".", StringComparison.Ordinal) || name.EndsWith("~", StringComparison.Ordinal);

        private static bool IsUnderAssets(string path) => path == "Assets" || path.StartsWith("Assets/", StringComparison.Ordinal);

        // ================================================================== index of metas

        private static void EnsureState()
        {
            var current = ProjectRoot;
            if (root == current) return;
            root = current;
            metas.Clear();
            pendingImported.Clear();
            pendingDeleted.Clear();
            guidToPath.Clear();
            stamps.Clear();
            loaded.Clear();
            objectPaths.Clear();
            byInstanceId.Clear();
            Scan(new List<string>(), new List<string>());
        }

        /// <summary>Walks Assets/: gives each asset a meta, notes new/changed and vanished assets.</summary>
        private static void Scan(List<string> imported, List<string> deleted)
        {
            var seen = new HashSet<string>();
            var assetsDir = Path.Combine(root, "Assets");
            if (Directory.Exists(assetsDir)) Walk(assetsDir, "Assets", seen, imported);
            foreach (var path in stamps.Keys.Where(p => !seen.Contains(p)).ToList())
            {
                deleted.Add(path);
                Forget(path);
            }
        }

        private static void Walk(string dir, string relDir, HashSet<string> seen, List<string> imported)
        {
            foreach (var entry in Directory.EnumerateFileSystemEntries(dir).OrderBy(e => e, StringComparer.Ordinal))
            {
                var name = Path.GetFileName(entry);
                if (IsIgnoredName(name) || name.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                var rel = relDir + "/" + name;
                var isDir = Directory.Exists(entry);
                seen.Add(rel);
                var stamp = isDir ? DateTime.MinValue : File.GetLastWriteTimeUtc(entry);
                if (!stamps.TryGetValue(rel, out var known) || known != stamp)
                {
                    if (stamps.ContainsKey(rel)) DropLoaded(rel);
                    stamps[rel] = stamp;
                    EnsureMeta(rel, isDir);
                    imported.Add(rel);
                }
                if (isDir) Walk(entry, rel, seen, imported);
            }
        }

        private static AssetMeta EnsureMeta(string path, bool isDir)
        {
            if (metas.TryGetValue(path, out var meta)) return meta;
            var metaFile = Absolute(path) + ".meta";
            if (File.Exists(metaFile)) meta = AssetMeta.Read(metaFile);
            if (meta == null || string.IsNullOrEmpty(meta.Guid))
            {
                var fresh = AssetMeta.CreateNew(path, isDir);
                if (meta != null && meta.Settings.Count > 0) foreach (var pair in meta.Settings) fresh.Settings[pair.Key] = pair.Value;
                meta = fresh;
                meta.Write(metaFile);
            }
            metas[path] = meta;
            // a copied meta with a guid already in use gets a new guid, as the engine does
            if (guidToPath.TryGetValue(meta.Guid, out var other) && other != path && metas.ContainsKey(other))
            {
                meta.Guid = Guid.NewGuid().ToString("N");
                meta.Write(metaFile);
            }
            guidToPath[meta.Guid] = path;
            return meta;
        }

        private static void Forget(string path)
        {
            DropLoaded(path);
            stamps.Remove(path);
            if (metas.TryGetValue(path, out var meta))
            {
                metas.Remove(path);
                if (guidToPath.TryGetValue(meta.Guid, out var p) && p == path) guidToPath.Remove(meta.Guid);
            }
        }

        /// <summary>Drops the cached objects of a path; objects already handed out keep their path.</summary>
        private static void DropLoaded(string path) => loaded.Remove(path);

        /// <summary>The meta of an existing asset (made when missing), or null.</summary>
        internal static AssetMeta GetMeta(string path)
        {
            lock (sync)
            {
                EnsureState();
                path = Normalize(path);
                if (string.IsNullOrEmpty(path) || !IsUnderAssets(path) || path == "Assets") return null;
                if (metas.TryGetValue(path, out var meta)) return meta;
                var abs = Absolute(path);
                var isDir = Directory.Exists(abs);
                if (!isDir && !File.Exists(abs)) return null;
                stamps[path] = isDir ? DateTime.MinValue : File.GetLastWriteTimeUtc(abs);
                return EnsureMeta(path, isDir);
            }
        }

        internal static void WriteMeta(string path, AssetMeta meta)
        {
            lock (sync)
            {
                path = Normalize(path);
                meta.Write(Absolute(path) + ".meta");
                metas[path] = meta;
                guidToPath[meta.Guid] = path;
                DropLoaded(path);
            }
        }

        private static IEnumerable<string> AllAssetPaths()
        {
            EnsureState();
            // files made since the last scan are picked up too
            Scan(pendingImported, pendingDeleted);
            return metas.Keys.OrderBy(p => p, StringComparer.Ordinal).ToList();
        }

        // ================================================================== guids

        public static string AssetPathToGUID(string path)
        {
            var meta = GetMeta(path);
            return meta == null ? "" : meta.Guid;
        }

        public static string GUIDToAssetPath(string guid)
        {
            if (string.IsNullOrEmpty(guid)) return "";
            lock (sync)
            {
                EnsureState();
                guid = NormalizeGuid(guid);
                if (guidToPath.TryGetValue(guid, out var path) && PathExists(path)) return path;
                // a file added since the last scan
                Scan(pendingImported, pendingDeleted);
                return guidToPath.TryGetValue(guid, out path) ? path : "";
            }
        }

        /// <summary>A guid in any form Guid parses ("D", braces, upper case) as the 32 lowercase digits metas hold.</summary>
        internal static string NormalizeGuid(string guid) => Guid.TryParse(guid, out var parsed) ? parsed.ToString("N") : guid.Trim().ToLowerInvariant();

        private static bool PathExists(string path)
        {
            var abs = Absolute(path);
            return File.Exists(abs) || Directory.Exists(abs);
        }

        public static bool TryGetGUIDAndLocalFileIdentifier(Object obj, out string guid, out long localId)
        {
            guid = null;
            localId = 0;
            var path = GetAssetPath(obj);
            if (string.IsNullOrEmpty(path)) return false;
            guid = AssetPathToGUID(path);
            lock (sync)
            {
                // localId is the object's position in the loaded list plus one: 1 for the main
                // object, and 0 when the path is not loaded or the object is not in the list. It
                // is not the file identifier the engine reads from the asset and its meta file.
                if (loaded.TryGetValue(path, out var entry)) localId = entry.All.FindIndex(o => ReferenceEquals(o, obj)) + 1;
            }
            return !string.IsNullOrEmpty(guid);
        }

        // ================================================================== object <-> path

        public static string GetAssetPath(Object assetObject)
        {
            if (ReferenceEquals(assetObject, null)) return "";
            lock (sync)
            {
                EnsureState();
                return objectPaths.TryGetValue(assetObject, out var path) ? path : "";
            }
        }

        public static string GetAssetPath(int instanceID)
        {
            lock (sync)
            {
                EnsureState();
                return byInstanceId.TryGetValue(instanceID, out var o) && objectPaths.TryGetValue(o, out var path) ? path : "";
            }
        }

        public static bool Contains(Object obj) => !string.IsNullOrEmpty(GetAssetPath(obj));

        public static bool IsMainAsset(Object obj)
        {
            var path = GetAssetPath(obj);
            if (string.IsNullOrEmpty(path)) return false;
            lock (sync) return loaded.TryGetValue(path, out var entry) && ReferenceEquals(entry.Main, obj);
        }

        public static bool IsSubAsset(Object obj) => Contains(obj) && !IsMainAsset(obj);

        private static void Register(string path, Loaded entry)
        {
            foreach (var o in entry.All)
            {
                if (ReferenceEquals(o, null)) continue;
                objectPaths[o] = path;
                byInstanceId[o.GetInstanceID()] = o;
            }
        }

        // ================================================================== loading

        private static Loaded Load(string path)
        {
            lock (sync)
            {
                EnsureState();
                path = Normalize(path);
                if (string.IsNullOrEmpty(path) || !IsUnderAssets(path) || path == "Assets") return null;
                var abs = Absolute(path);
                var isDir = Directory.Exists(abs);
                if (!isDir && !File.Exists(abs))
                {
                    if (metas.ContainsKey(path) || loaded.ContainsKey(path)) Forget(path);
                    return null;
                }
                var stamp = isDir ? DateTime.MinValue : File.GetLastWriteTimeUtc(abs);
                var length = isDir ? 0 : new FileInfo(abs).Length;
                if (loaded.TryGetValue(path, out var entry) && entry.Stamp == stamp && entry.Length == length) return entry;

                // an asset whose loading needs itself (an atlas packing its own folder) is not there yet
                if (!loading.Add(path)) return null;
                var meta = GetMeta(path);
                entry = new Loaded {Stamp = stamp, Length = length};
                try
                {
                    AssetFactory.Create(path, abs, isDir, meta, out entry.Main, entry.Representations, entry.All);
                }
                catch (Exception e)
                {
                    Debug.LogError("Can not load asset at path " + path + ": " + e.Message);
                    entry.Main = null;
                }
                finally
                {
                    loading.Remove(path);
                }
                if (ReferenceEquals(entry.Main, null)) return null;
                if (!entry.All.Contains(entry.Main)) entry.All.Insert(0, entry.Main);
                foreach (var r in entry.Representations)
                {
                    if (!entry.All.Contains(r)) entry.All.Add(r);
                }
                loaded[path] = entry;
                stamps[path] = stamp;
                Register(path, entry);
                return entry;
            }
        }

        public static T LoadAssetAtPath<T>(string assetPath) where T : Object => (T) LoadAssetAtPath(assetPath, typeof(T));

        public static Object LoadAssetAtPath(string assetPath, Type type)
        {
            var entry = Load(assetPath);
            if (entry == null) return null;
            type ??= typeof(Object);
            if (type.IsInstanceOfType(entry.Main)) return entry.Main;
            return entry.All.FirstOrDefault(type.IsInstanceOfType);
        }

        public static Object LoadMainAssetAtPath(string assetPath) => Load(assetPath)?.Main;

        public static Object[] LoadAllAssetsAtPath(string assetPath)
        {
            var entry = Load(assetPath);
            return entry == null ? new Object[0] : entry.All.ToArray();
        }

        public static Object[] LoadAllAssetRepresentationsAtPath(string assetPath)
        {
            var entry = Load(assetPath);
            return entry == null ? new Object[0] : entry.Representations.ToArray();
        }

        public static Type GetMainAssetTypeAtPath(string assetPath) => Load(assetPath)?.Main.GetType();

        public static bool IsValidFolder(string path)
        {
            path = Normalize(path);
            if (string.IsNullOrEmpty(path) || !IsUnderAssets(path)) return false;
            return Directory.Exists(Absolute(path));
        }

        // ================================================================== search

        /// <summary>
        /// Filter: words separated by spaces; "t:Type" keeps assets whose main object or a
        /// representation is of that type (or derives from it; "t:Prefab", "t:Folder", "t:Scene" too),
        /// any other word must occur in the file name (ignoring case). Searches "Assets" or the given
        /// folders, recursively. Returns guids.
        /// </summary>
        public static string[] FindAssets(string filter) => FindAssets(filter, null);

        public static string[] FindAssets(string filter, string[] searchInFolders)
        {
            var types = new List<string>();
            var words = new List<string>();
            foreach (var token in (filter ?? "").Split(new[] {' ', '\t'}, StringSplitOptions.RemoveEmptyEntries))
            {
                // Label filters (l:), other one-letter filters and ref: are dropped without
                // narrowing the result. So "l:Foo Hero" finds every asset whose name contains
                // Hero, whereas the engine also requires the label.
                if (token.StartsWith("t:", StringComparison.OrdinalIgnoreCase)) types.Add(token.Substring(2));
                else if (token.Length > 2 && token[1] == ':' || token.StartsWith("ref:", StringComparison.OrdinalIgnoreCase)) continue;
                else words.Add(token);
            }
            var folders = (searchInFolders == null || searchInFolders.Length == 0 ? new[] {"Assets"} : searchInFolders).Select(Normalize).ToList();

            List<string> paths;
            lock (sync) paths = AllAssetPaths().ToList();
            var result = new List<string>();
            foreach (var path in paths)
            {
                if (!folders.Any(f => path.StartsWith(f + "/", StringComparison.Ordinal))) continue;
                var fileName = Path.GetFileNameWithoutExtension(path);
                if (words.Any(w => fileName.IndexOf(w, StringComparison.OrdinalIgnoreCase) < 0)) continue;
                if (types.Count > 0 && !types.Any(t => MatchesType(path, t))) continue;
                var guid = AssetPathToGUID(path);
                if (!string.IsNullOrEmpty(guid)) result.Add(guid);
            }
            return result.Distinct().ToArray();
        }

        private static bool MatchesType(string path, string typeName)
        {
            var isDir = Directory.Exists(Absolute(path));
            if (string.Equals(typeName, "Folder", StringComparison.OrdinalIgnoreCase)) return isDir;
            if (string.Equals(typeName, "Prefab", StringComparison.OrdinalIgnoreCase)) return path.EndsWith(".prefab", StringComparison.OrdinalIgnoreCase);
            if (string.Equals(typeName, "Scene", StringComparison.OrdinalIgnoreCase)) return path.EndsWith(".unity", StringComparison.OrdinalIgnoreCase);
            var known = AssetFactory.KnownTypes(path, isDir, GetMeta(path));
            if (known != null) return known.Any(t => IsOfTypeName(t, typeName));
            var entry = Load(path);
            if (entry == null) return false;
            return IsOfTypeName(entry.Main.GetType(), typeName) || entry.Representations.Any(o => IsOfTypeName(o.GetType(), typeName));
        }

        private static bool IsOfTypeName(Type type, string typeName)
        {
            for (var t = type; t != null; t = t.BaseType)
            {
                if (string.Equals(t.Name, typeName, StringComparison.OrdinalIgnoreCase) || string.Equals(t.FullName, typeName, StringComparison.OrdinalIgnoreCase)) return true;
            }
            return false;
        }

        // ================================================================== asset bundles (names kept in the metas)

        public static string[] GetAllAssetBundleNames()
        {
            lock (sync)
            {
                return AllAssetPaths().Select(p => metas.TryGetValue(p, out var m) ? m.Get("assetBundleName", "") : "")
                    .Where(n => !string.IsNullOrEmpty(n)).Distinct().OrderBy(n => n, StringComparer.Ordinal).ToArray();
            }
        }

        /// <summary>The bundle of the asset, or of the nearest folder above it that has one.</summary>
        public static string GetImplicitAssetBundleName(string assetPath)
        {
            for (var path = Normalize(assetPath); !string.IsNullOrEmpty(path) && path != "Assets"; path = Path.GetDirectoryName(path)?.Replace('\\', '/'))
            {
                var name = GetMeta(path)?.Get("assetBundleName", "");
                if (!string.IsNullOrEmpty(name)) return name;
            }
            return "";
        }

        // ================================================================== changing assets

        public static void ImportAsset(string path) => ImportAsset(path, ImportAssetOptions.Default);

        public static void ImportAsset(string path, ImportAssetOptions options)
        {
            var imported = new List<string>();
            lock (sync)
            {
                EnsureState();
                path = Normalize(path);
                if (string.IsNullOrEmpty(path) || !IsUnderAssets(path)) return;
                var abs = Absolute(path);
                var isDir = Directory.Exists(abs);
                if (!isDir && !File.Exists(abs))
                {
                    if (metas.ContainsKey(path))
                    {
                        Forget(path);
                        AssetPostprocessor.Run(new string[0], new[] {path}, new string[0], new string[0]);
                    }
                    return;
                }
                ImportOne(path, isDir, imported);
                if (isDir && (options & ImportAssetOptions.ImportRecursive) != 0)
                {
                    foreach (var entry in Directory.EnumerateFileSystemEntries(abs, "*", SearchOption.AllDirectories).OrderBy(e => e, StringComparer.Ordinal))
                    {
                        var name = Path.GetFileName(entry);
                        if (name.EndsWith(".meta", StringComparison.OrdinalIgnoreCase)) continue;
                        var rel = Normalize(entry);
                        if (rel.Split('/').Any(IsIgnoredName)) continue;
                        ImportOne(rel, Directory.Exists(entry), imported);
                    }
                }
            }
            AssetPostprocessor.Run(imported.ToArray(), new string[0], new string[0], new string[0]);
        }

        private static void ImportOne(string path, bool isDir, List<string> imported)
        {
            var abs = Absolute(path);
            var stamp = isDir ? DateTime.MinValue : File.GetLastWriteTimeUtc(abs);
            if (loaded.TryGetValue(path, out var entry) && (entry.Stamp != stamp || !isDir && entry.Length != new FileInfo(abs).Length)) DropLoaded(path);
            stamps[path] = stamp;
            EnsureMeta(path, isDir);
            imported.Add(path);
        }

        public static void Refresh() => Refresh(ImportAssetOptions.Default);

        public static void Refresh(ImportAssetOptions options)
        {
            var imported = new List<string>();
            var deleted = new List<string>();
            lock (sync)
            {
                if (root != ProjectRoot)
                {
                    EnsureState();
                    return;
                }
                Scan(imported, deleted);
                imported.InsertRange(0, pendingImported.Where(p => !imported.Contains(p) && metas.ContainsKey(p)));
                deleted.InsertRange(0, pendingDeleted.Where(p => !deleted.Contains(p) && !metas.ContainsKey(p)));
                pendingImported.Clear();
                pendingDeleted.Clear();
            }
            if (imported.Count > 0 || deleted.Count > 0) AssetPostprocessor.Run(imported.Distinct().ToArray(), deleted.Distinct().ToArray(), new string[0], new string[0]);
        }

        /// <summary>Writes the in-memory state of loaded .asset and .prefab assets whose file text differs.</summary>
        public static void SaveAssets()
        {
            lock (sync)
            {
                EnsureState();
                foreach (var pair in loaded.ToList())
                {
                    // Each loaded asset is serialized and compared whether or not it was marked
                    // dirty, so a change made without EditorUtility.SetDirty is still written
                    // here. The engine saves only dirty assets.
                    var text = AssetFactory.Serialize(pair.Key, pair.Value.Main);
                    if (text == null) continue;
                    var abs = Absolute(pair.Key);
                    if (File.Exists(abs) && File.ReadAllText(abs) == text) continue;
                    File.WriteAllText(abs, text);
                    Touch(pair.Key, pair.Value);
                }
            }
        }

        private static void Touch(string path, Loaded entry)
        {
            var abs = Absolute(path);
            entry.Stamp = File.GetLastWriteTimeUtc(abs);
            entry.Length = new FileInfo(abs).Length;
            stamps[path] = entry.Stamp;
        }

        /// <summary>Writes a new asset file for the object (and its meta); the object becomes the asset at that path.</summary>
        public static void CreateAsset(Object asset, string path)
        {
            if (asset == null) throw new ArgumentNullException(nameof(asset));
            lock (sync)
            {
                EnsureState();
                path = Normalize(path);
                if (!IsUnderAssets(path)) throw new ArgumentException("Asset path must start with Assets/: " + path);
                var abs = Absolute(path);
                var dir = Path.GetDirectoryName(abs);
                if (!Directory.Exists(dir)) throw new DirectoryNotFoundException("Folder of asset does not exist: " + path);
                asset.name = Path.GetFileNameWithoutExtension(path);
                var text = AssetFactory.Serialize(path, asset) ?? AssetFactory.SerializeObject(asset);
                File.WriteAllText(abs, text);
                DropLoaded(path);
                stamps[path] = File.GetLastWriteTimeUtc(abs);
                EnsureMeta(path, false);
                var entry = new Loaded {Main = asset};
                entry.All.Add(asset);
                loaded[path] = entry;
                Touch(path, entry);
                Register(path, entry);
            }
            AssetPostprocessor.Run(new[] {path}, new string[0], new string[0], new string[0]);
        }

        /// <summary>Registers a written prefab file with its in-memory root (PrefabUtility.SaveAsPrefabAsset).</summary>
        internal static void RegisterWritten(string path, Object main, IEnumerable<Object> all)
        {
            lock (sync)
            {
                EnsureState();
                path = Normalize(path);
                DropLoaded(path);
                EnsureMeta(path, false);
                var entry = new Loaded {Main = main};
                entry.All.Add(main);
                foreach (var o in all)
                {
                    if (!entry.All.Contains(o)) entry.All.Add(o);
                }
                loaded[path] = entry;
                Touch(path, entry);
                Register(path, entry);
            }
        }

        public static string CreateFolder(string parentFolder, string newFolderName)
        {
            string path;
            lock (sync)
            {
                EnsureState();
                parentFolder = Normalize(parentFolder);
                if (!IsValidFolder(parentFolder)) return "";
                path = parentFolder + "/" + newFolderName;
                var n = 1;
                while (Directory.Exists(Absolute(path)) || File.Exists(Absolute(path))) path = parentFolder + "/" + newFolderName + " " + n++;
                Directory.CreateDirectory(Absolute(path));
                stamps[path] = DateTime.MinValue;
                EnsureMeta(path, true);
            }
            AssetPostprocessor.Run(new[] {path}, new string[0], new string[0], new string[0]);
            return AssetPathToGUID(path);
        }

        public static bool DeleteAsset(string path)
        {
            var deleted = new List<string>();
            lock (sync)
            {
                EnsureState();
                path = Normalize(path);
                if (string.IsNullOrEmpty(path) || !IsUnderAssets(path) || path == "Assets") return false;
                var abs = Absolute(path);
                if (Directory.Exists(abs))
                {
                    deleted.AddRange(metas.Keys.Where(p => p.StartsWith(path + "/", StringComparison.Ordinal)));
                    Directory.Delete(abs, true);
                }
                else if (File.Exists(abs)) File.Delete(abs);
                else return false;
                if (File.Exists(abs + ".meta")) File.Delete(abs + ".meta");
                deleted.Add(path);
                foreach (var p in deleted) Forget(p);
            }
            AssetPostprocessor.Run(new string[0], deleted.ToArray(), new string[0], new string[0]);
            return true;
        }

        /// <summary>Moves or renames an asset with its meta (same guid); returns "" on success, else the error.</summary>
        public static string MoveAsset(string oldPath, string newPath)
        {
            var moved = new List<string>();
            var movedFrom = new List<string>();
            lock (sync)
            {
                EnsureState();
                oldPath = Normalize(oldPath);
                newPath = Normalize(newPath);
                var oldAbs = Absolute(oldPath);
                var newAbs = Absolute(newPath);
                var isDir = Directory.Exists(oldAbs);
                if (!isDir && !File.Exists(oldAbs)) return "Source asset does not exist: " + oldPath;
                if (!IsUnderAssets(newPath)) return "Destination path must start with Assets/: " + newPath;
                if (File.Exists(newAbs) || Directory.Exists(newAbs)) return "Destination path name does already exist: " + newPath;
                if (!Directory.Exists(Path.GetDirectoryName(newAbs))) return "Parent directory is not in asset database: " + newPath;
                GetMeta(oldPath);
                var affected = metas.Keys.Where(p => p == oldPath || p.StartsWith(oldPath + "/", StringComparison.Ordinal)).ToList();
                if (isDir) Directory.Move(oldAbs, newAbs);
                else File.Move(oldAbs, newAbs);
                if (File.Exists(oldAbs + ".meta")) File.Move(oldAbs + ".meta", newAbs + ".meta");
                foreach (var from in affected)
                {
                    var to = newPath + from.Substring(oldPath.Length);
                    var meta = metas[from];
                    metas.Remove(from);
                    metas[to] = meta;
                    guidToPath[meta.Guid] = to;
                    if (stamps.TryGetValue(from, out var stamp))
                    {
                        stamps.Remove(from);
                        stamps[to] = stamp;
                    }
                    if (loaded.TryGetValue(from, out var entry))
                    {
                        loaded.Remove(from);
                        loaded[to] = entry;
                        Register(to, entry);
                        if (from == oldPath && !isDir) entry.Main.name = Path.GetFileNameWithoutExtension(to);
                    }
                    moved.Add(to);
                    movedFrom.Add(from);
                }
            }
            AssetPostprocessor.Run(new string[0], new string[0], moved.ToArray(), movedFrom.ToArray());
            return "";
        }

        /// <summary>Opens the asset the way the host can: it reports which file would open.</summary>
        public static bool OpenAsset(Object target)
        {
            var path = GetAssetPath(target);
            if (string.IsNullOrEmpty(path)) return false;
            // Nothing is opened: this stub only logs the path and returns true, whereas the engine
            // opens the asset in its editor or in the associated application.
            Debug.Log("Open asset: " + path);
            return true;
        }

        /// <summary>
        /// Unpacks a .unitypackage (a gzip'd tar: one folder per guid holding "pathname", "asset" and
        /// "asset.meta") into the project and imports what it held.
        /// </summary>
        public static void ImportPackage(string packagePath, bool interactive)
        {
            // interactive is ignored, and every asset in the package is written at once with no
            // import dialog. The engine shows that dialog when interactive is true.
            var full = Path.IsPathRooted(packagePath) ? packagePath : Absolute(packagePath);
            var parts = new Dictionary<string, Dictionary<string, byte[]>>();
            using (var file = File.OpenRead(full))
            using (var gzip = new System.IO.Compression.GZipStream(file, System.IO.Compression.CompressionMode.Decompress))
            using (var tar = new System.Formats.Tar.TarReader(gzip))
            {
                System.Formats.Tar.TarEntry entry;
                while ((entry = tar.GetNextEntry()) != null)
                {
                    if (entry.DataStream == null) continue;
                    var name = entry.Name.Replace('\\', '/').TrimStart('.', '/');
                    var slash = name.IndexOf('/');
                    if (slash <= 0) continue;
                    var guid = name.Substring(0, slash);
                    var part = name.Substring(slash + 1);
                    using var memory = new MemoryStream();
                    entry.DataStream.CopyTo(memory);
                    if (!parts.TryGetValue(guid, out var map)) parts[guid] = map = new Dictionary<string, byte[]>();
                    map[part] = memory.ToArray();
                }
            }
            var written = new List<string>();
            foreach (var map in parts.Values)
            {
                if (!map.TryGetValue("pathname", out var pathBytes)) continue;
                var assetPath = Normalize(System.Text.Encoding.UTF8.GetString(pathBytes).Split('\n')[0].Trim());
                if (!IsUnderAssets(assetPath)) continue;
                var abs = Absolute(assetPath);
                Directory.CreateDirectory(Path.GetDirectoryName(abs));
                if (map.TryGetValue("asset", out var bytes)) File.WriteAllBytes(abs, bytes);
                else Directory.CreateDirectory(abs);
                if (map.TryGetValue("asset.meta", out var metaBytes)) File.WriteAllBytes(abs + ".meta", metaBytes);
                lock (sync) Forget(assetPath);
                written.Add(assetPath);
            }
            foreach (var path in written) ImportAsset(path);
        }
    }
}
