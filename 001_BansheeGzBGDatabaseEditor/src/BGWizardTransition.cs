/*
 * Animates a slide between two wizard pages. Both page callbacks are drawn side by side, each as
 * wide as the width provider returns, inside a scroll view without scrollbars. The scroll view's
 * horizontal offset follows the editor time elapsed since construction over TransitionTime
 * seconds. The constructor records the start time and requests a repaint. Each Gui call requests
 * another repaint, so the animation keeps moving until Ended becomes true.
 */
using System;
using UnityEditor;
using UnityEngine;


namespace BansheeGz.BGDatabase.Editor
{
    public class BGWizardTransition
    {
        private const double TransitionTime = .4;

        private readonly Action left;
        private readonly Action right;
        private readonly Func<float> widthProvider;
        private readonly bool back;
        private readonly double started;
        private readonly EditorWindow window;
        public Action OnFinished;

        public BGWizardTransition(Action left, Action right, bool back, Func<float> widthProvider, EditorWindow window)
        {
            this.left = left;
            this.right = right;
            this.back = back;
            this.widthProvider = widthProvider;
            this.window = window;
            started = EditorApplication.timeSinceStartup;
            this.window.Repaint();
        }

        public double Elapsed => EditorApplication.timeSinceStartup - started;

        /// <summary>
        /// True once more than 0.4 seconds have passed since construction.
        /// </summary>
        public bool Ended => Elapsed > TransitionTime;

        public void Gui()
        {
            var allWidth = widthProvider();
            // Progress is clamped to 0..1. At 0.2 s elapsed and width 400 it is 0.5, giving an
            // offset of 200; at 0.1 s with back set, the offset is 400 - 100 = 300.
            var progress = Mathf.Clamp01((float)((EditorApplication.timeSinceStartup - started) / TransitionTime));
            var theWidth = allWidth * progress;
            
            if (back) theWidth = allWidth - theWidth;
            // Offset 0 shows the left page and offset allWidth shows the right page, so a forward
            // transition slides from left to right and back reverses it.
            var scrollView = EditorGUILayout.BeginScrollView(new Vector2(theWidth, 0), GUIStyle.none , GUIStyle.none);
            {
                //disable because we don't want clicks by accident
                using (BGUsingEditor.DisableGUI(true))

                BGEditorUtility.Horizontal(() =>
                                                   {
                                                       // The braceless using above scopes the disabled
                                                       // state to this single Horizontal call, which draws
                                                       // both pages.
                                                       BGEditorUtility.Vertical(left, GUILayout.Width(allWidth));
                                                       BGEditorUtility.Vertical(right, GUILayout.Width(allWidth));
                                                   });
            }
            EditorGUILayout.EndScrollView();
            window.Repaint();
        }
        
    }
}
