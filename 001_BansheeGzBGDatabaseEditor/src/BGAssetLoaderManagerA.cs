using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Base class for loader managers
    /// </summary>
    public abstract class BGAssetLoaderManagerA
    {
        /// <summary>
        /// Implement this interface if you need to cache some data on Field or BGMeta change
        /// </summary>
        public interface UpdatableCache
        {
            [UsedImplicitly] void Update();
        }
        
        public class AssetLoaderManagerDescriptor : BGAttribute
        {
            public Type Target;
        }

        /// <summary>
        /// Filled lazily on first access; the Resources and Addressables loaders use the two shared
        /// instances below in GetShared instead of this map.
        /// </summary>
        [NotNull] private static readonly Dictionary<Type, BGAssetLoaderManagerA> type2Manager = new Dictionary<Type, BGAssetLoaderManagerA>();

        [NotNull] private static readonly BGAssetLoaderManagerResources resourcesManager = new BGAssetLoaderManagerResources();
        [NotNull] private static readonly BGAssetLoaderManagerAddressables addressablesManager = new BGAssetLoaderManagerAddressables();

        
        private static Dictionary<Type, BGAssetLoaderManagerA> Type2Manager
        {
            get
            {
                // An empty map triggers discovery, so if discovery finds nothing it is retried on
                // every access.
                if (type2Manager.Count == 0)
                {
                    BGEditorUtility.LoadManagers<BGAssetLoaderManagerA, BGAssetLoaderA.AssetLoaderDescriptor>(BGAssetLoaderA.LoaderTypes, type2Manager);
                }

                return type2Manager;
            }
        }

        /// <summary>
        /// Generic method, return manager for passed asset loader type
        /// </summary>
        [CanBeNull]
        public static BGAssetLoaderManagerA GetManager([NotNull] Type loaderType) => BGUtil.Get(Type2Manager, loaderType);
        
        /// <summary>
        /// Return shared managers
        /// </summary>
        [CanBeNull]
        public static BGAssetLoaderManagerA GetShared([NotNull] BGAssetLoaderA loader)
        {
            // Resources and Addressables loaders always get the static shared managers; other
            // loader types are looked up by exact runtime type and may yield null.
            BGAssetLoaderManagerA result = loader switch
            {
                BGAssetLoaderResources _ => resourcesManager,
                BGAssetLoaderAddressables _ => addressablesManager,
                _ => GetManager(loader.GetType()),
            };

            return result;
        }

        /// <summary>
        /// Called when user press button with value name near paths. Path is disabled. 
        /// </summary>
        public virtual void Edit(BGAssetLoaderA loader)
        {
        }

        /// <summary>
        /// Called before editing. loader is not null.
        /// </summary>
        public virtual void BeforeEdit(BGAssetLoaderA loader)
        {
        }

        /// <summary>
        /// Load with some exception handlers for better user experience
        /// </summary>
        public virtual T TryToLoad<T>(string path, [NotNull] BGAssetLoaderA loader) where T : Object => loader.Load<T>(path);

        /// <summary>
        /// Overridable version of method LoadAll
        /// </summary>
        public virtual T[] TryToLoadAll<T>(string path, [NotNull] BGAssetLoaderA loader) where T : Object => loader.LoadAll<T>(path);

        /// <summary>
        /// Returns the last segment after '/' or '\\'; for "Sprites/Hero.png" the label is
        /// "Hero.png". A trailing separator keeps the whole path, and null or empty gives "".
        /// </summary>
        [CanBeNull]
        public virtual String GetButtonValue([CanBeNull] string path, [CanBeNull] UnityEngine.Object value, [NotNull] BGAssetLoaderA loader)
        {
            if (string.IsNullOrEmpty(path)) return "";

            int i = Math.Max(path.LastIndexOf('/'), path.LastIndexOf('\\'));
            if (i >= 0 && i < path.Length - 1) path = path.Substring(i + 1);

            return path;
        }
        
        /// <summary>
        /// Chose new path from file system
        /// </summary>
        public abstract void ChosePath(BGAssetLoaderA loader, string extensions, Action<string> newPathAction);


        /// <summary>
        /// Resolve path for object, to be used in path/guid in asset loader
        /// </summary>
        public abstract string ResolvePath(BGAssetLoaderA assetLoader, Object obj);
    }
}
