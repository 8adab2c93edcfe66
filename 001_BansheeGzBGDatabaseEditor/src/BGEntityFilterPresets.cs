/*
 * Keeps the saved filter presets for one table, given by its meta id, in a list loaded from and
 * written back to the editor settings as one JSON string per preset. The selection index counts
 * from 1, with 0 meaning no preset. The GUI classes read and set that index and call Add, Remove
 * and Save to persist changes.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEntityFilterPresets
    {
        private readonly BGId metaId;
        private readonly List<BGFilterFunctionRoot> presets = new List<BGFilterFunctionRoot>();

        /// <summary>
        /// 0 means no preset, and 1..Count selects presets[index - 1]; for example, with 3 presets,
        /// index 2 selects presets[1].
        /// </summary>
        private int presetIndex;

        public BGFilterFunctionRoot Current
        {
            get
            {
                if (presetIndex <= 0 || presetIndex > presets.Count) return null;
                return presets[presetIndex - 1];
            }
        }

        public List<BGFilterFunctionRoot> Presets => presets;

        public int PresetIndex
        {
            get => presetIndex;
            set => presetIndex = value;
        }

        public BGId MetaId => metaId;

        public int Count => presets.Count;

        public BGEntityFilterPresets(BGId metaId)
        {
            this.metaId = metaId;
            Refresh();
        }

        public BGFilterFunctionRoot Get(int index)
        {
            return presets[index];
        }

        public void Refresh()
        {
            presets.Clear();
            var presetsJson = BGSettingsEditor.Model.GetFilterPresets(metaId);
            if (presetsJson != null)
                foreach (var json in presetsJson)
                    try
                    {
                        // A preset whose JSON fails to parse is skipped without any message, so
                        // the presets after it move down one position.
                        presets.Add(BGFilterFunctionRoot.FromJson(json, metaId));
                    }
                    catch
                    {
                    }

            // Keeps a stale selection from pointing past the reloaded list; index 4 with only 3
            // presets loaded falls back to 0.
            if (presetIndex < 0 || presetIndex > presets.Count) presetIndex = 0;
        }

        public void Save()
        {
            var jsons = new string[presets.Count];
            for (var i = 0; i < presets.Count; i++) jsons[i] = presets[i].ToJson();
            BGSettingsEditor.Model.SetFilterPresets(metaId, jsons);
        }

        public void Add(BGFilterFunctionRoot root)
        {
            presets.Add(root);
        }

        public void Remove(int index)
        {
            presets.RemoveAt(index);
        }
    }
}
