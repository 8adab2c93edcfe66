using System;
using System.Text;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Base of the localization tables: a table with one locale field per locale (named after the locale, of type
    /// FieldType). The localization add-on adds and deletes the locale fields when locales are added or deleted.
    /// Settings: FieldType's full name.
    /// </summary>
    public abstract class BGMetaLocalizationA : BGMetaEntity
    {
        /// <summary>
        /// Type of the locale fields (e.g. BGFieldLocaleString)
        /// </summary>
        public Type FieldType { get; private set; }

        /// <summary>
        /// Type of the values of the locale fields (e.g. string)
        /// </summary>
        public Type ValueType => BGFieldLocaleA<string>.GetValueType(FieldType);

        protected BGMetaLocalizationA(BGRepo repo, BGId id, string name) : base(repo, id, name)
        {
        }

        /// <summary>
        /// New localization table with a locale field for each locale of the database's localization add-on
        /// </summary>
        protected BGMetaLocalizationA(BGRepo repo, string name, Type fieldType) : base(repo, name)
        {
            try
            {
                if (fieldType == null || !typeof(BGFieldLocaleI).IsAssignableFrom(fieldType) || BGLocaleFieldAttribute.Get(fieldType) == null)
                    throw new BGException("Can not create localization table $: $ is not a locale field type", name, fieldType?.FullName);
                var addon = repo.Addons.Get<BGAddonLocalization>();
                if (addon == null) throw new BGException("Can not create localization table $: localization addon is not enabled", name);
                FieldType = fieldType;
                foreach (var locale in addon.Locales) addon.CreateLocaleField(this, locale.Name);
            }
            catch
            {
                Delete();
                throw;
            }
        }

        /// <summary>
        /// Id of the field with the given name (empty if none)
        /// </summary>
        public BGId GetFieldId(string name)
        {
            var field = GetField(name, false);
            return field == null ? BGId.Empty : field.Id;
        }

        /// <summary>
        /// Runs the action for each localization table of the database
        /// </summary>
        public static void ForEachMeta(BGRepo repo, Action<BGMetaLocalizationA> action)
        {
            repo.ForEachMeta(meta => action((BGMetaLocalizationA) meta), meta => meta is BGMetaLocalizationA);
        }

        public override string ConfigToString() => FieldType?.FullName;

        public override void ConfigFromString(string config)
        {
            if (string.IsNullOrEmpty(config)) return;
            var type = BGUtil.GetType(config);
            if (type == null) throw new BGException("Can not load localization table $: locale field type $ is not found", Name, config);
            FieldType = type;
        }

        public override byte[] ConfigToBytes()
        {
            var config = ConfigToString();
            return config == null ? null : Encoding.UTF8.GetBytes(config);
        }

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array == null || config.Count == 0) return;
            ConfigFromString(Encoding.UTF8.GetString(config.Array, config.Offset, config.Count));
        }
    }

    /// <summary>
    /// Localization table whose rows belong to localized fields (BGFieldLocalizedA) of other tables: each row of a
    /// table with a localized field owns one row here, so rows are not added by hand.
    /// </summary>
    [MetaDescriptor(Name = "localization", ManagerType = "BansheeGz.BGDatabase.Editor.BGMetaManagerLocalization")]
    public class BGMetaLocalization : BGMetaLocalizationA
    {
        public override bool IsManagingItsOwnEntities => true;

        public BGMetaLocalization(BGRepo repo, BGId id, string name) : base(repo, id, name)
        {
        }

        public BGMetaLocalization(BGRepo repo, string name, Type fieldType) : base(repo, name, fieldType)
        {
        }
    }

    /// <summary>
    /// Localization table of named values (e.g. a row "greeting" with its text in each locale); rows are added by hand
    /// </summary>
    [MetaDescriptor(Name = "localizationSingleValue", ManagerType = "BansheeGz.BGDatabase.Editor.BGMetaManagerLocalizationSingleValue")]
    public class BGMetaLocalizationSingleValue : BGMetaLocalizationA
    {
        public BGMetaLocalizationSingleValue(BGRepo repo, BGId id, string name) : base(repo, id, name)
        {
        }

        public BGMetaLocalizationSingleValue(BGRepo repo, string name, Type fieldType) : base(repo, name, fieldType)
        {
        }
    }

    /// <summary>
    /// The localization add-on's settings table ("Localization", one row): its nested table "Locale" lists the
    /// locales and its relation field "current" points to the current locale. Created by the add-on; listed in the
    /// Database tab, where the locales are managed ("Database->Localization"); it has no descriptor name, so it is not
    /// offered when a table is added by hand.
    /// </summary>
    [MetaDescriptor(ManagerType = "BansheeGz.BGDatabase.Editor.BGMetaManagerLocalizationSettings")]
    public class BGMetaLocalizationSettings : BGMetaEntity
    {
        public BGMetaLocalizationSettings(BGRepo repo, BGId id, string name) : base(repo, id, name)
        {
        }

        public BGMetaLocalizationSettings(BGRepo repo, string name) : base(repo, name)
        {
        }
    }
}
