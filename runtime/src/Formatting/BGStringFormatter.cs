namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Implemented by a project's class that gives the string form of values of type T; a field names its class in
    /// BGField.CustomStringFormatterTypeAsString (chosen in the editor among the implementations for the field's value type).
    /// </summary>
    public interface BGStringFormatter<T>
    {
    }
}
