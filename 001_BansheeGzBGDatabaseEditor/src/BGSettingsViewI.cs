namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// A settings view with a name and an order value.
    /// </summary>
    public interface BGSettingsViewI
    {
        int Order { get; }
        string Name { get;  }
    }
}
