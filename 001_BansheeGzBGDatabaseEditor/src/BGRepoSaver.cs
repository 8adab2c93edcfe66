/*
 * Saves the repo for the repo window, both on demand and as an autosave. The delay and the on/off
 * switch come from editor prefs. Attach subscribes to any change in the default repo, and each
 * change outside loading requests a save through BGSaverA. SaveRepo with a saver defers the write
 * and restores the saver's Changed flag if writing fails. SaveInternal runs the addon hooks, makes
 * a backup, serializes either a single file or the partitions, and commits everything through
 * BGRepoSavingContext. DatabaseAssetPath resolves where the database file lives.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using BansheeGz.BGDatabase;
using Directory = System.IO.Directory;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using FileMode = System.IO.FileMode;
using FileStream = System.IO.FileStream;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGRepoSaver:BGSaverA
    {
        private readonly BGRepoWindow window;

        public BGRepoSaver(BGRepoWindow window, Action refresh) : base(refresh)
        {
            this.window = window;
        }

        protected override float Delay => BGEditorPrefs.RepoAutosaveDelay;

        public override bool Autosave => BGEditorPrefs.RepoAutosave;

        public void Attach()
        {
            // Turns the default repo's events on and then subscribes; Detach removes only the
            // subscription and leaves the events on.
            BGRepo.DefaultEvents.On = true;
            BGRepo.DefaultEvents.OnAnyChange += SaveRequestAction;
        }

        public void Detach()
        {
            BGRepo.DefaultEvents.OnAnyChange -= SaveRequestAction;
            // A save that is still pending is forced before detaching, so the last changes are
            // written.
            if (SaveInProgress) ForceSave();
        }

        private void SaveRequestAction(object sender, EventArgs e)
        {
            // Changes raised while the repo is loading do not request a save.
            if (BGRepo.IsLoading) return;
            SaveRequest();
        }

        public override void Save()
        {
            SaveRepo(this);
            base.Save();
        }

        public static void SaveAndMarkAsSaved()
        {
            SaveRepo();
            if(BGRepoWindow.Active) BGRepoWindow.Instance.MarkRepoSaved();
        }

        public static void SaveRepo(BGRepoSaver saver = null)
        {
            if (!BGRepo.Ok) return;

            if (EditorApplication.isPlaying)
            {
                BGAddonPartition partitionManager = BGRepo.I.Addons.Get<BGAddonPartition>();
                // In play mode, saving with the partition addon enabled throws before anything is
                // written.
                if (partitionManager != null && partitionManager.Enabled) throw new Exception("Saving runtime changes with partitions addon enabled is not supported, cause it may lead to unexpected results. You may disable partition addon temporarily in addon's settings after exiting play mode");
            }

            if (saver != null)
            {
                // The window shows a save in progress until the deferred action runs, which resets
                // the operation to None before writing.
                saver.window.Operation = BGRepoWindow.RequestedOperation.Save;
                // Captured before the delay, so if SaveInternal throws the saver is set back to
                // its earlier changed state and the exception is rethrown; the window repaints in
                // either case.
                bool changed = saver.Changed;
                BGEditorUtility.InvokeDelayed(2, () =>
                {
                    saver.window.Operation = BGRepoWindow.RequestedOperation.None;
                    try
                    {
                        SaveInternal();
                    }
                    catch
                    {
                        saver.Changed = changed;
                        throw;
                    }
                    finally
                    {
                        saver.window.Repaint();
                    }
                });
            }
            else
            {
                SaveInternal();
            }
        }

        private static void SaveInternal()
        {
            try
            {
                string path = DatabaseAssetPath;
                // With no known location, a warning is logged and nothing is written.
                if (path == null)
                {
                    Debug.LogWarning("Can not save database, cause database location is not known!");
                    return;
                }

                // When the delta manager is active it takes over the whole save: addon hooks,
                // backup and file writing are all skipped.
                if (BGDeltaManager.Ok)
                {
                    BGDeltaManager.OnSave(path);
                    return;
                }

                //add serializer options from addons -- all 'before save' for bin, xml...
                List<BGAddon> addons = BGRepo.I.Addons.Addons;
                BGAddonManagerA[] addonManagers = new BGAddonManagerA[addons.Count];
                // One manager per addon, in addon order; every OnBeforeSave runs before any
                // serialization, and every manager's Save runs after the main content has been
                // added to the context.
                for (int i = 0; i < addonManagers.Length; i++) addonManagers[i] = BGAddonManagerA.GetManager(addons[i].GetType());
                for (int i = 0; i < addonManagers.Length; i++) addonManagers[i].OnBeforeSave();

                // The backup is made before any file is overwritten.
                BGBackups.BackUpIfNeeded(path);

                BGRepoSavingContext savingContext = new BGRepoSavingContext();

                BGAddonPartition partitionManager = BGRepo.I.Addons.Get<BGAddonPartition>();
                // Without an enabled partition addon, the whole repo is serialized into the single
                // file at path; otherwise the partition manager adds its own resources.
                if (partitionManager == null || !partitionManager.Enabled)
                {
                    // default only; no time for optimization!
                    byte[] content = BGRepo.I.Save();
                    savingContext.Add(new BGRepoSavingContext.SavingResource(path, content));
                }
                else
                {
                    BGAddonManagerPartition.SaveRepo(partitionManager, path, savingContext);
                }

                for (int i = 0; i < addonManagers.Length; i++) addonManagers[i].Save(savingContext);

                // Files are written only here, after every resource has been collected.
                savingContext.Commit();

                // Clears the custom-location model, so the next EnsureDatabaseIsLoaded rebuilds it
                // from the files just written.
                BGRepo.SetDefaultRepoContentModel(null);

                if (BGSettingsEditor.Ok && BGSettingsEditor.Model.InjectScriptableObjects) BGPaneDataBinding.BindSO();
            }
            catch (Exception e)
            {
                // Shows the error to the user, then rethrows so callers see the failure too.
                EditorUtility.DisplayDialog("Can not save database!", "Can not save database: " + e.Message, "Ok");
                throw;
            }
        }

        /// <summary>
        /// Tried in this order: the custom GUID location, then the asset with DefaultRepoAssetId,
        /// then DefaultRepoAssetPath as a Resources path, then as a project asset path. The result
        /// is null when all of them fail.
        /// </summary>
        public static string DatabaseAssetPath
        {
            get
            {
                string fileName = BGRepoCustomLocation.CustomDatabasePath;
                if (fileName == null)
                {
                    if (BGRepo.DefaultRepoAssetId != 0)
                    {
                        fileName = AssetDatabase.GetAssetPath(BGRepo.DefaultRepoAssetId);
                        if (string.IsNullOrEmpty(fileName)) fileName = null;
                    }
                    if (fileName == null && !string.IsNullOrEmpty(BGRepo.DefaultRepoAssetPath))
                    {
                        TextAsset asset = Resources.Load<TextAsset>(BGRepo.DefaultRepoAssetPath);
                        if (asset != null) fileName = AssetDatabase.GetAssetPath(asset);
                        if (fileName == null)
                        {
                            asset = AssetDatabase.LoadAssetAtPath<TextAsset>(BGRepo.DefaultRepoAssetPath);
                            if (asset != null) fileName = AssetDatabase.GetAssetPath(asset);
                        }
                    }
                }
                return fileName;
            }
        }

        public void MarkSaved() => base.MarkSaved();
    }
}
