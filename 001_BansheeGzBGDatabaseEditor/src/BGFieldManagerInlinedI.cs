namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Marks a field manager that edits the value directly in the cell. Where editing is off, such
    /// fields are shown as plain text instead of their editor.
    /// </summary>
    public interface BGFieldManagerInlinedI
    {
    }
}
