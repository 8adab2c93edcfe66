/*
 * Draws the toolbar row for picking, naming, adding, saving and deleting filter presets. The popup
 * lists "[No preset]" first and then every preset, so its position equals the 1-based PresetIndex.
 * Each change is written through Save and reported via onChange. GUIUtility.ExitGUI then ends the
 * current IMGUI pass, so no further controls are drawn from stale state.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEntityFilterPresetsMainGui
    {
        private readonly Action onChange;
        private readonly Action onUpdate;
        private readonly BGEntityFilterPresets presets;

        /// <summary>
        /// Text typed into the name box; it is copied into a preset only on Add or Save, and it is
        /// reset whenever the selection changes.
        /// </summary>
        private string presetName;

        public BGEntityFilterPresets Presets => presets;

        public BGEntityFilterPresetsMainGui(BGEntityFilterPresets presets, Action onChange, Action onUpdate)
        {
            this.presets = presets;
            this.onChange = onChange;
            this.onUpdate = onUpdate;
            var current = presets.Current;
            if (current != null) presetName = current.DName;
        }

        public void Gui()
        {
            var texts = new List<string> {"[No preset]"};
            texts.AddRange(presets.Presets.ConvertAll(root => string.IsNullOrEmpty(root.DName) ? "[no name]" : root.DName));
            var newPresetIndex = EditorGUILayout.Popup(presets.PresetIndex, texts.ToArray(), BGStyle.Editor_MiniPopup, GUILayout.Width(100));

            if (newPresetIndex != presets.PresetIndex)
            {
                presets.PresetIndex = newPresetIndex;
                var current1 = presets.Current;
                presetName = current1 == null ? "" : current1.DName;
                OnChange();
            }

            BGEditorUtility.Label("Name");
            presetName = GUILayout.TextField(presetName ?? "", BGStyle.Editor_textField, GUILayout.Width(100));


            var current = presets.Current;
            if (current == null)
            {
                if (BGEditorUtility.Button("Add preset"))
                {
                    presets.Add(new BGFilterFunctionRoot(presets.MetaId) {DName = presetName});
                    // The new preset is last, so its 1-based index equals Count; with 2 existing
                    // presets, the new one is presets[2] at index 3.
                    presets.PresetIndex = presets.Count;
                    presets.Save();
                    OnChange();
                }
            }
            else
            {
                if (BGEditorUtility.Button("Save"))
                {
                    current.DName = presetName;
                    // onUpdate runs before Save, so anything the callback changes in the preset is
                    // part of the JSON that gets written.
                    onUpdate?.Invoke();
                    presets.Save();
                    GUIUtility.ExitGUI();
                }

                if (BGEditorUtility.Button("Delete"))
                {
                    // PresetIndex is 1-based, hence the -1 to get the list position.
                    presets.Remove(presets.PresetIndex - 1);
                    presets.PresetIndex = 0;
                    presetName = "";
                    presets.Save();
                    OnChange();
                }
            }
        }

        private void OnChange()
        {
            onChange?.Invoke();
            GUIUtility.ExitGUI();
        }
    }
}
