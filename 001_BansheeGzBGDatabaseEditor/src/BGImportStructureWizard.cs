/*
 * Runs an editor window that takes the user through three steps to import tables and fields, and
 * optionally data, from Excel or Google Sheets. StartPage collects the options and the source, and
 * Import reads that source into a BGSyncDataStructure and wraps each table for a summary view.
 * Extracted shows the summary, and its step button calls Flush, which adds the missing tables and
 * fields to BGRepo.I and can load data. Apply then reports the result. OnGUI draws the page chosen
 * by state, but whenever a page change has started a BGWizardTransition, the transition is drawn
 * in place of the page until it ends. Most fields are NonSerialized, so after a reload inited is
 * false and OnGUI calls Init again with the (then null) data source fields, while state survives.
 */
using System;
using System.Collections.Generic;
using static BansheeGz.BGDatabase.BGSyncNameMapConfig;
using UnityEditor;
using UnityEngine;
// ReSharper disable RedundantDelegateCreation

namespace BansheeGz.BGDatabase.Editor
{

    public class BGImportStructureWizard : EditorWindow, BGWindowWithAttenuation
    {

        /// <summary>
        /// Each page of the wizard, in order; OnGUI dispatches on this value.
        /// </summary>
        private enum StateEnum
        {
            StartPage,
            Extracted,
            Apply
        }


        /// <summary>
        /// Holds the most recently initialised wizard window.
        /// </summary>
        public static BGImportStructureWizard I;
        /// <summary>
        /// Serialized, so the current page survives a reload while the extracted structure does
        /// not; that is why Extracted and Apply check for a null structure.
        /// </summary>
        [SerializeField] private StateEnum state;
        [NonSerialized] private BGImportStructureExcel excelImporter;
        [NonSerialized] private BGImportStructureGoogleSheets googleSheetsImporter;
        [NonSerialized] private BGWizardTransition transition;
        [NonSerialized] private BGSyncDataStructure structure;
        [NonSerialized] private string dataExtractionError;
        /// <summary>
        /// False on a fresh or reloaded instance, which makes OnGUI run Init before drawing.
        /// </summary>
        [NonSerialized] private bool inited;
        /// <summary>
        /// Init sets this to true only when a data source able to own a name-mapping config was
        /// passed in.
        /// </summary>
        [NonSerialized] private bool useDataSourceSettings;
        /// <summary>
        /// One summary row per extracted table, in the order of structure.metas; each Import
        /// rebuilds it.
        /// </summary>
        [NonSerialized] private readonly List<BGEXTSyncTable> tables = new List<BGEXTSyncTable>();
        [NonSerialized] private BGScrollView.DefaultScrollView loggerView;
        public const float ButtonHeight = 40;
        [NonSerialized] private BGDsExcel excelDataSource;
        [NonSerialized] private BGDsGoogleSheets ghDataSource;
        /// <summary>
        /// Serialized like state, so the "Transfer data" toggle survives reloads.
        /// </summary>
        [SerializeField] private bool transferData;
        [NonSerialized] private BGButtonGroup dataSourceChooser;
        [NonSerialized] private BGEXTSummaryTable summaryTable;

        /// <summary>
        /// If both data sources are set, the Excel one is used.
        /// </summary>
        private BGNameConfigOwner NameMappingConfig
        {
            get
            {
                BGNameConfigOwner result = null;
                if (excelDataSource != null) result = excelDataSource;
                else if (ghDataSource != null) result = ghDataSource;
                return result;
            }
        }

        public bool Attenuate { get; set; }

        /// <summary>
        /// GetWindow returns an already open wizard if there is one, so Open reinitialises it and
        /// discards earlier progress.
        /// </summary>
        public static void Open(BGDsExcel excelDataSource, BGDsGoogleSheets ghDataSource, bool transferData = false)
        {
            var window = GetWindow<BGImportStructureWizard>();
            window.Init(excelDataSource, ghDataSource, transferData);
            window.Show();
        }

