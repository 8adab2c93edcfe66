/*
 * Keeps the database editor's preferences in Unity's EditorPrefs, with a static dictionary in
 * front of it as a read cache. Each typed property reads through Get, which returns the cached
 * value for a key or loads it once from EditorPrefs through a provider lambda and caches it.
 * Setters write the cache and EditorPrefs together. Colors and Vector2 values are stored as
 * strings of floats joined by '|'. The Reset methods and DeleteKey clear both the cache entry and
 * the stored key, so the next read falls back to a default. All entries share one dictionary keyed
 * only by string, so each key must always be read and written with the same type, or the cast in
 * Get fails.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGEditorPrefs
    {

        /// <summary>
        /// Fallback colors returned by GetColor when nothing is stored under the matching key or
        /// the stored string is malformed. The DS-suffixed colors have their own keys and defaults,
        /// separate from the plain ones.
        /// </summary>
        private static readonly Color DefaultCurrentColor = new Color(0, 0, 1, 0.1f);
        private static readonly Color DefaultSelectedColor = new Color(0, 1, 0, 0.1f);

        private static readonly Color DefaultCurrentColorDS = new Color(1, 1, 1, 0.15f);
        private static readonly Color DefaultSelectedColorDS = new Color(0, 1, 0, 0.1f);

        private static readonly Color DefaultAssetBackColor = Color.white;
        private static readonly Color DefaultAssetBackColorDS = new Color(0.16f, 0.16f, 0.16f, 1);


        /// <summary>
        /// Inclusive bounds for SpritePreviewSize. They are applied on both read and write, so a
        /// missing key, which EditorPrefs reads as 0, comes back as 64.
        /// </summary>
        public const int minSpritePreview = 64;
        public const int maxSpritePreview = 148;

        /// <summary>
        /// These strings are both the EditorPrefs keys and the cache keys in key2Value. Changing
        /// one orphans any value already saved under the old string.
        /// </summary>
        private const string AssetDirectoryKey = "BansheeGZ.BGDatabase.AssetDirectory";

        private const string RepoAutosaveKey = "BansheeGZ.BGDatabase.RepoAutosave";
        private const string RepoAutosaveDelayKey = "BansheeGZ.BGDatabase.RepoAutosaveDelay";

        private const string SettingsAutosaveKey = "BansheeGZ.BGDatabase.SettingsAutosave";
        private const string SettingsAutosaveDelayKey = "BansheeGZ.BGDatabase.SettingsAutosaveDelay";

        private const string EntityAutosaveKey = "BansheeGZ.BGDatabase.EntityAutosave";
        private const string EntityAutosaveWarningKey = "BansheeGZ.BGDatabase.EntityAutosaveWarning";

        public const string SettingsFileKey = "BansheeGZ.BGDatabase.SettingsFile";
        private const string SettingsMergeFolderKey = "BansheeGZ.BGDatabase.MergeFolder";


        private const string DefaultAssetLoaderKey = "BansheeGZ.BGDatabase.DefaultAssetLoader";
        private const string DefaultAssetLoaderConfigKey = "BansheeGZ.BGDatabase.DefaultAssetLoaderConfig";

        private const string CurrentRowColorKey = "BansheeGZ.BGDatabase.CurrentRowColor";
        private const string SelectedRowColorKey = "BansheeGZ.BGDatabase.SelectedRowColor";

        private const string VerticalTabKey = "BansheeGZ.BGDatabase.VerticalTab";

        private const string SortSpritesAlphabeticalKey = "BansheeGZ.BGDatabase.SortSpritesAlphabetical";
        private const string AutoRepackAtlasKey = "BansheeGZ.BGDatabase.AutoRepackAtlas";
        private const string DisableDeleteWarningKey = "BansheeGZ.BGDatabase.DisableDeleteWarning";
        private const string SpritePreviewSizeKey = "BansheeGZ.BGDatabase.SpritePreviewSize";
        private const string SpritePreviewStretchKey = "BansheeGZ.BGDatabase.SpritePreviewStretch";

        private const string DisableCopyPasteModeKey = "BansheeGZ.BGDatabase.DisableCopyPasteMode";

        private const string CaseInsensitiveCheckKey = "BansheeGZ.BGDatabase.CaseInsensitiveCheck";

        private const string ShowFirstSpriteOnlyKey = "BansheeGZ.BGDatabase.ShowFirstSpriteOnly";

        private const string SortNamesAlphabeticalKey = "BansheeGZ.BGDatabase.SortNamesAlphabetical";
        private const string RichTextKey = "BansheeGZ.BGDatabase.RichText";
        /// <summary>
        /// A nullable backing field so RichText reads EditorPrefs at most once; null means not
        /// loaded yet.
        /// </summary>
        private static bool? richText;
        private const string UseTableInEntitySelectorKey = "BansheeGZ.BGDatabase.UseTableInES";

        private const string GuiSkinKey = "BansheeGZ.BGDatabase.GuiSkin";

        private const string CurrentRowColorDSKey = "BansheeGZ.BGDatabase.CurrentRowColorDS";
        private const string SelectedRowColorDSKey = "BansheeGZ.BGDatabase.SelectedRowColorDS";

        private const string AssetBackColorKey = "BansheeGZ.BGDatabase.AssetBackColor";
        private const string AssetBackColorDSKey = "BansheeGZ.BGDatabase.AssetBackColorDS";


        /// <summary>
        /// Public, unlike most keys, so it can be passed to the public key-based methods below. Its
        /// nullable field caches the value in the same way as richText.
        /// </summary>
        public const string DoNotSyncActiveTableKey = "BGZ.D.DNST";
        static bool? doNotSyncActiveTable;

        private const string SubAssetsKey = "BGZ.D.SubAssets";

        private const string DisableRuntimeWarningsOnSaveKey = "BGZ.D.DisableRWOS";
        private const string DisableExportImportConfirmationKey = "BGZ.D.DisableEIC";
        public const string RegularWindowForHashtableKey = "BGZ.D.RTFH";
        private const string IgnoreNavigationHistoryWithoutEntityKey = "BGZ.D.IgnoreNWE";
        private const string DisableNavigationButtonsKey = "BGZ.D.DisableNB";
        private const string DisableRightClickNavigationKey = "BGZ.D.DisableRCN";
        private const string SaveEntitySelectorKey = "BGZ.D.SaveESK";
        public const string ShowFBConvertableKey = "BGZ.D.FBC";
       
        
        public const string ShowPopupEditorColumnKey = "BGZ.D.SPEC";
        public const string ShowPopupEditorOnAddKey = "BGZ.D.SPEA";
        private const string EnumsMapKey = "BGZ.D.EnumsMap";

        private const string ViewTablesSortAlphaKey = "BGZ.D.ViewTSA";

        private const string SavePopupPositionKey = "BGZ.D.SavePP";
        
        /// <summary>
        /// Public keys for positions, which suit the public GetVector2 and SetVector2 methods
        /// because those take the key as a parameter.
        /// </summary>
        public const string WindowPositionRelationSingleKey = "BGZ.D.WPRS";
        public const string WindowPositionRelationMultipleKey = "BGZ.D.WPRM";
        public const string WindowPositionAssetKey = "BGZ.D.WPAS";
        public const string WindowPositionAssetCKey = "BGZ.D.WPASC";
        public const string WindowPositionListKey = "BGZ.D.WPLS";
        public const string WindowPositionSimpleKey = "BGZ.D.WPSL";
        
        public const string FlattenNestedHierarchyKey = "BGZ.D.FNH";

        public static string SettingsMergeFolder
        {
            // A missing key reads as an empty string, since that is the default of
            // EditorPrefs.GetString.
            get => GetString(SettingsMergeFolderKey);
            set
            {
                SetString(SettingsMergeFolderKey, value);
            }
        }

        /// <summary>
        /// Read-only: no setter writes this key here, though the public SetString or DeleteKey can
        /// still reach it through the public SettingsFileKey.
        /// </summary>
        [System.Obsolete("This shared path location was deprecated in favor of database Guid based locations")]
        public static string SettingsFile => GetString(SettingsFileKey);

        public static string AssetDirectory
        {
            get => GetString(AssetDirectoryKey);
            set => SetString(AssetDirectoryKey, value);
        }


        public static bool RepoAutosave
        {
            get => GetBool(RepoAutosaveKey);
            set => SetBool(RepoAutosaveKey, value);
        }

        public static bool EntityAutosave
        {
            get => GetBool(EntityAutosaveKey);
            set => SetBool(EntityAutosaveKey, value);
        }

        public static bool EntityAutosaveWarning
        {
            get => GetBool(EntityAutosaveWarningKey);
            set => SetBool(EntityAutosaveWarningKey, value);
        }


        /// <summary>
        /// The delay never goes below 0.5, on read or write. A missing key reads as 0 from
        /// EditorPrefs.GetFloat and is returned as 0.5. Setting 0.2 stores 0.5, and setting 3
        /// stores 3.
        /// </summary>
        public static float RepoAutosaveDelay
        {
            get
            {
                float delay = GetFloat(RepoAutosaveDelayKey);
                return delay < 0.5 ? 0.5f : delay;
            }
            set
            {
                if (value < 0.5) value = 0.5f;
                SetFloat(RepoAutosaveDelayKey, value);
            }
        }


        public static bool SettingsAutosave
        {
            get => GetBool(SettingsAutosaveKey);
            set => SetBool(SettingsAutosaveKey, value);
        }

        /// <summary>
        /// Uses the same 0.5 floor as RepoAutosaveDelay, enforced in both the getter and the
        /// setter.
        /// </summary>
        public static float SettingsAutosaveDelay
        {
            get
            {
                float delay = GetFloat(SettingsAutosaveDelayKey);
                return delay < 0.5 ? 0.5f : delay;
            }
            set
            {
                if (value < 0.5) value = 0.5f;
                SetFloat(SettingsAutosaveDelayKey, value);
            }
        }

        public static string DefaultAssetLoader
        {
            get => GetString(DefaultAssetLoaderKey);
            set => SetString(DefaultAssetLoaderKey, value);
        }

        public static string DefaultAssetLoaderConfig
        {
            get => GetString(DefaultAssetLoaderConfigKey);
            set => SetString(DefaultAssetLoaderConfigKey, value);
        }

        public static Color CurrentRowColor
        {
            // The default is passed on every read, but once GetColor has loaded a value, the
            // cached one is returned.
            get => GetColor(CurrentRowColorKey, DefaultCurrentColor);
            set => SetColor(CurrentRowColorKey, value);
        }

        public static Color SelectedRowColor
        {
            get => GetColor(SelectedRowColorKey, DefaultSelectedColor);
            set => SetColor(SelectedRowColorKey, value);
        }

        public static Color CurrentRowColorDS
        {
            get => GetColor(CurrentRowColorDSKey, DefaultCurrentColorDS);
            set => SetColor(CurrentRowColorDSKey, value);
        }

        public static Color SelectedRowColorDS
        {
            get => GetColor(SelectedRowColorDSKey, DefaultSelectedColorDS);
            set => SetColor(SelectedRowColorDSKey, value);
        }

        public static Color AssetBackColor
        {
            get => GetColor(AssetBackColorKey, DefaultAssetBackColor);
            set => SetColor(AssetBackColorKey, value);
        }

        public static Color AssetBackColorDS
        {
            get => GetColor(AssetBackColorDSKey, DefaultAssetBackColorDS);
            set => SetColor(AssetBackColorDSKey, value);
        }


        /// <summary>
        /// Removing the cache entry as well as the stored key is needed. Without it,
        /// CurrentRowColor would keep returning the old cached color. The default is returned so
        /// the caller can show it at once; the next getter call re-runs the provider, finds an
        /// empty string and caches this same default.
        /// </summary>
        public static Color ResetHighlightColor()
        {
            key2Value.Remove(CurrentRowColorKey);
            EditorPrefs.DeleteKey(CurrentRowColorKey);
            return DefaultCurrentColor;
        }

        /// <summary>
        /// Same two-step clear as ResetHighlightColor, for the selected-row color.
        /// </summary>
        public static Color ResetSelectedColor()
        {
            key2Value.Remove(SelectedRowColorKey);
            EditorPrefs.DeleteKey(SelectedRowColorKey);
            return DefaultSelectedColor;
        }

        /// <summary>
        /// Clears the DS variant of the highlight color, which has its own key and default.
        /// </summary>
        public static Color ResetHighlightColorDS()
        {
            key2Value.Remove(CurrentRowColorDSKey);
            EditorPrefs.DeleteKey(CurrentRowColorDSKey);
            return DefaultCurrentColorDS;
        }

        /// <summary>
        /// Clears the DS variant of the selected color.
        /// </summary>
        public static Color ResetSelectedColorDS()
        {
            key2Value.Remove(SelectedRowColorDSKey);
            EditorPrefs.DeleteKey(SelectedRowColorDSKey);
            return DefaultSelectedColorDS;
        }

        /// <summary>
        /// Resets the asset background color. The next read yields white until a new value is set.
        /// </summary>
        public static Color ResetAssetBackColor()
        {
            key2Value.Remove(AssetBackColorKey);
            EditorPrefs.DeleteKey(AssetBackColorKey);
            return DefaultAssetBackColor;
        }

        /// <summary>
        /// Resets the DS asset background color to its dark grey default.
        /// </summary>
        public static Color ResetAssetBackColorDS()
        {
            key2Value.Remove(AssetBackColorDSKey);
            EditorPrefs.DeleteKey(AssetBackColorDSKey);
            return DefaultAssetBackColorDS;
        }

        public static bool VerticalTab
        {
            get => GetBool(VerticalTabKey);
            set => SetBool(VerticalTabKey, value);
        }

        public static bool DisableRuntimeWarningsOnSave
        {
            get => GetBool(DisableRuntimeWarningsOnSaveKey);
            set => SetBool(DisableRuntimeWarningsOnSaveKey, value);
        }

        public static bool DisableExportImportConfirmation
        {
            get => GetBool(DisableExportImportConfirmationKey);
            set => SetBool(DisableExportImportConfirmationKey, value);
        }

        public static bool IgnoreNavigationHistoryWithoutEntity
        {
            get => GetBool(IgnoreNavigationHistoryWithoutEntityKey);
            set => SetBool(IgnoreNavigationHistoryWithoutEntityKey, value);
        }

        public static bool DisableNavigationButtons
        {
            get => GetBool(DisableNavigationButtonsKey);
            set => SetBool(DisableNavigationButtonsKey, value);
        }

        public static bool DisableRightClickNavigation
        {
            get => GetBool(DisableRightClickNavigationKey);
            set => SetBool(DisableRightClickNavigationKey, value);
        }

        public static bool SortSpritesAlphabetical
        {
            get => GetBool(SortSpritesAlphabeticalKey);
            set => SetBool(SortSpritesAlphabeticalKey, value);
        }

        public static bool SavePopupPosition
        {
            get => GetBool(SavePopupPositionKey);
            set => SetBool(SavePopupPositionKey, value);
        }

        public static int SubAssets
        {
            // A plain int with no range check, unlike SpritePreviewSize. A missing key reads as 0.
            get => GetInt(SubAssetsKey);
            set => SetInt(SubAssetsKey, value);
        }


        public static bool DisableDeleteWarning
        {
            get => GetBool(DisableDeleteWarningKey);
            set => SetBool(DisableDeleteWarningKey, value);
        }

        public static int GuiSkin
        {
            get => GetInt(GuiSkinKey);
            set
            {
                // Reading the current value first makes a repeated assignment a no-op. It then
                // skips both the BGStyle update and the EditorPrefs write.
                int old = GuiSkin;
                if (value == old) return;
                // The int is cast straight to BGGuiSkin and is not validated. The style is updated
                // before the value is persisted.
                BGStyle.GuiSkin = (BGGuiSkin)value;
                SetInt(GuiSkinKey, value);
            }
        }

        /// <summary>
        /// Asks EditorPrefs directly instead of the cache. GetInt returns 0 for both a missing key
        /// and a stored 0, so only this check can tell "never chosen" apart from skin 0.
        /// </summary>
        public static bool HasGuiSkin => EditorPrefs.HasKey(GuiSkinKey);


        public static bool DisableCopyPasteMode
        {
            get => GetBool(DisableCopyPasteModeKey);
            set => SetBool(DisableCopyPasteModeKey, value);
        }

        public static bool CaseInsensitiveCheck
        {
            get => GetBool(CaseInsensitiveCheckKey);
            set => SetBool(CaseInsensitiveCheckKey, value);
        }


        public static int SpritePreviewSize
        {
            // Clamped in both directions. A stored 200 reads as 148, and a set of 10 is stored as
            // 64, so the stored value always stays within range.
            get => Mathf.Clamp(GetInt(SpritePreviewSizeKey), minSpritePreview, maxSpritePreview);
            set => SetInt(SpritePreviewSizeKey, Mathf.Clamp(value, minSpritePreview, maxSpritePreview));
        }


        public static bool SpritePreviewStretch
        {
            get => GetBool(SpritePreviewStretchKey);
            set => SetBool(SpritePreviewStretchKey, value);
        }

        public static bool ShowFirstSpriteOnly
        {
            get => GetBool(ShowFirstSpriteOnlyKey);
            set => SetBool(ShowFirstSpriteOnlyKey, value);
        }

        public static bool SortNamesAlphabetical
        {
            get => GetBool(SortNamesAlphabeticalKey);
            set => SetBool(SortNamesAlphabeticalKey, value);
        }

        public static bool UseTableInEntitySelector
        {
            get => GetBool(UseTableInEntitySelectorKey);
            set => SetBool(UseTableInEntitySelectorKey, value);
        }

        public static bool SaveEntitySelector
        {
            get => GetBool(SaveEntitySelectorKey);
            set => SetBool(SaveEntitySelectorKey, value);
        }


        public static bool RichText
        {
            // On the first read the field is null. GetBool is called, and its result is assigned
            // to the field and returned through the cast. Later reads return the field without
            // touching the dictionary.
            get => richText == null ? (bool)(richText = GetBool(RichTextKey)) : richText.Value;
            set
            {
                // Comparing a bool? with a bool is false while the field is null. The first set
                // therefore always writes, even if it matches the stored value.
                if (richText == value) return;
                richText = value;
                SetBool(RichTextKey, value);
            }
        }

        public static bool DoNotSyncActiveTable
        {
            // Same lazy pattern as RichText: it loads once into the nullable field and then serves
            // from it.
            get => doNotSyncActiveTable == null ? (bool)(doNotSyncActiveTable = GetBool(DoNotSyncActiveTableKey)) : doNotSyncActiveTable.Value;
            set
            {
                // Skips the write when the value is unchanged. When the field is null, this
                // comparison is false, so the first set always persists.
                if (doNotSyncActiveTable == value) return;
                doNotSyncActiveTable = value;
                SetBool(DoNotSyncActiveTableKey, value);
            }
        }
        
        public static string EnumsMap
        {
            // Stored as one opaque string; any structure inside it is up to the callers.
            get => GetString(EnumsMapKey);
            set => SetString(EnumsMapKey, value);
        }

        public static bool ViewTablesSortAlpha
        {
            get => GetBool(ViewTablesSortAlphaKey);
            set => SetBool(ViewTablesSortAlphaKey, value);
        }

        public static bool RegularWindowForHashtable
        {
            get => GetBool(RegularWindowForHashtableKey);
            set => SetBool(RegularWindowForHashtableKey, value);
        }

        public static bool ShowFBConvertable
        {
            get => GetBool(ShowFBConvertableKey);
            set => SetBool(ShowFBConvertableKey, value);
        }

        public static bool ShowPopupEditorColumn
        {
            get => GetBool(ShowPopupEditorColumnKey);
            set => SetBool(ShowPopupEditorColumnKey, value);
        }

        public static bool ShowPopupEditorOnAdd
        {
            get => GetBool(ShowPopupEditorOnAddKey);
            set => SetBool(ShowPopupEditorOnAddKey, value);
        }

        public static bool FlattenNestedHierarchy
        {
            get => GetBool(FlattenNestedHierarchyKey);
            set => SetBool(FlattenNestedHierarchyKey, value);
        }

        //getters/setters


        public static string GetString(string key)
        {
            // A missing key yields "" from EditorPrefs.GetString, and that empty string is cached
            // like any other value.
            return Get(key, () => EditorPrefs.GetString(key));
        }


        public static void SetString(string key, string value)
        {
            // The cache is updated before EditorPrefs, so a later GetString returns this value
            // without reading storage.
            key2Value[key] = value;
            EditorPrefs.SetString(key, value);
        }

        static bool GetBool(string key)
        {
            // A missing key reads as false, and that false is cached.
            return Get(key, () => EditorPrefs.GetBool(key));
        }

        static void SetBool(string key, bool value)
        {
            key2Value[key] = value;
            EditorPrefs.SetBool(key, value);
        }

        static float GetFloat(string key)
        {
            // A missing key reads as 0, which the delay properties then raise to 0.5.
            return Get(key, () => EditorPrefs.GetFloat(key));
        }

        static void SetFloat(string key, float value)
        {
            key2Value[key] = value;
            EditorPrefs.SetFloat(key, value);
        }

        static int GetInt(string key)
        {
            // A missing key reads as 0. Callers such as SpritePreviewSize apply their own clamps
            // on top.
            return Get(key, () => EditorPrefs.GetInt(key));
        }

        static void SetInt(string key, int value)
        {
            key2Value[key] = value;
            EditorPrefs.SetInt(key, value);
        }

        /// <summary>
        /// Despite its name, this overload stores an int through EditorPrefs.SetInt and caches it
        /// as an int. A key written this way must be read with GetInt, because a later GetBool
        /// would cast the boxed int to bool and throw.
        /// </summary>
        static void SetBool(string key, int value)
        {
            key2Value[key] = value;
            EditorPrefs.SetInt(key, value);
        }


        static Color GetColor(string key, Color defaultColor)
        {
            return Get(key,
                () =>
                {
                    // The expected format is "r|g|b|a". For example, "0|1|0|0.1" becomes a green
                    // with alpha 0.1.
                    string s = EditorPrefs.GetString(key);
                    // An empty or missing string gives the default. That default is then cached by
                    // Get, so later reads return it without checking EditorPrefs again.
                    if (string.IsNullOrEmpty(s)) return defaultColor;
                    string[] v = s.Split('|');
                    // Any part count other than four, such as "1|1|1", also falls back to the
                    // default.
                    if (v.Length != 4) return defaultColor;

                    // float.Parse uses the current culture, matching the culture-dependent
                    // formatting in SetColor. A part that is not a number throws instead of
                    // falling back.
                    return new Color(float.Parse(v[0]), float.Parse(v[1]), float.Parse(v[2]), float.Parse(v[3]));
                });
        }

        static void SetColor(string key, Color value)
        {
            key2Value[key] = value;
            // The float-to-string conversions use the current culture, so a culture whose decimal
            // separator differs from the one used when reading makes GetColor parse the value
            // differently.
            EditorPrefs.SetString(key, value.r + "|" + value.g + "|" + value.b + "|" + value.a);
        }


        public static Vector2 GetVector2(string key)
        {
            // With no default supplied, a missing or malformed value reads as Vector2.zero.
            return GetVector2(key, Vector2.zero);
        }

        public static Vector2 GetVector2(string key, Vector2 defaultValue)
        {
            return Get(key,
                () =>
                {
                    string s = EditorPrefs.GetString(key);
                    // Whatever default the first caller passes is cached under the key. A later
                    // call with a different default still gets the first one until the key is set
                    // or deleted.
                    if (string.IsNullOrEmpty(s)) return defaultValue;
                    string[] v = s.Split('|');
                    // Needs exactly two parts, "x|y". For example, "120|40" becomes (120, 40);
                    // anything else gives the default.
                    if (v.Length != 2) return defaultValue;

                    return new Vector2(float.Parse(v[0]), float.Parse(v[1]));
                });
        }


        public static void SetVector2(string key, Vector2 value)
        {
            key2Value[key] = value;
            // Written in the "x|y" format that GetVector2 splits, using current-culture float
            // formatting.
            EditorPrefs.SetString(key, value.x + "|" + value.y);
        }


        static T Get<T>(string key, System.Func<T> provider)
        {
            object o;
            // A cache hit skips the provider entirely, so EditorPrefs is read at most once per key
            // until the key is deleted.
            if (key2Value.TryGetValue(key, out o))
            {
                // The unboxing cast requires the stored type to match T exactly. An entry cached
                // as int and read as bool, or as float and read as int, throws
                // InvalidCastException.
                return (T)o;
            }

            T value = provider();
            // Defaults and fallback results are cached too, so a missing key is not looked up
            // again on every read.
            key2Value[key] = value;
            return value;
        }

        public static void DeleteKey(string key)
        {
            // Clearing the cache first means the next typed read runs its provider again and
            // returns that getter's default.
            key2Value.Remove(key);
            EditorPrefs.DeleteKey(key);
        }

        /// <summary>
        /// Process-wide cache shared by every key, whatever its value type. A change made to
        /// EditorPrefs outside these methods is not seen for any key already cached here.
        /// </summary>
        static Dictionary<string, object> key2Value = new Dictionary<string, object>();
    }
}
