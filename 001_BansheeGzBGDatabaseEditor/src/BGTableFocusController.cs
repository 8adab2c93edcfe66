using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Moves keyboard focus into a control chosen by name.
    /// </summary>
    public class BGTableFocusController
    {
        private const string FocusWidgetName = "giveMeFocus";

        public interface FocusOwner
        {
            BGTableFocusController FocusController { get; }
        }

        public BGId RowId;

        public static void FocusControlStart(bool condition = true)
        {
            if (!condition) return;
            // The name is fixed, so only one control per frame should be marked. If more are
            // marked, focus goes to whichever one IMGUI resolves.
            GUI.SetNextControlName(FocusWidgetName);
        }

        public static void FocusControlEnd(bool condition = true)
        {
            if (!condition) return;
            EditorGUI.FocusTextInControl(FocusWidgetName);
        }


        //#win transfer focus from one control to another - see issue where pressing Tab key transfers focus from text field to next text field, but not filter.

        /*
         * tt.Start();
         * ...
         * IsKeyDown - tt.End(); 
         */
        public class TransferFocus
        {
            private bool transferred;

            public TransferFocus(bool condition = true)
            {
                // A false condition starts out as already transferred, so Start and End do
                // nothing.
                transferred = !condition;
            }

            public void Start()
            {
                if (transferred) return;
                FocusControlStart();
            }

            public void End()
            {
                if (transferred) return;
                // It is set before focusing, so focus is handed over at most once for each
                // instance.
                transferred = true;
                FocusControlEnd();
            }
        }
    }
}
