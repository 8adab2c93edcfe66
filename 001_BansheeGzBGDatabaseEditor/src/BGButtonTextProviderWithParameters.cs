namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Exposes a string array of parameters for a button text provider.
    /// </summary>
    public interface BGButtonTextProviderWithParameters
    {
        string[] Parameters { get; }
    }
}
