/*
 * Runs the Google Sheets part of the structure import wizard. StartPage draws the inputs: the
 * spreadsheet id or the bound data source, the loader choice, the API key and the plugin status.
 * Import turns the spreadsheet into a BGSyncDataStructure, and LoadData later copies its rows into
 * the repository. Loader index 0 downloads the spreadsheet as an Excel export and parses it with
 * the Excel importer; index 1 goes through the Sheets API service. Both Import and LoadData branch
 * on that index, so LoadData has to follow Import with the same selection, because it consumes the
 * loadedData or service that Import left behind.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGImportStructureGoogleSheets
    {
        /// <summary>
        /// Null when the wizard was opened without a bound data source; the id and API key typed on
        /// the start page are used instead.
        /// </summary>
        private readonly BGDsGoogleSheets dataSource;
        private string spreadSheetsId;
        /// <summary>
        /// Bytes of the Excel export, kept from Import so that LoadData parses the same download
        /// instead of fetching again.
        /// </summary>
        private byte[] loadedData;
        /// <summary>
        /// Index 0 is the Excel export loader and index 1 the API loader; StartPage, Import and
        /// LoadData all read Current.
        /// </summary>
        private readonly BGButtonGroup loaderType;
        private string apiKey;
        /// <summary>
        /// Assigned only by the API branch of Import and read by LoadData.
        /// </summary>
        private BGGoogleSheetServiceI service;

        public BGImportStructureGoogleSheets(BGDsGoogleSheets dataSource)
        {
            this.dataSource = dataSource;
            // The empty change callback means switching loaders has no immediate effect; the
            // choice is only read when drawing or importing.
            loaderType = new BGButtonGroup(new[]
                    {
                        new GUIContent("Export spreadsheet as Excel file"),
                        new GUIContent("Google Sheets v4 API")
                    },
                    new[] {200, 160},
                    () => { }
                )
                ;
        }

        public void StartPage()
        {
            // A bound data source fixes the spreadsheet, so its id is only shown, not editable.
            if (dataSource != null) BGImportStructureExcel.Label("Datasource spreadsheet : ", dataSource.SpreadSheetId);
            else
            {
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.TextField(new GUIContent("Spreadsheet ID",
                            "Google Sheets spreadsheet ID, can be obtained from URL"), spreadSheetsId,
                        s => { spreadSheetsId = s; });
                    // The URL button feeds the extracted id into the same field the text box
                    // writes.
                    BGPaneDsGoogleSheets.GetFromUrlButton(s => { spreadSheetsId = s; });
                });
            }

            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Loader");
                loaderType.Gui();
            });
            // An API key is asked for only when no data source supplies one; with a data source,
            // its own error state is shown instead.
            if (loaderType.Current == 1)
            {
                if (dataSource == null)
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.TextField(
                            new GUIContent("API key", "To access GoogleSheets API v4 you need to provide API key"),
                            apiKey,
                            s => { apiKey = s; });
                        if (BGEditorUtility.Button("How to get API key?", 150))
                            Application.OpenURL(
                                "https://developers.google.com/sheets/api/guides/authorizing#APIKey");
                    });
                }
                else
                {
                    var error = dataSource.Error;
                    // An anonymous data source is flagged as unsupported for the API loader even
                    // when it reports no error of its own.
                    if (error == null && dataSource.DataSourceType ==
                        BGDsGoogleSheets.DataSourceTypeEnum.PublicSpreadSheetAnonymous)
                        error = "Anonymous datasource type is not supported- switch to API key.";
                    if (error != null)
                        GUILayout.Label("DataSource error: " + error, BGStyle.Attention);
                }
            }

            // The sharing warning is shown for the Excel loader, for a typed-in id, and for the
            // anonymous and API-key data source types.
            if (loaderType.Current == 0 || dataSource == null ||
                dataSource.DataSourceType == BGDsGoogleSheets.DataSourceTypeEnum.PublicSpreadSheetAnonymous ||
                dataSource.DataSourceType == BGDsGoogleSheets.DataSourceTypeEnum.PublicSpreadSheetAPIv2)
                BGEditorUtility.HelpBox(
                    "IMPORTANT! Google spreadsheet must be public or shared with a link!", MessageType.Warning);

            if (loaderType.Current == 0)
            {
                BGEditorUtility.HelpBox(
                    "If Excel loader fails- switch to GoogleSheets loader. Excel loader is fast, requires no credentials, but can produce errors if formulas are used.",
                    MessageType.Warning);
                // Each loader checks the plugin it depends on.
                BGImportStructureExcel.CheckPlugin();
            }
            else CheckPlugin();
        }

        public BGSyncDataStructure Import()
        {
            // On the Excel path this is assigned inside the download callback.
            BGSyncDataStructure result = null;
            // Cleared so that a failed download is caught by the null check below instead of
            // reusing bytes from an earlier run.
            loadedData = null;
            var id = dataSource == null ? spreadSheetsId : dataSource.SpreadSheetId;
            if(string.IsNullOrEmpty(id))throw new Exception("Spreadsheet ID is not set");
            if (loaderType.Current == 0)
            {
                var url = BGLiveUpdateDataSourceExcelExport.GetUrl(id);
                // The code after LoadBinary relies on the callback having set loadedData; if no
                // result is delivered, loadedData stays null.
                new BGLiveUpdateLoaderWebClient(10000).LoadBinary(
                    new BGLiveUpdateLoaderA.LoadContext(url,
                        new BGLiveUpdateLog(default(BGLiveUpdateLog.LogLevelEnum)),
                        default(BGLiveUpdateHttpMethodEnum)),
                    binary =>
                    {
                        if (binary.IsError)
                        {
                            var error = binary.Error;
                            // This parser message is rewritten into a hint that the download was
                            // not Excel content and that the spreadsheet must be reachable without
                            // logging in.
                            if (error.IndexOf("Wrong Local header signature", StringComparison.Ordinal) != -1)
                                error =
                                    "Content, downloaded with URL=" + url +
                                    ", does not seem to be a valid Excel content. Please, make sure your GoogleSheets spreadsheet is available without logging in (i.e. it's shared)";
                            throw new Exception(error);
                        }

                        loadedData = binary.Result;
                        // Parsing is handed to an Excel importer that has no data source of its
                        // own.
                        result = new BGImportStructureExcel(null).Import(loadedData, true);
                    });
                // Arriving here without bytes means the callback never delivered a result, and
                // that is reported as a timeout.
                if (loadedData == null) throw new Exception("Can not load data: connection timeout");
            }
            else
            {
                BGDsGoogleSheets ds;
                if (dataSource == null)
                {
                    // Without a bound data source, a temporary one is built from the typed API key
                    // and spreadsheet id.
                    BGEditorUtility.Throw(string.IsNullOrEmpty(apiKey), "API key can not be null");
                    ds = new BGDsGoogleSheets
                    {
                        DataSourceType = BGDsGoogleSheets.DataSourceTypeEnum.PublicSpreadSheetAPIv2,
                        APIKey = apiKey,
                        SpreadSheetId = spreadSheetsId
                    };
                }
                else
                {
                    var error = dataSource.Error;
                    BGEditorUtility.Throw(error!=null, "DataSource error: " + error);
                    ds = dataSource;
                }

                service = ds.Service;
                // Only a service that implements the structure-provider type can extract tables
                // and fields; otherwise import stops with an outdated-plugin message.
                var serviceAsProvider = service as BGGoogleSheetDataStructureProvider;
                if (serviceAsProvider == null) throw new Exception( 
                    "Google Sheet plugin is outdated- download the latest package from https://www.bansheegz.com/BGDatabase/Downloads/EditorGoogleSheets page");

                var logger = new BGLogger(true);
                result = serviceAsProvider.Extract(
                    new BGGoogleSheetDataStructureProviderContext {logger = logger}
                );
            }

            // Tables named "_dblock_" are removed from the result; the null-conditional skips this
            // when nothing was extracted.
            result?.metas.RemoveAll(data => string.Equals("_dblock_", data.metaName));
            return result;
        }

        public BGLogger LoadData(BGSyncDataStructure structure)
        {
            // Must run after Import with the same loader selection, since it uses the loadedData
            // or service from that call.
            var logger = new BGLogger(true);
            if (loaderType.Current == 0)
            {
                return new BGImportStructureExcel(null).LoadData(logger, structure,
                    loadedData, true);
            }

            if (service == null) throw new Exception("GoogleSheets service is null!");
            var v2Service = service as BGGoogleSheetServiceV2;
            // Row ids are kept as they are, row order is not transferred, and names are mapped
            // through the structure's name configuration.
            var task = new BGGoogleSheetServiceV2ImportTask
            {
                logger = logger,
                repo = BGRepo.I,
                modelSettingsEntity = structure.GetSetting(BGRepo.I),
                updateNewIds = false,
                transferRowsOrder = false,
                nameMapConfig = structure.NameConfig
            };
            v2Service.Import(task);
            return logger;
        }

        /// <summary>
        /// Reports a missing plugin when no service exists, and an outdated one when the service is
        /// not a structure provider, which is the same test Import applies before extracting.
        /// </summary>
        public static void CheckPlugin()
        {
            var pluginInstance = BGDsGoogleSheets.NotInitiatedService;
            if (pluginInstance == null)
            {
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.Label("Google Sheet plugin is not installed", BGStyle.Attention);
                    if (BGEditorUtility.Button("Download", 100))
                        Application.OpenURL(
                            "https://www.bansheegz.com/BGDatabase/Downloads/EditorGoogleSheets");
                });
            }
            else if (!(pluginInstance is BGGoogleSheetDataStructureProvider))
            {
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.Label("Google Sheet plugin is outdated", BGStyle.Attention);
                    if (GUILayout.Button("Download the latest version"))
                        Application.OpenURL(
                            "https://www.bansheegz.com/BGDatabase/Downloads/EditorGoogleSheets");
                });
            }
        }
    }
}
