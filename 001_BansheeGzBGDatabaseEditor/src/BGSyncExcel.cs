/*
 * Excel sync job for a BGDsExcel datasource. RunExport and RunImport check the datasource's
 * permissions, its file and its names-mapping config, then read the file bytes. They pass the
 * bytes to the installed Excel plugin, trying its V3 task API, then V2, then the plain interface
 * method, and any bytes the plugin returns overwrite the same file. Each run reports to
 * BGEditorJobStatusManager: OnStarted before the work, OnFinished after a successful write, and
 * OnCompleted in every case with the error message or null. The editor UI parts show the file path
 * and open it with Application.OpenURL.
 */
using System;
using System.IO;
using BansheeGz.BGDatabase.Editor;

namespace BansheeGz.BGDatabase.Editor
{
    [BGSync.SyncDescriptor(Name = "Excel")]
    public class BGSyncExcel : BGSync
    {
        /// <summary>
        /// Filled only by RequirePlugin; once a service is found it is not looked up again there.
        /// The Service property does not use it.
        /// </summary>
        private BGExcelServiceI cachedService;

        /// <summary>
        /// The cast throws InvalidCastException if the model's datasource is not a BGDsExcel.
        /// </summary>
        private BGDsExcel DataSource => (BGDsExcel) DataSourceModel.DataSource;

        public override Type TypeOfDataSource => typeof(BGDsExcel);

        /// <summary>
        /// Fetched afresh on every access; throws a BGException with install instructions when the
        /// plugin is absent.
        /// </summary>
        private BGExcelServiceI Service
        {
            get
            {
                var service = BGDsExcel.Service;
                if (service == null) throw new BGException("Excel integration plugin is not installed. Please, install the plugin first (Plugins->Excel integration for Editor)");

                return service;
            }
        }

        /// <summary>
        /// Always reports that a plugin is required. pluginInstalled is true if a service was
        /// cached earlier or the new lookup finds one, so a missing plugin is looked up again on
        /// every call.
        /// </summary>
        protected override bool RequirePlugin(out string url, out bool pluginInstalled)
        {
            url = "https://downloads.example/BGDatabase/Downloads/EditorExcel";
            pluginInstalled = cachedService != null;
            if (!pluginInstalled)
            {
                cachedService = BGDsExcel.Service;
                pluginInstalled = cachedService != null;
            }

            return true;
        }

        protected override void DataSourceDetails()
        {
            // Nothing is drawn without a model or datasource. Otherwise the path is shown,
            // followed by an Open button when the file exists or a notice when it does not.
            if (DataSourceModel == null) return;

            var ds = DataSource;
            if (ds == null) return;

            BGEditorUtility.Horizontal(() =>
            {
                //file
                BGEditorUtility.Label("File: ");
                BGEditorUtility.Label(ds.RealPath);

                //buttons
                UnityEngine.GUILayout.FlexibleSpace();
                var exists = File.Exists(ds.RealPath);
                if (exists)
                    if (BGEditorUtility.Button("Open", 80))
                        UnityEngine.Application.OpenURL(ds.RealPath);

                if (!exists)
                    BGEditorUtility.Label("File does not exist.");
            });
        }

        /// <summary>
        /// Checks the model, the datasource, a non-empty path and an existing file, in that order,
        /// before passing the path to Application.OpenURL.
        /// </summary>
        public override void Open()
        {
            BGEditorUtility.ExitIf(DataSourceModel == null, "Datasource model is null");

            //File
            var dataSource = DataSource;
            BGEditorUtility.ExitIf(dataSource == null, "Datasource is null");
            BGEditorUtility.ExitIf(string.IsNullOrEmpty(dataSource.RealPath), "File path is not set!");
            BGEditorUtility.ExitIf(!File.Exists(dataSource.RealPath), "File " + dataSource.RealPath + " does not exist!");

            //open
            UnityEngine.Application.OpenURL(dataSource.RealPath);
        }

