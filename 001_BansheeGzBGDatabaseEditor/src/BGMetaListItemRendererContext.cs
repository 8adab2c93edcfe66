using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Provides context when rendering meta list item
    /// </summary>
    public class BGMetaListItemRendererContext
    {
        /// <summary>
        /// rendered meta list item
        /// </summary>
        public BGMetaEntity Meta;

        /// <summary>
        /// whether item is rendered as selected 
        /// </summary>
        public bool IsCurrent;

        private readonly BGListViewMeta list;

        /// <param name="list"></param>
        public BGMetaListItemRendererContext(BGListViewMeta list)
        {
            this.list = list;
        }
        

        /// <summary>
        /// Just render this cell as it should as it is (incl. background and texts)
        /// </summary>
        /// <returns> Last rendered rect </returns>
        public Rect RenderDefault()
        {
            // The selected item uses CellSelected. Other items alternate by meta index: even gets
            // Cell, odd gets Cell2 (index 3 gives Cell2).
            var guiStyle = IsCurrent
                ? BGStyle.CellSelected
                : Meta.Index % 2 == 0
                    ? BGStyle.Cell
                    : BGStyle.Cell2;

            list.RenderItem(Meta, guiStyle, IsCurrent);

            // Decorators draw over this rect, so it must be taken right after the list draws the
            // item.
            return GUILayoutUtility.GetLastRect();
        }
    }
}
