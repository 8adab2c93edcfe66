/*
 * Editor GUI skin choice, either Light or Dark.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public enum BGGuiSkin
    {
       Light, Dark
    }
}
