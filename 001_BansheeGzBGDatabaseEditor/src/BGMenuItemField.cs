namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Implement this interface (or extend BGMenuItemFieldDefault) to add an item to a field's
    /// context menu in the fields table. Implementations are found by reflection and get the field.
    /// </summary>
    public interface BGMenuItemField : BGMenuItemI<BGField>
    {
    }
}
