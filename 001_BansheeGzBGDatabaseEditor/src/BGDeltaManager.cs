/*
 * Keeps the editor's database in step with a delta file. When delta mode is set up and the file
 * exists, LoadDelta reads the delta and applies it to the live repo with events switched off, and
 * OnSave writes the difference between the database asset on disk and the live repo back to that
 * file. SavedRepo lazily loads the asset alone as the baseline that IsAdded, IsChanged and
 * GetStatistics compare rows against. The shared deltaAdded flag keeps the delta from being
 * applied twice and blocks saving until it was applied; OnLoad clears it so the next load applies
 * it again.
 */
using System;
using System.IO;
using BansheeGz.BGDatabase;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

public static class BGDeltaManager
{
    /// <summary>
    /// Set to true only after a delta was applied without error; LoadDelta returns early while it
    /// is set, and OnSave refuses to write while it is false.
    /// </summary>
    private static bool deltaAdded;
    /// <summary>
    /// Baseline cache, null until SavedRepo is first read; Load and Unload set it back to null so
    /// the asset is read again on the next access.
    /// </summary>
    private static BGRepo savedRepo;

    /// <summary>
    /// Cached highlight textures for added and changed rows; ResetStyles sets both back to null.
    /// </summary>
    private static Texture addedTexture, changedTexture;

    /// <summary>
    /// The indicator needs a usable delta file and an editor that is neither playing nor about to
    /// start playing.
    /// </summary>
    public static bool IndicatorOn => Ok && !Application.isPlaying && !BGUtil.IsAboutToStartInEditor;

    /// <summary>
    /// is delta file set
    /// </summary>
    public static bool Ok => Error == null;

    /// <summary>
    /// Error message 
    /// </summary>
    public static string Error
    {
        // Checks run in order and the first failure wins; for example, with settings loaded, delta
        // mode on and a path set to a missing file, the result is "Delta file does not exist".
        // Null means the delta is usable.
        get
        {
            if (!BGSettingsEditor.OkWithLoad) return "Settings not loaded";

            var settings = BGSettingsEditor.Model;
            if (!settings.DeltaMode) return "Delta mode is disabled";

            if (string.IsNullOrEmpty(settings.DeltaPath)) return "Delta file is not set";

            return File.Exists(settings.DeltaPath) ? null : "Delta file does not exist";
        }
    }

    /// <summary>
    /// Saved repo (delta source)
    /// </summary>
    public static BGRepo SavedRepo
    {
        get
        {
            if (savedRepo != null) return savedRepo;

            savedRepo = new BGRepo();
            // The baseline comes from the saved asset bytes only, so it never contains the delta;
            // any row in the live repo that differs from it is shown as a delta change.
            savedRepo.Load(File.ReadAllBytes(BGRepoSaver.DatabaseAssetPath));
            return savedRepo;
        }
    }

    public static Texture TextureAdded
    {
        get
        {
            Color color;
            // The tint depends on the editor skin, and any skin other than Light or Dark throws.
            switch (BGStyle.GuiSkin)
            {
                case BGGuiSkin.Light: color = new Color(0, 1, 0, 0.07f); break;
                case BGGuiSkin.Dark: color = new Color(0.36f, 1, 0.67f, 0.24f); break;
                default: throw new ArgumentOutOfRangeException();
            }

            return BGEditorUtility.GetTexture(ref addedTexture, color);
        }
    }

    public static Texture TextureChanged
    {
        get
        {
            Color color;
            switch (BGStyle.GuiSkin)
            {
                case BGGuiSkin.Light: color = new Color(0, 0.02f, 1, 0.07f); break;
                case BGGuiSkin.Dark: color = new Color(0.78f, 0.47f, 1, 0.4f); break;
                default: throw new ArgumentOutOfRangeException();
            }

            return BGEditorUtility.GetTexture(ref changedTexture, color);
        }
    }

    /// <summary>
    /// true if this entity was added (by entity id)
    /// </summary>
    public static bool IsAdded(BGEntity entity) => SavedRepo.GetMeta(entity.MetaId)?.HasEntity(entity.Id) == false;

    /// <summary>
    /// returns true if
    /// entity and field and savedField is not null
    /// entity was found in savedMeta, but Index differs from current
    /// or savedField stored value differs from @field stored value
    /// </summary>
    public static bool IsChanged(BGField field, BGEntity entity, BGField savedField, ref int savedEntityIndex)
    {
        // Missing inputs count as unchanged rather than raising an error.
        if (entity == null || field == null || savedField == null) return false;

        var savedEntity = savedField.Meta.GetEntity(entity.Id);
        if (savedEntity == null) return false;

        // The ref value is written only when the row exists in the saved meta, so the caller's
        // value stays as it was otherwise.
        savedEntityIndex = savedEntity.Index;
        // Values are compared by each repo's own row index, because the same entity id may sit at
        // different rows in the two repos.
        return !field.AreStoredValuesEqual(savedField, entity.Index, savedEntityIndex);
    }

