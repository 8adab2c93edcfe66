/*
 * Edits and resolves paths for asset-bundle loaders. Here a path is the asset's file name without
 * its extension, and the loader names the bundle the asset must come from. Edit lets the user pick
 * that bundle from all bundle names in the project. ChosePath picks an asset with a project file
 * dialog, and ResolvePath turns a given object into a path; both reject an asset whose bundle
 * differs from the loader's. Each method that reads the bundle name casts the loader to
 * BGAssetLoaderAssetBundle.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGAssetLoaderManagerAssetBundle : BGAssetLoaderManagerA
    {
        public override void Edit(BGAssetLoaderA loader)
        {
            BGAssetLoaderAssetBundle typed = (BGAssetLoaderAssetBundle) loader;

            string[] bundles = AssetDatabase.GetAllAssetBundleNames();
            if (bundles == null || bundles.Length == 0)
            {
                BGEditorUtility.Label("There are no asset bundles in the project");
                return;
            }

            // Ordinal comparison of each project bundle name with the bundle name stored on the
            // loader.
            int i = Array.FindIndex(bundles, s => string.Equals(s, typed.AssetBundle));
            // A stored name that is not among the project's bundles is put at index 0 as
            // "<name>[not found]" and preselected, so the popup still shows it. For bundles
            // {"ui","sfx"} and stored "old", the options become {"old[not found]","ui","sfx"}.
            if (i == -1)
            {
                List<string> stringList = new List<string>(bundles);
                stringList.Insert(0, typed.AssetBundle+"[not found]");
                bundles = stringList.ToArray();
                i = 0;
            }
            
            int chosenIndex = EditorGUILayout.Popup("AssetBundle", i, bundles, BGStyle.Editor_MiniPopup);
            // The value is written back only when the index changes, so picking the "[not found]"
            // entry again leaves the stored name untouched.
            if (i != chosenIndex) typed.AssetBundle = bundles[chosenIndex];
        }


        public override void BeforeEdit(BGAssetLoaderA loader)
        {
            BGAssetBundlesUtil.LoadBundles();
        }


        public override void ChosePath(BGAssetLoaderA loader, string extensions, Action<string> newPathAction)
        {
            BGEditorUtility.OpenFileInProject("Choose file included in AssetBundle", BGEditorPrefs.AssetDirectory, extensions, s =>
            {
                // Remembers the chosen file as the starting location for the next dialog.
                BGEditorPrefs.AssetDirectory = s;

                //we are inside unity and we are sure assetPath is relative already
                string assetPath = BGEditorUtility.GetRelativePath(s);

                // Unity returns the bundle the asset belongs to, including one it inherits from a
                // parent folder; an empty result means no bundle.
                string bundleName = AssetDatabase.GetImplicitAssetBundleName(assetPath);
                BGEditorUtility.ExitIf(string.IsNullOrEmpty(bundleName), "There is no bundle associated with this asset");

                BGAssetLoaderAssetBundle typed = (BGAssetLoaderAssetBundle) loader;

                BGEditorUtility.ExitIf(!string.Equals(bundleName, typed.AssetBundle), "This asset is included into another assetbundle. Expected assetbundle is $, actual is $", typed.AssetBundle, bundleName);

                // Only the file name is kept: "Assets/Art/Hero.prefab" gives "Hero", so folders
                // inside the bundle are not part of the path.
                string path = Path.GetFileNameWithoutExtension(assetPath);
                
                newPathAction(path);
                BGRepoWindow.RepaintInstance();
            });
        }

        public override string ResolvePath(BGAssetLoaderA loader, Object obj)
        {
            string assetPath = AssetDatabase.GetAssetPath(obj);
            // Same checks as ChosePath, but failures throw BGException instead of ending through
            // an exit check.
            BGException.ThrowIf(assetPath == null, "Can not find path for asset", obj);

            //check if in assetbundle
            string bundleName = AssetDatabase.GetImplicitAssetBundleName(assetPath);
            BGException.ThrowIf(string.IsNullOrEmpty(bundleName), "Asset is not included to any asset bundle", obj);

            BGAssetLoaderAssetBundle typed = (BGAssetLoaderAssetBundle) loader;

            BGException.ThrowIf(!string.Equals(bundleName, typed.AssetBundle), "This asset is included into another assetbundle. Expected assetbundle is $, actual is $", typed.AssetBundle, bundleName);

            string path = Path.GetFileNameWithoutExtension(assetPath);

            return path;
        }
    }
}
