/*
 * Scope helpers for IMGUI editor code. Each factory changes one piece of global GUI state (label
 * width, enabled flag or colour) and returns an IDisposable that puts the previous value back, for
 * use in a using block. Each struct records the old value in its constructor and guards Dispose so
 * that a second call does nothing. Because the structs are returned as IDisposable they are boxed,
 * so the guard flag lives on that boxed copy.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGUsingEditor
    {
        public static IDisposable LabelWidth(int width)
        {
            return new BGWithLabelWidth(width);
        }

        public static IDisposable DisableGUI(bool condition)
        {
            return new BGDisabledGUI(condition);
        }

        public static IDisposable SwapColor(Color color)
        {
            return new BGSwapColor(color);
        }

        #region private classes

        private struct BGWithLabelWidth : IDisposable
        {
            private readonly float oldValue;
            /// <summary>
            /// Set on the first Dispose so the saved width is restored at most once.
            /// </summary>
            private bool used;

            internal BGWithLabelWidth(int width)
            {
                oldValue = EditorGUIUtility.labelWidth;
                EditorGUIUtility.labelWidth = width;
                used = false;
            }

            public void Dispose()
            {
                if (used) return;
                used = true;
                EditorGUIUtility.labelWidth = oldValue;
            }
        }
        
        /// <summary>
        /// With a false condition nothing is changed and Dispose does nothing. Dispose clears the
        /// condition, which also works as the used flag.
        /// </summary>
        private struct BGDisabledGUI : IDisposable
        {
            private readonly bool oldEnabled;
            private bool condition;

            internal BGDisabledGUI(bool condition)
            {
                this.condition = condition;
                if (condition)
                {
                    oldEnabled = GUI.enabled;
                    GUI.enabled = false;
                }
                else oldEnabled = true;
            }

            public void Dispose()
            {
                if (!condition) return;
                condition = false;
                GUI.enabled = oldEnabled;
            }
        }

        private struct BGSwapColor : IDisposable
        {
            /// <summary>
            /// Colour captured before the swap; restored once on Dispose.
            /// </summary>
            private readonly Color oldColor;
            private bool used;

            internal BGSwapColor(Color color)
            {
                oldColor = GUI.color;
                GUI.color = color;
                used = false;
            }

            public void Dispose()
            {
                if (used) return;
                used = true;
                GUI.color = oldColor;
            }
        }

        #endregion
    }
}
