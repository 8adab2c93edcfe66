namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Implement this interface (or extend BGMenuItemMetaDefault) to add an item to a table's
    /// batch menu. Implementations are found by reflection and get the table.
    /// </summary>
    public interface BGMenuItemMeta : BGMenuItemI<BGMetaEntity>
    {
    }
}