        public override void RunExport(BGLogger logger)
        {
            // Refuses to run when the datasource forbids export, or when an enabled names-mapping
            // config reports an error for BGRepo.I.
            if (!DataSource.IsExportAllowed) throw new BGException("Data source for [$] job does not allow to run export!", Model.Name);
            if (DataSource.NameMapConfigEnabled && DataSource.NameMapConfig != null && DataSource.NameMapConfig.GetError(BGRepo.I) != null) throw new BGException("Names mapping config (Export/import->Data sources->$) has an error: $", DataSourceModel.Name, DataSource.NameMapConfig.GetError(BGRepo.I));


            //data
            var useXml = BGDsExcel.UseXml(DataSource.RealPath);
            // Unlike import, export does not need the file to exist: content is null when it is
            // missing.
            var content = File.Exists(DataSource.RealPath) ? BGSyncUtil.ReadFile(logger, DataSource.RealPath) : null;


            //context
            byte[] result;

            //run
            var service = Service;
            // The status context is built from the job's settings entity. Its ActualSettings, not
            // Model.SettingsEntity directly, are what the service receives.
            var context = new BGEditorJobStatusContext(BGEditorJobStatusContext.OperationTypeEnum.Export, BGEditorJobStatusContext.PlatformTypeEnum.Excel, Model.SyncName, Model.SettingsEntity);
            BGEditorJobStatusManager.OnStarted(context);
            string error = null;
            try
            {
                // V3 receives every optional config (ids, relations, assets) plus printWarnings,
                // V2 receives only the names mapping, and any other service gets the positional
                // Export with an empty BGMergeSettingsMeta. Each config is passed only when its
                // Enabled flag is set; otherwise it is null.
                if (service is BGExcelServiceV3 serviceV3)
                    result = serviceV3.Export(new BGExcelServiceV3ExportTask
                    {
                        logger = logger,
                        content = content,
                        repo = BGRepo.I,
                        modelSettingsEntity = context.ActualSettings,
                        transferRowsOrder = transferRowsOrder,
                        useXml = useXml,
                        nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null,
                        idConfig = DataSource.IdConfigEnabled ? DataSource.IdConfig : null,
                        relationsConfig = DataSource.RelationsConfigEnabled ? DataSource.RelationsConfig : null,
                        printWarnings = printWarnings,
                        assetsConfig = DataSource.AssetsConfigEnabled?DataSource.AssetsConfig:null
                    });
                else if (service is BGExcelServiceV2 serviceV2)
                    result = serviceV2.Export(new BGExcelServiceV2ExportTask
                    {
                        logger = logger,
                        content = content,
                        repo = BGRepo.I,
                        modelSettingsEntity = context.ActualSettings,
                        transferRowsOrder = transferRowsOrder,
                        useXml = useXml,
                        nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null
                    });
                else
                    result = service.Export(logger, content, BGRepo.I, context.ActualSettings, new BGMergeSettingsMeta(), transferRowsOrder, useXml);

                // Writing happens inside the try, so a failed write is reported as a failed job
                // and OnFinished is skipped.
                Write(logger, result);

                BGEditorJobStatusManager.OnFinished(context);
            }
            catch (Exception e)
            {
                // The message is kept for OnCompleted, and the exception is rethrown with its
                // original stack trace.
                error = e.Message ?? "Unknown error";
                throw;
            }
            finally
            {
                // Runs on success and failure alike; error stays null when nothing was thrown.
                BGEditorJobStatusManager.OnCompleted(new BGEditorJobCompletedContext(context, error));
            }
        }


