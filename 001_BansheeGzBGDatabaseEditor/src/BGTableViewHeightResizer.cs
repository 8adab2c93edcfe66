/*
 * Lets the user drag a thin strip along the bottom edge of a header to change the table's row
 * height, always clamped between MinRowHeight and five times that. Start stores the current
 * clamped height; when a drag begins, Process keeps that height, and on each drag step it passes
 * the clamped new height to the setter and ends the current GUI event.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableViewHeightResizer
    {
        private float resizeColumnHeight;
        private readonly BGResizer resizer;
        private float height;

        private static float MinHeight => BGEditorUtility.MinRowHeight;

        private static float MaxHeight => MinHeight * 5;

        public BGTableViewHeightResizer()
        {
            resizer = new BGResizer(true, true);
        }

        public void Start(float height)
        {
            this.height = ClampedHeight(height);
        }

        public bool Process(System.Action<float> heightSetter, Rect lastRect, bool forceMouseDown = false)
        {
            // The drag strip is 8 pixels tall and centred on the header's bottom edge.
            resizer.Process(new Rect(lastRect.x, lastRect.yMax - 4, lastRect.width, 8), startPos =>
                {
                    resizeColumnHeight = height;
                }, delta =>
                {
                    var val = ClampedHeight(resizeColumnHeight + delta);
                    heightSetter(val);
                    GUIUtility.ExitGUI();
                }, forceMouseDown);

            return resizer.Active;
        }

        public static float ClampedHeight(float height)
        {
            return Mathf.Clamp(height, MinHeight, MaxHeight);
        }

        public void CheckCancellation()
        {
            resizer.CheckCancellation();
        }
    }
}
