/*
 * Draws an enable toggle and a status line for a rows-mapping config, then a table with one row
 * per meta from BGRepo.I.FindMetas. Each row shows how that meta's rows are matched: the default
 * _id column, no ID, row index, or a supported field. Clicking a row opens a menu whose choice
 * goes through Set, which writes the config and raises OnChange. When forEditor is set, it also
 * calls BGSettingsEditor.FireChange. The table is created on the first enabled draw and is given
 * the current config on every call.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSyncIdConfigEditor
    {
        /// <summary>
        /// These labels are shown in cells and menus. The IdColumn text also selects the no-value
        /// cell style and the checked menu item.
        /// </summary>
        private const string IdColumn = "Default (_id column)";
        private const string NoId = "No ID (merging is disabled)";
        private const string Index = "Row position (index) as ID";

        /// <summary>
        /// Created lazily on the first draw with the config enabled and non-null, and then reused.
        /// </summary>
        private IdConfigTable table;
        private readonly bool forEditor;
        public event Action OnChange;

        public BGSyncIdConfigEditor(bool forEditor)
        {
            this.forEditor = forEditor;
        }

        /// <summary>
        /// setter receives the toggle's new value; config may be null, in which case only the
        /// status line is drawn.
        /// </summary>
        public void Gui(BGSyncIdConfig config, bool enabled, Action<bool> setter)
        {
            BGEditorUtility.Toggle("Enable", enabled, setter);


            BGEditorUtility.Horizontal(() =>
            {

                BGEditorUtility.Label("Status: ");


                if (!enabled || config == null)
                {
                    BGEditorUtility.Label("Disabled");
                }
                else
                {
                    // A non-null error from GetError is shown in the attention style instead of
                    // the metas count.
                    var error = config.GetError(BGRepo.I);
                    if (error != null)
                        GUILayout.Label("Error: " + error, BGStyle.Attention);
                    else
                        BGEditorUtility.Label("Ok!  (metas with custom settings=" + config.CountMetas + ")");

                }

                BGEditorUtility.Label(new GUIContent(" [hover mouse over to view DESCRIPTION]",
                    "Rows mapping config allows to use different strategies for maintaining a link between database rows and Excel/GoogleSheets rows"));

                GUILayout.FlexibleSpace();
            });

            // When disabled or null, the table is neither created nor drawn.
            if (!enabled || config == null) return;

            if (table == null)
            {
                table = new IdConfigTable(this);

                if (forEditor)
                    table.HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight * 6;
            }


            // Reassigned on every call so the table always edits the config passed this time.
            table.config = config;

            table.Gui();
        }

        /// <summary>
        /// Collects only the fields that BGSyncIdConfig.IsSupported accepts; these become the field
        /// choices in the menu.
        /// </summary>
        private static List<BGField> GetSupportedFields(BGMetaEntity meta)
        {
            var result = new List<BGField>();
            meta.ForEachField(field => result.Add(field), BGSyncIdConfig.IsSupported);
            return result;
        }

        private class IdConfigTable : BGTableView<BGMetaEntity>
        {
            public BGSyncIdConfig config;

            private readonly BGSyncIdConfigEditor editor;

            /// <summary>
            /// SetWidth writes back here, so resized column widths persist across passes.
            /// </summary>
            private float metaWidth = 200;
            private float idTypeWidth = 300;


            public IdConfigTable(BGSyncIdConfigEditor editor) : base(null)
            {
                this.editor = editor;

                Provider = () => BGRepo.I.FindMetas();
                UseScrollView = false;
                Add(new ColumnString("Meta", meta => meta.Name)
                {
                    GetWidth = () => metaWidth,
                    SetWidth = width => metaWidth = width
                });

                Add(new Column("Rows mapping type")
                {
                    GetWidth = () => idTypeWidth,
                    SetWidth = width => idTypeWidth = width,
                    Gui = (meta, context) =>
                    {
                        var setting = config.GetMetaConfig(meta.Id);
                        // A meta with no setting is shown as using the default _id column.
                        var type = setting?.configType ?? BGSyncIdConfig.IdConfigEnum.DefaultIdColumn;

                        string name = null;
                        BGField id = null;
                        switch (type)
                        {
                            case BGSyncIdConfig.IdConfigEnum.DefaultIdColumn:
                                name = IdColumn;
                                break;
                            case BGSyncIdConfig.IdConfigEnum.NoId:
                                name = NoId;
                                break;
                            case BGSyncIdConfig.IdConfigEnum.RowIndex:
                                name = Index;
                                break;
                            case BGSyncIdConfig.IdConfigEnum.Field:
                                // If the stored field no longer exists or is not supported, the
                                // cell shows the default label and id is cleared, so no field item
                                // is checked.
                                id = meta.GetField(setting.FieldId);
                                if (id == null || !BGSyncIdConfig.IsSupported(id))
                                {
                                    name = IdColumn;
                                    id = null;
                                }
                                else
                                    name = $"Field [{id.Name}]";

                                break;
                            default:
                                throw new ArgumentOutOfRangeException("configType", "Unknown BGSyncIdConfig.IdConfigEnum value");
                        }

                        // The default choice is drawn with the no-value style, which separates it
                        // from explicit settings.
                        var click = GUILayout.Button(name, IdColumn.Equals(name) ? BGStyle.CellButtonNoValue : BGStyle.CellButton, context.Options);

                        // The menu and the supported-field list are built only on the pass when
                        // the cell is clicked.
                        if (!click)
                            return;

                        //if click
                        var fields = GetSupportedFields(meta);

                        var menu = new GenericMenu();
                        menu.AddItem(new GUIContent(IdColumn), name.Equals(IdColumn), () => Set(meta, BGSyncIdConfig.IdConfigEnum.DefaultIdColumn, null));
                        menu.AddItem(new GUIContent(NoId), name.Equals(NoId), () => Set(meta, BGSyncIdConfig.IdConfigEnum.NoId, null));
                        menu.AddItem(new GUIContent(Index), name.Equals(Index), () => Set(meta, BGSyncIdConfig.IdConfigEnum.RowIndex, null));

                        foreach (var field in fields)
                        {
                            menu.AddItem(new GUIContent($"Field [{field.Name}] as ID")
                                , Equals(id, field), () => Set(meta, BGSyncIdConfig.IdConfigEnum.Field, field));
                        }

                        menu.ShowAsContext();

                    }
                });


            }

            /// <summary>
            /// Choosing the default removes the meta's setting instead of storing one, which is why
            /// a missing setting reads as DefaultIdColumn. The Field mode also stores the field's
            /// id as a string.
            /// </summary>
            private void Set(BGMetaEntity meta, BGSyncIdConfig.IdConfigEnum mode, BGField field)
            {
                switch (mode)
                {
                    case BGSyncIdConfig.IdConfigEnum.DefaultIdColumn:
                        config.RemoveMetaSetting(meta.Id);
                        break;
                    case BGSyncIdConfig.IdConfigEnum.NoId:
                    case BGSyncIdConfig.IdConfigEnum.RowIndex:
                        config.EnsureMetaConfig(meta.Id).configType = mode;
                        break;
                    case BGSyncIdConfig.IdConfigEnum.Field:
                        var metaConfig = config.EnsureMetaConfig(meta.Id);
                        metaConfig.configType = mode;
                        metaConfig.fieldIdStr = field.Id.ToString();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException("mode", mode, null);
                }

                FireEvent();
            }

            /// <summary>
            /// Notifies subscribers of OnChange; inside the repo window it also reports the change
            /// to the settings editor.
            /// </summary>
            private void FireEvent()
            {
                editor.OnChange?.Invoke();

                if (editor.forEditor)
                    BGSettingsEditor.FireChange();
            }
        }
    }
}
