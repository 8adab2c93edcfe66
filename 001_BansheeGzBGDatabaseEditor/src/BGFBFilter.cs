/*
 * Text filter box with a clear button, plus the match rule applied to a list of items of type T.
 * Gui draws the box and stores the typed text. DoFilter returns the input list itself while the
 * text is null or empty, and otherwise a new list of the items the delegate accepts for that text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    internal class BGFBFilter<T>
    {
        private readonly Func<T, string, bool> filterDelegate;
        private string filter;
        private readonly BGTableFocusController.TransferFocus focusTransfer = new BGTableFocusController.TransferFocus(true);

        internal BGFBFilter(Func<T, string, bool> filterDelegate)
        {
            this.filterDelegate = filterDelegate;
        }

        public void Gui()
        {
            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.Label("Filter", BGStyle.Editor_label, GUILayout.Width(40));
                    
                focusTransfer.Start();
                filter = GUILayout.TextField(filter, BGStyle.Editor_textField);
                focusTransfer.End();

                // The button style changes to show whether a filter is active.
                if (GUILayout.Button("", string.IsNullOrEmpty(filter)? BGStyle.ButtonClearFilter:BGStyle.ButtonClearFilterActive, BGEditorUtility.OptionsMinRect))
                {
                    filter = "";
                }
            });
        }

        public List<T> DoFilter(List<T> list)
        {
            return string.IsNullOrEmpty(filter)? list: list.Where(item => filterDelegate.Invoke(item, filter)).ToList();
        }
    }
}
