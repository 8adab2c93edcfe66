/*
 * Draws all summary tables stacked in one scroll view, but calls Gui only for tables that overlap
 * the visible band. Tables above and below are replaced by blank GUILayout space of equal total
 * height, so the scroll area keeps the full content height. Skipped space is sized from
 * ContentHeight, so it lines up only if that matches what Gui actually draws.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    ///     New view. All tables are located in one column and rows
    /// </summary>
    public class BGEXTFlattenSummaryView : BGView
    {
        private readonly BGEXTSummaryTable summaryTable;

        private readonly BGScrollView.DefaultScrollView scrollView;
        private int scrollPosition;
        private int viewPortHeight;

        public BGEXTFlattenSummaryView(BGEXTSummaryTable summaryTable)
        {
            this.summaryTable = summaryTable;
            scrollView = new BGScrollView.DefaultScrollView(ShowData, false, false);
        }

        public override void Gui()
        {
            scrollView.Gui();
        }

        private void ShowData()
        {
            // Scroll position and viewport height are refreshed only on Layout events so that the
            // Layout and Repaint passes of one frame pick the same tables. Unity's immediate-mode
            // GUI needs both passes to lay out the same controls.
            if (BGEditorUtility.EventIsLayout)
            {
                scrollPosition = (int) scrollView.Position.y;
                // Viewport height is the import wizard window's height less 80 and one minimum row
                // height.
                viewPortHeight = (int) (BGImportStructureWizard.I.position.size.y - 80 - BGEditorUtility.MinRowHeight);
            }

            // State moves from TopOffset to InsideView to BottomOffset once per pass. Example with
            // four 100-high tables, scroll 150 and viewport 40: the first table is skipped, a 100
            // space is emitted and the second is drawn. The third starts at 200, which is >= 190,
            // so it and the fourth become a 200 bottom space.
            var state = StateEnum.TopOffset;
            var currentOffset = 0;
            var bottomOffset = 0;
            var tables = summaryTable.Provider();
            foreach (var table in tables)
            {
                var height = table.ContentHeight;
                var newOffset = currentOffset + height;
                switch (state)
                {
                    case StateEnum.TopOffset:
                        if (newOffset > scrollPosition)
                        {
                            if (currentOffset > 0) GUILayout.Space(currentOffset);
                            state = StateEnum.InsideView;
                            table.Gui();
                        }

                        break;
                    case StateEnum.InsideView:
                        // A table that starts exactly at the lower edge of the viewport is not
                        // drawn.
                        if (currentOffset >= scrollPosition + viewPortHeight)
                        {
                            bottomOffset += height;
                            state = StateEnum.BottomOffset;
                        }
                        else
                        {
                            table.Gui();
                        }

                        break;
                    case StateEnum.BottomOffset:
                        bottomOffset += height;
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                currentOffset = newOffset;
            }

            if (bottomOffset > 0) GUILayout.Space(bottomOffset);
        }


        private enum StateEnum
        {
            TopOffset,
            InsideView,
            BottomOffset
        }
    }
}
