#if UNITY_EDITOR
using System;
using System.Net;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Application = UnityEngine.Application;

namespace BansheeGz.BGDatabase.Editor
{
	[BGSync.SyncDescriptor(Name = "GoogleSheets")]
	public class BGSyncGoogleSheets : BGSync
	{
		private BGGoogleSheetServiceI cachedService;

		private BGDsGoogleSheets DataSource => (BGDsGoogleSheets) DataSourceModel.DataSource;
		
		public override Type TypeOfDataSource => typeof(BGDsGoogleSheets);

		protected override void DataSourceDetails()
		{
			if (DataSourceModel == null) return;
			var ds = DataSource;
			if (ds == null) return;
			BGEditorUtility.Horizontal(() =>
				{
					var spreadSheetIdEmpty = string.IsNullOrEmpty(ds.SpreadSheetId);
					EditorGUILayout.LabelField("SpreadsheetId",
						(spreadSheetIdEmpty ? "not set" : ds.SpreadSheetId) + $" ({ds.DataSourceType})" +
						(ds.DataSourceType == BGDsGoogleSheets.DataSourceTypeEnum.AnonymousExport ||
						 ds.DataSourceType == BGDsGoogleSheets.DataSourceTypeEnum.ApiKey
							? " (Readonly)"
							: ""), spreadSheetIdEmpty ? BGStyle.RedText : BGStyle.Editor_label);
					using (BGUsingEditor.DisableGUI(spreadSheetIdEmpty))
					{
						if (BGEditorUtility.Button(new GUIContent("Open", "Open spreadsheet in your browser"), 60))
						{
							Application.OpenURL("https://docs.google.com/spreadsheets/d/" + ds.SpreadSheetId + "/view");
						}
					}
				}
			);
		}

		protected override bool RequirePlugin(out string url, out bool pluginInstalled)
		{
			url = "https://www.plugin-vendor.example/BGDatabase/Downloads/EditorGoogleSheets";
			pluginInstalled = cachedService != null;
			if (!pluginInstalled)
			{
				cachedService = DataSource.Service;
				pluginInstalled = cachedService != null;
			}
			return true;
		}

		public override void RunExport(BGLogger logger)
		{
			if (!DataSource.IsExportAllowed) throw new BGException("Data source for [$] job does not allow to run export!", Model.Name);
			if (DataSource.DataSourceType == BGDsGoogleSheets.DataSourceTypeEnum.AnonymousExport)
				throw new Exception(
					"Your DataSource type is Anonymous (readonly). Can not write to GoogleSheets with such DataSource type");
			if (DataSource.NameMapConfigEnabled && DataSource.NameMapConfig != null &&
			    DataSource.NameMapConfig.GetError(BGRepo.I) != null)
				throw new BGException("Names mapping config (Export/import->Data sources->$) has an error: $",
					DataSourceModel.Name, DataSource.NameMapConfig.GetError(BGRepo.I));
			var service = DataSource.TryToCreateService(logger);
			var context = new BGEditorJobStatusContext(BGEditorJobStatusContext.OperationTypeEnum.Export,
				BGEditorJobStatusContext.PlatformTypeEnum.GoogleSheets, Model.SyncName, Model.SettingsEntity);
			BGEditorJobStatusManager.OnStarted(context);
			string completeError = null;
			try
			{
				switch (service)
				{
					case BGGoogleSheetServiceV4 googleSheetServiceV4:
						googleSheetServiceV4.Export(new BGGoogleSheetServiceV4ExportTask
						{
							logger = logger,
							repo = BGRepo.I,
							modelSettingsEntity = context.ActualSettings,
							transferRowsOrder = transferRowsOrder,
							nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null,
							idConfig = DataSource.IdConfigEnabled ? DataSource.IdConfig : null,
							relationsConfig = DataSource.RelationsConfigEnabled ? DataSource.RelationsConfig : null,
							printWarnings = printWarnings,
							ReadFormat = DataSource.ReadFormat,
							ReadFormatCountry = DataSource.ReadFormatCountry,
							WriteFormat = DataSource.WriteFormat,
							WriteFormatCountry = DataSource.WriteFormatCountry
						});
						break;
					case BGGoogleSheetServiceV3 googleSheetServiceV3:
						googleSheetServiceV3.Export(new BGGoogleSheetServiceV3ExportTask
						{
							logger = logger,
							repo = BGRepo.I,
							modelSettingsEntity = context.ActualSettings,
							transferRowsOrder = transferRowsOrder,
							nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null,
							idConfig = DataSource.IdConfigEnabled ? DataSource.IdConfig : null,
							relationsConfig = DataSource.RelationsConfigEnabled ? DataSource.RelationsConfig : null,
							printWarnings = printWarnings
						});
						break;
					case BGGoogleSheetServiceV2 googleSheetServiceV2:
						googleSheetServiceV2.Export(new BGGoogleSheetServiceV2ExportTask
						{
							logger = logger,
							repo = BGRepo.I,
							modelSettingsEntity = context.ActualSettings,
							transferRowsOrder = transferRowsOrder,
							nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null,
						});
						break;
					default:
						service.Export(logger, BGRepo.I, context.ActualSettings, new BGMergeSettingsMeta(),
							transferRowsOrder);
						break;
				}

				BGEditorJobStatusManager.OnFinished(context);
			}
			catch (Exception e)
			{
				completeError = e.Message ?? "Unknown error";
				throw;
			}
			finally
			{
				BGEditorJobStatusManager.OnCompleted(new BGEditorJobCompletedContext(context, completeError));
			}
		}

