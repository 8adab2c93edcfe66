/*
 * Draws a timed "OK" overlay on an editor button after it is pressed. The constructor records the
 * start time and requests a repaint, and the window then calls Process with the button's id and
 * rect. On repaint events only, a small state machine fades the tint and label in over 0.3 s,
 * holds them for 1 s and fades them out over 0.3 s. It then clears the caller's reference through
 * the ref parameter.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGButtonEffect : IDisposable
    {
        /// <summary>
        /// Lazily created one-pixel tint shared by every instance. ModifyTexture rewrites its alpha
        /// in place, so effects running at the same time share one fade level.
        /// </summary>
        private static Texture2D texture;
    
        private const float FadeInPeriod = .3f;
        private const float ShowPeriod = 1f;
        private const float FadeOutPeriod = .3f;
        private const float FadeInAndShowPeriod = FadeInPeriod + ShowPeriod;
        private const float DurationPeriod = FadeInPeriod + ShowPeriod + FadeOutPeriod;

        private static Texture2D Texture
        {
            get
            {
                return BGEditorUtility.Texture1X1(ref texture, () => new Color(0f, 0.5f, 0.57f));
            }
        }

        private readonly BGRepoWindow window;
        private readonly float started;
        private readonly int id;
        private State state;

        public BGButtonEffect(BGRepoWindow window, int id)
        {
            this.window = window;
            this.id = id;
            started = Time.realtimeSinceStartup;
            window.Repaint();
        }

        /// <summary>
        /// Returns without drawing unless this is a repaint event and the id matches the one given
        /// at construction.
        /// </summary>
        public void Process(ref BGButtonEffect effect, int id, Rect position)
        {
            if (!BGEditorUtility.EventIsRepaint) return;
            if (this.id != id) return;

            var since = Time.realtimeSinceStartup - started;
            switch (state)
            {
                case State.FadeIn:
                    if (since > FadeInPeriod)
                    {
                        state = State.Show;
                        ModifyTexture(1);
                    }
                    else ModifyTexture(since / FadeInPeriod);
                    break;

                case State.Show:
                    // Show draws at the full alpha set when FadeIn ended and leaves the texture
                    // alone.
                    if (since > FadeInAndShowPeriod) state = State.FadeOut;
                    break;

                case State.FadeOut:
                    // Nulling the caller's reference ends the effect, but the overlay is still
                    // drawn once more in this frame.
                    if (since > DurationPeriod) effect = null;
                    else ModifyTexture(1 - (since - FadeInAndShowPeriod) / FadeOutPeriod);
                    break;

                case State.Disposed:
                    return;
            
                default:
                    throw new ArgumentOutOfRangeException("state");
            }
        
            DrawOverlay(position);
        }

        public void Dispose()
        {
            state = State.Disposed;
        }

        private void DrawOverlay(Rect position)
        {
            var rect = BGEditorUtility.AddPadding(position, 1);
            GUI.DrawTextureWithTexCoords(rect, Texture, new Rect(0, 0, 1, 1));
            GUI.Label(rect, "OK", style);
            // Another repaint keeps Process being called, so the timer advances without user
            // input.
            window.Repaint();
        }

        private static readonly GUIStyle style = new GUIStyle(BGStyle.Editor_label)
        {
            alignment = TextAnchor.MiddleCenter,
            fontStyle = FontStyle.Bold,
            normal = {textColor = Color.white},
        };

        private static void ModifyTexture(float alpha)
        {
            var texture = Texture;
            var color = texture.GetPixel(0, 0);
            var newColor = new Color(color.r, color.g, color.b, alpha);
            texture.SetPixel(0, 0, newColor);
            texture.Apply(false, false);
            style.normal.textColor = new Color(1, 1, 1, alpha);
        }

        private enum State : byte
        {
            FadeIn,
            Show,
            FadeOut,
            Disposed,
        }
    }
}
