/*
 * Works out which rows and columns of the entity table can be seen, and the blank spacer sizes
 * around them, so the table can draw only those cells inside its scroll view. Reset uses the
 * scroll position, row height, column widths and row count. It acts only in the layout pass and
 * calls the reset action when the visible range changes.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGVirtualTableViewPort
    {
        /// <summary>
        /// Extra rows kept above and below the visible area, on each side.
        /// </summary>
        private const int hackOffset = 3;
        private readonly BGScrollView dataScrollView;
        private readonly Action resetAction;

        public int fromRow, toRow, fromColumn, toColumn, spaceTop, spaceBottom, spaceLeft, spaceRight;

        public float viewPortWidth, viewPortHeight, totalWidth, totalHeight;

        private Vector2 pos;
        public float pinnedWidth;

        public BGVirtualTableViewPort(BGScrollView dataScrollView, Action resetAction)
        {
            this.dataScrollView = dataScrollView;
            this.resetAction = resetAction;
        }

        public void Reset(float RowHeight, float viewPortWidth, float viewPortHeight,
            List<BGTableEntitiesColumn> columns, List<BGTableEntitiesColumn> pinnedColumns, int dataCount)
        {
            // Runs only during layout, so the range stays the same through the repaint of the same
            // frame.
            if (!BGEditorUtility.EventIsLayout) return;

            pinnedWidth = 0;
            if (pinnedColumns.Count > 0)
            {
                foreach (var column in pinnedColumns)
                {
                    var width = column.column.GetWidth();
                    pinnedWidth += width;
                    // Pinned columns take width from the scrolling area, which is left narrower.
                    viewPortWidth -= width;
                }
            }

            this.viewPortWidth = viewPortWidth;
            this.viewPortHeight = viewPortHeight;

            var was1 = fromRow;
            var was2 = toRow;
            var was3 = fromColumn;
            var was4 = toColumn;

            var position = dataScrollView.Position;
            // Example: RowHeight 20 and scroll y 401 give floor(400/20)-3 = 17, so spaceTop is
            // 340. A viewport height of 200 gives toRow 17+10+1+6 = 34. With 100 rows, spaceBottom
            // is (100-34)*20 = 1320.
            fromRow = Mathf.FloorToInt((position.y - 1) / RowHeight) - hackOffset;
            if (fromRow < 0) fromRow = 0;

            spaceTop = Mathf.FloorToInt(fromRow * RowHeight);

            // ReSharper disable once PossibleLossOfFraction
            toRow = fromRow + Mathf.CeilToInt(viewPortHeight / RowHeight) + 1 + hackOffset * 2;

            //+1 to handle table header
            spaceBottom =
                dataCount <= toRow ? 0 : Mathf.FloorToInt((dataCount - toRow) * RowHeight);

            totalHeight = RowHeight * dataCount;


            var totalTableWidth = 0f;
            fromColumn = -1;
            toColumn = -1;
            var scrollViewWidth = position.x + viewPortWidth;
            var to = 0f;
            for (var i = 0; i < columns.Count; i++)
            {
                var column = columns[i].column;
                // Hidden columns add no width and are never chosen as the first or last column.
                if (column.IsHidden != null && column.IsHidden()) continue;

                var width = column.Width;
                var from = totalTableWidth;

                var endColumn = from + width;
                // The first column that ends past the left scroll edge starts the visible range,
                // and its start offset is the left spacer.
                if (fromColumn == -1 && endColumn > position.x)
                {
                    fromColumn = i;
                    spaceLeft = Mathf.FloorToInt(from);
                }

                if (toColumn == -1 && fromColumn != -1 && endColumn > scrollViewWidth)
                {
                    // The end is exclusive: the column that crosses the right edge is still drawn.
                    toColumn = i + 1;
                    to = endColumn;
                }

                totalTableWidth = endColumn;
            }

            totalWidth = totalTableWidth;
            spaceRight = totalTableWidth > to ? Mathf.FloorToInt(totalTableWidth - to) : 0;

            // No column reached the left edge, so the range starts at column 0 with no spacer.
            if (fromColumn == -1)
            {
                fromColumn = 0;
                spaceLeft = 0;
            }

            if (toColumn == -1)
            {
                toColumn = columns.Count;
                spaceRight = 0;
            }

            // Any change in the row or column range calls the owner's reset action.
            if (was3 != fromColumn ||
                was1 != fromRow ||
                was2 != toRow ||
                was4 != toColumn)
                resetAction();
        }
    }
}