		public override void RunImport(BGLogger logger)
		{
			if (!DataSource.IsImportAllowed) throw new BGException("Data source for [$] job does not allow to run import!", Model.Name);
			if (DataSource.NameMapConfigEnabled && DataSource.NameMapConfig != null &&
			    DataSource.NameMapConfig.GetError(BGRepo.I) != null)
				throw new BGException("Names mapping config (Export/import->Data sources->$) has an error: $",
					DataSourceModel.Name, DataSource.NameMapConfig.GetError(BGRepo.I));
			var context = new BGEditorJobStatusContext(BGEditorJobStatusContext.OperationTypeEnum.Import,
				BGEditorJobStatusContext.PlatformTypeEnum.GoogleSheets, Model.SyncName, Model.SettingsEntity);
			BGEditorJobStatusManager.OnStarted(context);
			string completeError = null;
			try
			{
				if (DataSource.DataSourceType == BGDsGoogleSheets.DataSourceTypeEnum.AnonymousExport)
					ImportAnonymous(logger);
				else
				{
					var service = DataSource.TryToCreateService(logger);
					switch (service)
					{
						case BGGoogleSheetServiceV4 googleSheetServiceV4:
							googleSheetServiceV4.Import(new BGGoogleSheetServiceV4ImportTask
							{
								logger = logger,
								repo = BGRepo.I,
								modelSettingsEntity = context.ActualSettings,
								updateNewIds = updateNewIds,
								transferRowsOrder = transferRowsOrder,
								nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null,
								idConfig = DataSource.IdConfigEnabled ? DataSource.IdConfig : null,
								relationsConfig = DataSource.RelationsConfigEnabled ? DataSource.RelationsConfig : null,
								printWarnings = printWarnings,
								ReadFormat = DataSource.ReadFormat,
								FloatingFormatCountry = DataSource.ReadFormatCountry
							});
							break;
						case BGGoogleSheetServiceV3 googleSheetServiceV3:
							googleSheetServiceV3.Import(new BGGoogleSheetServiceV3ImportTask
							{
								logger = logger,
								repo = BGRepo.I,
								modelSettingsEntity = context.ActualSettings,
								updateNewIds = updateNewIds,
								transferRowsOrder = transferRowsOrder,
								nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null,
								idConfig = DataSource.IdConfigEnabled ? DataSource.IdConfig : null,
								relationsConfig = DataSource.RelationsConfigEnabled ? DataSource.RelationsConfig : null,
								printWarnings = printWarnings
							});
							break;
						case BGGoogleSheetServiceV2 googleSheetServiceV2:
							googleSheetServiceV2.Import(new BGGoogleSheetServiceV2ImportTask
							{
								logger = logger,
								repo = BGRepo.I,
								modelSettingsEntity = context.ActualSettings,
								updateNewIds = updateNewIds,
								transferRowsOrder = transferRowsOrder,
								nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null
							});
							break;
						default:
							service.Import(logger, BGRepo.I, context.ActualSettings, new BGMergeSettingsMeta(),
								updateNewIds,
								transferRowsOrder);
							break;
					}
				}

				BGEditorJobStatusManager.OnFinished(context);
			}
			catch (Exception e)
			{
				completeError = e.Message ?? "Unknown error";
				throw;
			}
			finally
			{
				BGEditorJobStatusManager.OnCompleted(new BGEditorJobCompletedContext(context, completeError));
			}
		}

		public override void Open()
		{
			BGEditorUtility.ExitIf(DataSourceModel == null, "Datasource model is null");
			var dataSource = DataSource;
			BGEditorUtility.ExitIf(dataSource == null, "Datasource is null");
			BGEditorUtility.ExitIf(string.IsNullOrEmpty(dataSource.SpreadSheetId), "Spreadsheet is not set!");
			Application.OpenURL("https://docs.google.com/spreadsheets/d/" + dataSource.SpreadSheetId + "/view");
		}

		private void ImportAnonymous(BGLogger logger)
		{
			if (updateNewIds)
				throw new Exception(
					"Your DataSource type is Anonymous (readonly). You toggled on 'update new Ids on import' parameter on, which means you need write access. Either turn off this toggle or choose another DataSource type.");
			var excelService = BGDsExcel.Service;
			if (excelService == null)
				throw new Exception(
					"Anonymous data source requires Excel plugin to be installed. Install Excel plugin (Plugins->Excel integration for Editor)");
			byte[] content = null;
			logger.Section("Downloading xlsx file", () =>
				{
					var uriString = BGLiveUpdateDataSourceExcelExport.GetUrl(
						DataSource.SpreadSheetId);
					logger.AppendLine("URL=" + uriString);
					var webClient = new WebClient();
					content = webClient.DownloadData(uriString);
				}
			);

			if (content == null || content.LongLength == 0)
				throw new BGException("downloaded data is empty!");
			switch (excelService)
			{
				case BGExcelServiceV2 excelServiceV2:
					excelServiceV2.Import(new BGExcelServiceV2ImportTask
					{
						logger = logger,
						content = content,
						repo = BGRepo.I,
						modelSettingsEntity = Model.SettingsEntity,
						updateNewIds = updateNewIds,
						transferRowsOrder = transferRowsOrder,
						useXml = true,
						nameMapConfig = DataSource.NameMapConfigEnabled ? DataSource.NameMapConfig : null
					});
					break;
				default:
					if (DataSource.NameMapConfigEnabled)
						throw new Exception(
							"Name mapping config usage requires Excel plugin with name mapping support. Upgrade Excel plugin (Plugins->Excel integration for Editor) to the latest version");
					excelService.Import(logger, content, BGRepo.I, Model.SettingsEntity, Model.SettingsMeta,
						updateNewIds,
						transferRowsOrder, true);
					break;
			}
		}
	}
}
#endif
