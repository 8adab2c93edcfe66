/*
 * Draws the editor pane for local database backups: a read-only backup folder path with reveal and
 * refresh buttons, limits for instant and daily backups, a toggle for excluding settings, and a
 * paged table of existing backups. Every edit writes straight into BGSettingsEditor.Model and then
 * calls BGSettingsEditor.FireChange. The nested table reads BGBackups.Backups when it is built and
 * again only when Refresh is called, so newly made backups appear after "Refresh data" is clicked.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneBackUps : BGSettingsViewA
    {
        private readonly BackupTable table = new BackupTable();
        private readonly string backUpFolder;

        public BGPaneBackUps()
        {
            // The path is read once when the pane is constructed and reused on every GUI pass.
            backUpFolder = BGBackups.BackUpFolderForProject;
        }

        public override int Order => 2;
        public override string Name => "Local Backups";


        public override void Gui()
        {

            BGEditorUtility.Horizontal(() =>
            {
                EditorGUILayout.TextField(new GUIContent("Backup folder (readonly)", "Backup folder is a folder on your hard drive where all database backups are stored."), backUpFolder, BGStyle.Editor_textField);
                // Existence is checked on every GUI pass, so the warning label and the disabled
                // button follow the folder appearing or disappearing without a refresh.
                var directoryExists = Directory.Exists(backUpFolder);
                if (!directoryExists)
                {
                    GUILayout.Label("Folder does not exist", BGStyle.Attention, GUILayout.Width(140));
                }
                // The reveal button is greyed out while the folder is missing.
                using (BGUsingEditor.DisableGUI(!directoryExists))
                    if (BGEditorUtility.Button("Show in explorer", 120))
                    {
                        EditorUtility.RevealInFinder(backUpFolder);
                    }

                if (BGEditorUtility.Button("Refresh data",100))
                {
                    table.Refresh();
                }
            });

            using (BGUsingEditor.LabelWidth(200))
            {
                // The range shown in the label matches the clamp applied in the callback.
                BGEditorUtility.TextField(new GUIContent("Number of instant backups (" + 0 + "-" + 10 + ")", "Instant backups take place immediately without any condition, so 5 instant backups has data for 5 most latest saves"), BGSettingsEditor.Model.BackUpInstant.ToString(), val =>
                {
                    int i;
                    // Non-numeric input is ignored and the model keeps its previous value.
                    if (!int.TryParse(val, out i)) return;
                    // Out-of-range numbers are clamped rather than rejected: typing 25 stores 10,
                    // and typing -3 stores 0.
                    BGSettingsEditor.Model.BackUpInstant = Mathf.Clamp(i, 0, 10);
                    BGSettingsEditor.FireChange();
                });

                BGEditorUtility.TextField(new GUIContent("Number of daily backups (" + 0 + "-" + 180 + ")", "Daily backups take place once per day the first time you save database."), BGSettingsEditor.Model.BackUpDaily.ToString(), val =>
                {
                    int i;
                    if (!int.TryParse(val, out i)) return;
                    // Same clamping with a wider range: typing 365 stores 180.
                    BGSettingsEditor.Model.BackUpDaily = Mathf.Clamp(i, 0, 180);
                    BGSettingsEditor.FireChange();
                });

                BGEditorUtility.EditorToggle("Do not include settings", BGSettingsEditor.Model.DoNotIncludeSettings,
                    b =>
                    {
                        BGSettingsEditor.Model.DoNotIncludeSettings = b;
                        BGSettingsEditor.FireChange();
                    });

            }

            table.Gui();
        }


        /// <summary>
        /// Table of cached backups. Each row shows read-only backup details plus a button that
        /// opens that backup's folder, and rows are paged through the pager in the header.
        /// </summary>
        private class BackupTable : BGTableView<BGBackups.BackUpModel>
        {

            /// <summary>
            /// Page size lives in pagerSize through the getter and setter assigned at the end of
            /// the constructor.
            /// </summary>
            private readonly BGPager<BGBackups.BackUpModel> pager = new BGPager<BGBackups.BackUpModel>(null);
            private List<BGBackups.BackUpModel> models;
            /// <summary>
            /// Starts at 0; only the pager's setter changes it, and that setter clamps to 1-100.
            /// </summary>
            private int pagerSize;

            public BackupTable() : base("Backups")
            {
                UseScrollView = true;
                
                // Loaded before the columns are added, so models is already set when Gui first
                // checks its Count.
                Refresh();

                Add(new Column("Date")
                {
                    GetWidth = () => 100,
                    Gui = (model, context) => GUILayout.Label(model.Date.ToShortDateString(), BGStyle.CellLB, context.Options)
                });


                Add(new Column("Number of DB files") {
                    GetWidth =()=>110,
                    Gui = (model, context) => GUILayout.Label(model.FilesCount.ToString(), BGStyle.CellLB, context.Options)
                });

                Add(new Column("Main file size")
                {
                    GetWidth = () => 140,
                    Gui = (model, context) => GUILayout.Label(string.Format("{0:n0}",model.MainFileSize), BGStyle.CellLB, context.Options)
                });

                Add(new Column("Main file creation time")
                {
                    GetWidth = () => 160,
                    Gui = (model, context) => GUILayout.Label(model.MainFileCreated.ToShortDateString() + " " + model.MainFileCreated.ToShortTimeString(), BGStyle.CellLB, context.Options)
                });

                Add(new Column("Instant?")
                {
                    GetWidth = () => 80,
                    Gui = (model, context) =>
                    {
                        // Disabling the GUI makes the checkbox show state without being clickable;
                        // the finally block re-enables it even if drawing throws.
                        GUI.enabled = false;
                        try
                        {
                            // A backup is shown as instant when its InstantIndex is zero or
                            // greater.
                            GUILayout.Toggle(model.InstantIndex >= 0, "", BGStyle.CellToggle, context.Options);
                        }
                        finally
                        {
                            GUI.enabled = true;
                        }
                    }

                });

                

                Add(new Column("Show in explorer")
                {
                    GetWidth = () => 120,
                    Gui = (model, context) =>
                    {
                        // Returns early unless the button was clicked on this GUI pass.
                        if (!GUILayout.Button("Open folder", BGStyle.CellButton, context.Options)) return;
                        EditorUtility.OpenWithDefaultApp(model.Folder);
                    }

                });



                // Because the provider is a delegate, the pager filters whatever list models holds
                // when it runs, including a list swapped in by Refresh.
                Provider = () => pager.Filter(models);

                pager.SizeGetter = () => pagerSize;
                // Requested sizes are clamped: 0 becomes 1, and 500 becomes 100.
                pager.SizeSetter = size => pagerSize = Mathf.Clamp(size, 1, 100);
            }

            public void Refresh()
            {
                // Replaces only the list reference; the columns and pager are left as they are.
                models = BGBackups.Backups;
            }

            protected override void AdditionalHeader()
            {
                BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) { padding = new RectOffset(0, 0, 1, 1) }, () =>
                {

                    pager.Gui();

                    GUILayout.FlexibleSpace();
                });

            }

            public override void Gui()
            {
                // With no backups, a help box is drawn in place of the table.
                if (models.Count == 0)
                {
                    BGEditorUtility.HelpBox("No backups found.", MessageType.Info);
                    return;
                }

                base.Gui();
            }
        }
    }
}
