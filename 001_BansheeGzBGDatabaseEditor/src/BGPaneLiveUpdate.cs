/*
 * Draws the editor pane for the live-update addon: a status line, a compact view with four tabs
 * (data source, parameters, merge settings, last log) and a startup warning. GuiEnabled must run
 * before the tabs are drawn. It lazily builds the merge settings editor, subscribes to each
 * setting's OnChange so that edits raise the repo's any-change event, and stores the addon in a
 * field that every tab lambda reads. Disable removes those subscriptions and drops the editor, so
 * the next GuiEnabled call rebuilds it. The tabbed view, the Google API button group and the URL
 * table are created on first use and then kept.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneLiveUpdate : BGAddonPane<BGAddonLiveUpdate>
    {
        public BGPaneLiveUpdate()
        {
            // Button index matches the source enum's integer value (0 spreadsheet, 1 web server).
            // SourceChanged casts it back, and the tab switch branches on it.
            sourceGroup = new BGButtonGroup(new[] {new GUIContent("GoogleSheet"), new GUIContent("WebServer")}, new[] {100, 100},
                SourceChanged);


            // The pane itself does not scroll, because each tab supplies its own scroll view.
            UseScrollView = false;
            var dummy = enabled;
        }

        private void SourceChanged()
        {
            // Reads the addon field set by GuiEnabled, so it relies on GuiEnabled having run
            // before the user clicks.
            addon.SourceType = (BGLiveUpdateSourceTypeEnum) sourceGroup.Current;
        }

        protected override string Description =>
            "Addon tries to read updated Repo information from GoogleSheets/WebServer after repo is loaded. WebGl platform requires special setup.";

        protected override string HelpUrl => "http://www.bansheegz.com/BGDatabase/Addons/LiveUpdate/";

        /// <summary>
        /// Handlers are removed only when an editor exists, since only GuiEnabled adds them. The
        /// addon is looked up from the repo rather than taken from the stored field.
        /// </summary>
        protected override bool Disable()
        {
            if (mergeSettingsEditor != null)
            {
                var repo = Repo.Addons.Get<BGAddonLiveUpdate>();
                repo?.MergeSettings?.ForEachSetting(settings => settings.OnChange -= SettingsChanged);
                repo?.MergeSettings?.ForEachSetting(settings => settings.OnChange -= SettingsChanged);
            }

            //hot reload fix
            mergeSettingsEditor = null;

            return true;
        }

        /// <summary>
        /// The button order differs from the enum's order: 0 Visualization, 1 Google Sheets API, 2
        /// Excel. GetCurrentDS and GetCurrentDSIndex translate between the two. The callback is
        /// null here because StateChanged is assigned on each draw.
        /// </summary>
        private BGButtonGroup DataSourceTypeButtonGroup =>
            dataSourceTypeButtonGroup ?? (dataSourceTypeButtonGroup = new BGButtonGroup(new GUIContent("Google API to use", "Each type uses it's own parameters to access GoogleSheets API"), 150,
                    new[]
                    {
                        new GUIContent("Visualization API", "Get data via VisualizationAPI"),
                        new GUIContent("GoogleSheets API", "Recommended DataSource"),
                        new GUIContent("Excel export", "Export data to excel and parse excel file. This is the fastest method if you update several tables")
                    },
                    new[] {120, 120, 120},
                    null
                )
            );

        protected override void GuiEnabled(BGAddonLiveUpdate addon)
        {
            // The editor is built once per enable cycle; Disable sets it back to null.
            if (mergeSettingsEditor == null)
            {
                var mergeSettings = addon.MergeSettings;
                mergeSettingsEditor = new BGMergeSettingsEntityEditor(mergeSettings)
                {
                    TypesTree = {HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - BGEditorUtility.MinRowHeight * 10, UseScrollView = true}
                };

                // Merge setting changes are routed to SettingsChanged, which Disable later
                // unsubscribes.
                mergeSettings.ForEachSetting(settings => settings.OnChange += SettingsChanged);
                mergeSettings.ForEachSetting(settings => settings.OnChange += SettingsChanged);
            }

            var error = addon.Error;
            if (error == null) GUILayout.Label("Status ok.", BGStyle.Editor_label);
            else GUILayout.Label("Status error. " + error, BGStyle.Attention);
            // This must come before TabbedView.Gui, because every tab lambda reads the addon
            // field.
            this.addon = addon;
            TabbedView.Gui();


            // The warning shows only when the addon runs automatically and also in the editor.
            if (!addon.ManualLoad && !addon.InBuildOnly)
            {
#pragma warning disable BG003
                GUILayout.TextField(
                    "LiveUpdate addon can slow down startup time significantly! We recommend to toggle 'In Builds Only' ON as soon as you are sure it works correctly", BGStyle.Attention);
#pragma warning restore BG003
            }
        }


        private void SettingsChanged()
        {
            // Raises the repo's any-change event so that a merge setting edit is reported the same
            // way as other repo edits.
            Repo.Events.FireAnyChange();
        }

        /// <summary>
        /// Views follow the order of the tab names. The third tab draws the merge settings editor,
        /// so GuiEnabled must already have built it.
        /// </summary>
        public BGTabbedViewCompact TabbedView => tabbedView ?? (tabbedView = new BGTabbedViewCompact(new[] {
                "Data Source",
                "Parameters",
                "Merge settings",
                "Last log"
            },
            new BGScrollView.DefaultScrollView(() =>
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label("Update source", 140);
                        // The addon's source enum is drawn as the selected button index.
                        sourceGroup.Gui((int) addon.SourceType);
                    });

                    // The branch uses the group's current index, which the enum cast keeps in line
                    // with addon.SourceType; any index other than 0 or 1 throws.
                    switch (sourceGroup.Current)
                    {
                        case 0:
                            BGEditorUtility.TabPanel("Google Sheets parameters",() =>
                                {
                                    var dataSourceType = DataSourceTypeButtonGroup;
                                    // StateChanged is reassigned on each draw so that the
                                    // conversion of the button index to the enum writes to the
                                    // current addon.
                                    dataSourceType.StateChanged = () => { addon.DataSourceType = GetCurrentDS(dataSourceType); };
                                    // Converts the stored enum to a button index; for example,
                                    // GoogleApi becomes 1.
                                    dataSourceType.Gui(GetCurrentDSIndex(addon.DataSourceType));

                                    BGEditorUtility.Horizontal(() =>
                                    {
                                        BGEditorUtility.TextField(new GUIContent("Spreadsheet Id", "Spreadsheet Id from Google sheets"), addon.SpreadsheetId,
                                            s => { addon.SpreadsheetId = s; });
                                        
                                        // The Open button is disabled while the spreadsheet id is
                                        // empty, because the page address is built from it.
                                        using (BGUsingEditor.DisableGUI(string.IsNullOrEmpty(addon.SpreadsheetId)))
                                        {
                                            if (BGEditorUtility.Button(new GUIContent("Open", "Open spreadsheet in your browser"), 100))
                                            {
                                                Application.OpenURL(
                                                    "https://docs.google.com/spreadsheets/d/" + addon.SpreadsheetId + "/view"
                                                );
                                            }
                                        }
                                    });

                                    // Only the Google Sheets API source asks for an API key; the
                                    // other two show an info box instead.
                                    switch (addon.DataSourceType)
                                    {
                                        case BGAddonLiveUpdate.DataSourceTypeEnum.GoogleApi:
                                            BGEditorUtility.TextField(new GUIContent("API key", "API key from Google sheets"), addon.ApiKey,
                                                s => { addon.ApiKey = s; });
                                            break;
                                        case BGAddonLiveUpdate.DataSourceTypeEnum.VisualizationAPI:
                                            BGEditorUtility.HelpBox(
                                                "This is experimental data source, which does not require API key. It uses Visualization API to read data from GoogleSheets",
                                                MessageType.Info);
                                            break;
                                        
                                        case BGAddonLiveUpdate.DataSourceTypeEnum.Excel:
                                            BGEditorUtility.HelpBox(
                                                "This is experimental data source, which does not require API key. It exports data from GoogleSheets to Excel file and read data from excel file",
                                                MessageType.Info);
                                            break;
                                        default:
                                            // A data source value with no case here throws and
                                            // ends the drawing of this tab.
                                            throw new ArgumentOutOfRangeException();
                                    }
                                }
                            );
                            break;
                        case 1:
                            BGEditorUtility.TabPanel("WebServer parameters",() =>
                                {
                                    // The table is built once from the Urls of the addon present
                                    // on first draw, and that same table is reused afterwards.
                                    urlsTable = urlsTable ?? new BGLiveUpdateUrlsTable(addon.Urls);
                                    urlsTable.Gui();
                                }
                            );
                            break;
                        default:
                            throw new ArgumentException("sourceGroup.Current");
                    }
                }
            , false, false),
            new BGScrollView.DefaultScrollView(() =>
            {
                // The delayed field passes its value on only when editing ends, not on each
                // keystroke.
                BGEditorUtility.DelayedFloatField(new GUIContent("Timeout", "Timeout for web request in seconds (between " + minTimeout + " and " + maxTimeout + ")"),
                    addon.Timeout, s =>
                    {
                        // Values outside the inclusive 1 to 30 second range, such as 0.5 or 45, go
                        // to ExitIf with the message, which guards the assignment below.
                        BGEditorUtility.ExitIf(s < minTimeout || s > maxTimeout, "Timeout value should be between " + minTimeout + " and " + maxTimeout);
                        addon.Timeout = s;

                    });

                BGEditorUtility.EditorToggle(
                    new GUIContent("Enable manual load", "Enables manual loading mode. Addon will not be executed automatically, you will need to trigger it manually from script by calling BGAddonLiveUpdate.LoadDefault() method"),
                    addon.ManualLoad, b => { addon.ManualLoad = b; }
                );

                BGEditorUtility.EditorToggle(
                    new GUIContent("Force asynchronous", "Addon will use asynchronous loading."),
                    addon.ForceAsynchronous, b => { addon.ForceAsynchronous = b; }
                );

                if (addon.ForceAsynchronous)
                {
                    BGEditorUtility.HelpBox("You chose to use 'Force asynchronous', it may require special set up. Read more at addon's documentation page https://www.bansheegz.com/BGDatabase/Addons/LiveUpdate/", MessageType.Info);
                }

                BGEditorUtility.EditorToggle(
                    new GUIContent("In Builds only", "Addon will not be executed in Editor, only in builds."),
                    addon.InBuildOnly, b => { addon.InBuildOnly = b; }
                );

                BGEditorUtility.EditorToggle(
                    new GUIContent("Apply last data on failure", "Addon caches last successfully loaded data locally and apply it in case loading data fails."), 
                    addon.ApplyLastOnFailure, b => { addon.ApplyLastOnFailure = b; }
                );

                // The popup's result is assigned on every draw, whether or not the user changed
                // it.
                addon.LogLevel = (BGLiveUpdateLog.LogLevelEnum) EditorGUILayout.EnumPopup(
                    new GUIContent("Log level", "Log level defines how much information will be gathered in Log property during load attempt." +
                                                "You can print log information to Unity console by turning 'printLogOnLoad' toggle on OR use this information from code to find out is loading was successful or not"),
                    addon.LogLevel, BGStyle.Editor_MiniPopup
                );

                BGEditorUtility.EditorToggle(
                    new GUIContent("Print log to console", "Log will be printed to Unity console."),
                    addon.PrintLogOnLoad, b => { addon.PrintLogOnLoad = b; }
                );

                // Takes a full C# type name as free text, with no check on it here.
                BGEditorUtility.TextField(
                    new GUIContent("Value resolver type", "Value resolver type is full C# type name. This type should implement BansheeGz.BGDatabase.BGLiveUpdateValueResolver interface." +
                                                          "Use Resolve method to convert formatted GoogleSheets values to proper format"),
                    addon.ValueResolverType, b => { addon.ValueResolverType = b; }
                );
            }
            , false, false),
            new BGView.DefaultView(() => mergeSettingsEditor.Gui()),
            new BGScrollView.DefaultScrollView(() => BGEditorUtility.Log(addon.Log.GetLog()), false, false))
        {ExpandHeight = true});

        /// <summary>
        /// Maps a button index to the enum: 0 to VisualizationAPI, 1 to GoogleApi, 2 to Excel. Any
        /// other index throws.
        /// </summary>
        private BGAddonLiveUpdate.DataSourceTypeEnum GetCurrentDS(BGButtonGroup dataSourceType)
        {
            switch (dataSourceType.Current)
            {
                case 0: return BGAddonLiveUpdate.DataSourceTypeEnum.VisualizationAPI;
                case 1: return BGAddonLiveUpdate.DataSourceTypeEnum.GoogleApi;
                case 2: return BGAddonLiveUpdate.DataSourceTypeEnum.Excel;
                default: throw new ArgumentOutOfRangeException(nameof(dataSourceType.Current), dataSourceType.Current, "Unsupported DS index");
            }
        }

        /// <summary>
        /// Inverse of GetCurrentDS; for example, Excel maps to 2 and GetCurrentDS maps 2 back to
        /// Excel. An unlisted value throws.
        /// </summary>
        private static int GetCurrentDSIndex(BGAddonLiveUpdate.DataSourceTypeEnum ds)
        {
            switch (ds)
            {
                case BGAddonLiveUpdate.DataSourceTypeEnum.GoogleApi: return 1;
                case BGAddonLiveUpdate.DataSourceTypeEnum.VisualizationAPI: return 0;
                case BGAddonLiveUpdate.DataSourceTypeEnum.Excel: return 2;
                default: throw new ArgumentOutOfRangeException(nameof(ds), ds, "Unsupported DS index value");
            }
        }


        /// <summary>
        /// Lazily created caches that are kept for the life of the pane.
        /// </summary>
        private BGTabbedViewCompact tabbedView;
        private BGButtonGroup dataSourceTypeButtonGroup;
        private BGLiveUpdateUrlsTable urlsTable;
        /// <summary>
        /// The last addon passed to GuiEnabled, which all tab lambdas and SourceChanged read.
        /// </summary>
        private BGAddonLiveUpdate addon;
        private readonly BGButtonGroup sourceGroup;
        /// <summary>
        /// Inclusive bounds for the timeout, in seconds.
        /// </summary>
        private const float minTimeout = 1;
        private const float maxTimeout = 30;
        /// <summary>
        /// Created in GuiEnabled and cleared in Disable, which controls when the OnChange handlers
        /// are added and removed.
        /// </summary>
        private BGMergeSettingsEntityEditor mergeSettingsEditor;
    }
}
