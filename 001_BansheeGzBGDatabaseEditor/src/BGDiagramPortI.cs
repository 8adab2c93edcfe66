/*
 * Diagram port that exposes a caption string.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGDiagramPortI
    {
        string Caption { get; }
    }
}
