namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Window flag that can be read and set.
    /// </summary>
    public interface BGWindowWithAttenuation
    {
        bool Attenuate { get; set; }
    }
}