        private void Init(BGDsExcel excelDataSource, BGDsGoogleSheets ghDataSource, bool transferData)
        {
            titleContent = new GUIContent("Data extraction wizard");
            I = this;
            excelImporter = new BGImportStructureExcel(excelDataSource);
            googleSheetsImporter = new BGImportStructureGoogleSheets(ghDataSource);
            structure = null;
            dataExtractionError = null;
            this.excelDataSource = excelDataSource;
            this.ghDataSource = ghDataSource;
            this.transferData = transferData;

            // For example, opening from a data source page gives true, and opening with neither
            // source gives false.
            useDataSourceSettings = NameMappingConfig != null;
            inited = true;


            // Google Sheets is preselected when its data source was passed, otherwise Excel;
            // StartPage locks the chooser while a data source is bound.
            dataSourceChooser = new BGButtonGroup(new[] {new GUIContent("Excel"), new GUIContent("Google Sheets")},
                new[] {100, 100}, () => { })
                {Current = ghDataSource != null ? 1 : 0};
        }

       

        private void OnGUI()
        {
            try
            {
                // The whole window is disabled while Attenuate is set.
                using (BGUsingEditor.DisableGUI(Attenuate))
                {
                    if (!BGRepo.Ok)
                    {
                        BGEditorUtility.HelpBox(
                            "Database was not loaded properly. Open BGDatabase window and fix the loading error",
                            MessageType.Error);
                        return;
                    }

                    if (!inited) Init(excelDataSource, ghDataSource, transferData);

                    BGEditorUtility.UniformStyle(() =>
                    {
                        if (transition != null)
                        {
                            transition.Gui();
                            // The finished transition is dropped only during a repaint event;
                            // ExitGui then cuts this pass short, and the next pass draws the
                            // target page.
                            if (transition.Ended && BGEditorUtility.EventIsRepaint)
                            {
                                transition = null;
                                BGEditorUtility.ExitGui();
                            }
                        }
                        else
                        {
                            switch (state)
                            {
                                case StateEnum.StartPage:
                                    StartPage();
                                    break;
                                case StateEnum.Extracted:
                                    Extracted();
                                    break;
                                case StateEnum.Apply:
                                    Apply();
                                    break;
                                default:
                                    throw new ArgumentOutOfRangeException(nameof(state));
                            }
                        }
                    });
                }
            }
            catch (ExitGUIException)
            {
                Repaint();
                throw;
            }
        }


        private void StartPage()
        {
            BGEditorUtility.Vertical(() =>
            {
                BGEditorUtility.HelpBox(
                    "This wizard import structure (tables/fields, optionally data) from Excel file or GoogleSheets spreadsheet. If you want to import/export data only, use Jobs instead",
                    MessageType.Info
                );
                transferData = GUILayout.Toggle(transferData,
                    new GUIContent("Transfer data",
                        "By default only structure is transferred (table/fields), but you can transfer data as well. The recommended way to transfer data, however, is by using jobs"),
                    BGStyle.Editor_Toggle);

                // The name-mapping toggle makes sense only when a data source can hold a config.
                var dataSourceMissing = excelDataSource == null && ghDataSource == null;
                using (BGUsingEditor.DisableGUI(dataSourceMissing))
                {
                    useDataSourceSettings = GUILayout.Toggle(useDataSourceSettings,
                        new GUIContent(
                            "Use data source's 'Names mappings' config" +
                            (dataSourceMissing ? " (data source is not used)" : ""),
                            "You can use data source's 'Names mappings' config, if you open this wizard from data source page (Export/Import -> DataSources).Config will be loaded and applied after data is loaded (Step2), and config will be saved after data is applied (Step3)"),
                        BGStyle.Editor_Toggle);
                }

                // The data location is fixed when the wizard was opened for a specific data
                // source.
                using (BGUsingEditor.DisableGUI(excelDataSource != null || ghDataSource != null))
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Label("Data location", (int) EditorGUIUtility.labelWidth);
                        dataSourceChooser.Gui();
                    });
                }

                switch (dataSourceChooser.Current)
                {
                    case 0:
                        excelImporter.StartPage();
                        break;
                    case 1:
                        googleSheetsImporter.StartPage();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(dataSourceChooser.Current));
                }


