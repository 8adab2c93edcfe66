/*
 * Finds the database file by a fixed asset GUID and installs it as the repo's default content
 * model. The main file is read immediately. Sibling files in the same folder that match the p_, v_
 * and locale_ patterns are registered under their names, and each is read only when its content is
 * requested. Loading always clears the previous model first and does nothing while playing or
 * about to enter play mode. EnsureDatabaseIsLoaded rebuilds the model only when none is set, such
 * as after a save has cleared it.
 */
using System;
using System.IO;
using JetBrains.Annotations;
using UnityEditor;
using UnityEngine;
using BansheeGz.BGDatabase;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    [UsedImplicitly]
    public static class BGRepoCustomLocation
    {
        public static string CustomDatabasePath
        {
            get
            {
                // Returns null when no asset with this GUID exists in the project, which turns off
                // every custom-location path.
                string path = AssetDatabase.GUIDToAssetPath("3637ea689da0cff4b8d5c0fb5d609c15");
                if (!string.IsNullOrEmpty(path)) return path;
                return null;
            }
        }

        public static void ClearDatabaseFromCustomLocation() => BGRepo.SetDefaultRepoContentModel(null);

        public static void LoadDatabaseFromCustomLocation()
        {
            // Clearing comes first, so every early return below leaves no custom model installed.
            ClearDatabaseFromCustomLocation();
            // This is true while the editor is switching into play mode but is not yet playing.
            if (!EditorApplication.isPlaying && EditorApplication.isPlayingOrWillChangePlaymode) return;
            if (Application.isPlaying) return;

            string path = CustomDatabasePath;
            if (path == null) return;

            Object asset = AssetDatabase.LoadAssetAtPath<Object>(path);
            if (asset == null) return;

            BGRepo.DefaultRepoAssetPath = path;
            BGRepo.DefaultRepoAssetId = asset.GetInstanceID();

            // The main file is read eagerly; only the sibling files are wrapped in lazy loaders.
            byte[] content = File.ReadAllBytes(path);
            BGRepoCustomLoaderModel customLoaderModel = new BGRepoCustomLoaderModel(new BGRepoCustomLoaderModel.DatabaseResource(BGRepo.DefaultRepoAssetPath, BGRepo.DefaultRepoAssetId, content));
            string dirName = Path.GetDirectoryName(path);
            DirectoryInfo folderInfo = new DirectoryInfo(dirName);

            AddFiles(folderInfo, customLoaderModel, "bansheegz_database_p_*.bytes");
            AddFiles(folderInfo, customLoaderModel, "bansheegz_database_v_*.bytes");
            AddFiles(folderInfo, customLoaderModel, "bansheegz_database_locale_*.bytes");

            BGRepo.SetDefaultRepoContentModel(customLoaderModel);
        }


        private static void AddFiles(DirectoryInfo folderInfo, BGRepoCustomLoaderModel customLoaderModel, string searchPattern)
        {
            FileInfo[] files = folderInfo.GetFiles(searchPattern);
            // Each file is keyed by its name without the extension; for example,
            // bansheegz_database_locale_en.bytes becomes bansheegz_database_locale_en.
            foreach (FileInfo localeInfo in files) customLoaderModel.Add(Path.GetFileNameWithoutExtension(localeInfo.Name), new DatabaseResourceLazyLoader(localeInfo));
        }

        public static void EnsureDatabaseIsLoaded()
        {
            if (BGRepo.DefaultRepoCustomLoaderModel == null) LoadDatabaseFromCustomLocation();
        }


        /// <summary>
        /// Reads nothing when created. Each read of Content converts the full file path to a
        /// project-relative one and loads it again as a TextAsset, so nothing is cached.
        /// </summary>
        private class DatabaseResourceLazyLoader : BGRepoCustomLoaderModel.DatabaseResource
        {
            private readonly FileInfo localeFile;

            public DatabaseResourceLazyLoader(FileInfo localeFile)
            {
                this.localeFile = localeFile;
            }

            public override byte[] Content
            {
                get
                {
                    string relativePath = BGEditorUtility.GetRelativePath(localeFile.FullName);
                    TextAsset asset = AssetDatabase.LoadAssetAtPath<TextAsset>(relativePath);
                    return asset.bytes;
                }
            }
        }
    }
}
