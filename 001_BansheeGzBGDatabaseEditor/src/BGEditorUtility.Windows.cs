using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Window helpers: remembered popup positions, delayed calls, long operations.
    /// </summary>
    public static partial class BGEditorUtility
    {
        //================================================================================================
        //                                              Window position
        //================================================================================================

        /// <summary>
        /// Stores the window's screen position under the key, if the "Save popup positions"
        /// setting is on.
        /// </summary>
        public static void SaveWindowPosition(EditorWindow window, string key)
        {
            if (window == null || !BGEditorPrefs.SavePopupPosition) return;
            BGEditorPrefs.SetVector2(key, window.position.position);
        }

        /// <summary>
        /// Gives the window the size and places it at the position stored under the key (if the
        /// "Save popup positions" setting is on and a position was stored), otherwise at the mouse.
        /// A BGPopup is shown as a drop-down.
        /// </summary>
        public static void ShowWindowWithPosition(EditorWindow window, string key, float width, float height)
        {
            Vector2 position;
            if (BGEditorPrefs.SavePopupPosition && EditorPrefs.HasKey(key)) position = BGEditorPrefs.GetVector2(key);
            else if (Event.current != null) position = GUIUtility.GUIToScreenPoint(Event.current.mousePosition);
            else position = new Vector2(100, 100);

            if (window is BGPopup)
            {
                // a drop-down closes once it loses focus, which runs its onClose
                window.ShowAsDropDown(new Rect(position.x, position.y, 0, 0), new Vector2(width, height));
                return;
            }

            window.position = new Rect(position.x, position.y, width, height);
            window.Show();
            window.Focus();
        }

        /// <summary>
        /// The height of the window below the point y (in the window's coordinates).
        /// </summary>
        public static float CalcRestHeightAtPoint(EditorWindow window, float y)
        {
            return Mathf.Max(0, window.position.height - y);
        }

        //================================================================================================
        //                                              Delayed calls
        //================================================================================================

        /// <summary>
        /// Runs the action after the given number of editor update ticks, which gives the windows
        /// time to draw (for example an overlay saying that an operation is running). An exception
        /// goes to onError (with its message) if given, otherwise to the console.
        /// </summary>
        public static void InvokeDelayed(int ticks, Action action, Action<Exception, string> onError = null)
        {
            var left = ticks;
            EditorApplication.CallbackFunction tick = null;
            tick = () =>
            {
                if (--left > 0) return;
                EditorApplication.update -= tick;
                try
                {
                    action();
                }
                catch (ExitGUIException)
                {
                    //the message was shown already
                }
                catch (Exception e)
                {
                    if (onError == null)
                    {
                        Debug.LogException(e);
                        return;
                    }

                    try
                    {
                        onError(e, GetMessage(e));
                    }
                    catch (ExitGUIException)
                    {
                        //onError showed its message and tried to leave a GUI pass: there is none here
                    }
                }
            };
            EditorApplication.update += tick;
        }

        /// <summary>
        /// Runs the action under a progress bar. Then onFinished runs in any case, and after it
        /// onSuccess, or onError with the exception and its message. The window (if given) is
        /// repainted at the end. ExitGUIException from the action (its message was shown already)
        /// is passed on after onFinished.
        /// </summary>
        public static void RunWithProgressBar(Action action, Action onFinished, Action onSuccess, Action<Exception, string> onError,
            EditorWindow window)
        {
            Exception error = null;
            try
            {
                EditorUtility.DisplayProgressBar("BGDatabase", "Please, wait...", 0.5f);
                action();
            }
            catch (ExitGUIException)
            {
                EditorUtility.ClearProgressBar();
                onFinished?.Invoke();
                if (window != null) window.Repaint();
                throw;
            }
            catch (Exception e)
            {
                error = e;
            }
            finally
            {
                EditorUtility.ClearProgressBar();
            }

            try
            {
                onFinished?.Invoke();
                if (error == null) onSuccess?.Invoke();
                else if (onError != null) onError(error, GetMessage(error));
                else Debug.LogException(error);
            }
            finally
            {
                if (window != null) window.Repaint();
            }
        }
    }
}
