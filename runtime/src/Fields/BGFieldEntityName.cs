namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// The built-in "name" field every row table gets; BGEntity.Name reads and writes it.
    /// </summary>
    [BGField.FieldDescriptor(ManagerType = "BansheeGz.BGDatabase.Editor.BGFieldManagerString")]
    public class BGFieldEntityName : BGFieldStringA
    {
        public const string NameFieldName = "name";

        public BGFieldEntityName(BGMetaEntity meta) : this(meta, BGId.NewId, NameFieldName)
        {
        }

        public BGFieldEntityName(BGMetaEntity meta, BGId id, string name) : base(meta, id, name)
        {
            System = true;
        }

        /// <summary>
        /// The descriptor has no name (the editor offers only named field types for new fields): shown as the Configuration tab shows it
        /// </summary>
        public override string DisplayName => "entityName(string)";

        /// <summary>
        /// Is the field the built-in name field of its table?
        /// </summary>
        public static bool IsName(BGField field) => field is BGFieldEntityName;
    }
}
