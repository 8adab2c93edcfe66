namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Implement this interface (or extend BGMenuItemEntityDefault) to add an item to a row's Id
    /// context menu. Implementations are found by reflection and get the row.
    /// </summary>
    public interface BGMenuItemEntity : BGMenuItemI<BGEntity>
    {
    }
}
