/*
 * Draws the Excel data source's own settings under the file path that the file-based pane shows: a
 * button that opens the data structure extraction wizard, then five config tabs. The tabs and the
 * disabled config editor are built on the first draw and reused after that. Each tab passes one
 * config of the data source to its editor. When a tab's enabled toggle changes, the new flag is
 * stored and BGSettingsEditor.FireChange is called.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Editor of an Excel file data source: the file, the structure extraction wizard, then the names, rows, references,
    /// disabled and assets configs in tabs.
    /// </summary>
    [BGPaneDs.DS(DataSourceType = typeof(BGDsExcel))]
    public class BGPaneDsExcel : BGPaneDsFileBased
    {
        public override string FileDialogTitle => "Choose Excel file";

        /// <summary>
        /// Given without the dot. The base pane passes it to the file panel and also appends it to
        /// a chosen name that has no extension.
        /// </summary>
        public override string FileExtension => "xlsx";

        private BGTabbedViewCompact tabbedView;
        private readonly BGSyncNameMapConfigEditor nameMapConfigEditor = new BGSyncNameMapConfigEditor(true);
        private readonly BGSyncIdConfigEditor idConfigEditor = new BGSyncIdConfigEditor(true);
        private readonly BGSyncRelationsConfigEditor relationsEditor = new BGSyncRelationsConfigEditor(true);
        private readonly BGSyncAssetsConfigEditor assetsConfigEditor = new BGSyncAssetsConfigEditor();
        private BGSyncDisabledConfigEditor disabledConfigEditor;

        protected override void AdditionalGui()
        {
            var ds = (BGDsExcel) DataSource;

            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Utilities:");
                if (BGEditorUtility.Button("Data structure extraction wizard", 220))
                {
                    // The wizard is guarded by the data source's error message, so it is only
                    // reached when that message is null or empty.
                    BGEditorUtility.ExitIf(!string.IsNullOrEmpty(ds.Error), ds.Error);
                    BGImportStructureWizard.Open(ds, null);
                }

                GUILayout.FlexibleSpace();
            });

            // Built once. The lambdas below capture ds and the editor fields, so later draws only
            // call tabbedView.Gui.
            if (tabbedView == null)
            {
                // The assignment inside ?? stores a new config on the data source when it has
                // none, so the editor and the data source share one object.
                disabledConfigEditor = new BGSyncDisabledConfigEditor(ds.DisabledConfig ?? (ds.DisabledConfig = new BGSyncDisabledConfig()),
                    BGSettingsEditor.FireChange);
                tabbedView = new BGTabbedViewCompact(new[] {"Names mappings", "Rows mappings", "References", "Disabled config", "Assets"},
                    new BGView[]
                    {
                        new BGView.DefaultView(() =>
                        {
                            // A name map config is created only once the feature is enabled. While
                            // it is disabled, the editor receives null.
                            if (ds.NameMapConfigEnabled && ds.NameMapConfig == null) ds.NameMapConfig = new BGSyncNameMapConfig();
                            nameMapConfigEditor.Gui(ds.NameMapConfig, ds.NameMapConfigEnabled, b =>
                            {
                                ds.NameMapConfigEnabled = b;
                                BGSettingsEditor.FireChange();
                            });
                        }),
                        new BGView.DefaultView(() =>
                        {
                            idConfigEditor.Gui(ds.IdConfig, ds.IdConfigEnabled, b =>
                            {
                                ds.IdConfigEnabled = b;
                                BGSettingsEditor.FireChange();
                            });
                        }),
                        new BGView.DefaultView(() =>
                        {
                            relationsEditor.Gui(ds.RelationsConfig, ds.IdConfig, ds.RelationsConfigEnabled, b =>
                            {
                                ds.RelationsConfigEnabled = b;
                                BGSettingsEditor.FireChange();
                                // Unlike the other toggles, this one also ends the current GUI
                                // pass right after the change is recorded.
                                BGEditorUtility.ExitGui();
                            });
                        }),
                        new BGView.DefaultView(() => disabledConfigEditor.Gui()),
                        new BGView.DefaultView(() =>
                        {
                            assetsConfigEditor.Gui(ds.AssetsConfig, ds.AssetsConfigEnabled, ds.Path, b =>
                            {
                                ds.AssetsConfigEnabled = b;
                                BGSettingsEditor.FireChange();
                            });
                        })
                    }) {ExpandHeight = true};
            }

            GUILayout.Space(6);
            tabbedView.Gui();
        }
    }
}
