using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Localization add-on. Enabling it (OnBeforeAdd) creates the settings table "Localization" with its nested
    /// locales table "Locale" and the relation "current" (see BGLocalizationStructure). Each locale is a row of
    /// "Locale"; each localization table (BGMetaLocalizationA) has one locale field per locale, named after it.
    /// The values of a locale are saved in their own file beside the main database file (BGLocalizationSaveManager,
    /// file name: main name + "_locale_" + locale) and loaded the first time a value of the locale is used.
    /// Disabling it removes all localization data.
    /// </summary>
    [AddonDescriptor(Name = AddonName, ManagerType = "BansheeGz.BGDatabase.Editor.BGAddonManagerLocalization")]
    public class BGAddonLocalization : BGAddon
    {
        public const string AddonName = "Localization";

        /// <summary>
        /// Suffix between the main database file name and the locale in a locale file name
        /// </summary>
        public const string LocaleFileSuffix = "_locale_";

        private readonly HashSet<string> loadedLocales = new HashSet<string>();

        /// <summary>
        /// The localization tables of the database
        /// </summary>
        public BGLocalizationStructure Structure => new BGLocalizationStructure(RepoChecked);

        /// <summary>
        /// The locales table (null if missing)
        /// </summary>
        public BGMetaNested LocalesMeta => Structure.LocalesMeta;

        /// <summary>
        /// The locale rows (the row's name is the locale)
        /// </summary>
        public List<BGEntity> Locales => Structure.Locales;

        public int CountLocales => LocalesMeta?.CountEntities ?? 0;

        /// <summary>
        /// Name of the current locale (null if none); setting it to a name that is not a locale throws
        /// </summary>
        public string CurrentLocale
        {
            get
            {
                var structure = Structure;
                var settings = structure.Settings;
                var currentField = structure.CurrentField;
                if (settings == null || currentField == null) return null;
                return currentField[settings.Index]?.Name;
            }
            set
            {
                var structure = Structure;
                var currentField = structure.CurrentField;
                if (currentField == null || structure.Settings == null) throw new BGException("Can not set current locale: localization tables are not found");
                BGEntity locale = null;
                if (!string.IsNullOrEmpty(value))
                {
                    locale = structure.FindLocale(value);
                    if (locale == null) throw new BGException("Can not set current locale: locale $ is not found", value);
                }

                currentField[structure.Settings.Index] = locale;
            }
        }

        /// <summary>
        /// Current locale of the default database's localization add-on (null if it has none)
        /// </summary>
        public static string DefaultRepoCurrentLocale
        {
            get => BGRepo.I.Addons.Get<BGAddonLocalization>()?.CurrentLocale;
            set
            {
                var addon = BGRepo.I.Addons.Get<BGAddonLocalization>();
                if (addon == null) throw new BGException("Localization addon is not enabled");
                addon.CurrentLocale = value;
            }
        }

        private BGRepo RepoChecked => Repo ?? throw new BGException("Localization addon is not added to a database");

        /// <summary>
        /// Names (without extension) a loader looks for the file of the locale: the main database names + "_locale_" + locale
        /// </summary>
        public static List<string> GetLocalePaths(string locale)
        {
            var result = new List<string>();
            foreach (var path in BGLoaderForRepoResources.Pathes) result.Add(path + LocaleFileSuffix + locale);
            return result;
        }

        //================================================================================================
        //                                              Add-on life
        //================================================================================================
        /// <summary>
        /// Creates the localization tables in the database
        /// </summary>
        public override void OnBeforeAdd(BGRepo repo)
        {
            if (repo.Addons.Has<BGAddonLocalization>()) throw new BGException("Localization addon is already added");
            new BGLocalizationStructure(repo).Ensure();
        }

        /// <summary>
        /// Removes all localization data: localized fields, localization tables and the settings table
        /// </summary>
        public override void OnRemoved()
        {
            var repo = Repo;
            if (repo == null) return;
            repo.ForEachMeta(meta => meta.ForEachField(field => field.Delete(), field => field is BGFieldLocalizedI));
            repo.ForEachMeta(meta => meta.Delete(), meta => meta is BGMetaLocalizationA);
            var structure = new BGLocalizationStructure(repo);
            structure.LocalesMeta?.Delete();
            structure.SettingsMeta?.Delete();
            loadedLocales.Clear();
            if (BGRepo.DefaultRepo(repo)) BGLocalizationReposCache.Unload();
        }

        //================================================================================================
        //                                              Locales
        //================================================================================================
        /// <summary>
        /// Locale row by name (null if none)
        /// </summary>
        public BGEntity Find(string locale) => Structure.FindLocale(locale);

        /// <summary>
        /// Adds a locale: a row in the locales table and a locale field in each localization table. The first
        /// locale becomes the current one.
        /// </summary>
        public BGEntity Add(string locale)
        {
            var repo = RepoChecked;
            if (string.IsNullOrEmpty(locale)) throw new BGException("Locale name is not set");
            var error = BGMetaObject.CheckName(locale);
            if (error != null) throw new BGException("Invalid locale name $: $", locale, error);
            var structure = new BGLocalizationStructure(repo);
            structure.Ensure();
            if (structure.FindLocale(locale) != null) throw new BGException("Locale $ already exists", locale);
            BGMetaLocalizationA.ForEachMeta(repo, meta =>
            {
                if (meta.HasField(locale)) throw new BGException("Can not add locale $: table $ already has a field with this name", locale, meta.Name);
            });

            BGEntity result = null;
            repo.Events.Batch(() =>
            {
                //a new locale has no values to load (an old file of a locale with the same name is ignored)
                loadedLocales.Add(locale);
                result = structure.LocalesMeta.NewEntity();
                structure.LocalesMeta.OwnerRelation[result.Index] = structure.Settings;
                result.Name = locale;
                BGMetaLocalizationA.ForEachMeta(repo, meta => CreateLocaleField(meta, locale));
                if (string.IsNullOrEmpty(CurrentLocale)) CurrentLocale = locale;
            });
            return result;
        }

        /// <summary>
        /// Deletes a locale with all its values
        /// </summary>
        public void Delete(string locale)
        {
            var repo = RepoChecked;
            var structure = new BGLocalizationStructure(repo);
            var entity = structure.FindLocale(locale);
            if (entity == null) throw new BGException("Locale $ is not found", locale);
            repo.Events.Batch(() =>
            {
                BGMetaLocalizationA.ForEachMeta(repo, meta => meta.GetField(locale, false)?.Delete());
                var wasCurrent = string.Equals(CurrentLocale, locale);
                entity.Delete();
                if (wasCurrent)
                {
                    var locales = structure.Locales;
                    CurrentLocale = locales.Count == 0 ? null : locales[0].Name;
                }
            });
            loadedLocales.Remove(locale);
            if (BGRepo.DefaultRepo(repo)) BGLocalizationReposCache.Remove(locale);
        }

        /// <summary>
        /// Creates the (system) locale field of the locale in the localization table
        /// </summary>
        internal BGField CreateLocaleField(BGMetaLocalizationA meta, string locale)
        {
            var field = BGUtil.Create<BGField>(meta.FieldType, true, meta, locale);
            field.System = true;
            field.Addon = AddonName;
            return field;
        }

        //================================================================================================
        //                                              Loading
        //================================================================================================
        /// <summary>
        /// Are the values of the locale loaded into the locale fields?
        /// </summary>
        public bool IsLocaleLoaded(string locale) => locale != null && loadedLocales.Contains(locale);

        /// <summary>
        /// Loads the values of the locale from its file (once)
        /// </summary>
        internal void EnsureLocaleLoaded(string locale)
        {
            if (Repo == null || locale == null || loadedLocales.Contains(locale)) return;
            BGLocalizationReposCache.Load(new BGLocalizationStructure(Repo), new BGLocalizationLoadingContext(locale)
            {
                NotMain = !BGRepo.DefaultRepo(Repo),
                PushFieldsConfig = new BGLocalizationLoadingContext.PushFieldValuesConfig()
            });
        }

        /// <summary>
        /// The values of the locale are loaded (or there is nothing to load)
        /// </summary>
        internal void MarkLoaded(string locale)
        {
            loadedLocales.Add(locale);
            BGMetaLocalizationA.ForEachMeta(Repo, meta => (meta.GetField(locale, false) as BGFieldLocalePushI)?.MarkLoaded());
        }
    }
}
