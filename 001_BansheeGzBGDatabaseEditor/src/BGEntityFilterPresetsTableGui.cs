/*
 * Draws a compact button naming the current preset and, when it is clicked, a context menu for
 * switching presets. The selection is stored in the shared BGEntityFilterPresets and reported
 * through onChange, without saving anything.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEntityFilterPresetsTableGui
    {
        private readonly Action onChange;
        private readonly BGEntityFilterPresets presets;

        public BGEntityFilterPresets Presets => presets;

        public BGEntityFilterPresetsTableGui(BGEntityFilterPresets presets, Action onChange)
        {
            this.presets = presets;
            this.onChange = onChange;
        }

        public void Gui()
        {
            var current = presets.Current;
            // The menu is built only on the frame in which the button is clicked.
            if (!BGEditorUtility.Button(current == null ? "[Select preset]" : current.DisplayName, 100)) return;

            var menu = new GenericMenu();
            menu.AddItem(new GUIContent("[No preset]"), current == null, () =>
            {
                presets.PresetIndex = 0;
                OnChange();
            });

            for (var i = 0; i < presets.Count; i++)
            {
                var functionRoot = presets.Get(i);
                // Copies the loop counter so each menu callback keeps its own index; the lambdas
                // run later, after the loop has finished.
                var index = i;
                menu.AddItem(new GUIContent(functionRoot.DisplayName), current == functionRoot, () =>
                {
                    presets.PresetIndex = index + 1; //0-no preset
                    OnChange();
                });
            }

            menu.ShowAsContext();
        }

        private void OnChange()
        {
            onChange?.Invoke();
        }
    }
}
