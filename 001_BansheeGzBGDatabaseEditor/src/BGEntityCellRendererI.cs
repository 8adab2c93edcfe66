/*
 * Cell renderer with a priority, a filter, a render call and a reset.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public interface BGEntityCellRendererI
    {
        int Priority { get; }
        BGEntityCellRendererFilter Filter { get; }
        void RenderCell(BGEntityCellRendererContext context);
        void Reset();
    }
}
