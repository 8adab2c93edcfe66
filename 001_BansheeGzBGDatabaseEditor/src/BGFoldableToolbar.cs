/*
 * Draws a horizontal toolbar group that the user can collapse into one fold button and expand
 * again, animating the width change over EffectTime seconds. Gui dispatches on a small state
 * machine: Normal and Folded draw steady layouts, while FoldingIn and FoldingOut draw the gui
 * callback inside a narrowing or widening scroll view. StartEffect records the start time and
 * hooks Refresh into the editor update loop so the repo window keeps repainting; EndEffect unhooks
 * it once a repaint finds the time elapsed. setFolded reports each user toggle to the caller.
 */
using System;
using UnityEditor;
using UnityEngine;
using Object = System.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFoldableToolbar
    {
        /// <summary>
        /// The two Requested states last only until the next repaint event, when layout rects are
        /// valid and the full width can be measured before the animation starts.
        /// </summary>
        private enum State
        {
            Normal,
            FoldInRequested,
            FoldingIn,
            Folded,
            FoldOutRequested,
            FoldingOut
        }

        protected Action gui;
        protected Action<bool> setFolded;

        /// <summary>
        /// Editor time at which the running animation started; -1 while no animation runs.
        /// </summary>
        private double effectStarted = -1;
        private const double EffectTime = 0.33;
        private State state;
        private float fullWidth;
        private static GUIStyle backStyle;
        private static GUIStyle BackStyle
        {
            get
            {
                // The cached style is rebuilt whenever its normal background texture is missing,
                // not only on first use.
                if (backStyle != null && backStyle.normal.background != null) return backStyle;


                backStyle = new GUIStyle(BGStyle.TableBack) {margin = new RectOffset(0, 0, 0, 0), padding = new RectOffset(1, 1, 1, 1)};
                return backStyle;
            }
        }
        private GUILayoutOption[] FoldButtonOptions => BGEditorUtility.GetOptions(9, 22);

        public BGFoldableToolbar(bool folded, Action<bool> setFolded = null, Action gui = null)
        {
            this.gui = gui;
            this.setFolded = setFolded;
            state = folded ? State.Folded : State.Normal;
        }

        public void Gui()
        {
            // FoldInRequested still draws the expanded layout because Normal turns it into
            // FoldingIn only on a repaint pass; FoldOutRequested goes to FoldingOut, which
            // measures the content before animating.
            switch (state)
            {
                case State.Normal:
                case State.FoldInRequested:
                    Normal();
                    break;
                case State.FoldingIn:
                    FoldingIn();
                    break;
                case State.Folded:
                    Folded();
                    break;
                case State.FoldOutRequested:
                case State.FoldingOut:
                    FoldingOut();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }
        }

        private void FoldingOut()
        {
            var delta = EditorApplication.timeSinceStartup - effectStarted;
            // Both animations end only on a repaint event, so the state changes only on a repaint
            // pass.
            if (delta >= EffectTime && BGEditorUtility.EventIsRepaint)
            {
                EndEffect(State.Normal);
                return;
            }

            switch (state)
            {
                // The 100-wide unstyled scroll view exists only to read the right edge of the
                // content group into fullWidth; the ExitGUI after that repaint aborts the pass.
                case State.FoldOutRequested:
                    //рисуем без effect чтобы посчитать fullWidth
                    EditorGUILayout.BeginScrollView(new Vector2(0, 0), GUIStyle.none, GUIStyle.none, GUILayout.Width(100));
                    BGEditorUtility.Horizontal(() =>
                    {
                        gui();
                        if (BGEditorUtility.EventIsRepaint) fullWidth = GUILayoutUtility.GetLastRect().xMax;
                    });
                    EditorGUILayout.EndScrollView();
                    if (BGEditorUtility.EventIsRepaint)
                    {
                        state = State.FoldingOut;
                        //даем шанс перерисоваться с новым fullWidth
                        GUIUtility.ExitGUI();
                    }
                    break;
                case State.FoldingOut:
                    // Width grows linearly with time: with fullWidth 200 and delta 0.165, perc is
                    // 0.5 and width is 100, and the scroll offset of 100 shows the right half of
                    // the content.
                    var perc = (float) (delta / EffectTime);
                    //current width
                    var width = fullWidth * perc;

                    EditorGUILayout.BeginScrollView(new Vector2(fullWidth - width, 0), GUIStyle.none, GUIStyle.none, GUILayout.Width(width));
                    BGEditorUtility.Horizontal(gui);
                    EditorGUILayout.EndScrollView();
                    GUILayout.Label("", BGStyle.ButtonFoldOut, FoldButtonOptions);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(state));
            }
        }

        /// <summary>
        /// Only the fold-out button is drawn; a click reports the change and starts the expand
        /// animation, which aborts the current GUI pass.
        /// </summary>
        private void Folded()
        {
            BGEditorUtility.Horizontal(BackStyle, () =>
            {
                if (GUILayout.Button(new GUIContent("", "Press to open up toolbar group"), BGStyle.ButtonFoldOut, FoldButtonOptions))
                {
                    setFolded(false);
                    StartEffect(State.FoldOutRequested);
                }
            });
        }

        private void FoldingIn()
        {
            var delta = EditorApplication.timeSinceStartup - effectStarted;
            if (delta >= EffectTime && BGEditorUtility.EventIsRepaint)
            {
                EndEffect(State.Folded);
                return;
            }

            // Mirror of the fold-out case: at delta 0.165 with fullWidth 200 the visible width is
            // 200 * (1 - 0.5) = 100.
            var perc = (float) (delta / EffectTime);
            //current width
            var width = fullWidth * (1 - perc);

            EditorGUILayout.BeginScrollView(new Vector2(fullWidth - width, 0), GUIStyle.none, GUIStyle.none, GUILayout.Width(width));
            BGEditorUtility.Horizontal(gui);
            EditorGUILayout.EndScrollView();
            GUILayout.Label("", BGStyle.ButtonFoldIn, FoldButtonOptions);
        }

        /// <summary>
        /// Draws the gui callback and the fold-in button in one background group. A click sets
        /// FoldInRequested; on the following repaint, the last rect is the whole group, and its
        /// width becomes fullWidth before the fold-in animation starts.
        /// </summary>
        private void Normal()
        {
            var eventIsRepaint = BGEditorUtility.EventIsRepaint;
            var xNow = 0f;
            BGEditorUtility.Horizontal(BackStyle, () =>
            {
                gui();
                if (GUILayout.Button(new GUIContent("", "Press to fold in toolbar group"), BGStyle.ButtonFoldIn, FoldButtonOptions))
                {
                    setFolded(true);
                    state = State.FoldInRequested;
                }
            });

            if (state == State.FoldInRequested & eventIsRepaint)
            {
                var rect = GUILayoutUtility.GetLastRect();
                xNow = rect.x;
            }

            //При наведении мыши меняетца позиция х последней нарисованной кнопки, фиксим
            if (state == State.FoldInRequested && eventIsRepaint)
            {
                var rect1 = GUILayoutUtility.GetLastRect();
                fullWidth = rect1.xMax - xNow;

                StartEffect(State.FoldingIn);
            }
        }

        /// <summary>
        /// Event.Use marks the triggering event consumed, and ExitGUI aborts the rest of the
        /// current GUI pass, so no further controls are drawn under the old state.
        /// </summary>
        private void StartEffect(State newState)
        {
            state = newState;
            effectStarted = EditorApplication.timeSinceStartup;
            EditorApplication.update += Refresh;
            Event.current.Use();
            GUIUtility.ExitGUI();
        }

        /// <summary>
        /// Reverse of StartEffect: resets effectStarted to -1 and unhooks Refresh before aborting
        /// the pass.
        /// </summary>
        private void EndEffect(State newState)
        {
            state = newState;
            effectStarted = -1;
            EditorApplication.update -= Refresh;
            Event.current.Use();
            GUIUtility.ExitGUI();
        }

        /// <summary>
        /// Runs on each editor update while hooked, repainting the repo window so the width
        /// advances without user input; it unhooks itself once the window is no longer active.
        /// </summary>
        private void Refresh()
        {
            if (!BGRepoWindow.Active)
            {
                EditorApplication.update -= Refresh;
                return;
            }

            BGRepoWindow.RepaintInstance();
        }
    }
}
