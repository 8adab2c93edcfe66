/*
 * Column that is bound to a single database field.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGFieldColumnI
    {
        BGField Field { get; }
    }
}