        public override void RunImport(BGLogger logger)
        {
            // Import needs the file to exist. With updateNewIds on, the job needs write access, so
            // a locked file is rejected before any work starts.
            if (!DataSource.IsImportAllowed) throw new BGException("Data source for [$] job does not allow to run import!", Model.Name);
            BGEditorUtility.Throw(!File.Exists(DataSource.RealPath), "File, specified in datasource, does not exist");
            BGEditorUtility.Throw(updateNewIds && IsFileLocked(new FileInfo(DataSource.RealPath)), "File is locked : " + DataSource.RealPath + ". When running import with updateNewIds=true, write access is required.");
            if (DataSource.NameMapConfigEnabled && DataSource.NameMapConfig != null && DataSource.NameMapConfig.GetError(BGRepo.I) != null) throw new BGException("Names mapping config (Export/import->Data sources->$) has an error: $", DataSourceModel.Name, DataSource.NameMapConfig.GetError(BGRepo.I));


            //data
            var useXml = BGDsExcel.UseXml(DataSource.RealPath);
            var content = BGSyncUtil.ReadFile(logger, DataSource.RealPath);

            //context
            byte[] result;

            //run
            var service = Service;
            var context = new BGEditorJobStatusContext(BGEditorJobStatusContext.OperationTypeEnum.Import, BGEditorJobStatusContext.PlatformTypeEnum.Excel, Model.SyncName, Model.SettingsEntity);
            BGEditorJobStatusManager.OnStarted(context);
            string error = null;
            try
            {
                // Same dispatch as export, with updateNewIds added to each task and to the
                // positional call.
                if (service is BGExcelServiceV3 serviceV3)
                    result = serviceV3.Import(new BGExcelServiceV3ImportTask
                    {
                        logger = logger,
                        content = content,
                        repo = BGRepo.I,
                        modelSettingsEntity = context.ActualSettings,
                        updateNewIds = updateNewIds,
                        transferRowsOrder = transferRowsOrder,
                        useXml = useXml,
                        nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null,
                        idConfig = DataSource.IdConfigEnabled ? DataSource.IdConfig : null,
                        relationsConfig = DataSource.RelationsConfigEnabled ? DataSource.RelationsConfig : null,
                        printWarnings = printWarnings,
                        assetsConfig = DataSource.AssetsConfigEnabled?DataSource.AssetsConfig:null
                    });
                else if (service is BGExcelServiceV2 serviceV2)
                    result = serviceV2.Import(new BGExcelServiceV2ImportTask
                    {
                        logger = logger,
                        content = content,
                        repo = BGRepo.I,
                        modelSettingsEntity = context.ActualSettings,
                        updateNewIds = updateNewIds,
                        transferRowsOrder = transferRowsOrder,
                        useXml = useXml,
                        nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null
                    });
                else
                    result = service.Import(logger, content, BGRepo.I, context.ActualSettings, new BGMergeSettingsMeta(), updateNewIds, transferRowsOrder, useXml);

                // Any non-empty bytes the service returns replace the source file.
                Write(logger, result);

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

        #region private

        private void Write(BGLogger logger, byte[] result)
        {
            // Null or empty results leave the file untouched and log nothing.
            if (result == null || result.Length == 0) return;

            File.WriteAllBytes(DataSource.RealPath, result);
            logger.AppendLine("Written to $", DataSource.RealPath);
        }


        /// <summary>
        /// Tests for a lock by opening the file for reading with FileShare.None, which fails if
        /// another handle already has it open. Any IOException, including a missing file, counts as
        /// locked; other exceptions, such as access denied, propagate. The stream is closed in
        /// finally if it was opened.
        /// </summary>
        protected virtual bool IsFileLocked(FileInfo file)
        {
            FileStream stream = null;

            try
            {
                stream = file.Open(FileMode.Open, FileAccess.Read, FileShare.None);
            }
            catch (IOException)
            {
                //the file is unavailable because it is:
                //still being written to
                //or being processed by another thread
                //or does not exist (has already been processed)
                return true;
            }
            finally
            {
                if (stream != null)
                    stream.Close();
            }

            //file is not locked
            return false;
        }

        #endregion
    }
}
