/*
 * Holds the running row index that nodes share while a tree is drawn.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGTreeRenderContext
    {
        public int CurrentRow;
    }
}
