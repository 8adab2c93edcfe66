/*
 * Tracks which rows of a tree drawing fall inside the visible scroll window, so only those rows
 * are laid out and the skipped ones become blank space. Each node calls ProcessNode, which moves
 * from Header through ShowingData to Footer as CurrentRow passes the offset and then the limit.
 * CurrentRow is read here but never advanced. Complete closes the range afterwards.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTreeRenderViewportContext : BGTreeRenderContext
    {
        //visible rows
        public int visibleStart = -1;
        public int visibleEnd = -1;
        public readonly int viewPortOffset;
        public readonly int viewPortLimit;
        public int viewPortFooter;
        public ViewPortState state;

        /// <summary>
        /// Rows shown so far: zero before the window starts, up to CurrentRow while it is still
        /// open, otherwise end minus start.
        /// </summary>
        public int VisibleCount => visibleStart == -1 ? 0 : visibleEnd == -1 ? CurrentRow - visibleStart : visibleEnd - visibleStart;

        public BGTreeRenderViewportContext(int offset, int limit, ViewPortState state)
        {
            viewPortOffset = offset;
            viewPortLimit = limit;
            this.state = state;
        }

        public void ProcessNode<T>(BGTreeNode<T> node) where T : BGObjectWithNameI
        {
            switch (state)
            {
                case ViewPortState.Header:
                    // With offset 10, rows 0 to 9 stay in Header; row 10 starts the window and
                    // adds one space of 10 row heights in place of the skipped rows.
                    if (CurrentRow >= viewPortOffset)
                    {
                        visibleStart = CurrentRow;
                        state = ViewPortState.ShowingData;

                        if (CurrentRow > 0)
                        {
                            GUILayout.Space((float) CurrentRow * BGEditorUtility.MinRowHeight);
                        }
                    }
                    break;
                case ViewPortState.ShowingData:
                    // The test is strictly greater, so the row equal to the limit is still shown;
                    // every row after that only adds to the footer count.
                    if (CurrentRow > viewPortLimit)
                    {
                        visibleEnd = CurrentRow;
                        state = ViewPortState.Footer;
                        viewPortFooter++;
                    }
                    break;
                case ViewPortState.Footer:
                    viewPortFooter++;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void Complete()
        {
            if (state == ViewPortState.ShowingData)
            {
                visibleEnd = CurrentRow;
            }
        }

        public enum ViewPortState
        {
            Header,
            ShowingData,
            Footer,
        }
    }
}
