using System;
using System.Collections.Generic;
using System.IO;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// How to load one locale's file
    /// </summary>
    public class BGLocalizationLoadingContext
    {
        /// <summary>
        /// Which partitions of a partitioned locale file to load
        /// </summary>
        public enum LoadPartitionsModeEnum
        {
            /// <summary>all partitions</summary>
            AllPartitions,

            /// <summary>partitions are left empty</summary>
            EmptyPartitions
        }

        /// <summary>
        /// Settings of putting the loaded values into the locale fields of the database
        /// </summary>
        public class PushFieldValuesConfig
        {
            public LoadPartitionsModeEnum LoadPartitionsMode;
        }

        /// <summary>
        /// The locale to load
        /// </summary>
        public readonly string Locale;

        /// <summary>
        /// Path of the main database file; the locale file is beside it (null: the database's loader finds it)
        /// </summary>
        public string BasePath;

        /// <summary>
        /// The database is not the default one: the loaded locale database is not kept in BGLocalizationReposCache
        /// </summary>
        public bool NotMain;

        /// <summary>
        /// Settings of putting the values into the database's locale fields
        /// </summary>
        public PushFieldValuesConfig PushFieldsConfig;

        public BGLocalizationLoadingContext(string locale)
        {
            if (string.IsNullOrEmpty(locale)) throw new BGException("Can not load locale: locale name is not set");
            Locale = locale;
        }
    }

    /// <summary>
    /// Loads locale files into the locale fields of a database, and keeps the loaded locale databases of the
    /// default database (by locale name).
    /// A locale database has, for each localization table of the main database, a row table with the same id and
    /// name, the same row ids and names, and one field named after the locale (of the locale field type's
    /// DelegateFieldType) holding the values.
    /// </summary>
    public static class BGLocalizationReposCache
    {
        private static readonly Dictionary<string, BGRepo> locale2Repo = new Dictionary<string, BGRepo>();

        /// <summary>
        /// Are the values of the locale loaded into the default database?
        /// </summary>
        public static bool IsLoaded(string locale) => BGRepo.I.Addons.Get<BGAddonLocalization>()?.IsLocaleLoaded(locale) ?? false;

        /// <summary>
        /// Loads the values of the field's locale into the field's database
        /// </summary>
        public static BGRepo Load<T>(BGFieldLocaleA<T> field) =>
            Load(new BGLocalizationStructure(field.Meta.Repo), new BGLocalizationLoadingContext(field.Name) {NotMain = !BGRepo.DefaultRepo(field.Meta.Repo)});

        /// <summary>
        /// Loads the locale file of the context's locale and puts its values into the locale fields of the
        /// structure's database. Returns the locale database (null if the locale has no file yet).
        /// </summary>
        public static BGRepo Load(BGLocalizationStructure structure, BGLocalizationLoadingContext context)
        {
            var repo = structure.Repo;
            var locale = context.Locale;
            var content = ReadContent(repo, context);
            var localeRepo = content == null ? null : new BGRepoBinary().Read(content);
            if (localeRepo != null && context.PushFieldsConfig?.LoadPartitionsMode != BGLocalizationLoadingContext.LoadPartitionsModeEnum.EmptyPartitions)
                ReadPartitions(repo, localeRepo, context);
            repo.Addons.Get<BGAddonLocalization>()?.MarkLoaded(locale);
            if (localeRepo != null) repo.Events.WithEventsDisabled(() => Push(repo, locale, localeRepo));
            if (!context.NotMain && BGRepo.DefaultRepo(repo)) locale2Repo[locale] = localeRepo ?? BGLocalizationSaveManager.Create(repo, locale);
            return localeRepo;
        }

        /// <summary>
        /// Runs the action for each locale database kept for the default database
        /// </summary>
        public static void ForEachLoadedLocale(Action<string, BGRepo> action)
        {
            foreach (var pair in new List<KeyValuePair<string, BGRepo>>(locale2Repo)) action(pair.Key, pair.Value);
        }

        /// <summary>
        /// Drops the kept locale databases (the values stay in the default database's locale fields)
        /// </summary>
        public static void Unload() => locale2Repo.Clear();

        internal static void Remove(string locale) => locale2Repo.Remove(locale);

        /// <summary>
        /// Path of the locale file beside the main database file: "Assets/db.bytes" + "en" gives "Assets/db_locale_en.bytes"
        /// </summary>
        public static string GetLocaleFilePath(string mainFilePath, string locale) =>
            Path.ChangeExtension(Path.ChangeExtension(mainFilePath, null) + BGAddonLocalization.LocaleFileSuffix + locale, "bytes");

        private static byte[] ReadContent(BGRepo repo, BGLocalizationLoadingContext context)
        {
            var basePath = context.BasePath;
            if (basePath == null && repo.RepoLoader is BGLoaderForRepoFile fileLoader) basePath = fileLoader.FilePath;
            if (basePath != null)
            {
                var path = GetLocaleFilePath(basePath, context.Locale);
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }

            return LoadWithLoader(repo, BGAddonLocalization.GetLocalePaths(context.Locale));
        }

        private static byte[] LoadWithLoader(BGRepo repo, List<string> names)
        {
            var isDefault = BGRepo.DefaultRepo(repo);
            var loader = repo.RepoLoader ?? (isDefault ? BGRepo.DefaultRepoLoader : null);
            if (loader == null) return null;

            //loaders record the asset they found as the default database's asset: keep the main one
            var assetId = BGRepo.DefaultRepoAssetId;
            var assetPath = BGRepo.DefaultRepoAssetPath;
            try
            {
                return loader.Load(new BGLoaderForRepo.LoadRequest(repo.RepoAssetPath ?? (isDefault ? assetPath : null), names));
            }
            finally
            {
                BGRepo.DefaultRepoAssetId = assetId;
                BGRepo.DefaultRepoAssetPath = assetPath;
            }
        }

        //rows of the locale's partition files (written when the main database has partitions enabled)
        private static void ReadPartitions(BGRepo repo, BGRepo localeRepo, BGLocalizationLoadingContext context)
        {
            var addon = repo.Addons.Get<BGAddonPartition>();
            if (addon == null || !addon.Enabled) return;
            var model = new BGPartitionsModel(repo);
            localeRepo.Events.WithEventsDisabled(() =>
            {
                for (var i = 0; i < model.HorizontalCount; i++)
                    BGPartitionSaveProcessor.ReadPartition(localeRepo, ReadPartitionContent(repo, context, BGAddonPartition.HorizontalSuffix + i));
                for (var i = 0; i < model.VerticalCount; i++)
                    BGPartitionSaveProcessor.ReadPartition(localeRepo, ReadPartitionContent(repo, context, BGAddonPartition.VerticalSuffix + i));
            });
        }

        private static byte[] ReadPartitionContent(BGRepo repo, BGLocalizationLoadingContext context, string suffix)
        {
            var basePath = context.BasePath;
            if (basePath == null && repo.RepoLoader is BGLoaderForRepoFile fileLoader) basePath = fileLoader.FilePath;
            if (basePath != null)
            {
                var path = BGAddonPartition.PartitionPath(GetLocaleFilePath(basePath, context.Locale), suffix);
                return File.Exists(path) ? File.ReadAllBytes(path) : null;
            }

            var names = BGAddonLocalization.GetLocalePaths(context.Locale).ConvertAll(name => name + suffix);
            return LoadWithLoader(repo, names);
        }

        private static void Push(BGRepo repo, string locale, BGRepo localeRepo)
        {
            BGMetaLocalizationA.ForEachMeta(repo, meta =>
            {
                if (!(meta.GetField(locale, false) is BGFieldLocalePushI target)) return;
                var localeMeta = localeRepo.GetMeta(meta.Id) ?? localeRepo.GetMeta(meta.Name);
                var source = localeMeta?.GetField(locale, false);
                if (source == null) return;
                localeMeta.ForEachEntity(localeEntity =>
                {
                    var entity = meta.GetEntity(localeEntity.Id);
                    if (entity != null) target.PushValue(entity.Index, source, localeEntity.Index);
                });
            });
        }
    }

    /// <summary>
    /// Builds the locale databases of a database for saving: the main database file keeps the structure (locale
    /// fields write no values), each locale's values go to the locale's own file.
    /// </summary>
    public static class BGLocalizationSaveManager
    {
        /// <summary>
        /// A locale database for each locale of the database (null: the default database), by locale name. Locales not
        /// loaded yet are loaded first, so no values are lost.
        /// </summary>
        public static Dictionary<string, BGRepo> Save(BGRepo repo)
        {
            repo = repo ?? BGRepo.I;
            var result = new Dictionary<string, BGRepo>();
            var addon = repo.Addons.Get<BGAddonLocalization>();
            if (addon == null) return result;
            foreach (var locale in addon.Locales)
            {
                var name = locale.Name;
                if (string.IsNullOrEmpty(name) || result.ContainsKey(name)) continue;
                addon.EnsureLocaleLoaded(name);
                result.Add(name, Create(repo, name));
            }

            return result;
        }

        /// <summary>
        /// The locale database of the locale with the values of the database's locale fields
        /// </summary>
        internal static BGRepo Create(BGRepo repo, string locale)
        {
            var localeRepo = new BGRepo();
            localeRepo.Events.WithEventsDisabled(() => BGMetaLocalizationA.ForEachMeta(repo, meta => Sync(localeRepo, meta.GetField(locale, false))));
            return localeRepo;
        }

        /// <summary>
        /// Copies the locale field's table (rows and the field's values) into the locale database, replacing the
        /// table's copy there
        /// </summary>
        public static void Sync(BGRepo localeRepo, BGField field)
        {
            if (field == null) return;
            var meta = field.Meta;
            (localeRepo.GetMeta(meta.Id) ?? localeRepo.GetMeta(meta.Name))?.Delete();
            var localeMeta = new BGMetaRow(localeRepo, meta.Id, meta.Name);
            var delegateType = BGLocaleFieldAttribute.Get(field.GetType())?.DelegateFieldType ?? typeof(BGFieldString);
            var localeField = BGField.Create(localeMeta, delegateType.AssemblyQualifiedName, field.Id, field.Name);
            meta.ForEachEntity(entity =>
            {
                var localeEntity = localeMeta.NewEntity(entity.Id);
                localeEntity.Name = entity.Name;
                localeField.CopyValue(field, entity.Id, entity.Index, localeEntity.Id);
            });
        }
    }
}
