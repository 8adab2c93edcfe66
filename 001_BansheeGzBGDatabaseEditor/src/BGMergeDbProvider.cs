/*
 * Supplies one side of a database merge and draws the editor row for choosing it; the side is
 * either the live in-memory database or a database loaded from a file path. When UseSettings is
 * on, the path is read from the editor settings model at construction and written back there
 * whenever SetRepoPath runs. The Repo property loads lazily and caches the result. EnsureRepo
 * discards the cache, reloads, and asks the user to confirm when partition data looks incomplete.
 * Custom mergers registered on BGMerger are notified after each file load and after each copy to
 * file.
 */
using System;
using System.IO;
using System.Text;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeDbProvider
    {
        /// <summary>
        /// Default means the live in-memory database; each other value picks which settings field
        /// holds the file path.
        /// </summary>
        public enum RoleEnum
        {
            Default, Merge2Db2, Merge3Db2, Merge3Db0
        }

        public string DBName => dbName;

        private readonly string dbName;
        private readonly RoleEnum role;
        private bool useSettings;
        private string repoPath;

        /// <summary>
        /// Cached database; null until first requested through Repo, and cleared by ResetRepo so
        /// the next access reloads.
        /// </summary>
        private BGRepo repo;

        /// <summary>
        /// Loads on first access. If loading fails or the path is missing, the result stays null
        /// and the next access tries again.
        /// </summary>
        public BGRepo Repo
        {
            get
            {
                if (repo != null) return repo;
                LoadRepo();
                return repo;
            }
        }

        public bool UseSettings
        {
            get => useSettings;
            set => useSettings = value;
        }


        /// <summary>
        /// Fills repo and returns true only when a file loaded but loading all of its partitions
        /// threw. For Default it takes BGRepo.I. For file roles with an empty or absent path, it
        /// leaves repo untouched, which is why EnsureRepo and Copy call ResetRepo first.
        /// </summary>
        private bool LoadRepo()
        {
            var partitionModelChanged = false;
            if (role == RoleEnum.Default) repo = BGRepo.I; //direct repo state is stored in the repo itself
            else
            {
                if (!string.IsNullOrEmpty(repoPath) && File.Exists(repoPath))
                {
                    try
                    {
                        repo = new BGLoaderForRepoFile(repoPath).Load();
                        //check partition model state, otherwise it can throw exceptions when compared
                        var partition = repo.Addons.Get<BGAddonPartition>();
                        if (partition != null)
                            try
                            {
                                // Loading every partition here makes partition data present before
                                // comparison; a failure is only recorded, not rethrown.
                                partition.LoadAll();
                            }
                            catch //default partition model and current partition model may not match, don't save it and remember to alert the user
                            {
                                partitionModelChanged = true;
                            }

                        // Custom mergers see each successfully loaded file database before it is
                        // cached for callers.
                        foreach (var merger in BGMerger.CustomMergers) merger.OnLoad(repo);
                    }
                    catch (Exception e)
                    {
                        repo = null;
                        Debug.LogException(e);
                    }
                }
            }

            return partitionModelChanged;
        }

        public BGMergeDbProvider(string dbName, RoleEnum role, bool useSettings)
        {
            this.dbName = dbName;
            this.role = role;
            this.useSettings = useSettings;
            // Only file roles read an initial path from settings; with Default or useSettings
            // false, repoPath starts null.
            if (useSettings)
                switch (role)
                {
                    case RoleEnum.Merge2Db2:
                        repoPath = BGSettingsEditor.Model.Merge2Db2;
                        break;
                    case RoleEnum.Merge3Db2:
                        repoPath = BGSettingsEditor.Model.Merge3Db2;
                        break;
                    case RoleEnum.Merge3Db0:
                        repoPath = BGSettingsEditor.Model.Merge3Db0;
                        break;
                }
        }

        /// <summary>
        /// Draws one horizontal row. For Default it shows a disabled, always-checked toggle and a
        /// Copy button; for file roles it shows an editable path field and a file picker.
        /// </summary>
        public void Gui()
        {
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Database " + dbName, 84);
                switch (role)
                {
                    case RoleEnum.Default:
                        using (BGUsingEditor.DisableGUI(role == RoleEnum.Default))
                            BGEditorUtility.Toggle("Use default in-memory database", true, v => { },
                                GUILayout.Width(220));
                        GUILayout.FlexibleSpace();
                        if (BGEditorUtility.Button(new GUIContent("Copy", "Copy database (" + dbName + ") to a file"),
                                120))
                            Copy();
                        break;
                    default:
                        BGEditorUtility.Label("Database path:", 100);
                        TextFileName(() => repoPath, SetRepoPath);
                        if (BGEditorUtility.Button(
                                new GUIContent("Select file", "Select database file you want to merge"), 120))
                            Open();
                        break;
                }
            });
        }

        /// <summary>
        /// Calls the setter only when the text changes, so SetRepoPath and its settings change
        /// event are not triggered on every repaint.
        /// </summary>
        private void TextFileName(Func<string> getter, Action<string> setter)
        {
            var current = getter();
            // With a null path the field returns an empty string, which differs from null, so the
            // first draw stores an empty path.
            var newName = GUILayout.TextField(current ?? "", BGStyle.Editor_textField);
            if (string.Equals(newName, current)) return;
            setter(newName);
        }

        /// <summary>
        /// Writes the database to a user-chosen .bytes file. It calls ResetRepo first so Repo is
        /// fetched anew, then lets custom mergers save with the same path. When the file is inside
        /// the project, it is imported so the asset database picks it up.
        /// </summary>
        private void Copy()
        {
            BGEditorUtility.ExitIf(Repo == null, "Database " + dbName + " is not loaded");
            BGEditorUtility.SaveFile("Copy database", BGEditorPrefs.SettingsMergeFolder ?? Application.dataPath,
                "BGDatabaseCopy", "bytes", path =>
                {
                    BGEditorUtility.CatchException(() =>
                    {
                        ResetRepo();
                        BGEditorUtility.Throw(Repo == null, "Repo " + dbName + " is not loaded");
                        File.WriteAllBytes(path, Repo.Save());

                        //call save for custom mergers
                        BGMerger.CustomMergers.ForEach(merger => merger.OnSave(path, Repo));

                        if (BGEditorUtility.PathUnderProject(path)) AssetDatabase.ImportAsset(BGEditorUtility.GetRelativePath(path));

                        BGEditorUtility.ExitOk("Copied successfully!");
                    }, null, null, true);
                });
        }

        private void ResetRepo()
        {
            repo = null;
        }

        /// <summary>
        /// Lets the user pick an existing .bytes file, remembers its folder as the start folder for
        /// later dialogs, then stores the path through SetRepoPath.
        /// </summary>
        private void Open()
        {
            BGEditorUtility.OpenFile("Open database file", BGEditorPrefs.SettingsMergeFolder ?? Application.dataPath,
                "bytes", path =>
                {
                    BGEditorUtility.ExitIf(!File.Exists(path), "Can not open file: file does not exist");
                    var folder = Path.GetDirectoryName(path);
                    if (!string.IsNullOrEmpty(folder)) BGEditorPrefs.SettingsMergeFolder = folder;
                    SetRepoPath(path);
                });
        }


        /// <summary>
        /// Updates the path and, for file roles with UseSettings on, writes it to the matching
        /// settings field and raises the settings change. The cached repo is not reset here, so it
        /// stays cached until ResetRepo or EnsureRepo runs.
        /// </summary>
        public void SetRepoPath(string path)
        {
            repoPath = path;
            if (useSettings)
                switch (role)
                {
                    case RoleEnum.Merge2Db2:
                        BGSettingsEditor.Model.Merge2Db2 = path;
                        BGSettingsEditor.FireChange();
                        break;
                    case RoleEnum.Merge3Db2:
                        BGSettingsEditor.Model.Merge3Db2 = path;
                        BGSettingsEditor.FireChange();
                        break;
                    case RoleEnum.Merge3Db0:
                        BGSettingsEditor.Model.Merge3Db0 = path;
                        BGSettingsEditor.FireChange();
                        break;
                }
        }

        /// <summary>
        /// Two providers match when both are Default, or when both paths resolve to the same
        /// absolute path ignoring case; a Default provider never matches a file provider. For
        /// example, 'Assets/db.bytes' and 'assets/../Assets/DB.bytes' compare equal.
        /// </summary>
        public bool ArePathsEqual(BGMergeDbProvider provider)
        {
            if (role == RoleEnum.Default || provider.role == RoleEnum.Default) return role == provider.role;
            var absolute1 = Path.GetFullPath(repoPath);
            var absolute2 = Path.GetFullPath(provider.repoPath);
            return string.Equals(absolute1, absolute2, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Always reloads from scratch and throws when nothing could be loaded. It also throws when
        /// a partition load failed and the user declines the ConfirmPartitionsOk warning; otherwise
        /// it returns the fresh repo.
        /// </summary>
        public BGRepo EnsureRepo()
        {
            ResetRepo();
            var partitionModelChanged = LoadRepo();
            BGEditorUtility.Throw(repo == null, "Database " + dbName + " can not be loaded.");

            if (partitionModelChanged && !ConfirmPartitionsOk)
                throw new Exception("Repo " + dbName + " loading is aborted");

            return repo;
        }

        /// <summary>
        /// Counts how many entities, across all non-nested tables, the default partition model
        /// assigns to each partition, then asks the user to confirm if any partition is empty.
        /// Returns true without asking when there is no partition addon, no partition table, zero
        /// partitions, or no empty partition. Requires repo to be loaded.
        /// </summary>
        public bool ConfirmPartitionsOk
        {
            get
            {
                var partition = repo.Addons.Get<BGAddonPartition>();
                if (partition == null) return true;

                var entity = partition.PartitionMeta;
                if (entity == null || entity.CountEntities == 0) return true;
                var partitions = entity.CountEntities;
                var partitionedCount = new int[partitions];
                repo.ForEachMeta(meta =>
                {
                    if (meta is BGMetaNested) return; //we ignore nested custom lists
                    var partitionModel = BGMetaPartitionModelProvider.GetDefault(meta);
                    if (partitionModel == null) return;
                    for (var i = 0; i < meta.CountEntities; i++)
                    {
                        var partitionIndex = partitionModel.GetPartitionIndex(meta.GetEntity(i));
                        if (partitionIndex == null) continue;
                        var index = partitionIndex.GetValueOrDefault();
                        // Indexes outside the partition table are skipped; with 3 partitions, an
                        // index of 3 or -1 is ignored.
                        if (index < 0 || index >= partitionedCount.Length) continue;
                        partitionedCount[index]++;
                    }
                });
                var stringBuilder = new StringBuilder("");
                var count = 0;
                // Builds a bracketed list of empty partition names, e.g. '[A], [B], [C]'. At most
                // four names are listed: the fifth empty partition adds an 'and ... more' suffix
                // instead of its name and stops the loop.
                for (var i = 0; i < partitionedCount.Length; i++)
                {
                    if (partitionedCount[i] > 0) continue;
                    if (++count == 5)
                    {
                        stringBuilder.Append($" and {partitionedCount.Length} more");
                        break;
                    }

                    if (count > 1)
                        stringBuilder.Append(", ");
                    stringBuilder.Append('[').Append(entity[i].Name).Append(']');
                }

                // count stays zero when no partition is empty, so the dialog only appears when at
                // least one is.
                return count <= 0 || BGEditorUtility.Confirm(
                           $"DB {dbName} warning! Partition addon is enabled and the following partitions {stringBuilder} do not have any data in the database. Are you sure you want to continue?");
            }
        }
    }
}
