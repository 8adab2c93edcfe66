using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static partial class BGEditorUtility
    {
        /// <summary>
        /// A short message that floats up from a point of a window and fades out, e.g. "Id is
        /// copied!" after a click. Start shows it; Process must be called on every GUI pass of the
        /// window afterwards: it draws the message and repaints the window until the duration is
        /// over, then fires OnFinish once. Error messages are drawn red.
        /// </summary>
        public class EditorFloatingEffect
        {
            /// <summary>
            /// How far the message rises during its life, in pixels.
            /// </summary>
            private const float Rise = 20f;

            private readonly float duration;
            private double startTime;
            private Vector2 position;
            private GUIStyle style;
            private bool styleError;

            /// <summary>
            /// The window to repaint while the effect runs; the focused window if null.
            /// </summary>
            public EditorWindow Window { get; set; }

            public string Message { get; set; }

            /// <summary>
            /// Error messages are drawn red.
            /// </summary>
            public bool Error { get; set; }

            /// <summary>
            /// True between Start and the end of the duration.
            /// </summary>
            public bool Active { get; private set; }

            /// <summary>
            /// Seconds since Start.
            /// </summary>
            public float Elapsed => Active ? (float) (EditorApplication.timeSinceStartup - startTime) : 0f;

            /// <summary>
            /// Called once when a started effect is over.
            /// </summary>
            public event Action OnFinish;

            public EditorFloatingEffect() : this(null, "Id is copied!", 0.3f)
            {
            }

            public EditorFloatingEffect(EditorWindow window, string message, float duration)
            {
                Window = window;
                Message = message;
                this.duration = duration <= 0 ? 0.3f : duration;
            }

            /// <summary>
            /// Shows the message at the position (window coordinates), restarting a running effect.
            /// </summary>
            public void Start(Vector2 position)
            {
                this.position = position;
                startTime = EditorApplication.timeSinceStartup;
                Active = true;
                RepaintWindow();
            }

            /// <summary>
            /// Draws the message; returns true while the effect is running, false once it is over
            /// (or was never started).
            /// </summary>
            public bool Process()
            {
                if (!Active) return false;

                var elapsed = Elapsed;
                if (elapsed >= duration)
                {
                    Active = false;
                    RepaintWindow();
                    OnFinish?.Invoke();
                    return false;
                }

                if (EventIsRepaint && !string.IsNullOrEmpty(Message))
                {
                    var progress = elapsed / duration;
                    var currentStyle = Style;
                    var content = new GUIContent(Message);
                    var size = currentStyle.CalcSize(content);
                    var rect = new Rect(position.x - size.x / 2, position.y - size.y - Rise * progress, size.x, size.y);

                    var color = GUI.color;
                    GUI.color = new Color(color.r, color.g, color.b, color.a * (1 - progress));
                    GUI.Label(rect, content, currentStyle);
                    GUI.color = color;
                }

                RepaintWindow();
                return true;
            }

            private GUIStyle Style
            {
                get
                {
                    if (style != null && styleError == Error) return style;
                    styleError = Error;
                    style = new GUIStyle(BGStyle.Editor_HelpBox)
                    {
                        fontStyle = FontStyle.Bold,
                        alignment = TextAnchor.MiddleCenter,
                        normal = {textColor = Error ? Color.red : BGStyle.Editor_label.normal.textColor}
                    };
                    return style;
                }
            }

            private void RepaintWindow()
            {
                var window = Window != null ? Window : EditorWindow.focusedWindow;
                if (window != null) window.Repaint();
            }
        }
    }
}
