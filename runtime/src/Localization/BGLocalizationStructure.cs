using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// The localization tables of a database: the settings table "Localization" (one row), its nested table
    /// "Locale" (one row per locale, the row's name is the locale) and the relation "current" to the current locale.
    /// </summary>
    public class BGLocalizationStructure
    {
        public const string SettingsMetaName = "Localization";
        public const string LocaleMetaName = "Locale";
        public const string CurrentFieldName = "current";

        private readonly BGRepo repo;

        public BGRepo Repo => repo;

        public BGLocalizationStructure(BGRepo repo)
        {
            this.repo = repo;
        }

        /// <summary>
        /// The settings table (null if the database has none)
        /// </summary>
        public BGMetaLocalizationSettings SettingsMeta => repo.GetMeta(SettingsMetaName) as BGMetaLocalizationSettings;

        /// <summary>
        /// The nested field of the settings table holding the locales (null if none)
        /// </summary>
        public BGFieldNested LocalesField => SettingsMeta?.GetField(LocaleMetaName, false) as BGFieldNested;

        /// <summary>
        /// The table of locales (null if none)
        /// </summary>
        public BGMetaNested LocalesMeta => LocalesField?.NestedMeta;

        /// <summary>
        /// The relation field pointing to the current locale (null if none)
        /// </summary>
        public BGFieldRelationSingle CurrentField => SettingsMeta?.GetField(CurrentFieldName, false) as BGFieldRelationSingle;

        /// <summary>
        /// The settings row (null if none)
        /// </summary>
        public BGEntity Settings
        {
            get
            {
                var meta = SettingsMeta;
                return meta == null || meta.CountEntities == 0 ? null : meta.GetEntity(0);
            }
        }

        /// <summary>
        /// The locale rows in their order
        /// </summary>
        public List<BGEntity> Locales
        {
            get
            {
                var meta = LocalesMeta;
                return meta == null ? new List<BGEntity>() : meta.EntitiesToList();
            }
        }

        /// <summary>
        /// Locale row by locale name (null if none)
        /// </summary>
        public BGEntity FindLocale(string locale)
        {
            if (string.IsNullOrEmpty(locale)) return null;
            return LocalesMeta?.FindEntity(entity => string.Equals(entity.Name, locale));
        }

        /// <summary>
        /// Creates the settings table with its row, the locales table and the current locale relation (whatever of
        /// them is missing)
        /// </summary>
        public void Ensure()
        {
            var settingsMeta = SettingsMeta;
            if (settingsMeta == null)
            {
                if (repo.HasMeta(SettingsMetaName)) throw new BGException("Table with name $ already exists and it is not a localization settings table", SettingsMetaName);
                if (repo.HasMeta(LocaleMetaName)) throw new BGException("Table with name $ already exists", LocaleMetaName);
                settingsMeta = new BGMetaLocalizationSettings(repo, SettingsMetaName) {Singleton = true, Addon = BGAddonLocalization.AddonName};
            }

            if (LocalesField == null) new BGFieldNested(settingsMeta, LocaleMetaName) {System = true, Addon = BGAddonLocalization.AddonName};
            var localesMeta = LocalesMeta;
            localesMeta.Addon = BGAddonLocalization.AddonName;
            localesMeta.UniqueName = true;
            if (CurrentField == null) new BGFieldRelationSingle(settingsMeta, CurrentFieldName, localesMeta) {Addon = BGAddonLocalization.AddonName};
            if (settingsMeta.CountEntities == 0) settingsMeta.NewEntity();
        }
    }
}
