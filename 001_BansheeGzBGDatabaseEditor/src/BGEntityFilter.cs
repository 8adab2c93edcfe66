/*
 * Keeps the filter expression (Root) for one meta, saves it as JSON through
 * BGSettingsEditor.Model, and gives the table its entity list. Entities returns every entity
 * unless the root has a function or sort field and no error. When the filter is on, it returns a
 * cached result that is rebuilt lazily after MarkDataDirty or at once by Execute. Execute, Clear
 * and the Clear button raise DataChanged so listeners can refresh. Gui draws a status strip, the
 * read-only expression, ReRun and Clear buttons, presets, and a Build button that opens the filter
 * editor window wired back to Execute and Clear.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEntityFilter
    {
        /// <summary>
        /// Created on first use through Texture1X1 and shared by every instance.
        /// </summary>
        private static Texture2D greenTexture;
        private static Texture2D redTexture;

        public static Texture2D GreenTexture => BGEditorUtility.Texture1X1(ref greenTexture, () => new Color(0.02f, 0.71f, 0.12f));
        public static Texture2D RedTexture => BGEditorUtility.Texture1X1(ref redTexture, () => new Color(1f, 0, 0, 1f));

        private readonly BGMetaEntity meta;
        public BGFilterFunctionRoot Root;
        private BGEntityFilterPresetsTableGui presetsGui;


        /// <summary>
        /// Built on first access; choosing a preset copies it into Root, or clears Root when there
        /// is none, and then runs Execute(true), which saves and filters again.
        /// </summary>
        public BGEntityFilterPresetsTableGui PresetsGui
        {
            get
            {
                if (presetsGui != null) return presetsGui;

                presetsGui = new BGEntityFilterPresetsTableGui(new BGEntityFilterPresets(meta.Id), () =>
                {
                    var presetsRoot = presetsGui.Presets.Current;
                    if (presetsRoot == null) Root.Clear();
                    else Root.CopyFrom(presetsRoot);

                    Execute(true);
                });
                return presetsGui;
            }
        }

        public bool On => (Root.HasFunction || Root.HasSortField) && Root.Error == null;

        /// <summary>
        /// allEntities is a reused buffer filled by EntitiesToList, and cachedEntities holds the
        /// last filter result.
        /// </summary>
        private readonly List<BGEntity> allEntities = new List<BGEntity>();
        private readonly List<BGEntity> cachedEntities = new List<BGEntity>();

        public List<BGEntity> Entities
        {
            get
            {
                if (!On) return GetAllEntities();

                // The cache is rebuilt only when marked dirty; otherwise the previous result is
                // returned as is.
                if (dirty) Filter();
                return cachedEntities;
            }
        }

        public event Action DataChanged;

        private bool dirty;

        public BGEntityFilter(BGMetaEntity meta)
        {
            this.meta = meta;

            // Restores the previously saved filter, and a null or empty value gives a new empty
            // root.
            var serialized = BGSettingsEditor.Model.GetFilterValue(meta.Id);

            if (string.IsNullOrEmpty(serialized))
                Root = new BGFilterFunctionRoot(meta.Id);
            else
                Root = BGFilterFunctionRoot.FromJson(serialized, meta.Id);
        }

        public void MarkDataDirty() => dirty = true;

        public void Gui()
        {
            BGEditorUtility.Horizontal(BGStyle.TableBack, () =>
            {
                const float width = 8;
                const float height = 42;
                var rect = GUILayoutUtility.GetRect(width, height, BGEditorUtility.GetOptions(width, height));

                if (BGEditorUtility.EventIsRepaint)
                {
                    //paint puck by type
                    Texture2D texture = null;
                    // The strip is red on an error and green when a function is set; a sort-only
                    // or empty filter draws nothing.
                    if (Root.Error != null) texture = RedTexture;
                    else if (Root.HasFunction) texture = GreenTexture;
                    if (texture != null) GUI.DrawTextureWithTexCoords(rect, texture, new Rect(0, 0, 1, 1));
                }

                using (BGUsingEditor.DisableGUI(true))
                    GUILayout.TextArea(Root.ToString(), BGStyle.Editor_textArea, GUILayout.Height(height), GUILayout.Width(400));

                BGEditorUtility.Vertical(() =>
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        using (BGUsingEditor.DisableGUI(!On))
                        {
                            if (BGEditorUtility.Button("ReRun", 50)) Execute(false);
                            if (BGEditorUtility.Button("Clear", 50))
                            {
                                // Resets the expression, the cached result, the preset index and
                                // the stored JSON, fires DataChanged, then ExitGUI ends the
                                // current GUI pass.
                                Root.Clear();
                                cachedEntities.Clear();
                                PresetsGui.Presets.PresetIndex = 0;
                                BGSettingsEditor.Model.SetFilterValue(meta.Id, null);
                                FireEvent();
                                GUIUtility.ExitGUI();
                            }
                        }
                    });
                    PresetsGui.Gui();
                });

                if (GUILayout.Button("Build", BGStyle.Button, GUILayout.Width(50), GUILayout.Height(40)))
                    BGFilterEditorWindow.Show(new BGFilterEditorWindow.FilterWindowContext(Root, meta)
                    {
                        OnApply = () => Execute(true),
                        OnClear = Clear,
                        Presets = PresetsGui.Presets
                    });
            }, GUILayout.Width(580));
        }

        private List<BGEntity> GetAllEntities()
        {
            return meta.EntitiesToList(allEntities);
        }

        /// <summary>
        /// With save true the JSON is written only when it differs from the stored value; the list
        /// is always filtered again and the event fired.
        /// </summary>
        public void Execute(bool save)
        {
            if (save)
            {
                var serialized = Root.ToJson();
                if (!string.Equals(serialized, BGSettingsEditor.Model.GetFilterValue(meta.Id)))
                    BGSettingsEditor.Model.SetFilterValue(meta.Id, serialized);
            }

            Filter();
            FireEvent();
        }

        private void Filter()
        {
            // The flag is cleared before the work, so a filter that throws is not run again on
            // every Entities access.
            dirty = false;
            try
            {
                // Cleared first, so after an error or a null result the cache is left empty.
                cachedEntities.Clear();
                var list = GetAllEntities();
                if (Root.Error == null)
                    list = Root.Filter(list);
                if (list != null)
                    cachedEntities.AddRange(list);
            }
            catch (Exception e)
            {
                // ExitGUIException is rethrown because Unity uses it to end a GUI pass; any other
                // error is handed to BGEditorUtility.Exit with its message.
                if (e is ExitGUIException) throw;
                BGEditorUtility.Exit(e.Message);
            }
        }

        /// <summary>
        /// Unlike the Clear button, this leaves cachedEntities, the preset index and the stored
        /// JSON as they are.
        /// </summary>
        public void Clear()
        {
            Root.Clear();
            FireEvent();
        }

        private void FireEvent() => DataChanged?.Invoke();
    }
}
