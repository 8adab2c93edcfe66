/*
 * Draws the settings panel for a relations config, which decides how relation values pointing at a
 * table are written to and read from Excel or Google Sheets cells. Gui shows an enable toggle and
 * a status line. It then draws a popup for the default method and a table with one row per meta in
 * the repository. Each row can override the default for its meta with either the ID column or one
 * supported field. The override toggle and Set change the config, and each change raises OnChange
 * and, for the editor variant, a settings change notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSyncRelationsConfigEditor
    {
        public event Action OnChange;


        /// <summary>
        /// The label for the ID column choice; it is also compared with the shown value to pick the
        /// button style and the checked menu item.
        /// </summary>
        private const string IdColumn = "Default (_id column)";

        /// <summary>
        /// Built on the first enabled Gui call; its config is reassigned on every call, but
        /// idConfig is captured only at creation.
        /// </summary>
        private RelationsConfigTable table;

        private readonly bool forEditor;

        public BGSyncRelationsConfigEditor(bool forEditor)
        {
            this.forEditor = forEditor;
        }

        public void Gui(BGSyncRelationsConfig config, BGSyncIdConfig idConfig, bool enabled, Action<bool> setter)
        {
            BGEditorUtility.Toggle("Enable", enabled, setter);

            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Status: ");
                if (!enabled || config == null) BGEditorUtility.Label("Disabled");
                else
                {
                    var error = config.GetError(BGRepo.I);
                    if (error != null) GUILayout.Label("Error: " + error, BGStyle.Attention);
                    else
                        BGEditorUtility.Label("Ok!  (metas with custom settings=" + config.CountMetas + ")");
                }


                BGEditorUtility.Label(new GUIContent(" [hover mouse over to view DESCRIPTION]"
                        , "References config allows to define how referential fields (relations) are serialized to/from Excel/GoogleSheets cells. We recommend to use default mapping, by row's ID. Config for the particular table allows to override how relations values, referencing this table is serialized"));
                GUILayout.FlexibleSpace();
            });

            if (enabled && config != null)
            {
                // The popup index is cast straight to the enum, so the three labels must stay in
                // the enum's value order; for example, choosing name column gives index 1 and
                // DefaultConfig becomes the value 1.
                var index = EditorGUILayout.Popup("Default method", (int) config.DefaultConfig, new[]
                {
                    "ID column", "name column", "Use setting from 'Rows mapping'",
                }, BGStyle.Editor_MiniPopup);
                if (index != (int) config.DefaultConfig)
                {
                    config.DefaultConfig = (BGSyncRelationsConfig.DefaultRelationConfigEnum) (byte) index;
                    FireEvent();
                }


                if (table == null)
                {
                    table = new RelationsConfigTable(this, idConfig);
                    // The height is the window's split pane height less six minimum row heights.
                    if (forEditor)
                        table.HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight -
                            BGEditorUtility.MinRowHeight * 6;
                }

                table.config = config;
                table.Gui();
            }
        }


        private void FireEvent()
        {
            if (OnChange != null) OnChange();
            if (forEditor)
                BGSettingsEditor.FireChange();
        }

        private class RelationsConfigTable : BGTableView<BGMetaEntity>
        {
            public BGSyncRelationsConfig config;

            private readonly BGSyncRelationsConfigEditor editor;

            private readonly BGSyncIdConfig idsConfig;

            /// <summary>
            /// Column widths live here so each column's getter and setter share them, and a resize
            /// lasts as long as this table.
            /// </summary>
            private float metaWidth = 150, idTypeWidth = 200, overrideWidth = 100, numberIncomingWidth = 150;

            public RelationsConfigTable(BGSyncRelationsConfigEditor editor, BGSyncIdConfig idsConfig) : base(null,
                null)
            {
                this.editor = editor;
                this.idsConfig = idsConfig;
                // The rows are all metas in the repository, fetched through this provider.
                Provider = () => BGRepo.I.FindMetas();
                UseScrollView = false;


                Add(new ColumnString("Meta", meta => meta.Name)
                {
                    GetWidth = () => metaWidth, SetWidth = width => { metaWidth = width; }
                });


                // Column lambdas read the config field when they run, not at construction, so they
                // see the config reassigned in Gui. Ticking the box creates a meta config and
                // unticking removes it.
                Add(new ColumnBool("Override", meta => config.HasMetaConfig(meta.Id),
                        (meta, b) =>
                        {
                            if (b)
                                config.EnsureMetaConfig(meta.Id);
                            else
                                config.RemoveMetaSetting(meta.Id);
                            FireEvent();
                        }
                    ) {GetWidth = () => overrideWidth, SetWidth = width => { overrideWidth = width; }}
                );

                //part I: relation identification
                Add(new Column("Referenced by")
                {
                    GetWidth = () => idTypeWidth, SetWidth = width => { idTypeWidth = width; },
                    IsDisabled = meta => !config.HasMetaConfig(meta.Id),
                    Gui = (meta, context) =>
                    {
                        // The cell is disabled unless the meta has its own config; without one it
                        // shows, read-only, what the default would use.
                        var metaConfig = config.GetMetaConfig(meta.Id);

                        if (metaConfig == null)
                        {
                            // Derives the default label. Id keeps the ID column text and Name
                            // shows Field [name]. IdConfig shows the field chosen in the rows
                            // mapping for this meta when that setting is field-based and the field
                            // still exists; otherwise it keeps the ID column text.
                            var defaultValue = IdColumn;
                            switch (config.DefaultConfig)
                            {
                                case BGSyncRelationsConfig.DefaultRelationConfigEnum.Name:
                                    defaultValue = "Field [name]";
                                    break;
                                case BGSyncRelationsConfig.DefaultRelationConfigEnum.IdConfig:
                                    var idMetaConfig = idsConfig?.GetMetaConfig(meta.Id);
                                    if (idMetaConfig != null && idMetaConfig.configType == BGSyncIdConfig.IdConfigEnum.Field)
                                    {
                                        var idField = meta.GetField(idMetaConfig.FieldId);
                                        if (idField != null) defaultValue = "Field [" + idField.Name + "]";
                                    }

                                    break;
                            }

                            GUILayout.Label(defaultValue, BGStyle.CellLB, context.Options);
                            return;
                        }


                        var mode = metaConfig?.configType ?? 0;


                        string valueOf = null;
                        BGField valueOfField = null;

                        switch (mode)
                        {
                            case BGSyncRelationsConfig.RelationConfigEnum.Id:
                                valueOf = IdColumn;
                                break;

                            case BGSyncRelationsConfig.RelationConfigEnum.Field:
                                // A stored field that is gone or no longer supported is shown as
                                // the ID column and leaves no field checked in the menu; the
                                // stored setting itself is not changed here.
                                valueOfField = meta.GetField(metaConfig.FieldId);
                                //protection, if some one changes field type or something
                                if (valueOfField == null || !BGSyncRelationsConfig.IsSupported(valueOfField))
                                {
                                    valueOf = IdColumn;
                                    valueOfField = null;
                                }
                                else
                                    valueOf = "Field [" + valueOfField.Name + "]";

                                break;

                            default:
                                // Any other stored mode throws instead of drawing a value.
                                throw new ArgumentOutOfRangeException("configType",
                                    "Unknown BGSyncRelationsConfig.RelationConfigEnum value");
                        }

                        // The rest runs only on the frame the button is clicked.
                        if (!GUILayout.Button(valueOf, IdColumn.Equals(valueOf) ? BGStyle.CellButtonNoValue
                            : BGStyle.CellButton, context.Options)) return;


                        var fields = GetSupportedFields(meta);


                        // The menu offers the ID column plus each supported field of this meta.
                        // The current choice is checked, and picking an item calls Set.
                        var popup = new GenericMenu();
                        popup.AddItem(new GUIContent(IdColumn), valueOf.Equals(IdColumn), () =>
                            Set(meta, BGSyncRelationsConfig.RelationConfigEnum.Id, null));

                        foreach (var field in fields)
                            popup.AddItem(new GUIContent("Field [" + field.Name + "] as ID"), Equals(valueOfField, field),
                                () => Set(meta, BGSyncRelationsConfig.RelationConfigEnum.Field, field));


                        popup.ShowAsContext();
                    }
                });


                //part III: read-only property reference - number of inbound references
                Add(new ColumnInt("# of incoming relations", meta => meta.RelationsInbound.Count, null)
                {
                    GetWidth = () => numberIncomingWidth, SetWidth = width => { numberIncomingWidth = width; },
                    IsDisabled = meta => true
                });
            }

            /// <summary>
            /// Choosing the ID column removes the meta's own setting instead of storing an Id
            /// entry. Choosing a field ensures a setting, then stores the mode and the field id as
            /// a string.
            /// </summary>
            private void Set(BGMetaEntity meta, BGSyncRelationsConfig.RelationConfigEnum mode, BGField field)
            {
                switch (mode)
                {
                    case BGSyncRelationsConfig.RelationConfigEnum.Id:
                        config.RemoveMetaSetting(meta.Id);
                        break;


                    case BGSyncRelationsConfig.RelationConfigEnum.Field:

                        var metaConfig = config.EnsureMetaConfig(meta.Id);
                        metaConfig.configType = mode;
                        metaConfig.fieldIdStr = field.Id.ToString();
                        break;
                    default:
                        // Any other mode throws before the change event fires.
                        throw new ArgumentOutOfRangeException("mode", mode, null);
                }

                FireEvent();
            }

            /// <summary>
            /// Mirrors the outer editor's event firing, reaching its OnChange and forEditor through
            /// the editor reference.
            /// </summary>
            private void FireEvent()
            {
                if (editor.OnChange != null) editor.OnChange();
                if (editor.forEditor)
                    BGSettingsEditor.FireChange();
            }
        }

        /// <summary>
        /// Collects the meta's fields that BGSyncRelationsConfig supports as relation keys, passing
        /// IsSupported to ForEachField as the filter.
        /// </summary>
        private static List<BGField> GetSupportedFields(BGMetaEntity meta)
        {
            var fields = new List<BGField>();
            meta.ForEachField(@field => fields.Add(@field),
                field => BGSyncRelationsConfig.IsSupported(field));
            return fields;
        }
    }
}
