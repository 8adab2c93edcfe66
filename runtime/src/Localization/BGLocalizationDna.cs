namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Typed access to the localization add-on's tables of one database: Settings (the "Localization" table) and
    /// Locale (its nested field "Locale" with the locales table). Bind it to a database before use.
    /// </summary>
    public class BGLocalizationDna
    {
        /// <summary>
        /// A table of the bound database
        /// </summary>
        public class DnaMeta
        {
            public BGMetaEntity Meta { get; internal set; }

            public T MetaAs<T>() where T : BGMetaEntity => (T) Meta;
        }

        /// <summary>
        /// A nested field of the bound database with its nested table
        /// </summary>
        public class DnaNestedField
        {
            public BGFieldNested Field { get; internal set; }

            public DnaMeta NestedDnaMeta { get; } = new DnaMeta();
        }

        private static BGLocalizationDna instance;

        /// <summary>
        /// Bound to the default database (bound again on each access, so it follows reloads)
        /// </summary>
        public static BGLocalizationDna Instance
        {
            get
            {
                if (instance == null) instance = new BGLocalizationDna();
                instance.Bind(BGRepo.I);
                return instance;
            }
        }

        public DnaMeta Settings { get; } = new DnaMeta();

        public DnaNestedField Locale { get; } = new DnaNestedField();

        public BGRepo Repo { get; private set; }

        /// <summary>
        /// Binds to the localization tables of the database (throws if it has none)
        /// </summary>
        public void Bind(BGRepo repo)
        {
            var structure = new BGLocalizationStructure(repo);
            var settings = structure.SettingsMeta;
            if (settings == null) throw new BGException("Can not bind localization: table $ is not found", BGLocalizationStructure.SettingsMetaName);
            var localesField = structure.LocalesField;
            if (localesField == null) throw new BGException("Can not bind localization: field $ is not found", BGLocalizationStructure.LocaleMetaName);
            Repo = repo;
            Settings.Meta = settings;
            Locale.Field = localesField;
            Locale.NestedDnaMeta.Meta = localesField.NestedMeta;
        }
    }
}
