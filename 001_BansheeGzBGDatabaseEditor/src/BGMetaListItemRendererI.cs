/*
 * Renders one item of a meta list from a render context.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGMetaListItemRendererI
    {
        void RenderItem(BGMetaListItemRendererContext context);
    }
}
