/*
 * Moves images between image fields' asset files and an .xlsx workbook as pictures placed on
 * cells. Export and Import both go through ForEachField, which selects the sprite and texture
 * fields that are in transfer mode, are not disabled for that direction, and whose table has a
 * sheet and whose field has a column in the header. Paths are project-relative, such as
 * "Assets/...", and are joined to the project folder for disk access. Addresses are resolved, and
 * written files reimported, through the Unity editor's asset database.
 */
using System;
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// The assets config's "transfer" mode for .xlsx files: export puts the image file of each image field's cell into the
    /// sheet as a picture on that cell (the cell keeps the asset's address); import writes each picture over the file of the
    /// asset its cell names (a new asset in the new assets folder for an empty cell), reacting to empty or invalid references as set
    /// </summary>
    public static class BGExcelImages
    {
        /// <summary>
        /// This is the parent of the Assets folder, so joining it with an "Assets/..." path gives
        /// the file's full path.
        /// </summary>
        private static string ProjectFolder => Path.GetDirectoryName(Application.dataPath);

        public static void Export(IWorkbook workbook, BGSyncBook book, BGRepo repo, BGSyncAssetsConfig config, BGSyncNameMapConfig nameMapConfig, BGLogger logger) =>
            ForEachField(workbook, book, repo, config, nameMapConfig, true, (sheet, column, field, p) =>
            {
                var target = workbook.GetSheet(sheet.Name);
                var drawing = target.CreateDrawingPatriarch();
                // Row 0 holds the header, so data rows start at 1.
                for (var row = 1; row < sheet.Rows.Count; row++)
                {
                    var file = AssetFile(field, sheet.Get(row, column));
                    if (file == null) continue;
                    // The file extension is parsed as an NPOI PictureType name, ignoring case. For
                    // example, ".jpg" becomes "jpeg" and then PictureType.JPEG, and ".png" becomes
                    // PNG. Any other extension is skipped with a warning.
                    if (!Enum.TryParse(Path.GetExtension(file).TrimStart('.').Replace("jpg", "jpeg"), true, out PictureType type))
                    {
                        logger?.AppendWarning("Image $ is not put to sheet [$]: its type is not supported", file, sheet.Name);
                        continue;
                    }

                    // The anchor spans exactly one cell, from (column, row) to (column+1, row+1).
                    var anchor = workbook.GetCreationHelper().CreateClientAnchor();
                    anchor.Col1 = column;
                    anchor.Row1 = row;
                    anchor.Col2 = column + 1;
                    anchor.Row2 = row + 1;
                    var picture = drawing.CreatePicture(anchor, workbook.AddPicture(File.ReadAllBytes(Path.Combine(ProjectFolder, file)), type));
                    // This resizes the picture to its image's own size instead of leaving it
                    // stretched to the cell box.
                    if (p.keepARatio) picture.Resize();
                    logger?.AppendLine("Image $ is put to sheet [$], row $", file, sheet.Name, row + 1);
                }
            });

        public static void Import(IWorkbook workbook, BGSyncBook book, BGRepo repo, BGSyncAssetsConfig config, BGSyncNameMapConfig nameMapConfig, BGLogger logger) =>
            ForEachField(workbook, book, repo, config, nameMapConfig, false, (sheet, column, field, p) =>
            {
                // The cast holds because ForEachField has already returned for workbooks that are
                // not XSSF. A sheet with no drawing has no pictures to import.
                if (!(((XSSFSheet) workbook.GetSheet(sheet.Name)).GetDrawingPatriarch() is XSSFDrawing drawing)) return;
                foreach (var shape in drawing.GetShapes())
                {
                    // A picture belongs to this field when its anchor's top-left column matches.
                    // Its top-left row gives the row.
                    if (!(shape is XSSFPicture picture) || picture.ClientAnchor.Col1 != column) continue;
                    var row = picture.ClientAnchor.Row1;
                    var reference = sheet.Get(row, column);
                    var extension = "." + picture.PictureData.SuggestFileExtension();
                    // If the cell is empty and a new assets folder is set, the picture becomes a
                    // new asset.
                    if (string.IsNullOrEmpty(reference) && !string.IsNullOrEmpty(p.newAssetsFolder))
                    {
                        // For example, folder "Assets/Resources/Img/", sheet "Items", field
                        // "icon", row 3 and a png picture give
                        // "Assets/Resources/Img/Items_icon_3.png".
                        var path = p.newAssetsFolder.TrimEnd('/') + "/" + sheet.Name + "_" + field.Name + "_" + row + extension;
                        Write(path, picture.PictureData.Data, logger);
                        var resources = path.IndexOf("/Resources/", StringComparison.Ordinal);
                        // Under a Resources folder, the cell gets the part after "/Resources/" (11
                        // characters) without the extension, such as "Img/Items_icon_3". Otherwise
                        // it gets the full project path.
                        sheet.Set(row, column, resources < 0 ? path : path.Substring(resources + 11, path.Length - resources - 11 - extension.Length));
                        continue;
                    }

                    var file = AssetFile(field, reference);
                    // Errors are checked in order: an empty reference first, then an asset that is
                    // not found, then an asset whose extension (jpg counted as jpeg) differs from
                    // the picture's.
                    var error = string.IsNullOrEmpty(reference) ? "empty reference" : file == null ? "asset is not found" : !SameType(file, extension) ? "asset is not " + extension : null;
                    if (error == null) Write(file, picture.PictureData.Data, logger);
                    else React(string.IsNullOrEmpty(reference) ? p.onEmptyRef : p.onInvalidRef, BGUtil.Format("Sheet [$], row $, [$]: $", sheet.Name, row + 1, reference, error), sheet, row, column, logger);
                }
            });

        private static void ForEachField(IWorkbook workbook, BGSyncBook book, BGRepo repo, BGSyncAssetsConfig config, BGSyncNameMapConfig nameMapConfig, bool export,
            Action<BGSyncBook.Sheet, int, BGField, BGSyncAssetsConfig.BGSyncAssetsConfigParameters> action)
        {
            // A null config, or a binary .xls workbook, means nothing is transferred.
            if (config == null || !(workbook is XSSFWorkbook)) return;
            repo.ForEachMeta(meta =>
            {
                var sheet = book.Get(nameMapConfig == null ? meta.Name : nameMapConfig.GetSheetName(meta));
                if (sheet == null || workbook.GetSheet(sheet.Name) == null) return;
                meta.ForEachField(field =>
                {
                    var p = config.GetParameters(field.Id);
                    // Only transfer-mode fields that are not disabled for this direction are
                    // handled.
                    if (p.mode != BGSyncAssetsConfig.BGSyncAssetsModeEnum.transfer || (export ? p.disableExport : p.disableImport)) return;
                    // A field whose header is not found in the sheet is skipped.
                    var column = sheet.Header.IndexOf(nameMapConfig == null ? field.Name : nameMapConfig.GetHeader(field));
                    if (column >= 0) action(sheet, column, field, p);
                }, field => field is BGFieldUnitySprite || field is BGFieldUnityTexture || field is BGFieldUnityTexture2d);
            });
        }

        /// <summary>the project path of the file of the asset the field's loader finds at the address (null if none)</summary>
        private static string AssetFile(BGField field, string address)
        {
            if (string.IsNullOrEmpty(address)) return null;
            // The field's asset loader loads the object at the address, and the asset database
            // gives that object's project path.
            var path = UnityEditor.AssetDatabase.GetAssetPath(((BGAssetLoaderA.WithLoaderI) field).AssetLoader.Load<Object>(address));
            return string.IsNullOrEmpty(path) ? null : path;
        }

        private static bool SameType(string file, string extension) =>
            string.Equals(Path.GetExtension(file).Replace("jpg", "jpeg"), extension, StringComparison.OrdinalIgnoreCase);

        private static void Write(string path, byte[] data, BGLogger logger)
        {
            var file = Path.Combine(ProjectFolder, path);
            // Missing folders on the path are created first, so a new assets folder need not exist
            // yet.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, data);
            // Reimporting lets the editor pick up the bytes that were just written.
            UnityEditor.AssetDatabase.ImportAsset(path);
            logger?.AppendLine("Image is written to $", path);
        }

        private static void React(BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum reaction, string message, BGSyncBook.Sheet sheet, int row, int column, BGLogger logger)
        {
            // SetNull clears the cell, Warning only logs, and Error throws, which stops the
            // import. Any other value does nothing.
            switch (reaction)
            {
                case BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum.SetNull:
                    sheet.Set(row, column, "");
                    break;
                case BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum.Warning:
                    logger?.AppendWarning(message);
                    break;
                case BGSyncAssetsConfig.BGSyncAssetsInvalidReferenceEnum.Error:
                    throw new BGException(message);
            }
        }
    }
}
