/*
 * Opens a small drop-down window at the mouse position and, on every GUI pass, draws it with the
 * caller's action inside the shared window layout.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGListValueWindow : EditorWindow
    {
        public static Func<Vector2> MousePositionProvider;
        protected Action<BGListValueWindow> Action;

        public static void Popup(float width, float height, Action<BGListValueWindow> guiAction)
        {
            var win = CreateInstance<BGListValueWindow>();
            win.Action = guiAction;
            // The static provider, when set, supplies the position; otherwise the current event's
            // mouse position is converted to screen space, which needs a GUI event in progress.
            var pos = MousePositionProvider?.Invoke() ??
                      GUIUtility.GUIToScreenPoint(Event.current.mousePosition);
            win.ShowAsDropDown(new Rect(pos.x, pos.y, 1, 1), new Vector2(width, height));
        }

        private void OnGUI()
        {
            try
            {
                BGEditorUtility.WindowLayout(null, () => { Action(this); });
            }
            catch (ExitGUIException)
            {
                // Unity throws ExitGUIException to end a GUI pass early; the window asks for a
                // repaint and rethrows it.
                Repaint();
                throw;
            }
        }
    }
}
