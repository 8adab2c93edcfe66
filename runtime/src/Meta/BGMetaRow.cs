namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// The plain table: rows are added and deleted by users
    /// </summary>
    [BGMetaEntity.MetaDescriptor(Name = "row", ManagerType = "BansheeGz.BGDatabase.Editor.BGMetaManagerRow")]
    public class BGMetaRow : BGMetaEntity
    {
        public BGMetaRow(BGRepo repo, string name) : base(repo, name)
        {
        }

        public BGMetaRow(BGRepo repo, BGId id, string name) : base(repo, id, name)
        {
        }
    }
}
