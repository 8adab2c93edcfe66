/*
 * Field manager that accepts a button text provider through a setter-only property.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGFieldManagerWithButtonI
    {
        BGButtonTextProviderI ButtonTextProvider { set; }
    }
}
