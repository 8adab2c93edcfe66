/*
 * Gives a coloring implementation a string identifier.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGColoringWithId
    {
        string Id { get; }
    }
}
