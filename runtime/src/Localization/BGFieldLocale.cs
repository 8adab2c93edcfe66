using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Describes a locale field type (the per-locale value field of a localization table): its display name and
    /// the plain field type that holds its values in the locale files.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class BGLocaleFieldAttribute : Attribute
    {
        /// <summary>
        /// Display name of the locale field type
        /// </summary>
        public string Name;

        /// <summary>
        /// The plain field type that stores the values of this locale field type in a locale file
        /// </summary>
        public Type DelegateFieldType;

        /// <summary>
        /// The attribute of the locale field type (null if it has none)
        /// </summary>
        public static BGLocaleFieldAttribute Get(Type type) => type == null ? null : BGUtil.GetAttribute<BGLocaleFieldAttribute>(type, false);
    }

    /// <summary>
    /// A locale field: a field of a localization table that holds the values of one locale (the field is named
    /// after the locale)
    /// </summary>
    public interface BGFieldLocaleI
    {
        /// <summary>
        /// Makes sure the locale's values are loaded into the field (they live in the locale's own file)
        /// </summary>
        void EnsureStore();
    }

    /// <summary>
    /// A locale field whose values are edited through a field of another table (the delegate field)
    /// </summary>
    public interface BGFieldLocaleWithDelegateI : BGFieldLocaleI
    {
        /// <summary>
        /// The field holding the values
        /// </summary>
        BGField FieldDelegate { get; }

        /// <summary>
        /// Makes sure the delegate field's table has a row with the given id
        /// </summary>
        void EnsureDelegateEntity(BGId entityId);
    }

    /// <summary>
    /// Loading of locale values into a locale field (see BGLocalizationReposCache)
    /// </summary>
    internal interface BGFieldLocalePushI
    {
        void MarkLoaded();
        void PushValue(int entityIndex, BGField source, int sourceIndex);
    }

    /// <summary>
    /// Base of the locale fields. The field is named after its locale; it is a system field created and deleted
    /// by the localization add-on. Its values are not written to the main database file: each locale is saved in
    /// its own file (BGLocalizationSaveManager) and loaded the first time a value of the locale is read or written.
    /// </summary>
    public abstract class BGFieldLocaleA<T> : BGFieldStoredA<T>, BGFieldLocaleI, BGFieldLocalePushI
    {
        private bool loaded;

        protected BGFieldLocaleA(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        protected BGFieldLocaleA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override T this[int entityIndex]
        {
            get
            {
                EnsureStore();
                return base[entityIndex];
            }
            set
            {
                EnsureStore();
                base[entityIndex] = value;
            }
        }

        public void EnsureStore()
        {
            if (loaded) return;
            loaded = true;
            var addon = Meta.Repo.Addons.Get<BGAddonLocalization>();
            addon?.EnsureLocaleLoaded(Name);
        }

        /// <summary>
        /// The values are loaded (or the locale has no file yet): nothing more to load
        /// </summary>
        void BGFieldLocalePushI.MarkLoaded() => loaded = true;

        /// <summary>
        /// Sets a value loaded from a locale file (no loading, no events)
        /// </summary>
        void BGFieldLocalePushI.PushValue(int entityIndex, BGField source, int sourceIndex)
        {
            if (source is BGField<T> typed) store[entityIndex] = CloneValue(typed[sourceIndex]);
            else store[entityIndex] = ValueFromString(source.ToString(sourceIndex));
        }

        /// <summary>
        /// The main database file does not hold locale values (see BGLocalizationSaveManager)
        /// </summary>
        public override void WriteValue(BGBinaryWriter writer, int entityIndex)
        {
        }

        public override void ReadValue(BGBinaryReader reader, int entityIndex)
        {
        }

        public override void CopyValue(BGField fromField, BGId fromEntityId, int fromEntityIndex, BGId toEntityId)
        {
            EnsureStore();
            (fromField as BGFieldLocaleI)?.EnsureStore();
            base.CopyValue(fromField, fromEntityId, fromEntityIndex, toEntityId);
        }

        public override bool AreStoredValuesEqual(BGField otherField, int entityIndex, int otherEntityIndex)
        {
            EnsureStore();
            (otherField as BGFieldLocaleI)?.EnsureStore();
            return base.AreStoredValuesEqual(otherField, entityIndex, otherEntityIndex);
        }

        /// <summary>
        /// Locale fields are managed by the add-on
        /// </summary>
        public override bool ExcludedFromBatchUpdate() => true;

        /// <summary>
        /// Type of the locale field values for the locale field type (its T)
        /// </summary>
        public static Type GetValueType(Type localeFieldType)
        {
            for (var type = localeFieldType; type != null; type = type.BaseType)
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BGFieldLocaleA<>))
                    return type.GetGenericArguments()[0];
            return null;
        }
    }

    /// <summary>
    /// Locale field with one-line strings
    /// </summary>
    [BGField.FieldDescriptor(Name = "localeString", Folder = "Localization", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerLocaleString")]
    [BGLocaleField(Name = "string", DelegateFieldType = typeof(BGFieldString))]
    public class BGFieldLocaleString : BGFieldLocaleA<string>
    {
        public BGFieldLocaleString(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldLocaleString(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override bool CanBeUsedAsKey => true;

        public override string ValueToString(string value) => value;

        public override string ValueFromString(string value) => value;

        protected override void Write(BGBinaryWriter writer, string value) => writer.AddString(value);

        protected override string Read(BGBinaryReader reader) => reader.ReadString();
    }

    /// <summary>
    /// Locale field with multi-line text
    /// </summary>
    [BGField.FieldDescriptor(Name = "localeText", Folder = "Localization", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerLocaleText")]
    [BGLocaleField(Name = "text", DelegateFieldType = typeof(BGFieldText))]
    public class BGFieldLocaleText : BGFieldLocaleA<string>
    {
        public BGFieldLocaleText(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldLocaleText(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override string ValueToString(string value) => value;

        public override string ValueFromString(string value) => value;

        protected override void Write(BGBinaryWriter writer, string value) => writer.AddString(value);

        protected override string Read(BGBinaryReader reader) => reader.ReadString();
    }
}
