using System;
using System.Collections.Generic;
using System.IO;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Finds and reads a database file. Loaders are tried in order to load the default database
    /// (see BGRepo.DefaultLoaders); each one looks in its own place.
    /// </summary>
    public abstract class BGLoaderForRepo
    {
        /// <summary>
        /// What to load: candidate paths without extension (e.g. "bansheegz_database"), relative to the
        /// loader's place, and the path of the main database asset if known.
        /// </summary>
        public class LoadRequest
        {
            public readonly string AssetPath;
            public readonly IList<string> Paths;

            public LoadRequest(string assetPath, IList<string> paths)
            {
                AssetPath = assetPath;
                Paths = paths ?? BGLoaderForRepoResources.Pathes;
            }

            /// <summary>
            /// The path the given loader uses for the first candidate
            /// </summary>
            public string ToPath(BGLoaderForRepo loader) => loader.ToPath(this, Paths.Count == 0 ? null : Paths[0]);
        }

        /// <summary>
        /// Display name
        /// </summary>
        public abstract string Name { get; }

        /// <summary>
        /// Content of the first candidate found, or null if none is found
        /// </summary>
        public abstract byte[] Load(LoadRequest request);

        /// <summary>
        /// The path this loader uses for the candidate
        /// </summary>
        public virtual string ToPath(LoadRequest request, string candidate) => candidate;

        /// <summary>
        /// Loads a new database with this loader (throws if nothing is found)
        /// </summary>
        public virtual BGRepo Load()
        {
            var content = Load(new LoadRequest(null, BGLoaderForRepoResources.Pathes));
            if (content == null) throw new BGException("Database is not found by $ loader", Name);
            var repo = new BGRepo {RepoLoader = this};
            repo.Load(content);
            return repo;
        }
    }

    /// <summary>
    /// Loads a database from a file on disk
    /// </summary>
    public class BGLoaderForRepoFile : BGLoaderForRepo
    {
        public readonly string FilePath;

        public override string Name => "File";

        public BGLoaderForRepoFile(string filePath)
        {
            FilePath = filePath;
        }

        public override byte[] Load(LoadRequest request) => File.Exists(FilePath) ? File.ReadAllBytes(FilePath) : null;

        /// <summary>
        /// The candidate beside the file
        /// </summary>
        public override string ToPath(LoadRequest request, string candidate)
        {
            var folder = Path.GetDirectoryName(FilePath);
            return string.IsNullOrEmpty(folder) ? candidate : Path.Combine(folder, candidate ?? "");
        }

        public override BGRepo Load()
        {
            if (!File.Exists(FilePath)) throw new BGException("Database file is not found: $", FilePath);
            var repo = new BGRepo {RepoLoader = this, RepoAssetPath = FilePath};
            repo.Load(File.ReadAllBytes(FilePath));
            return repo;
        }
    }

    /// <summary>
    /// Loads a database from a Resources folder (a TextAsset named by the candidate path)
    /// </summary>
    public class BGLoaderForRepoResources : BGLoaderForRepo
    {
        /// <summary>
        /// Names (without extension) of the main database file
        /// </summary>
        public static readonly string[] Pathes = {"bansheegz_database"};

        public override string Name => "Resources";

        public override byte[] Load(LoadRequest request)
        {
            foreach (var path in request.Paths)
            {
                var asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(path);
                if (asset == null) continue;
                if (Array.IndexOf(Pathes, path) < 0) return asset.bytes;
                BGRepo.DefaultRepoAssetId = asset.GetInstanceID();
                BGRepo.DefaultRepoAssetPath = path;
                return asset.bytes;
            }

            return null;
        }
    }

    /// <summary>
    /// Loads a database from the StreamingAssets folder (candidate path + ".bytes")
    /// </summary>
    public class BGLoaderForRepoStreamingAssets : BGLoaderForRepo
    {
        public override string Name => "StreamingAssets";

        /// <summary>
        /// Path of the main database file in the StreamingAssets folder
        /// </summary>
        public static string AssetPath => Path.Combine(UnityEngine.Application.streamingAssetsPath, BGLoaderForRepoResources.Pathes[0] + ".bytes");

        public override string ToPath(LoadRequest request, string candidate) => candidate == null ? null : candidate + ".bytes";

        public override byte[] Load(LoadRequest request)
        {
            foreach (var path in request.Paths)
            {
                var fullPath = Path.Combine(UnityEngine.Application.streamingAssetsPath, path + ".bytes");
                if (!File.Exists(fullPath)) continue;
                if (Array.IndexOf(BGLoaderForRepoResources.Pathes, path) < 0) return File.ReadAllBytes(fullPath);
                BGRepo.DefaultRepoAssetPath = path;
                var asset = UnityEditor.AssetDatabase.LoadAssetAtPath<UnityEngine.Object>("Assets/StreamingAssets/" + path + ".bytes");
                if (asset != null) BGRepo.DefaultRepoAssetId = asset.GetInstanceID();
                return File.ReadAllBytes(fullPath);
            }

            return null;
        }
    }

    /// <summary>
    /// Loads a database from files given by the editor (BGRepoCustomLoaderModel)
    /// </summary>
    public class BGLoaderForRepoCustom : BGLoaderForRepo
    {
        private readonly BGRepoCustomLoaderModel model;

        public override string Name => "Custom";

        public BGLoaderForRepoCustom(BGRepoCustomLoaderModel model)
        {
            this.model = model ?? throw new BGException("Custom loader model is null");
        }

        public override byte[] Load(LoadRequest request)
        {
            foreach (var path in request.Paths)
            {
                var resource = model.Get(path);
                if (resource != null) return resource.Content;
                if (model.Main == null || Array.IndexOf(BGLoaderForRepoResources.Pathes, path) < 0) continue;
                if (model.Main.Path != null) BGRepo.DefaultRepoAssetPath = model.Main.Path;
                if (model.Main.AssetId != 0) BGRepo.DefaultRepoAssetId = model.Main.AssetId;
                return model.Main.Content;
            }

            return null;
        }
    }

    /// <summary>
    /// Database files of a custom location: the main file and extra files keyed by name without extension
    /// </summary>
    public class BGRepoCustomLoaderModel
    {
        /// <summary>
        /// One database file
        /// </summary>
        public class DatabaseResource
        {
            public readonly string Path;
            public readonly int AssetId;
            private readonly byte[] content;

            public virtual byte[] Content => content;

            protected DatabaseResource()
            {
            }

            public DatabaseResource(byte[] content)
            {
                this.content = content;
            }

            public DatabaseResource(string path, int assetId, byte[] content)
            {
                Path = path;
                AssetId = assetId;
                this.content = content;
            }
        }

        private readonly Dictionary<string, DatabaseResource> name2Resource = new Dictionary<string, DatabaseResource>();

        public readonly DatabaseResource Main;

        public BGRepoCustomLoaderModel(DatabaseResource main)
        {
            Main = main;
        }

        public void Add(string name, DatabaseResource resource) => name2Resource[name] = resource;

        public DatabaseResource Get(string name) => name != null && name2Resource.TryGetValue(name, out var resource) ? resource : null;
    }
}
