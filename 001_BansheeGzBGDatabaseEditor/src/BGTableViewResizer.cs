/*
 * Lets the user drag an 8-pixel strip centred on a header's right edge to resize that column.
 * Starting a drag records the column and its width; each drag step applies only to that column,
 * rounds the new width down to whole pixels, ignores widths at or below MinWidth, and ends the
 * current GUI event. Process reports whether a drag is active.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableViewResizer<T>
    {
        private float resizeColumnWidth;
        private BGTableView<T>.Column resizeColumn;
        private readonly BGResizer resizer;

        public BGTableViewResizer()
        {
            resizer = new BGResizer(true);
        }


        public bool Process(BGTableView<T>.Column column, Rect lastRect)
        {
            resizer.Process(new Rect(lastRect.xMax - 4, lastRect.y, 8, lastRect.height), startPos =>
                {
                    resizeColumnWidth = column.Width;
                    resizeColumn = column;
                }, delta =>
                {
                    // Process runs for every column, so deltas from a drag that began on another
                    // column are ignored here.
                    if (resizeColumn != column) return;
                    var resizedWidth = resizeColumnWidth + delta;
                    if (resizedWidth <= BGTableView<T>.MinWidth) return;
                    column.Width = (int) resizedWidth;
                    GUIUtility.ExitGUI();
                });

            return resizer.Active;
        }

        public void CheckCancellation()
        {
            resizer.CheckCancellation();
        }
    }
}
