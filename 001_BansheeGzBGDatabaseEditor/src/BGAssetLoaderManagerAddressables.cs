/*
 * Sends Addressables editor operations to a delegate object created by class name at run time, so
 * this manager can only work when that class can be built. Every operation first calls
 * EnsureDelegate, which tries the creation once and logs any failure. It keeps the result in
 * static fields that all instances share. When no delegate exists, the load methods return null,
 * ChosePath stops through an exit check and ResolvePath throws. GetButtonValue turns GUID paths
 * into asset paths before the base class trims them, and UpdateCache calls a static method on the
 * delegate's type through reflection.
 */
using System;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGAssetLoaderManagerAddressables : BGAssetLoaderManagerA
    {
        /// <summary>
        /// Contract the created delegate must fulfil. It mirrors the manager's path and load
        /// methods, but its load methods receive only the path and not the loader.
        /// </summary>
        public interface BGAssetLoaderManagerDelegate
        {
            void ChosePath(BGAssetLoaderA loader, string extensions, Action<string> newPathAction);
            string ResolvePath(BGAssetLoaderA assetLoader, Object obj);
            T TryToLoad<T>(string path) where T : Object;
            T[] TryToLoadAll<T>(string path) where T : Object;
        }
        
        /// <summary>
        /// Triggers the one-time creation attempt, but can still return null, so callers must check
        /// the result, as UpdateCache does.
        /// </summary>
        public static BGAssetLoaderManagerDelegate DelegateManager
        {
            get
            {
                EnsureDelegate();
                return delegateManager;
            }
        }

        /// <summary>
        /// Full type name passed to BGUtil.Create. Any exception from that call is caught and
        /// logged, and a null result is also treated as no delegate.
        /// </summary>
        private const string delegateClass = "BansheeGz.BGDatabase.Editor.BGAssetLoaderManagerAddressablesDelegate";
        private const string noDelegate = "Can not load delegate manager with class" + delegateClass;
        private static BGAssetLoaderManagerDelegate delegateManager;
        /// <summary>
        /// Set before the first attempt, so a failed creation is not retried while this static
        /// state lives.
        /// </summary>
        private static bool loaderDelegateLoadAttempted;
        /// <summary>
        /// Lets BeforeEdit report the missing runtime delegate only once, not on every edit.
        /// </summary>
        private static bool WarningShown;

        public override void BeforeEdit(BGAssetLoaderA loader)
        {
            // Checks the runtime loader's own LoaderDelegate, not the editor delegate held here.
            // The flag is set before Exit is called, so the message cannot repeat even if Exit
            // interrupts the call.
            if (BGAssetLoaderAddressables.LoaderDelegate == null && !WarningShown)
            {
                WarningShown = true;
                BGEditorUtility.Exit(
                    "Your BGDatabase Addressables plug-in is not installed or outdated. Please, download the latest version at www.vendor.example/BGDatabase/Downloads/");
            }
        }

        public override T TryToLoad<T>(string path, BGAssetLoaderA loader)
        {
            EnsureDelegate();
            BGAssetLoaderManagerDelegate tmpDelegateManager = delegateManager;
            return tmpDelegateManager == null ? null : tmpDelegateManager.TryToLoad<T>(path);
        }
        
        public override T[] TryToLoadAll<T>(string path, BGAssetLoaderA loader)
        {
            EnsureDelegate();
            return delegateManager?.TryToLoadAll<T>(path);
        }

        public override void ChosePath(BGAssetLoaderA loader, string extensions, Action<string> newPathAction)
        {
            EnsureDelegate();
            // Without a delegate, the exit check stops the action with the noDelegate message,
            // before the dereference below.
            BGEditorUtility.ExitIf(delegateManager == null, noDelegate);
            delegateManager.ChosePath(loader, extensions, newPathAction);
        }

        public override string ResolvePath(BGAssetLoaderA assetLoader, Object obj)
        {
            // Passing true makes a missing delegate throw an Exception here, because ResolvePath
            // has no null result to fall back on.
            EnsureDelegate(true);
            return delegateManager.ResolvePath(assetLoader, obj);
        }
        
        public override string GetButtonValue(string path, Object value, BGAssetLoaderA loader)
        {
            // For the loader named "AddressablesByGuid" the stored path is a GUID. It is mapped to
            // an asset path such as "Assets/Art/Hero.prefab", which the base method cuts to
            // "Hero.prefab". An unknown GUID gives an empty asset path, and then the GUID itself
            // is shown.
            if (!string.IsNullOrEmpty(path) && "AddressablesByGuid".Equals(loader.Name))
            {
                string assetPath = AssetDatabase.GUIDToAssetPath(path);
                if (!string.IsNullOrEmpty(assetPath)) path = assetPath;
            }
            return base.GetButtonValue(path, value, loader);
        }



        private static void EnsureDelegate(bool throwException = false)
        {
            if (delegateManager == null && !loaderDelegateLoadAttempted)
            {
                loaderDelegateLoadAttempted = true;

                try
                {
                    delegateManager = BGUtil.Create<BGAssetLoaderManagerDelegate>(delegateClass);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }

                if (delegateManager == null)
                {
                    Debug.Log("Important!! Addressables plug-in for BGDatabase is not installed or outdated! Please, download the latest version: https://www.vendor.example/BGDatabase/Downloads/RuntimeAddressables/");
                }
            }

            if (delegateManager != null) return;

            if (throwException) throw new Exception(noDelegate);
        }


        public static void UpdateCache()
        {
            BGAssetLoaderManagerDelegate manager = DelegateManager;
            if (manager == null)
                throw new BGException("Addressables plugin is not installed or outdated");
            
            // Looks up a public static method named UpdateCache on the delegate's run-time type
            // and invokes it with no target and no arguments. If the type lacks the method, a
            // BGException asks for a newer plug-in.
            MethodInfo initializeAsyncMethodInfo = manager.GetType().GetMethod("UpdateCache", BindingFlags.Public | BindingFlags.Static);
            if (initializeAsyncMethodInfo == null)
                throw new BGException("Addressables plugin is outdated. Please, upgrade to plugin version 1.2 at least!");
            
            initializeAsyncMethodInfo.Invoke(null, null);
        }
    }
}
