/*
 * Draws the settings panel for a name-mapping config, which gives database tables and fields
 * alternate names for Excel or Google Sheets sheets and headers. Gui draws an enable toggle and a
 * status line. When enabled, it also draws a tree of metas and fields that is kept across calls in
 * metaTree, with one editable name per row. Typing a name into a row creates the matching map
 * entry on demand. Each edit raises OnChange and, for the editor variant, a settings change
 * notification.
 */
using System;
using BansheeGz.BGDatabase;
using JetBrains.Annotations;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public partial class BGSyncNameMapConfigEditor
    {
        public event Action OnChange;


        /// <summary>
        /// Created on the first enabled Gui call and reused after that; later calls only swap in
        /// the current config.
        /// </summary>
        private MetaTreeNameMapConfig metaTree;

        /// <summary>
        /// When true, the tree scrolls with a height taken from the repository window, and edits
        /// also notify the settings editor.
        /// </summary>
        [NotNull] private readonly bool forEditor;

        public BGSyncNameMapConfigEditor([NotNull] bool forEditor = false)
        {
            this.forEditor = forEditor;
        }


        public void Gui(BGSyncNameMapConfig mapConfig, bool enabled, Action<bool> setter)
        {
            BGEditorUtility.Toggle("Enable", enabled, setter);

            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Status: ");
                if (!enabled || mapConfig == null) BGEditorUtility.Label("Disabled");
                else
                {
                    // A non-null error is shown highlighted in place of the meta and field counts.
                    var error = mapConfig.GetError(BGRepo.I);
                    if (error != null) GUILayout.Label("Error: " + error, BGStyle.Attention);
                    else
                        BGEditorUtility.Label("Ok!  (metas=" + mapConfig.CountMetas + ", fields="
                                              + mapConfig.CountFields + ")");
                }


                BGEditorUtility.Label(new GUIContent(" [hover mouse over to view DESCRIPTION]"
                        , "Names mapping config allows to map database tables/fields names to Excel/GoogleSheet sheets names/headers values"));
                GUILayout.FlexibleSpace();
            });

            if (enabled)
            {
                if (metaTree == null)
                {
                    metaTree = new MetaTreeNameMapConfig(mapConfig, this);
                    if (forEditor)
                    {
                        metaTree.UseScrollView = true;
                        // The height is the window's split pane height less six minimum row
                        // heights.
                        metaTree.HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight -
                            BGEditorUtility.MinRowHeight * 6;
                    }
                }
                else metaTree.mapConfig = mapConfig;


                metaTree.Gui();
            }
        }

        private partial class MetaTreeNameMapConfig : BGTreeViewMeta
        {
            public BGSyncNameMapConfig mapConfig;

            private readonly BGSyncNameMapConfigEditor editor;

            private void FireEditorEvent()
            {
                editor.OnChange?.Invoke();
                if (!editor.forEditor) return;
                BGSettingsEditor.FireChange();
            }

            /// <summary>
            /// Draws one tree row, either a meta row or a field row. The label is highlighted once
            /// its map entry exists and has a mapping, and entries are looked up by the meta or
            /// field id as a string.
            /// </summary>
            protected override void ItemUi(BGMetaObject obj, [NotNull] GUIStyle guiStyle, bool isCurrent)
            {
                var noSettings = BGStyle.CellLB;

                var withSettings = BGStyle.CellIncluded;


                if (obj is BGMetaEntity meta)
                {
                    var metaMap = mapConfig.GetMetaMap(meta.Id.ToString());

                    var style = metaMap != null && metaMap.HasMapping ? withSettings : noSettings;

                    GUILayout.Label("Meta [" + meta.DisplayName + "] " + meta.Name,
                        style,
                        GUILayout.ExpandWidth(true), BGEditorUtility.MinRowHeightOption);

                    // The create callback runs only when a non-empty name is typed, so just
                    // viewing the tree adds no entries.
                    Name(metaMap, 220, () => mapConfig.EnsureMetaMap(meta.Id.ToString()));
                }
                else
                {
                    var field = (BGField) obj;
                    var metaSettings = mapConfig.GetMetaMap(field.MetaId.ToString());
                    var fieldSettings = metaSettings?.GetFieldMap(field.Id.ToString());

                    var style = fieldSettings != null && fieldSettings.HasMapping ? withSettings : noSettings;

                    GUILayout.Label("Field: [" + field.DisplayName + "] " + obj.Name,
                        style,
                        GUILayout.ExpandWidth(true), BGEditorUtility.MinRowHeightOption);


                    // A field's map lives inside its meta's map, so the callback creates the meta
                    // map first when it is missing, then the field map.
                    Name(fieldSettings, 200, () =>
                    {
                        if (metaSettings == null)
                            metaSettings = mapConfig.EnsureMetaMap(field.MetaId.ToString());

                        return metaSettings.EnsureFieldMap(field.Id.ToString());
                    });
                }
            }


            /// <summary>
            /// Edits one name. An unchanged value does nothing, and clearing it sets Name to null
            /// but keeps the entry. For example, typing Units into an unmapped meta row calls
            /// EnsureMetaMap with the meta id, stores Units and fires the change event.
            /// </summary>
            private void Name(BGSyncNameMapConfig.NameMap metaSettings, int width,
                Func<BGSyncNameMapConfig.NameMap> newAction)
            {
                var name = metaSettings?.Name ?? "";
                var value = GUILayout.TextField(name ?? "", string.IsNullOrEmpty(name) ? BGStyle.CellNoValue : BGStyle.Cell
                    , GUILayout.Width(width), BGEditorUtility.MinRowHeightOption);

                if (!string.Equals(name, value))
                {
                    // Clearing a row that never had an entry changes nothing and fires no event.
                    if (string.IsNullOrEmpty(value))
                    {
                        if (metaSettings != null)
                        {
                            metaSettings.Name = null;
                            FireEditorEvent();
                        }
                    }
                    else
                    {
                        if (metaSettings == null)
                            metaSettings = newAction();
                        metaSettings.Name = value;
                        FireEditorEvent();
                    }
                }
            }
        }
    }
}
