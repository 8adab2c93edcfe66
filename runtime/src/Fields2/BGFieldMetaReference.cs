namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Marks a table column that shows row ids
    /// </summary>
    public interface BGIdColumnI
    {
    }

    /// <summary>
    /// Field referencing a table of the same database. Stores the table's id; a deleted table reads as null.
    /// </summary>
    [BGField.FieldDescriptor(Name = "metaReference", Folder = "Relations", ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerMetaReference")]
    public class BGFieldMetaReference : BGFieldCachedA<BGMetaEntity, BGId>
    {
        public BGFieldMetaReference(BGMetaEntity meta, string name) : base(meta, name)
        {
        }

        public BGFieldMetaReference(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
        }

        public override bool CanBeUsedAsKey => true;

        protected override BGMetaEntity StoredToValue(BGId stored) => stored.IsEmpty ? null : Repo.GetMeta(stored);

        protected override BGId ValueToStored(BGMetaEntity value)
        {
            if (value == null) return BGId.Empty;
            if (value.Repo != Repo) throw new BGException("Can not set value of field $: table $ is in another database", FullName, value.Name);
            return value.Id;
        }

        protected override BGId NewRowStoredValue() => BGId.Empty;

        public override string ValueToString(BGMetaEntity value) => value?.Id.ToString();

        public override BGMetaEntity ValueFromString(string value) => string.IsNullOrEmpty(value) ? null : StoredToValue(BGId.Parse(value));

        /// <summary>
        /// The table's id (kept for deleted tables too)
        /// </summary>
        public override string ToString(int entityIndex)
        {
            var stored = GetStoredValue(entityIndex);
            return stored.IsEmpty ? null : stored.ToString();
        }

        public override void FromString(int entityIndex, string value) => SetStoredValue(entityIndex, string.IsNullOrEmpty(value) ? BGId.Empty : BGId.Parse(value));

        protected override void WriteStored(BGBinaryWriter writer, BGId value) => writer.AddId(value);

        protected override BGId ReadStored(BGBinaryReader reader) => reader.ReadId();
    }
}