                GUILayout.FlexibleSpace();
                Button("(Step 1/3) Read data >>", () =>
                {
                    // Import runs under a progress bar. On success, a forward transition to
                    // Extracted starts. On failure, the message is kept in dataExtractionError,
                    // the exception is logged and state is left unchanged.
                    BGEditorUtility.RunWithProgressBar(Import, null,
                        () =>
                        {
                            transition =
                                new BGWizardTransition(StartPage, Extracted, false, () => position.width, this);
                            state = StateEnum.Extracted;
                        }, (e, s) =>
                        {
                            dataExtractionError = e.Message ?? "Unknown error";
                            Debug.LogException(e);
                            BGEditorUtility.Exit("Error: " + e.Message);
                        }, this);
                });
            });
        }

        private void Import()
        {
            // Reset first, so a failed read leaves no structure or table rows from a previous run.
            structure = null;
            dataExtractionError = null;
            tables.Clear();
            switch (dataSourceChooser.Current)
            {
                case 0:
                    structure = excelImporter.Import();
                    break;
                case 1:
                    structure = googleSheetsImporter.Import();
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(dataSourceChooser.Current));
            }


            // Both importers can return null, which is turned into an error here so the later
            // steps can rely on structure being set.
            if (structure == null) throw new Exception("Can not extract data: unknown error, structure is null");

            // The bound data source's list of disabled tables and fields is copied onto the
            // structure before the summary is built; a Google Sheets source takes precedence.
            if (ghDataSource != null) structure.DisabledConfig = ghDataSource.DisabledConfig;
            else if (excelDataSource != null) structure.DisabledConfig = excelDataSource.DisabledConfig;

            if (useDataSourceSettings)
            {
                var owner = NameMappingConfig;
                // The mapping is applied only if the owner has it enabled; the toggle on its own
                // is not enough.
                if (owner != null && owner.NameMapConfigEnabled)
                    structure.SetNamesConfig(owner.NameMapConfig, BGRepo.I);
            }

            // Each row gets its table's index in structure.metas.
            for (var index = 0; index < structure.metas.Count; index++)
            {
                var data = structure.metas[index];
                tables.Add(new BGEXTSyncTable(index, data));
            }

            summaryTable = new BGEXTSummaryTable(structure, tables);
        }


        private void Extracted()
        {
            BGEditorUtility.Vertical(() =>
            {
                BGEditorUtility.Horizontal(() =>
                {
                    Button("<< Back", () =>
                    {
                        BGEditorUtility.Confirm("Are you sure you want to return to step 1?", () =>
                        {
                            transition = new BGWizardTransition(StartPage, Extracted, true, () => position.width, this);
                            state = StateEnum.StartPage;
                        });
                    });
                    Button("Reread data", () =>
                    {
                        // Reread calls Import directly after confirmation, replacing structure,
                        // tables and summary while staying on this page.
                        BGEditorUtility.Confirm(
                            "Are you sure you want to reread the data (all edits will be lost)?",
                            Import);
                    });
                });

                // Covers a failed reread, or a reload that cleared structure while state stayed on
                // this page.
                if (structure == null || dataExtractionError != null || summaryTable == null)
                {
                    BGEditorUtility.HelpBox("Data was not read properly " + dataExtractionError +
                                            ". You may need to re-open this window and start wizard again.",
                        MessageType.Error);
                }
                else summaryTable.Gui();


                GUILayout.FlexibleSpace();
                Button("(Step 2/3) Import >>", () =>
                {
                    BGEditorUtility.ExitIf(structure == null, "Data was not extracted. Read data first");
                    // For example, a structure with ErrorsCount 2 blocks the step until the
                    // summary page shows no errors.
                    BGEditorUtility.ExitIf(structure.ErrorsCount > 0,
                        "All the errors need to be fixed first. View the list of errors on the Summary page");

                    if (!BGEditorUtility.Confirm("Are you sure you want to proceed?")) return;
                    // A Flush failure is shown and the wizard stays on step 2; changes made before
                    // the exception are not rolled back here.
                    try
                    {
                        Flush();
                    }
                    catch (Exception e)
                    {
                        BGEditorUtility.Exit("Error: " + e.Message);
                        return;
                    }

                    transition = new BGWizardTransition(Extracted, Apply, false, () => position.width, this);
                    state = StateEnum.Apply;
                });
            });
        }

        private void Flush()
        {
            // Cleared, so the Apply page shows a log only when this run transferred data.
            loggerView = null;
            foreach (var meta in structure.metas)
            {
                // Disabled tables and disabled fields are skipped entirely.
                if (meta.disabled) continue;

                // An existing table is reused by name; otherwise one is created with that name.
                var entity = BGRepo.I.GetMeta(meta.metaName) ?? new BGMetaRow(BGRepo.I, meta.metaName);
                foreach (var field in meta.fields)
                {
                    if (field.disabled) continue;

                    var fieldR = entity.GetField(field.fieldName, false);
                    // A field that already exists under that name is left untouched, even if its
                    // type differs, so Flush only adds fields.
                    if (fieldR != null) continue;

                    // Fields without a custom add handler are created from the type's full name
                    // and a new id; otherwise the handler creates the field.
                    if (field.addHandler == null)
                    {
                        BGField.Create(entity, field.fieldType.FullName, BGId.NewId,
                            field.fieldName, "");
                    }
                    else
                    {
                        var handler = (BGFieldManagerA.AddHandler) field.addHandler;
                        handler.AddField(entity, field.fieldName, field.fieldType);
                    }
                }
            }

            // Data is loaded only after every field exists, so imported values have columns to
            // land in.
            if (transferData)
            {
                BGLogger logger;
                switch (dataSourceChooser.Current)
                {
                    case 0:
                        logger = excelImporter.LoadData(structure);
                        break;
                    case 1:
                        logger = googleSheetsImporter.LoadData(structure);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(dataSourceChooser.Current));
                }

                // The log collected by the importer is wrapped in a scroll view that the Apply
                // page draws.
                loggerView = new BGScrollView.DefaultScrollView(() => { BGEditorUtility.Log(logger.Log); }, true, true);
                BGRepoWindow.ResetActiveView();
            }

            if (useDataSourceSettings)
            {
                var owner = NameMappingConfig;
                if (owner != null)
                {
                    // The structure's name configuration, which may have been edited in the
                    // summary, is written back; enabled follows whether it is non-null.
                    owner.NameMapConfig = structure.NameConfig;
                    owner.NameMapConfigEnabled = owner.NameMapConfig != null;
                }

                // The change is announced whenever the mapping toggle was on, even when no owner
                // received a config.
                BGSettingsEditor.FireChange();
            }
        }

        private void Apply()
        {
            BGEditorUtility.Vertical(() =>
            {
                Button("Restart wizard", () =>
                {
                    BGEditorUtility.Confirm(
                        "Are you sure you want to restart the wizard? Data was transferred to the database and if you run wizard again without clearing previously transferred data, it may result in doubling your data",
                        () =>
                        {
                            transition = new BGWizardTransition(StartPage, Apply, true, () => position.width, this);
                            state = StateEnum.StartPage;
                        });
                });

                // A reload leaves state on Apply but clears structure, which this branch reports.
                if (structure == null || dataExtractionError != null)
                {
                    BGEditorUtility.HelpBox("Data was not read properly " + dataExtractionError, MessageType.Error);
                }
                else
                {
                    // The extra note appears only when Flush actually had an owner to write the
                    // name mapping to.
                    var extra = useDataSourceSettings && NameMappingConfig != null
                        ? "Data source's 'Names mappings' config were updated."
                        : "";
                    BGEditorUtility.HelpBox("Changes were applied to the database. " + extra +
                                            " Review the changes in BGDatabase window and click 'Save' to apply or 'Reload' to revert",
                        MessageType.Info);
                    if (loggerView != null) loggerView.Gui();
                }

                GUILayout.FlexibleSpace();
                Button("Close", Close);
            });
        }

        /// <summary>
        /// Draws a large button (font size 17, height ButtonHeight) and runs the action within the
        /// same GUI pass when it is clicked.
        /// </summary>
        private static void Button(string message, Action action)
        {
            if (
                !GUILayout.Button(message, new GUIStyle(BGStyle.Button) {fontSize = 17},
                    GUILayout.Height(ButtonHeight))) return;
            action();
        }
    }
}