    public static void OnSave(string databaseAssetPath)
    {
        if (BGEditorPrefs.RepoAutosave) Debug.LogError("BGDatabase: Repo autosave is not supported. Please, select Settings->Saving and toggle off 'Repo autosave' parameter");
        else
        {
            // ExitIf aborts the save when its condition holds, so nothing reaches the delta file.
            BGEditorUtility.ExitIf(Application.isPlaying, "Can not save delta in playmode");
            BGEditorUtility.ExitIf(!deltaAdded, "Unexpected error: can not save delta file, cause it was not loaded: try to Reload database");

            // The delta is computed from a fresh copy of the asset to the live repo, so the file
            // holds every difference currently in the editor.
            var repo = new BGRepo();
            repo.Load(File.ReadAllBytes(databaseAssetPath));
            var delta = BGRepoDelta.Create(repo, BGRepo.I);
            var bytes = delta.Save();
            File.WriteAllBytes(BGSettingsEditor.Model.DeltaPath, bytes);
        }
    }

    /// <summary>
    /// Unlike OnLoad, this keeps the flag, so an already applied delta is not applied a second
    /// time.
    /// </summary>
    public static void OnEnable() => LoadDelta();

    public static void OnLoad()
    {
        deltaAdded = false;
        LoadDelta();
    }

    private static void LoadDelta()
    {
        if (!Ok || !BGRepo.Ok) return;
        if (deltaAdded) return;

        //otherwise isPlaying check can throw exception
        if (Application.isPlaying || EditorApplication.isPlayingOrWillChangePlaymode && !EditorApplication.isPlaying) return;

        try
        {
            // Without the modding addon, null protection is passed to ApplyTo.
            var addon = BGRepo.I.Addons.Get<BGAddonModding>();
            var delta = BGRepoDelta.LoadStatic(File.ReadAllBytes(BGSettingsEditor.Model.DeltaPath));
            // Events are off while the delta is applied, so the bulk changes raise no per-change
            // events.
            BGRepo.I.Events.WithEventsDisabled(() => { delta.ApplyTo(BGRepo.I, addon?.RepoProtection); });
            deltaAdded = true;
        }
        catch (Exception e)
        {
            // Unity uses ExitGUIException to abort a GUI pass, so it is passed on instead of being
            // reported as a load failure.
            if (e is ExitGUIException) throw;

            // The flag stays false, so a later OnSave refuses to overwrite the delta file.
            deltaAdded = false;
            Debug.Log("Can not load delta file! see exception below");
            Debug.LogException(e);
        }
    }

    /// <summary>
    /// unload delta file
    /// </summary>
    public static void Unload()
    {
        // Reloads the repo without calling LoadDelta, so the editor shows the database without the
        // delta.
        savedRepo = null;
        BGRepo.Load();
    }

    /// <summary>
    /// loads delta file
    ///  <remarks>if db is changed, or delta file changed will need to reload</remarks>
    /// </summary>
    public static void Load()
    {
        savedRepo = null;
        BGRepo.Load();
        LoadDelta();
    }

    public static void GetStatistics(BGId metaId, out int added, out int updated, out int deleted)
    {
        // All three counts stay zero when the meta is missing from either repo.
        added = updated = deleted = 0;

        var savedMeta = SavedRepo.GetMeta(metaId);
        if (savedMeta == null) return;

        var meta = BGRepo.I[metaId];
        if (meta == null) return;

        // The first pass counts live rows that are absent from the baseline as added and compares
        // the rest for changes.
        var size = meta.CountEntities;
        for (var i = 0; i < size; i++)
        {
            var entity = meta.GetEntity(i);
            var savedEntity = savedMeta.GetEntity(entity.Id);
            if (savedEntity == null)
            {
                added++;
                continue;
            }

            if (BGRepoDeltaUtils.IsChanged(entity, savedEntity)) updated++;
        }

        // The second pass counts baseline rows removed from the live meta. For example, saved ids
        // {A,B} and live ids {B,C} with B edited give added 1, updated 1, deleted 1.
        size = savedMeta.CountEntities;
        for (var i = 0; i < size; i++)
        {
            var entity = savedMeta.GetEntity(i);
            if (BGRepoDeltaUtils.IsDeleted(meta, entity.Id)) deleted++;
        }
    }

    public static void ResetStyles()
    {
        addedTexture = null;
        changedTexture = null;
    }
}
