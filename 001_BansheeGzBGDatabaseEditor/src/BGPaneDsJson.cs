/*
 * The settings pane for the JSON data source, registered for BGDsJson by the DS attribute on top
 * of the file-based pane with a json extension. AdditionalGui shows two tabs. Main settings edits
 * the JSON format and can export or import only the database structure, using the data source's
 * RealPath. Advanced settings edits the transfer mode and, in EntitiesOnly mode, the default metas
 * inclusion and the per-meta table. Every enum setting goes through EnumField, which raises
 * FireChange only when the value changed.
 */
using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [BGPaneDs.DSAttribute(DataSourceType = typeof(BGDsJson))]
    public class BGPaneDsJson : BGPaneDsFileBased
    {
        public override string FileDialogTitle
        {
            get { return "Choose Json file"; }
        }

        public override string FileExtension
        {
            get { return "json"; }
        }

        public override string DefaultExtension
        {
            get { return FileExtension; }
        }

        private BGTabbedViewCompact tabbedView;
        private BGJsonMetaTable metasTable;

        protected override void AdditionalGui()
        {
            // The tabbed view is built once and reused on every later GUI call.
            if (tabbedView == null)
            {
                tabbedView = new BGTabbedViewCompact(new[] {"Main settings", "Advanced settings"},
                    new BGView.DefaultView(MainSettings),
                    new BGView.DefaultView(AdvancedSettings))
                {
                    ExpandHeight = true
                };
            }
            GUILayout.Space(4);

            tabbedView.Gui();
        }

        private void MainSettings()
        {
            var ds = (BGDsJson) DataSource;

            EnumField("Format", "JSON format (Compact row-based is recommended)", ds.Format, newValue => { ds.Format = newValue; });

            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Export/import database structure without data:");
                if (BGEditorUtility.Button("Export"))
                {
                    BGEditorUtility.ExitIf(!string.IsNullOrEmpty(DataSource.Error), DataSource.Error);
                    BGEditorUtility.CatchException(() =>
                    {
                        // skipData limits the file to structure, removeSensitive is false, and
                        // Full mode with the selected format is used.
                        BGJson.Export(BGRepo.I, DataSource.RealPath, new BGJson.ExportRequest
                        {
                            skipData = true,
                            removeSensitive = false,
                            format = ds.Format,
                            mode = BGJsonTransferModeEnum.Full
                        });
                        BGEditorUtility.ExitOk("Exported ok.");
                    });
                }

                if (BGEditorUtility.Button("Import"))
                {
                    BGEditorUtility.ExitIf(!string.IsNullOrEmpty(DataSource.Error), DataSource.Error);
                    // Import also requires the file to exist and asks for confirmation, because
                    // the current data is replaced.
                    BGEditorUtility.ExitIf(!File.Exists(DataSource.RealPath), "File does not exist!");

                    BGEditorUtility.Confirm("WARNING!! Current database data will be lost! Are you sure?", () =>
                    {
                        BGEditorUtility.CatchException(() =>
                        {
                            BGJson.Import(BGRepo.I, DataSource.RealPath, new BGJson.ImportRequest
                            {
                                logger = new BGLogger(true),

                                skipData = true,
                                removeSensitive = false,
                                format = ds.Format,
                                mode = BGJsonTransferModeEnum.Full
                            });
                            BGEditorUtility.ExitOk("Imported ok.");
                        });
                    });
                }

                GUILayout.FlexibleSpace();
            });
        }

        private void AdvancedSettings()
        {
            var ds = (BGDsJson) DataSource;

            EnumField("Transfer mode", "It determines what data is included into JSON, 'Full' means all data, including addons, metas, fields and entities, 'EntitiesOnly' means only entities data is included",
                ds.Mode, newValue => { ds.Mode = newValue; });

            // The inclusion default and the meta table are shown only in EntitiesOnly mode. The
            // table is created once and keeps the data source it was given at that time.
            if (ds.Mode == BGJsonTransferModeEnum.EntitiesOnly)
            {
                EnumField("Default metas inclusion", "Are all metas included by default?",
                    ds.Inclusion, newValue => { ds.Inclusion = newValue; });

                if (metasTable == null)
                {
                    metasTable = new BGJsonMetaTable(ds);
                }
                metasTable.Gui();
            }
        }

        private static void EnumField<T>(string label, string description, T value, Action<T> setter) where T : Enum
        {
            // EnumPopup returns Enum, which is cast back to T. Equals compares the boxed values,
            // so picking the same option calls neither the setter nor FireChange.
            var newValue = (T) EditorGUILayout.EnumPopup(new GUIContent(label, description), value, BGStyle.Editor_MiniPopup);
            if (Equals(value, newValue)) return;

            setter(newValue);
            BGSettingsEditor.FireChange();
        }
    }
}
