using System;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Describes a localized field type: the locale field type of the localization tables it may point to
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class BGLocalizedFieldAttribute : Attribute
    {
        /// <summary>
        /// Locale field type of the related localization table
        /// </summary>
        public Type TargetFieldType;

        /// <summary>
        /// The attribute of the localized field type (null if it has none)
        /// </summary>
        public static BGLocalizedFieldAttribute Get(Type type) => type == null ? null : BGUtil.GetAttribute<BGLocalizedFieldAttribute>(type, false);
    }

    /// <summary>
    /// A localized field: a field of an ordinary table whose value is the current locale's value of a row in a
    /// localization table (BGMetaLocalization)
    /// </summary>
    public interface BGFieldLocalizedI : BGRelationI
    {
        /// <summary>
        /// The row of the localization table holding the values of the row with the given index (created if missing)
        /// </summary>
        BGEntity GetTo(int entityIndex);
    }

    /// <summary>
    /// Base of the localized fields. Each row of the field's table owns one row of the related localization table
    /// (the field stores its id, creating the row the first time it is needed and deleting it with the owner row);
    /// the value is the related row's value in the current locale.
    /// Settings: the related localization table's id.
    /// </summary>
    public abstract class BGFieldLocalizedA<T> : BGFieldCachedA<T, BGId>, BGFieldLocalizedI
    {
        private BGId relatedMetaId;

        /// <summary>
        /// The related localization table
        /// </summary>
        public BGMetaEntity RelatedMeta => Repo.GetMeta(relatedMetaId);

        public override bool StoredValueIsTheSameAsValueType => false;

        protected BGFieldLocalizedA(BGMetaEntity meta, string name, BGMetaLocalization relatedMeta) : base(meta, name)
        {
            if (relatedMeta == null) throw new BGException("Can not create localized field $: related localization table is null", name);
            var target = BGLocalizedFieldAttribute.Get(GetType())?.TargetFieldType;
            if (target != null && relatedMeta.FieldType != target)
                throw new BGException("Can not create localized field $: related table $ has locale fields of type $, $ is required", name, relatedMeta.Name,
                    relatedMeta.FieldType?.Name, target.Name);
            relatedMetaId = relatedMeta.Id;
        }

        protected BGFieldLocalizedA(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public bool IsRelatedTo(BGId metaId) => relatedMetaId == metaId;

        public override bool ExcludedFromBatchUpdate() => true;

        /// <summary>
        /// The locale field of the current locale (null if there is no current locale)
        /// </summary>
        private BGField<T> CurrentLocaleField
        {
            get
            {
                var locale = Repo.Addons.Get<BGAddonLocalization>()?.CurrentLocale;
                if (string.IsNullOrEmpty(locale)) return null;
                return RelatedMeta?.GetField(locale, false) as BGField<T>;
            }
        }

        public override T this[int entityIndex]
        {
            get
            {
                var localeField = CurrentLocaleField;
                if (localeField == null) return default;
                var row = localeField.Meta.GetEntity(GetStoredValue(entityIndex));
                return row == null ? default : localeField[row.Index];
            }
            set
            {
                var localeField = CurrentLocaleField;
                if (localeField == null) throw new BGException("Can not set localized value $: no current locale", FullName);
                localeField[GetTo(entityIndex).Index] = value;
                FireValueChanged(entityIndex);
            }
        }

        public BGEntity GetTo(int entityIndex)
        {
            var relatedMeta = RelatedMeta;
            if (relatedMeta == null) return null;
            var row = relatedMeta.GetEntity(GetStoredValue(entityIndex));
            if (row != null) return row;
            row = relatedMeta.NewEntity();
            row.Name = Meta.Name + "." + Name + "." + Meta.GetEntity(entityIndex).Id;
            SetStoredValue(entityIndex, row.Id);
            return row;
        }

        protected internal override void OnBeforeEntityDeleted(BGEntity entity)
        {
            var row = RelatedMeta?.GetEntity(GetStoredValue(entity.Index));
            row?.Delete();
        }

        protected override T StoredToValue(BGId stored)
        {
            var localeField = CurrentLocaleField;
            if (localeField == null) return default;
            var row = localeField.Meta.GetEntity(stored);
            return row == null ? default : localeField[row.Index];
        }

        protected override BGId ValueToStored(T value) => throw new BGException("Localized field $: a value can not be turned into a row id", FullName);

        protected override BGId NewRowStoredValue() => BGId.Empty;

        protected override void WriteStored(BGBinaryWriter writer, BGId value) => writer.AddId(value);

        protected override BGId ReadStored(BGBinaryReader reader) => reader.ReadId();

        public override string ConfigToString() => relatedMetaId.ToString();

        public override void ConfigFromString(string config)
        {
            if (!string.IsNullOrEmpty(config)) relatedMetaId = BGId.Parse(config);
        }

        public override byte[] ConfigToBytes() => relatedMetaId.ToByteArray();

        public override void ConfigFromBytes(ArraySegment<byte> config)
        {
            if (config.Array != null && config.Count >= 16) relatedMetaId = new BGId(config.Array, config.Offset);
        }
    }

    /// <summary>
    /// Localized one-line string (related table: localization table with string locale fields)
    /// </summary>
    [BGField.FieldDescriptor(Name = "localizedString", Folder = "Localization", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerLocalized")]
    [BGLocalizedField(TargetFieldType = typeof(BGFieldLocaleString))]
    public class BGFieldLocalizedString : BGFieldLocalizedA<string>
    {
        public BGFieldLocalizedString(BGMetaEntity meta, string name, BGMetaLocalization relatedMeta) : base(meta, name, relatedMeta)
        {
        }

        public BGFieldLocalizedString(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override string ValueToString(string value) => value;

        public override string ValueFromString(string value) => value;
    }

    /// <summary>
    /// Localized multi-line text (related table: localization table with text locale fields)
    /// </summary>
    [BGField.FieldDescriptor(Name = "localizedText", Folder = "Localization", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerLocalized")]
    [BGLocalizedField(TargetFieldType = typeof(BGFieldLocaleText))]
    public class BGFieldLocalizedText : BGFieldLocalizedA<string>
    {
        public BGFieldLocalizedText(BGMetaEntity meta, string name, BGMetaLocalization relatedMeta) : base(meta, name, relatedMeta)
        {
        }

        public BGFieldLocalizedText(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override string ValueToString(string value) => value;

        public override string ValueFromString(string value) => value;
    }
}
