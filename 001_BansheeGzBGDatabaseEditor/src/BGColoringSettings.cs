/*
 * Keeps the coloring model in a static field and stores it as JSON, one file per repository, in
 * the settings folder. Coloring counts as enabled exactly when a model is loaded. Enable and
 * Disable create or delete the file and re-init the meta list renderers. Edits mark the model
 * dirty and repaint the main window, and Save trims the model and writes it back.
 */
using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGColoringSettings
    {
        private static bool dirty;


        public static bool Enabled
        {
            get { return model != null; }
        }

        public static BGColoringModel Model
        {
            get { return model; }
        }

        private static string FilePath
        {
            // Returns null while the repository GUID is unknown; for GUID abc the file name is
            // BGS_colors_abc.json inside SettingsFolder.
            get
            {
                string repoGuid = BGSettingsEditor.RepoGuid;
                if (repoGuid == null)
                {
                    return null;
                }

                String fileName = Path.ChangeExtension("BGS_colors_" + repoGuid, "json");
                return Path.Combine(BGSettingsEditor.SettingsFolder, fileName);
            }
        }

        private static string ModelAsJsonString
        {
            get { return JsonUtility.ToJson(model); }
        }

        public static bool Dirty
        {
            get { return dirty; }
        }


        private static BGColoringModel model;

        
       
        public static void TryToLoad()
        {
            // An already loaded model is kept, so reopening the window does not discard unsaved
            // edits.
            if (model != null)
            {
                return;
            }

            // Unlike Load, a missing precondition here just returns without error.
            if (!BGSettingsEditor.Ok)
            {
                return;
            }

            var filePath = FilePath;
            if (string.IsNullOrEmpty(filePath))
            {
                return;
            }

            if (!File.Exists(filePath))
            {
                return;
            }

            Load(File.ReadAllText(filePath));
        }

        /// <summary>
        /// This is the strict reload used by the Reload button: any missing precondition throws,
        /// and the file's contents replace the current model.
        /// </summary>
        public static void Load()
        {
            if (!BGRepo.Ok)
            {
                throw new Exception("Repo is not loaded!");
            }

            var filePath = FilePath;
            if (string.IsNullOrEmpty(filePath))
            {
                throw new Exception("File path is null!");
            }

            if (!File.Exists(filePath))
            {
                throw new Exception("File " + filePath + " does not exist!");
            }

            Load(File.ReadAllText(filePath));
        }

        private static void Load(string content)
        {
            model = JsonUtility.FromJson<BGColoringModel>(content);
            // A freshly read model matches the file, so it starts clean.
            dirty = false;
        }

        public static void Enable()
        {
            var filePath = FilePath;
            if (string.IsNullOrEmpty(filePath))
            {
                throw new Exception("Can not enable colorization- can not resolve file path");
            }

            // An existing file wins over any in-memory model; otherwise the current model or a new
            // empty one is written out, so the file exists from now on.
            if (File.Exists(filePath))
            {
                Load(File.ReadAllText(filePath));
            }
            else
            {
                if (model == null)
                {
                    model = new BGColoringModel();
                }

                File.WriteAllText(filePath, ModelAsJsonString);
            }

            BGMetaListItemRendererProvider.Init();
        }

        public static void Disable()
        {
            // Clearing the model first makes Enabled false before the file is touched.
            model = null;
            var filePath = FilePath;
            if (filePath != null && File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            BGMetaListItemRendererProvider.Init();
        }

        public static void MarkDirty()
        {
            dirty = true;
            BGRepoWindow.RepaintInstance();
        }

        public static void Save()
        {
            if (model == null)
            {
                throw new Exception("Can not save colorization- settings is null!");
            }

            dirty = false;

            // Trim runs before serializing, so whatever it removes is also left out of the file.
            model.Trim();

            var filePath = FilePath;
            if (string.IsNullOrEmpty(filePath))
            {
                throw new Exception("Can not save colorization- can not resolve file path");
            }

            File.WriteAllText(filePath, ModelAsJsonString);
        }
    }
}
