namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Implement this interface (or extend BGMenuItemRepoDefault) to add an item to the custom
    /// "Menu" of the main window. Implementations are found by reflection and get the database.
    /// </summary>
    public interface BGMenuItemRepo : BGMenuItemI<BGRepo>
    {
    }
}
