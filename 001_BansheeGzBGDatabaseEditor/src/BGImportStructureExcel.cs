/*
 * Drives the Excel step of the structure import. StartPage shows the file path, either fixed by a
 * datasource or typed and picked by the user, and warns when the Excel plugin is missing or
 * outdated. Import reads the file and asks the plugin, as a BGExcelDataStructureProvider, to
 * extract a BGSyncDataStructure. LoadData later reads the same file again and imports its rows
 * into BGRepo.I, using that structure's settings and name mapping. Each of the two has an overload
 * that takes raw bytes, so callers that already hold the content can skip the file read.
 */
using System;
using System.IO;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGImportStructureExcel
    {
        private readonly BGDsExcel dataSource;

        private string path;

        /// <summary>
        /// Resolved on each use. It throws when the plugin is absent or does not implement
        /// BGExcelDataStructureProvider, so Import and LoadData fail early with a readable message.
        /// </summary>
        private static BGExcelServiceI ExcelService
        {
            get
            {
                var service = BGDsExcel.Service;
                if (service == null) throw new Exception("Excel plugin is not installed");
                if (!(service is BGExcelDataStructureProvider)) throw new Exception("Excel plugin is outdated");
                return service;
            }
        }

        /// <summary>
        /// A datasource's path always wins; the typed path is used only when the tool was created
        /// without a datasource.
        /// </summary>
        private string ExcelPath =>  dataSource != null ? dataSource.RealPath : path;

        private BGSyncDataStructure structure;
        
        public BGImportStructureExcel(BGDsExcel dataSource)
        {
            this.dataSource = dataSource;
        }

        public void StartPage()
        {
            if (dataSource != null)
                Label("Datasource excel file path: ", dataSource.RealPath);
            else
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.TextField(new GUIContent("Excel file path", "File path to excel file"), path, s => path = s);
                    if (BGEditorUtility.Button("Choose a file", 92))
                    {
                        // The file dialog starts in the folder of the current path. If
                        // GetDirectoryName throws on a malformed path, the dialog opens with no
                        // starting folder.
                        string directory = null;
                        if (!string.IsNullOrEmpty(path))
                        {
                            try
                            {
                                directory = Path.GetDirectoryName(path);
                            }
                            catch
                            {
                                // ignored
                            }
                        }

                        BGEditorUtility.OpenFile("Open Excel file", directory, "", s => path = s);
                    }
                });

            CheckPlugin();
        }


        /// <summary>
        /// Draws a label followed by its value in blue on one row.
        /// </summary>
        public static void Label(string label, string label2)
        {
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label(label);
                GUILayout.Label(label2, new GUIStyle(BGStyle.Editor_label) {normal = {textColor = Color.blue}});
                GUILayout.FlexibleSpace();
            });
        }


        /// <summary>
        /// Shows a warning row with a download button when the plugin is missing or is not a
        /// BGExcelDataStructureProvider; shows nothing when it is usable.
        /// </summary>
        public static void CheckPlugin()
        {
            var service = BGDsExcel.Service;
            if (service == null)
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.Label("Excel plugin is not installed", BGStyle.Attention);
                    if (BGEditorUtility.Button("Download", 100)) Application.OpenURL("https://downloads.example/BGDatabase/Downloads/EditorExcel");
                });

            else if (!(service is BGExcelDataStructureProvider))
                BGEditorUtility.Horizontal(() =>
                {
                    GUILayout.Label("Excel plugin is outdated", BGStyle.Attention);
                    if (GUILayout.Button("Download the latest version")) Application.OpenURL("https://downloads.example/BGDatabase/Downloads/EditorExcel");
                });
        }


        /// <summary>
        /// The path must be set and the file must exist. Whether to read it as XML is decided from
        /// the path by BGDsExcel.UseXml.
        /// </summary>
        public BGSyncDataStructure Import()
        {
            var path = ExcelPath;
            if (string.IsNullOrEmpty(path)) throw new Exception("Path is not set");
            if (!File.Exists(path)) throw new Exception("File does not exist, path=" + path);

            var fileContent = BGSyncUtil.ReadFile(new BGLogger(true), path);
            var useXml = BGDsExcel.UseXml(path);

            return Import(fileContent, useXml);
        }


        public BGSyncDataStructure Import(byte[] fileContent, bool useXml)
        {
            var BGLogger = new BGLogger(true);
            var context = new BGExcelDataStructureProviderContext
            {
                logger = BGLogger,
                content = fileContent,
                useXml = useXml
            };
            // The ExcelService getter has already checked the provider type, so this cast yields
            // the service itself.
            return (ExcelService as BGExcelDataStructureProvider).Extract(context);
        }


        /// <summary>
        /// Reads the file at the same path as Import but does not check it first. The logger it
        /// creates is returned so the caller can show the import messages.
        /// </summary>
        public BGLogger LoadData(BGSyncDataStructure structure)
        {
            var path = ExcelPath;

            var logger = new BGLogger(true);
            var fileContent = BGSyncUtil.ReadFile(logger, path);
            var useXml = BGDsExcel.UseXml(path);

            return LoadData(logger, structure, fileContent, useXml);
        }

        public BGLogger LoadData(BGLogger logger, BGSyncDataStructure structure, byte[] fileContent, bool useXml)
        {
            if (fileContent == null) throw new Exception("File content is null!");

            // The task imports into BGRepo.I with updateNewIds and transferRowsOrder both off,
            // using the settings and names-mapping config taken from the extracted structure.
            var service = ExcelService as BGExcelServiceV2;
            var task = new BGExcelServiceV2ImportTask
            {
                logger = logger,
                content = fileContent,
                repo = BGRepo.I,
                modelSettingsEntity = structure.GetSetting(BGRepo.I),
                updateNewIds = false,
                transferRowsOrder = false,
                useXml = useXml,
                nameMapConfig = structure.NameConfig
            };
            service.Import(task);

            return logger;
        }
    }
}
