using System;
using System.Globalization;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Excel service, first version: positional arguments, no configs. Returns the new file content (null: nothing to write).
    /// </summary>
    public interface BGExcelServiceI
    {
        byte[] Export(BGLogger logger, byte[] content, BGRepo repo, BGMergeSettingsEntity settingsEntity, BGMergeSettingsMeta settingsMeta, bool transferRowsOrder, bool useXml);

        byte[] Import(BGLogger logger, byte[] content, BGRepo repo, BGMergeSettingsEntity settingsEntity, BGMergeSettingsMeta settingsMeta, bool updateNewIds, bool transferRowsOrder, bool useXml);
    }

    /// <summary>
    /// Excel service with tasks and the names mapping config
    /// </summary>
    public interface BGExcelServiceV2 : BGExcelServiceI
    {
        byte[] Export(BGExcelServiceV2ExportTask task);
        byte[] Import(BGExcelServiceV2ImportTask task);
    }

    /// <summary>
    /// Excel service with rows mapping, references mapping and assets configs
    /// </summary>
    public interface BGExcelServiceV3 : BGExcelServiceV2
    {
        byte[] Export(BGExcelServiceV3ExportTask task);
        byte[] Import(BGExcelServiceV3ImportTask task);
    }

    /// <summary>
    /// Reads the structure (sheets and columns) of an Excel file for the import structure wizard
    /// </summary>
    public interface BGExcelDataStructureProvider
    {
        BGSyncDataStructure Extract(BGExcelDataStructureProviderContext context);
    }

    public class BGExcelDataStructureProviderContext
    {
        public BGLogger logger;
        public byte[] content;
        public bool useXml;
    }

    public class BGExcelServiceV2ExportTask
    {
        public BGLogger logger;

        /// <summary>
        /// Current file content (null: a new file)
        /// </summary>
        public byte[] content;

        public BGRepo repo;
        public BGMergeSettingsEntity modelSettingsEntity;
        public bool transferRowsOrder;
        public bool useXml;
        public BGSyncNameMapConfig nameMapConfig;
    }

    public class BGExcelServiceV3ExportTask : BGExcelServiceV2ExportTask
    {
        public BGSyncIdConfig idConfig;
        public BGSyncRelationsConfig relationsConfig;
        public bool printWarnings;
        public BGSyncAssetsConfig assetsConfig;
    }

    public class BGExcelServiceV2ImportTask
    {
        public BGLogger logger;
        public byte[] content;
        public BGRepo repo;
        public BGMergeSettingsEntity modelSettingsEntity;

        /// <summary>
        /// Write ids of new rows (rows with empty "_id" cell) back into the file
        /// </summary>
        public bool updateNewIds;

        public bool transferRowsOrder;
        public bool useXml;
        public BGSyncNameMapConfig nameMapConfig;
    }

    public class BGExcelServiceV3ImportTask : BGExcelServiceV2ImportTask
    {
        public BGSyncIdConfig idConfig;
        public BGSyncRelationsConfig relationsConfig;
        public bool printWarnings;
        public BGSyncAssetsConfig assetsConfig;
    }

    /// <summary>
    /// Excel files through NPOI: .xlsx (useXml) or .xls. All cells are read as text; numbers are written as numbers.
    /// </summary>
    public class BGExcelService : BGExcelServiceV3, BGExcelDataStructureProvider
    {
        //================================================================================================
        //                                              Tasks
        //================================================================================================
        public byte[] Export(BGLogger logger, byte[] content, BGRepo repo, BGMergeSettingsEntity settingsEntity, BGMergeSettingsMeta settingsMeta, bool transferRowsOrder, bool useXml) =>
            Export(new BGExcelServiceV3ExportTask
            {
                logger = logger, content = content, repo = repo, modelSettingsEntity = settingsEntity, transferRowsOrder = transferRowsOrder, useXml = useXml
            });

        public byte[] Import(BGLogger logger, byte[] content, BGRepo repo, BGMergeSettingsEntity settingsEntity, BGMergeSettingsMeta settingsMeta, bool updateNewIds, bool transferRowsOrder, bool useXml) =>
            Import(new BGExcelServiceV3ImportTask
            {
                logger = logger, content = content, repo = repo, modelSettingsEntity = settingsEntity, updateNewIds = updateNewIds, transferRowsOrder = transferRowsOrder, useXml = useXml
            });

        public byte[] Export(BGExcelServiceV2ExportTask task)
        {
            var v3 = task as BGExcelServiceV3ExportTask;
            var workbook = Open(task.content, task.useXml);
            var book = Read(workbook);
            BGSyncEngine.ForTask(task.repo, task.logger, task.modelSettingsEntity, task.nameMapConfig, v3?.idConfig, v3?.relationsConfig, v3?.printWarnings ?? false,
                task.transferRowsOrder).Export(book);
            Write(book, workbook);
            BGExcelImages.Export(workbook, book, task.repo, v3?.assetsConfig, task.nameMapConfig, task.logger);
            return ToBytes(workbook);
        }

        public byte[] Export(BGExcelServiceV3ExportTask task) => Export((BGExcelServiceV2ExportTask) task);

        public byte[] Import(BGExcelServiceV2ImportTask task)
        {
            if (task.content == null) throw new BGException("File content is null");
            var v3 = task as BGExcelServiceV3ImportTask;
            var workbook = Open(task.content, task.useXml);
            var book = Read(workbook);
            BGExcelImages.Import(workbook, book, task.repo, v3?.assetsConfig, task.nameMapConfig, task.logger);
            BGSyncEngine.ForTask(task.repo, task.logger, task.modelSettingsEntity, task.nameMapConfig, v3?.idConfig, v3?.relationsConfig, v3?.printWarnings ?? false,
                task.transferRowsOrder, task.updateNewIds).Import(book);
            if (!book.Changed) return null;
            task.logger?.AppendLine("New rows ids are written to the file");
            Write(book, workbook);
            return ToBytes(workbook);
        }

        public byte[] Import(BGExcelServiceV3ImportTask task) => Import((BGExcelServiceV2ImportTask) task);

        public BGSyncDataStructure Extract(BGExcelDataStructureProviderContext context)
        {
            if (context.content == null) throw new BGException("File content is null");
            var book = Read(Open(context.content, context.useXml));
            return BGSyncDataStructure.FromBook(book, context.logger);
        }

        //================================================================================================
        //                                              Workbook
        //================================================================================================
        public static IWorkbook Open(byte[] content, bool useXml)
        {
            if (content == null || content.Length == 0) return useXml ? (IWorkbook) new XSSFWorkbook() : new HSSFWorkbook();
            using (var stream = new MemoryStream(content))
                return useXml ? (IWorkbook) new XSSFWorkbook(stream) : new HSSFWorkbook(stream);
        }

        public static byte[] ToBytes(IWorkbook workbook)
        {
            using (var stream = new MemoryStream())
            {
                workbook.Write(stream, true);
                return stream.ToArray();
            }
        }

        /// <summary>
        /// All sheets' cells as text
        /// </summary>
        public static BGSyncBook Read(IWorkbook workbook)
        {
            var book = new BGSyncBook();
            for (var i = 0; i < workbook.NumberOfSheets; i++)
            {
                var source = workbook.GetSheetAt(i);
                var sheet = book.Add(source.SheetName);
                for (var rowIndex = 0; rowIndex <= source.LastRowNum; rowIndex++)
                {
                    var row = source.GetRow(rowIndex);
                    var cells = new System.Collections.Generic.List<string>();
                    sheet.Rows.Add(cells);
                    if (row == null || row.LastCellNum <= 0) continue;
                    for (var column = 0; column < row.LastCellNum; column++) cells.Add(ToString(row.GetCell(column)));
                }
            }

            return book;
        }

        /// <summary>
        /// Rewrites the changed sheets (added if missing); the other sheets stay as they are
        /// </summary>
        public static void Write(BGSyncBook book, IWorkbook workbook)
        {
            foreach (var sheet in book.Sheets)
            {
                if (!sheet.Changed) continue;
                var target = workbook.GetSheet(sheet.Name) ?? workbook.CreateSheet(sheet.Name);
                for (var rowIndex = target.LastRowNum; rowIndex >= 0; rowIndex--)
                {
                    var row = target.GetRow(rowIndex);
                    if (row != null) target.RemoveRow(row);
                }

                for (var rowIndex = 0; rowIndex < sheet.Rows.Count; rowIndex++)
                {
                    var cells = sheet.Rows[rowIndex];
                    var row = target.CreateRow(rowIndex);
                    for (var column = 0; column < cells.Count; column++)
                    {
                        var value = cells[column];
                        if (string.IsNullOrEmpty(value)) continue;
                        var cell = row.CreateCell(column);
                        if (rowIndex > 0 && IsNumber(value, out var number)) cell.SetCellValue(number);
                        else cell.SetCellValue(value);
                    }
                }
            }
        }

        private static bool IsNumber(string value, out double number) =>
            double.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out number)
            && !double.IsInfinity(number) && !double.IsNaN(number)
            && string.Equals(number.ToString("R", CultureInfo.InvariantCulture), value, StringComparison.Ordinal);

        public static string ToString(ICell cell)
        {
            if (cell == null) return "";
            var type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.String:
                    return cell.StringCellValue ?? "";
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell)) return cell.DateCellValue?.ToString("o", CultureInfo.InvariantCulture) ?? "";
                    return cell.NumericCellValue.ToString("R", CultureInfo.InvariantCulture);
                case CellType.Boolean:
                    return cell.BooleanCellValue ? "true" : "false";
                default:
                    return "";
            }
        }
    }
}
