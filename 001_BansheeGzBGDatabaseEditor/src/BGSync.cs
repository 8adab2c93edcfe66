/*
 * Provides the editor-side base for import/export jobs that move data between the database and an
 * external data source. Subclasses supply the data source type, the detail UI, the export and
 * import bodies, and their own settings string. Init copies a BGSyncModel into fields and builds a
 * three-tab view, so it must run before Gui. UI edits are written back to the model through Save,
 * which raises a settings change. Export and import go through Run, which checks Error and may ask
 * for confirmation, then through RunInternal, which stores the log, time and warning count on the
 * model. The static members find subclasses by reflection, match one to the model's JobType, and
 * create and initialise it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGSync : BGSyncI, BGConfigurableI
    {
        private const int LogTab = 2;

        /// <summary>
        /// When true, a successful run skips the "Finished ok" dialog; RunNoConfirm and RunTask
        /// both set it and nothing here clears it.
        /// </summary>
        public bool DoNotShowConfirmation;

        /// <summary>
        /// BGId.Empty means no data source is selected; Save stores null in the model for that
        /// case.
        /// </summary>
        protected BGId dataSourceId;
        /// <summary>
        /// Popup position rather than a list index: 0 is "None" and n is allDataSources[n - 1]. It
        /// is recomputed on every draw of the Parameters tab.
        /// </summary>
        private int dataSourceIndex;

        protected bool updateNewIds = true;
        protected bool transferRowsOrder;
        protected bool printWarnings;

        protected BGSyncModel Model;

        private GUIStyle errorStyle;
        private BGTabbedView tabbed;

        private BGButtonEffect buttonEffect;

        private BGMergeSettingsEntityEditor mergeSettingsEntityEditor;
        /// <summary>
        /// Mirrors model.ActionsType. The popup writes both directly, so Save does not copy it.
        /// </summary>
        private BGDataSource.ActionsTypeEnum allowedActions;

        public abstract Type TypeOfDataSource { get; }

        protected abstract void DataSourceDetails();
        public abstract void RunExport(BGLogger logger);

        public abstract void RunImport(BGLogger logger);

        public abstract void Open();

        /// <summary>
        /// Uses exact runtime type equality, so a data source whose type derives from
        /// TypeOfDataSource is not offered.
        /// </summary>
        private List<BGDataSourceModel> AllDataSources()
        {
            var targetType = TypeOfDataSource;
            return BGSettingsEditor.Model.DataSourceList.FindAll(model => Equals(model.DataSource.GetType(), targetType));
        }

        protected BGDataSourceModel DataSourceModel
        {
            get
            {
                // Matches on the string form of the id and returns null when no source matches.
                var stringId = dataSourceId.ToString();
                return BGSettingsEditor.Model.DataSourceList.FirstOrDefault(source => string.Equals(source.Id.ToString(), stringId));
            }
        }

        /// <summary>
        /// Checks run in order and the first failure message is returned; null means the job may
        /// run. Merge settings are only examined when the data source requires them, and
        /// Synchronization mode with zero included metas is rejected.
        /// </summary>
        protected virtual string Error
        {
            get
            {
                var dataSourceModel = DataSourceModel;
                if (dataSourceModel == null) return "Datasource is not defined";
                if (dataSourceModel.DataSource == null) return "Datasource is null";

                var error = dataSourceModel.DataSource.Error;
                if (!string.IsNullOrEmpty(error)) return "DataSource [" + dataSourceModel.Name + "] error: " + error;

                if (dataSourceModel.DataSource.RequireMergeSettings)
                {
                    var mergeSettingsEntity = Model.SettingsEntity;
                    if ( mergeSettingsEntity== null) return "Settings are null";
                    if (mergeSettingsEntity.Mode == BGMergeModeEnum.Synchronization && mergeSettingsEntity.CountIncluded(BGRepo.I) == 0)
                        return "You did not include any meta to 'Merge settings'. 'Merge settings' can be found in BGDatabase window under 'Export/Import'->Jobs->Merge Settings tab";
                }

                return null;
            }
        }

        /// <summary>
        /// The base reports that no plugin is needed. Gui disables both buttons only when an
        /// override returns true with pluginInstalled false, and only if Error is empty.
        /// </summary>
        protected virtual bool RequirePlugin(out string url, out bool pluginInstalled)
        {
            url = null;
            pluginInstalled = false;
            return false;
        }
   

      
        public virtual void Init(BGSyncModel model)
        {
            Model = model;
            dataSourceId = string.IsNullOrEmpty(model.DataSourceId) ? BGId.Empty : new BGId(model.DataSourceId);
            updateNewIds = model.UpdateIdsOnImport;
            transferRowsOrder = model.TransferRowsOrder;
            printWarnings = model.PrintWarnings;

            allowedActions = model.ActionsType;


            // mergeSettingsEntityEditor stays null when the descriptor does not support settings.
            // That null gates the three toggles, the Merge Settings tab content and its count
            // label.
            var supportSettings = BGEditorUtility.GetAttribute<BGDataSource.Descriptor>(TypeOfDataSource).SupportSettings;
            if (supportSettings)
                mergeSettingsEntityEditor = new BGMergeSettingsEntityEditor(Model.SettingsEntity, null, null)
                {
                    HideHeader = true,
                    TypesTree =
                    {
                        HeightProvider = () => BGRepoWindow.Instance.SplitPaneHeight - 67,
                        UseScrollView = true
                    }
                };


            // Runs after the base fields are copied so subclasses can restore their own state; it
            // is skipped when the stored settings are null.
            if (model.Settings != null) ConfigFromString(Model.Settings);

            // Gui rewrites Options[1] and Options[2] by position, so tab order must stay
            // Parameters, Merge Settings, Log.
            tabbed = new BGTabbedViewCompact(new[] {"Parameters", "Merge Settings", "Log",}, new BGView[]
            {
                new BGView.DefaultView(() =>
                {
                    BGEditorUtility.DelayedTextField("Name", Model.SyncName, s =>
#pragma warning disable 618
                    {Model.SyncName = s;BGSettingsEditor.FireChange();}
#pragma warning restore 618
                    );

                    var allDataSources = AllDataSources();

                    // If the stored id matches the second of sources [A, B, C], FindIndex gives 1,
                    // which the increment turns into popup position 2 ("B", after "None"). If the
                    // id is not found, -1 becomes 0 and "None" is shown, while dataSourceId still
                    // holds the old id.
                    if (dataSourceId != BGId.Empty)
                    {
                        var stringId = dataSourceId.ToString();
                        dataSourceIndex = allDataSources.FindIndex(0, source => string.Equals(source.Id.ToString(), stringId));
                    }
                    else dataSourceIndex = -1;

                    if (dataSourceIndex == -1) dataSourceIndex = 0;
                    else dataSourceIndex++;

                    var displayedOptionsList = new List<string> { "None" };
                    displayedOptionsList.AddRange(allDataSources.ConvertAll(ds => ds.Name));

                    BGEditorUtility.TabPanel("Datasource", () =>
                    {
                        BGEditorUtility.Popup("DataSource", dataSourceIndex, displayedOptionsList.ToArray(), index =>
                        {
                            // Reverses the mapping: position 2 selects allDataSources[1]. Position
                            // 0 clears the selection, and Save persists either choice.
                            dataSourceId = index == 0 ? BGId.Empty : allDataSources[index - 1].Id;
                            Save();
                        });

                        // Subclass-specific fields are drawn inside the same panel, below the
                        // selector.
                        DataSourceDetails();
                    });


                    if (mergeSettingsEntityEditor != null)
                    {
                        // Each toggle updates its field and then calls Save, so the model is
                        // always in step with the UI.
                        BGEditorUtility.Toggle(new GUIContent("Update Ids on Import (turn this on if you adding new rows with empty ids)", "If you add rows in external sources (e.g. in Excel or GoogleSheets), leave their ids empty and turn this on to auto-fill ids on import"),
                            updateNewIds, b =>
                            {
                                updateNewIds = b;
                                Save();
                            });


                        BGEditorUtility.Toggle(new GUIContent("Transfer rows order", "Reorder target rows in exactly the same order as source rows"),
                            transferRowsOrder, b =>
                            {
                                transferRowsOrder = b;
                                Save();
                            });

                        BGEditorUtility.Toggle(new GUIContent("Print warnings to console", "Print all the warnings directly to Unity console"),
                            printWarnings, b =>
                            {
                                printWarnings = b;
                                Save();
                            });
                    }
                    else
                        BGEditorUtility.HelpBox("This DataSource type do not support merge settings. This means data will be replaced without any merging", MessageType.Info);

                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label("Allowed actions", 130);
                        var action = (BGDataSource.ActionsTypeEnum) EditorGUILayout.EnumPopup(allowedActions, BGStyle.Editor_MiniPopup, GUILayout.Width(90));
                        // The comparison keeps a change from firing on every repaint, because
                        // EnumPopup returns the current value when nothing was picked.
                        if (action != allowedActions)
                        {
                            allowedActions = action;
                            model.ActionsType = action;
                            BGSettingsEditor.FireChange();
                        }
                    });

                }),
                new BGView.DefaultView(() =>
                {
                    if (mergeSettingsEntityEditor == null)
                    {
                        BGEditorUtility.HelpBox("This data source type does not support merge settings", MessageType.Info);
                        return;
                    }
                    
                    mergeSettingsEntityEditor.Gui();
                }),
                new BGScrollView.DefaultScrollView(()=>
                {
                    BGEditorUtility.Log(Model.Log);
                })
                    
            })
            {ExpandHeight = true};
        }


        /// <summary>
        /// Called on every repaint. It refreshes tab labels, shows the first error or plugin
        /// notice, draws the export, pin and import row, and then the tabs.
        /// </summary>
        public void Gui()
        {
            var disabled = false;
            // For example, with three included metas the tab reads "Merge Settings [3]".
            if (mergeSettingsEntityEditor != null) tabbed.Options[1].text = "Merge Settings [" + mergeSettingsEntityEditor.Settings.CountIncluded(BGRepo.I) + "]";

            if(Model?.Log != null)
            {
                GUIContent text;
                // With LastRunTime "3:05:12" and two warnings the tab reads "Log (3:05:12) 2
                // warnings" and carries an icon.
                if (Model.WarningCount == 0)
                    text = new GUIContent("Log (" + Model.LastRunTime + ")");
                else
                    text = new GUIContent("Log (" + Model.LastRunTime + ") " + Model.WarningCount + " warnings",
                        BGBinaryResources.BGUpdateAvailable.Texture);

                tabbed.Options[2] = text;
            }
            else
                tabbed.Options[2].text = "Log (empty)";
            

           
            var error = Error;
            BGEditorUtility.Assign(ref errorStyle, () => new GUIStyle { fontStyle = FontStyle.Bold, normal = { textColor = Color.red } });

            // An Error message does not disable the buttons here; Run checks Error again and
            // aborts through ExitIf.
            if (!string.IsNullOrEmpty(error)) GUILayout.Label(error, errorStyle);
            else
            if (RequirePlugin(out var url, out var pluginInstalled) && !pluginInstalled)
            {
                disabled = true;
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.Label("Please, download and install the latest version of the following plugin before running tasks", errorStyle);
                    if (BGEditorUtility.Button("Download")) Application.OpenURL(url);
                    GUILayout.FlexibleSpace();
                });
            }


            var dataSourceModel = DataSourceModel;
            var dataSource = dataSourceModel?.DataSource;

            bool exportDisabled, importDisabled;
            // A present data source must permit the action itself and through allowedActions.
            // Without one, only allowedActions is consulted.
            if (dataSource != null)
            {
                exportDisabled = !dataSource.IsExportAllowed || !BGDataSource.ExportAllowed(allowedActions);
                importDisabled = !dataSource.IsImportAllowed || !BGDataSource.ImportAllowed(allowedActions);
            }
            else
            {
                exportDisabled = !BGDataSource.ExportAllowed(allowedActions);
                importDisabled = !BGDataSource.ImportAllowed(allowedActions);
            }

                BGEditorUtility.Horizontal(() =>
                {
                    using (BGUsingEditor.DisableGUI(disabled || exportDisabled))
                    {
                        // The "[disabled]" label appears only when the action itself is blocked,
                        // not when the plugin is missing.
                        if (BGEditorUtility.Button(!disabled && exportDisabled  ? "   Export [disabled]" : "   Export   "))
                            RunNoConfirm(RunExport, true);
                        // Index 0 ties the effect to the export button; the ref lets Process
                        // replace or clear the field.
                        buttonEffect?.Process(ref buttonEffect, 0, GUILayoutUtility.GetLastRect());

                        GUILayout.FlexibleSpace();
                    }


                    var pinned = false;
                    // PinnedSync holds the id string of at most one job; this job counts as pinned
                    // only when that id equals its own.
                    var pinnedSync = BGSettingsEditor.Model.PinnedSync;
                    if (!string.IsNullOrEmpty(pinnedSync))
                    {
                        var id = BGId.Parse(pinnedSync);
                        if (!id.IsEmpty && id == Model.Id) pinned = true;
                    }

                    var res = GUILayout.Toggle(pinned, "↑ Pin to toolbar ↑", BGStyle.Editor_toggle);
                    if (res != pinned)
                    {
                        BGSettingsEditor.Model.PinnedSync = res ? Model.Id.ToString() : null;
                        BGSettingsEditor.FireChange();
                        // Leaves the current GUI pass after changing the pinned job.
                        BGEditorUtility.ExitGui();
                    }

                    using (BGUsingEditor.DisableGUI(disabled || importDisabled))
                    {
                        GUILayout.FlexibleSpace();
                        if (BGEditorUtility.Button(!disabled && importDisabled ? "   Import [disabled]" : "   Import   "))
                            RunNoConfirm(RunImport, false);
                        buttonEffect?.Process(ref buttonEffect, 1, GUILayoutUtility.GetLastRect());
                    }
                });
            

               
                GUILayout.Space(2);


                tabbed.Gui();
          
        }


        /// <summary>
        /// Suppresses the success dialog. When finished, it replaces any running button effect with
        /// one on the button that was pressed: 0 for export, 1 for import.
        /// </summary>
        private void RunNoConfirm(Action<BGLogger> action, bool isExport)
        {
            DoNotShowConfirmation = true;
            Run(action, () =>
            {
                buttonEffect?.Dispose();
                buttonEffect = new BGButtonEffect(BGRepoWindow.Instance, isExport ? 0 : 1);
            });
        }


        /// <summary>
        /// Returning null makes Save store null, so Init skips ConfigFromString on the next load.
        /// </summary>
        public virtual string ConfigToString() => null;
        public virtual void ConfigFromString(string config)
        {
        }

        private void Run(Action<BGLogger> action, Action onFinished, Action onSuccess = null, Action onFailure = null)
        {
            // Checked again at run time because RunTask reaches here without drawing Gui. ExitIf
            // stops the run when an error exists.
            var error = Error;
            BGEditorUtility.ExitIf(!string.IsNullOrEmpty(error), error);

            // Transfer mode runs only after the user confirms; otherwise RunInternal is never
            // reached.
            if (Model.SettingsEntity.Mode == BGMergeModeEnum.Transfer)
                BGEditorUtility.Confirm("You chose Transfer mode, which will erase all existing data! Are you sure you want to continue?"
                    , () => RunInternal(action, onFinished, onSuccess, onFailure));
            else
                RunInternal(action, onFinished, onSuccess, onFailure);
        }

        private void RunInternal(Action<BGLogger> action, Action onFinished, Action onSuccess = null, Action onFailure = null)
        {
            // A single logger gathers the start lines, the subclass output and the finish line.
            var logger = new BGLogger(true);
            BGEditorUtility.RunWithProgressBar(() =>
                    {
                        logger.AppendLine("Job started at $", DateTime.Now);
                        logger.AppendLine("Mode $", Model.SettingsEntity.Mode);
                        action(logger);
                        // Appended only when the action returns without throwing.
                        logger.AppendLine("Job finished ok at $", DateTime.Now);
                    },
                    () =>
                    {
                        Model.Log = logger.Log;
                        // "h:mm:ss" is a 12-hour clock without AM/PM, so 15:05:12 is stored as
                        // "3:05:12".
                        Model.LastRunTime = DateTime.Now.ToString("h:mm:ss");
                        Model.WarningCount = logger.Warnings;

                        // Called after the log fields are stored on the model, so onFinished sees
                        // this run's results.
                        onFinished?.Invoke();
                    },
                    () =>
                    {
                        onSuccess?.Invoke();
                        if (!DoNotShowConfirmation) BGEditorUtility.ExitOk("Finished ok. View Log for details");
                    },
                    (e, m) =>
                    {
                        onFailure?.Invoke(); 
                        // The second argument from the failure callback fills the $ placeholder of
                        // the message.
                        BGEditorUtility.Exit("Error: $. View Log for details", m);
                    }, 
                    BGRepoWindow.Active ? BGRepoWindow.Instance : null);
        }

        /// <summary>
        /// Pushes every edited field back to the model, then raises the change. allowedActions is
        /// left out because its popup already writes the model.
        /// </summary>
        protected void Save()
        {
            Model.Settings = ConfigToString();
            Model.DataSourceId = dataSourceId == BGId.Empty ? null : dataSourceId.ToString();
            Model.UpdateIdsOnImport = updateNewIds;
            Model.TransferRowsOrder = transferRowsOrder;
            Model.PrintWarnings = printWarnings;

            BGSettingsEditor.FireChange();
        }


   

        /// <summary>
        /// Cache of BGSync subtypes, filled on first access. If the scan finds none, it is repeated
        /// on every access.
        /// </summary>
        private static readonly List<Type> jobs = new List<Type>();

        public static List<Type> Jobs
        {
            get
            {
                if (jobs.Count == 0) jobs.AddRange(BGUtil.GetAllSubTypes(typeof(BGSync)));
                return jobs;
            }
        }

        /// <summary>
        /// Builds a fresh, initialised instance for each call and suppresses the success dialog.
        /// The Error check and the Transfer confirmation still apply.
        /// </summary>
        public static void RunTask(BGSyncModel model, bool isExport, Action onFinished = null, Action onSuccess = null, Action onFailure = null)
        {
            var mainJob = GetJobManager(model);
            mainJob.DoNotShowConfirmation = true;

            // The cast gives the conditional expression a delegate type, since two method groups
            // alone have none.
            mainJob.Run(isExport ? (Action<BGLogger>)mainJob.RunExport : mainJob.RunImport,onFinished, onSuccess, onFailure);
        }

        public static void Open(BGSyncModel model)
        {
            // Stops with a message when no subclass's full name equals JobType, before
            // GetJobManager repeats the same lookup.
            var type = Jobs.Find(t => string.Equals(t.FullName, model.JobType));
            BGEditorUtility.ExitIf(type == null, "Can not find job type " + model.JobType);
            var manager = GetJobManager(model);
            manager.Open();
        }

        /// <summary>
        /// Matches JobType against each subclass's FullName, creates it and calls Init. Every call
        /// returns a new instance with its own GUI state.
        /// </summary>
        private static BGSync GetJobManager(BGSyncModel model)
        {
            var type = Jobs.Find(t => string.Equals(t.FullName, model.JobType));
            BGEditorUtility.ExitIf(type == null, "Can not find job type " + model.JobType);
            var res = BGUtil.Create<BGSync>(type);
            res.Init(model);
            return res;
        }
        protected class SyncDescriptor : BGAttribute
        {
        }
    }
}
