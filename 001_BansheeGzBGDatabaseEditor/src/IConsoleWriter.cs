namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Receives console output one line at a time.
    /// </summary>
    public interface IConsoleWriter
    {
        void WriteLine(string s);
    }
}
