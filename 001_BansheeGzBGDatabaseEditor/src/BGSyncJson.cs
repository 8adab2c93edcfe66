/*
 * Runs JSON import and export jobs for the database against the file of a JSON data source, and
 * shows that file in the sync settings UI. Both job methods first check the data source's
 * permission flag and report the start to the job status manager. They then call BGJson with the
 * data source's format and mode, passing the data source itself as the meta filter. A finish
 * report follows only on success, and a completion report is sent in every case. Open checks the
 * model, data source, path and file before opening the file.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;
using JetBrains.Annotations;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    [BGSync.SyncDescriptor(Name = "Json")]
    public class BGSyncJson : BGSync
    {
        /// <summary>
        /// Casts the model's data source on each access, so a data source of another type throws
        /// and a null model throws before the cast; that is why the details method checks the model
        /// first.
        /// </summary>
        private BGDsJson DataSource => (BGDsJson) DataSourceModel.DataSource;

        public override Type TypeOfDataSource => typeof(BGDsJson);

        protected override void DataSourceDetails()
        {
            // These guards let the details panel draw nothing instead of throwing when no JSON
            // data source is set.
            if (DataSourceModel == null) return;

            var dataSource = DataSource;
            if (dataSource == null) return;

            EditorGUILayout.LabelField("File", dataSource.RealPath);

            EditorGUILayout.LabelField("File exists?", File.Exists(dataSource.RealPath) ? "Yes" : "No");
        }

        public override void RunExport([NotNull] BGLogger logger)
        {
            if (!DataSource.IsExportAllowed)
                throw new BGException("Data source for [$] job does not allow to run export!",
                    Model.Name);

            var context = new BGEditorJobStatusContext(BGEditorJobStatusContext.OperationTypeEnum.Export,
                BGEditorJobStatusContext.PlatformTypeEnum.Json, Model.SyncName,
                Model.SettingsEntity);
            // Reported before the try block, so if this call fails the completion report below is
            // skipped.
            BGEditorJobStatusManager.OnStarted(context);


            // Stays null on success; on failure it takes the exception text, or a fixed text if
            // that is null, before the rethrow, so the finally block reports either outcome.
            string error = null;
            try
            {
                BGJson.Export(BGRepo.I, DataSource.RealPath, new BGJson.ExportRequest
                {
                    skipData = false,
                    removeSensitive = false,
                    format = DataSource.Format,
                    mode = DataSource.Mode,
                    metaFilter = DataSource
                });
                // Reached only when the export returned without throwing.
                BGEditorJobStatusManager.OnFinished(context);
            }
            catch (Exception e)
            {
                error = e.Message ?? "Unknown error";
                throw;
            }
            finally
            {
                BGEditorJobStatusManager.OnCompleted(new BGEditorJobCompletedContext(context, error));
            }
        }

        public override void RunImport([NotNull] BGLogger logger)
        {
            if (!DataSource.IsImportAllowed)
                throw new BGException("Data source for [$] job does not allow to run import!",
                    Model.Name);

            // Unlike export, import refuses to start when no file exists at the data source path.
            BGEditorUtility.Throw(!File.Exists(DataSourceModel.DataSource.RealPath)
                , "File, specified in datasource, does not exist");

            var context = new BGEditorJobStatusContext(BGEditorJobStatusContext.OperationTypeEnum.Import,
                BGEditorJobStatusContext.PlatformTypeEnum.Json, Model.SyncName,
                Model.SettingsEntity);
            BGEditorJobStatusManager.OnStarted(context);


            string error = null;
            try
            {
                BGJson.Import(BGRepo.I, DataSource.RealPath, new BGJson.ImportRequest
                {
                    logger = logger,
                    skipData = false,
                    removeSensitive = false,
                    format = DataSource.Format,
                    mode = DataSource.Mode,
                    metaFilter = DataSource
                });
                BGEditorJobStatusManager.OnFinished(context);
            }
            catch (Exception e)
            {
                error = e.Message ?? "Unknown error";
                throw;
            }
            finally
            {
                BGEditorJobStatusManager.OnCompleted(new BGEditorJobCompletedContext(context, error));
            }
        }

        public override void Open()
        {
            // The checks run in order and each relies on the one before: a model, then a data
            // source, then a non-empty path, then an existing file.
            BGEditorUtility.ExitIf(DataSourceModel == null, "Datasource model is null");
            var dataSource = DataSource;
            BGEditorUtility.ExitIf(dataSource == null, "Datasource is null");
            BGEditorUtility.ExitIf(string.IsNullOrEmpty(dataSource.RealPath)
                , "File path is not set!");
            BGEditorUtility.ExitIf(!File.Exists(dataSource.RealPath)
                , "File " + dataSource.RealPath + " does not exist!");


            Application.OpenURL(dataSource.RealPath);
        }
    }
}
