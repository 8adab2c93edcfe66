/*
 * Edits a config that lists whole tables and per-table fields to leave disabled by default. One
 * MetasTable edits the flat IgnoreTables name list. There is one FieldsTable per MetaMap in
 * IgnoreFields, and each is bound to its map and its position in that list. On every draw,
 * CheckForUpdates compares the cached FieldsTable list with the config. When they differ it
 * rebuilds the list and ends the GUI pass. Most edits also call the changed callback given to the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSyncDisabledConfigEditor
    {
        private readonly BGSyncDisabledConfig config;
        private readonly Action changed;
        private readonly MetasTable metasTable;
        /// <summary>
        /// Mirrors config.IgnoreFields by position, so index i here must hold the FieldsTable built
        /// for IgnoreFields[i].
        /// </summary>
        private readonly List<FieldsTable> fieldsTables = new List<FieldsTable>();
        /// <summary>
        /// Holds the text box value across GUI passes; it stays null until the user types.
        /// </summary>
        private string newTableName;

        public BGSyncDisabledConfigEditor(BGSyncDisabledConfig config, Action changed)
        {
            this.config = config;
            this.changed = changed;

            metasTable = new MetasTable(this, config);

            // Passes false because GUIUtility.ExitGUI throws to end the current GUI pass, which
            // would abort construction here.
            UpdateTables(false);
        }

        /// <summary>
        /// Rebuilds every FieldsTable from scratch and gives each its current list position. With
        /// exitGui true, the rest of this pass is not drawn with tables that were just replaced.
        /// </summary>
        private void UpdateTables(bool exitGui = true)
        {
            fieldsTables.Clear();

            if (config.IgnoreFields != null)
            {
                for (var i = 0; i < config.IgnoreFields.Count; i++)
                {
                    var map = config.IgnoreFields[i];
                    var table = new FieldsTable(this, i, map);
                    fieldsTables.Add(table);
                }
            }

            if (exitGui)
                GUIUtility.ExitGUI();
        }

        private void ShowTables()
        {
            // Runs before any drawing so that stale field tables are never drawn after
            // IgnoreFields changed outside them.
            CheckForUpdates();

            metasTable.Gui();

            GUILayout.Space(8);

            BGEditorUtility.Horizontal(() =>
            {
                // Swaps the initial null for an empty string for the text field.
                newTableName = GUILayout.TextField(newTableName ?? "", BGStyle.Editor_textField, GUILayout.Width(100));
                if (BGEditorUtility.Button("Add a new table with fields"))
                {
                    // Rejects an empty name and a name HasTableWithFields already reports, so each
                    // MetaMap name stays unique.
                    BGEditorUtility.ExitIf(string.IsNullOrEmpty(newTableName), "The table name can not be null!");
                    BGEditorUtility.ExitIf(config.HasTableWithFields(newTableName), "The table with such name already exists in config!");
                    // IgnoreFields is created lazily, so the first added table also allocates the
                    // list.
                    if (config.IgnoreFields == null)
                        config.IgnoreFields = new List<BGSyncDisabledConfig.MetaMap>();

                    config.IgnoreFields.Add(new BGSyncDisabledConfig.MetaMap(newTableName));
                    // Rebuilds so a FieldsTable for the new map exists; the ExitGUI inside ends
                    // this pass here.
                    UpdateTables(true);
                }

                GUILayout.FlexibleSpace();

            });

            //fields
            foreach (var table in fieldsTables)
            {
                // A header Delete can clear fieldsTables through UpdateTables, but the ExitGUI it
                // triggers leaves this loop before the enumeration continues.
                table.Gui();
                GUILayout.Space(4);
            }

        }

        /// <summary>
        /// Rebuilds in three cases: the config has no field maps but tables are still cached; the
        /// counts differ (for example 2 maps against 3 cached tables); or the map at some position
        /// is not the one a table was built for.
        /// </summary>
        private void CheckForUpdates()
        {
            //meta ignore fields models
            if (BGUtil.IsEmpty(config.IgnoreFields))
            {
                if (fieldsTables.Count > 0)
                {
                    UpdateTables(true);
                    return;
                }
            }
            else
            {
                if (config.IgnoreFields.Count != fieldsTables.Count)
                {
                    UpdateTables(true);
                    return;
                }

                for (var i = 0; i < fieldsTables.Count; i++)
                {
                    var table = fieldsTables[i];
                    // UpdateTables(true) ends the pass, so the first mismatch stops this loop.
                    if (table.metaConfig != config.IgnoreFields[i])
                        UpdateTables(true);
                }
            }

        }

        /// <summary>
        /// Entry point for drawing; it shows the help text and then all tables.
        /// </summary>
        public void Gui()
        {
            BGEditorUtility.HelpBox("Ignored tables/fields config is used by data structure extraction wizard to mark tables or columns which are disabled by default", MessageType.Info);

            ShowTables();
        }

        #region Nested

        /// <summary>
        /// Lists the IgnoreTables names as rows.
        /// </summary>
        private class MetasTable : BGTableView<DisabledModel>
        {
            private readonly BGSyncDisabledConfigEditor editor;
            private readonly BGSyncDisabledConfig config;

            public MetasTable(BGSyncDisabledConfigEditor editor, BGSyncDisabledConfig config) : base("Disabled tables")
            {
                this.config = config;
                this.editor = editor;

                // Rebuilds the rows from IgnoreTables on each call and records each row's
                // position. A null list gives no rows rather than an error.
                Provider = () =>
                {
                    var list = config.IgnoreTables;
                    var res = new List<DisabledModel>();

                    if (list == null)
                        return res;

                    for (var i = 0; i < list.Count; i++)
                    {
                        res.Add(new DisabledModel(i, list[i]));
                    }

                    return res;
                };

                // The setter writes by position, so Index must still match the list. Renaming a
                // table calls changed, like renaming a field.
                Add(new ColumnString("Name", s => s.Value, (model, s) =>
                {
                    config.IgnoreTables[model.Index] = s;
                    editor.changed?.Invoke();
                })
                {
                    GetWidth = () => 300
                });
                Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete, model => "", model =>
                    {
                        // Removes by the recorded position, so the model must come from the
                        // current Provider result.
                        config.IgnoreTables.RemoveAt(model.Index);
                        BGEditorUtility.ResetHotControl();
                        editor.changed?.Invoke();
                    })
                {
                    GetWidth = () => BGEditorUtility.MinRowHeight
                });

                OnAdd = () =>
                {
                    // Creates the list on first add; "NewTable" is a placeholder for the user to
                    // rename.
                    if (config.IgnoreTables == null)
                        config.IgnoreTables = new List<string>();
                    config.IgnoreTables.Add("NewTable");
                    editor.changed?.Invoke();
                };

            }

        }

        /// <summary>
        /// Edits the Fields list of one MetaMap. metaConfig is public so CheckForUpdates can
        /// compare it with the config, and metaIndex is its position in IgnoreFields at build time.
        /// </summary>
        private class FieldsTable : BGTableView<DisabledModel>
        {
            public readonly BGSyncDisabledConfig.MetaMap metaConfig;
            private readonly BGSyncDisabledConfigEditor editor;
            private readonly int metaIndex;

            protected override void OnHeaderDraw()
            {
                BGEditorUtility.Horizontal(() =>
                {
                    if (GUILayout.Button("Delete", BGStyle.Button, GUILayout.Height(18)))
                    {
                        // metaIndex is valid only while the tables match the config, which
                        // CheckForUpdates enforces before each draw.
                        editor.config.IgnoreFields.RemoveAt(metaIndex);
                        editor.changed?.Invoke();

                        // Rebuilds the tables, since every later table's metaIndex is now one too
                        // high; this also ends the pass.
                        editor.UpdateTables();
                    }

                    if (GUILayout.Button("Change name", BGStyle.Button, GUILayout.Height(18)))
                    {
                        // The popup lambda captures this local, so the typed name persists across
                        // the popup's redraws.
                        var tableName = editor.config.IgnoreFields[metaIndex].MetaName;

                        BGPopup.Popup("Change table name", 300, 80, popup =>
                        {
                            tableName = EditorGUILayout.TextField("Table name:", tableName, BGStyle.Editor_textField);

                            if (BGEditorUtility.Button("Change name!"))
                            {
                                // Refuses an unchanged, empty or duplicate name, in that order.
                                BGEditorUtility.ExitIf(string.Equals(editor.config.IgnoreFields[metaIndex].MetaName, tableName), "Name was not changed!");
                                BGEditorUtility.ExitIf(string.IsNullOrEmpty(tableName), "Name can not be empty!");
                                BGEditorUtility.ExitIf(editor.config.HasTableWithFields(tableName), "The table with such name already exists in config!");
                                editor.config.IgnoreFields[metaIndex].MetaName = tableName;
                                editor.changed?.Invoke();
                                popup.Close();
                                // Rebuilds the tables because the header title embeds MetaName and
                                // is fixed when the table is built.
                                editor.UpdateTables();
                            }
                        });

                    }

                    GUILayout.FlexibleSpace();

                });
            }

            /// <summary>
            /// The title is built once from the current MetaName, which is why a rename needs a
            /// rebuild.
            /// </summary>
            public FieldsTable(BGSyncDisabledConfigEditor editor, int metaIndex, BGSyncDisabledConfig.MetaMap metaConfig) : base($"Disabled fields of [{metaConfig.MetaName}] table")
            {
                this.editor = editor;
                this.metaIndex = metaIndex;
                this.metaConfig = metaConfig;

                // Builds rows from metaConfig.Fields with their positions; a null list gives no
                // rows.
                Provider = () =>
                {
                    var list = metaConfig.Fields;
                    var res = new List<DisabledModel>();

                    if (list == null)
                        return res;

                    for (var i = 0; i < list.Count; i++)
                    {
                        res.Add(new DisabledModel(i, list[i]));
                    }

                    return res;
                };
                Add(new ColumnString("Name", s => s.Value
                    , (model, s) =>
                    {
                        metaConfig.Fields[model.Index] = s;
                        editor.changed?.Invoke();
                    })
                {
                    GetWidth = () => 350
                });
                Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete, model => ""
                    , model =>
                    {
                        // Removes by position, so Index must still match Fields as the Provider
                        // last built it.
                        metaConfig.Fields.RemoveAt(model.Index);
                        BGEditorUtility.ResetHotControl();
                        editor.changed?.Invoke();
                    })
                {
                    GetWidth = () => BGEditorUtility.MinRowHeight
                });

                OnAdd = () =>
                {
                    // Creates Fields on first add and appends "NewField" as a placeholder.
                    if (metaConfig.Fields == null)
                        metaConfig.Fields = new List<string>();
                    metaConfig.Fields.Add("NewField");
                    editor.changed?.Invoke();
                };
            }
        }

        /// <summary>
        /// A snapshot of one list entry. Index is the position that setters and deleters write back
        /// to, and Value is the string shown in the row.
        /// </summary>
        private struct DisabledModel
        {
            public readonly int Index;
            public readonly string Value;

            public DisabledModel(int index, string value)
            {
                Index = index;
                Value = value;
            }
        }

        #endregion
    }
}
