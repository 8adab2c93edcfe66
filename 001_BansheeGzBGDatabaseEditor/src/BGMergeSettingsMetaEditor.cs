/*
 * Draws the IMGUI editor for meta-level merge settings: merge mode, three global toggles, a
 * warning about experimental merging, and a tree of metas with their fields. The tree shares the
 * settings object, so edits in it apply directly. Unlike the entity editor, there are no filters,
 * and field include toggles appear whenever the meta has custom settings. The tree stays disabled
 * until settings.HasAny is true.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeSettingsMetaEditor
    {
        private readonly BGMergeSettingsMeta settings;
        private readonly TreeViewSettings typesTree;

        public BGMergeSettingsMetaEditor(BGMergeSettingsMeta settings)
        {
            this.settings = settings;

            // IncludeFields adds field rows under each meta so the field branch of ItemUi is
            // reached.
            typesTree = new TreeViewSettings(settings, new BGTreeViewMeta.TreeConfig
            {
                IncludeFields = true,
            })
            {
                UseScrollView = false,
            };
        }

        public void Gui()
        {
            BGEditorUtility.Vertical(BGStyle.Pane, () =>
            {
                using (BGUsingEditor.LabelWidth(200))
                {
                    settings.Mode = (BGMergeModeEnum) EditorGUILayout.EnumPopup("Merge Mode", settings.Mode, BGStyle.Editor_MiniPopup);

                    // Type mode greys out the toggles, the warning and the tree but keeps their
                    // values.
                    using (BGUsingEditor.DisableGUI(settings.Mode == BGMergeModeEnum.Type))
                    {
                        settings.AddMissing = EditorGUILayout.Toggle("Add missing metas", settings.AddMissing, BGStyle.Editor_Toggle);
                        settings.RemoveOrphaned = EditorGUILayout.Toggle("Remove orphaned metas", settings.RemoveOrphaned, BGStyle.Editor_Toggle);
                        settings.UpdateMatching = EditorGUILayout.Toggle("Update matching metas", settings.UpdateMatching, BGStyle.Editor_Toggle);

                        BGEditorUtility.HelpBox("Merging metas is experimental feature and it can break the database.", MessageType.Warning);

                        // The tree can only be edited once HasAny is true; before that it is drawn
                        // but disabled.
                        using (BGUsingEditor.DisableGUI(!settings.HasAny)) typesTree.Gui();
                    }
                }
            });
        }


        /// <summary>
        /// Draws one row per meta or field; structural changes call ExitGUI so the rest of the pass
        /// does not draw stale rows.
        /// </summary>
        private class TreeViewSettings : BGTreeViewMeta
        {
            GUIContent addCustomContent;
            GUIContent removeCustomContent;
            GUIContent includeFieldContent;
            GUIContent includeMetaContent;

            private readonly BGMergeSettingsMeta settings;

            public TreeViewSettings(BGMergeSettingsMeta settings, TreeConfig config) : base(config)
            {
                this.settings = settings;
            }

            /// <summary>
            /// Called per row; obj is treated as a field whenever it is not a meta.
            /// </summary>
            protected override void ItemUi(BGMetaObject obj, GUIStyle guiStyle, bool isCurrent)
            {
                BGEditorUtility.Assign(ref addCustomContent, () => new GUIContent("Create custom settings", "Create custom settings for this particular meta, which will override common settings"));
                BGEditorUtility.Assign(ref removeCustomContent, () => new GUIContent("Remove custom settings", "Remove custom settings for this particular meta"));
                BGEditorUtility.Assign(ref includeFieldContent, () => new GUIContent("Include", "Include or exclude this particular field to/from merging"));
                BGEditorUtility.Assign(ref includeMetaContent, () => new GUIContent("Include", "Should this meta be included or not"));

                var guiStyleField = BGStyle.Cell;
                var guiStyleIncluded = BGStyle.CellIncluded;

                var meta = obj as BGMetaEntity;
                if (meta != null)
                {
                    // Included items use the highlighted cell style, so the label's look shows the
                    // current state.
                    var style = settings.IsMetaIncluded(meta.Id) ? guiStyleIncluded : guiStyleField;
                    GUILayout.Label("Meta [" + meta.DisplayName + "] " + meta.Name, style, GUILayout.ExpandWidth(true));
                    if (settings.Has(meta.Id))
                    {
                        var metaSettings = settings.GetSettings(meta.Id);
                        // Only metas with custom settings get an Included toggle; the others show
                        // the create button instead.
                        metaSettings.Included = GUILayout.Toggle(metaSettings.Included, includeMetaContent, BGStyle.CellToggle, GUILayout.Height(21));

                        if (GUILayout.Button(removeCustomContent, BGStyle.CellButton, GUILayout.Width(160f)))
                        {
                            // Removing custom settings changes the row's controls, so the GUI pass
                            // is ended right away.
                            settings.Remove(meta.Id);
                            GUIUtility.ExitGUI();
                        }
                    }
                    else
                    {
                        if (GUILayout.Button(addCustomContent, BGStyle.CellButton, GUILayout.Width(160f)))
                        {
                            settings.Ensure(meta.Id);
                            GUIUtility.ExitGUI();
                        }
                    }
                }
                else
                {
                    var field = (BGField) obj;
                    var style = settings.IsFieldIncluded(field) ? guiStyleIncluded : guiStyleField;
                    GUILayout.Label("Field: [" + field.DisplayName + "] " + obj.Name, style, GUILayout.ExpandWidth(true));
                    // Field toggles depend only on the meta having custom settings; no separate
                    // field-chooser switch gates them here.
                    if (settings.Has(field.MetaId))
                    {
                        var metaSettings = settings.GetSettings(field.Meta.Id);
                        var included = metaSettings.HasField(field.Id);
                        var includedNew = GUILayout.Toggle(included, includeFieldContent, BGStyle.CellToggle, GUILayout.Width(100f), GUILayout.Height(21));
                        // The field list changes only when the toggle actually flips.
                        if (includedNew != included)
                        {
                            if (includedNew) metaSettings.AddField(field.Id);
                            else metaSettings.RemoveField(field.Id);

                            GUIUtility.ExitGUI();
                        }
                    }
                }
            }
        }
    }
}
