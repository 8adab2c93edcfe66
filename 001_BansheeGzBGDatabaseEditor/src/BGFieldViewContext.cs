/*
 * Holds the size, layout options and column position used while drawing one field cell. Set
 * rebuilds Options from width and height, and WithWidthHeight runs an action with a temporary size
 * and then puts the previous values back.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldViewContext
    {
        public GUILayoutOption[] Options;
        public float Width { get; private set; }
        public float Height { get; private set; }
        public int ColumnIndex { get; set; }
        public int ColumnsCount { get; set; }

        /// <summary>
        /// For example, ColumnIndex 2 with ColumnsCount 3 is last.
        /// </summary>
        public bool Last => ColumnIndex == ColumnsCount - 1;
        /// <summary>
        /// Builds a Width by Height rect aligned to the right edge of the latest layout rect, so it
        /// must be read right after the cell is laid out.
        /// </summary>
        public Rect LastRect
        {
            get
            {
                var lastRect = GUILayoutUtility.GetLastRect();
                return new Rect(lastRect.xMax - Width, lastRect.y, Width, Height);
            }
        }

        /// <summary>
        /// Where a cell drawn outside a table stands: Left has a neighbour on its right, so it is not Last.
        /// </summary>
        public enum LayoutMode
        {
            Left
        }

        public BGFieldViewContext(float width, float height = BGEditorUtility.MinRowHeight, int columnIndex = 0, int columnsCount = 1)
        {
            Set(width, height);
            ColumnIndex = columnIndex;
            ColumnsCount = columnsCount;
        }

        /// <summary>
        /// The count becomes columnIndex + 2, so index 0 gives 2 columns and Last is false.
        /// </summary>
        public BGFieldViewContext(float width, float height, int columnIndex, LayoutMode mode) : this(width, height, columnIndex, columnIndex + 2)
        {
        }

        public void Set(float width, float height)
        {
            Width = width;
            Height = height;

            Options = BGEditorUtility.GetOptions(Width, Height);
        }

        /// <summary>
        /// The saved fields are restored directly rather than through Set, so the earlier Options
        /// array comes back instead of being rebuilt.
        /// </summary>
        public void WithWidthHeight(float width, float height, System.Action action)
        {
            var w = Width;
            var h = Height;
            var o = Options;
            
            Set(width, height);
            action();
            Width = w;
            Height = h;
            Options = o;
        }
    }
}
