/*
 * Tests export and import through the Excel and Google Sheets services. Each test builds the same
 * two-table repository with NewRepo and exports it. The result is edited outside the repository,
 * with NPOI for .xlsx bytes or by rewriting the server's JSON file, and then imported back. Checks
 * cover the entity values, ids and counts that come out. Other tests cover name mapping, relations
 * by name, merge settings that limit fields, row matching by field or position, and round-tripping
 * data source settings through their string form. The Google Sheets test runs against a
 * StandInServer and steers the data source to it through an environment variable, which it clears
 * afterwards.
 */
using System;
using System.IO;
using BansheeGz.BGDatabase;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Export/import (runtime/src/Sync): two tables (one related to the other) to an .xlsx file and back, configs, and the Google Sheets
    /// service against its stand-in (stubs/GoogleSheets).
    /// </summary>
    [Collection(HostRunner.ProcessState)]
    public class SyncTests
    {
        /// <summary>
        /// Tables: "type" (a, b) and "item" (sword: price 10, type a; shield: price 20, type b)
        /// </summary>
        /// <summary>two tables: type (a, b) and item (sword 10 a, shield 20 b) with a price and a relation to type</summary>
        internal static (BGRepo repo, BGMetaEntity items, BGMetaEntity types) NewRepo()
        {
            var repo = new BGRepo();
            var types = new BGMetaRow(repo, "type");
            var items = new BGMetaRow(repo, "item");
            // Price is created before the relation, so an item sheet's columns are _id, name,
            // price, type, and price sits at column index 2, where later tests read it.
            new BGFieldInt(items, "price");
            new BGFieldRelationSingle(items, "type", types);
            var a = types.NewEntity();
            a.Name = "a";
            var b = types.NewEntity();
            b.Name = "b";
            foreach (var (name, price, type) in new[] {("sword", 10, a), ("shield", 20, b)})
            {
                var item = items.NewEntity();
                item.Name = name;
                item.Set("price", price);
                // The relation field is set to the type entity itself; export decides whether the
                // cell holds its id or its name.
                item.Set("type", type);
            }

            return (repo, items, types);
        }

        private static BGExcelServiceV3 Service => (BGExcelServiceV3) BGDsExcel.Service;

        /// <summary>
        /// Sets a cell (found by the sheet's header and the row's name) in the file with NPOI
        /// </summary>
        private static void SetCell(string path, string sheetName, string rowName, string column, object value)
        {
            IWorkbook workbook;
            // The whole workbook is read into memory and the file stream closed before the same
            // path is rewritten below.
            using (var stream = File.OpenRead(path)) workbook = new XSSFWorkbook(stream);
            var sheet = workbook.GetSheet(sheetName);
            Assert.NotNull(sheet);
            var header = sheet.GetRow(0);
            // Linear scan of the header row; empty header cells are skipped through ?. and a
            // missing name throws.
            int Column(string name)
            {
                for (var i = 0; i < header.LastCellNum; i++)
                    if (header.GetCell(i)?.StringCellValue == name)
                        return i;
                throw new Exception("no column " + name);
            }

            var nameColumn = Column("name");
            var valueColumn = Column(column);
            // Starts at row 1 to skip the header and edits only the first row whose name cell
            // matches.
            for (var r = 1; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                if (row?.GetCell(nameColumn)?.StringCellValue != rowName) continue;
                var cell = row.GetCell(valueColumn) ?? row.CreateCell(valueColumn);
                // A double is written as a numeric cell; any other value is cast to string, so
                // callers pass either a double or a string.
                if (value is double number) cell.SetCellValue(number);
                else cell.SetCellValue((string) value);
                // The file is rewritten only when a matching row was found.
                using (var stream = File.Create(path)) workbook.Write(stream);
                return;
            }

            throw new Exception("no row " + rowName);
        }

        private static string TempFile(string extension) => Path.Combine(Path.GetTempPath(), "bg-sync-" + Guid.NewGuid().ToString("N") + extension);

        [Fact]
        public void ExcelExportEditImport()
        {
            var (repo, items, types) = NewRepo();
            var path = TempFile(".xlsx");
            var logger = new BGLogger(true);
            // With no content in the task, export builds a new workbook and returns its bytes.
            var content = Service.Export(new BGExcelServiceV3ExportTask
            {
                logger = logger, repo = repo, modelSettingsEntity = new BGMergeSettingsEntity(), useXml = true
            });
            File.WriteAllBytes(path, content);

            //one sheet a table, "_id" column first
            using (var stream = File.OpenRead(path))
            {
                var workbook = new XSSFWorkbook(stream);
                Assert.Equal(2, workbook.NumberOfSheets);
                Assert.NotNull(workbook.GetSheet("item"));
                Assert.NotNull(workbook.GetSheet("type"));
                Assert.Equal("_id", workbook.GetSheet("item").GetRow(0).GetCell(0).StringCellValue);
                // Row 1 holds sword because rows are written in creation order: sword, then
                // shield.
                Assert.Equal(items.GetEntity("sword").Id.ToString(), workbook.GetSheet("item").GetRow(1).GetCell(0).StringCellValue);
            }

            //edit a value and a relation in the file, then import
            SetCell(path, "item", "sword", "price", 42d);
            // Without a relations config, a relation cell holds the related row's id, so the
            // shield is moved to type a by writing a's id.
            SetCell(path, "item", "shield", "type", types.GetEntity("a").Id.ToString());
            var result = Service.Import(new BGExcelServiceV3ImportTask
            {
                logger = logger, repo = repo, content = File.ReadAllBytes(path), modelSettingsEntity = new BGMergeSettingsEntity(), useXml = true
            });

            Assert.Null(result); //no new ids to write back
            Assert.Equal(42, items.GetEntity("sword").Get<int>("price"));
            // Shield's price is unchanged from the file, so import leaves it at 20.
            Assert.Equal(20, items.GetEntity("shield").Get<int>("price"));
            Assert.Equal("a", items.GetEntity("shield").Get<BGEntity>("type").Name);
            // Counts stay at 2: every file row matched an existing id and none was added.
            Assert.Equal(2, items.CountEntities);
            Assert.Equal(2, types.CountEntities);

            //export into the existing file (Synchronization): other sheets and columns stay, values are updated
            IWorkbook book;
            using (var stream = File.OpenRead(path)) book = new XSSFWorkbook(stream);
            book.CreateSheet("Notes").CreateRow(0).CreateCell(0).SetCellValue("keep me");
            var itemSheet = book.GetSheet("item");
            // LastCellNum is one past the last used index, so the new comment column goes after
            // type, at index 4.
            var commentColumn = itemSheet.GetRow(0).LastCellNum;
            itemSheet.GetRow(0).CreateCell(commentColumn).SetCellValue("comment");
            itemSheet.GetRow(1).CreateCell(commentColumn).SetCellValue("sharp");
            using (var stream = File.Create(path)) book.Write(stream);
            // Changed after the file was saved, so the next export must overwrite the 42 already
            // in the file with 50.
            items.GetEntity("sword").Set("price", 50);
            // Passing the existing file as content makes export update that workbook instead of
            // building a new one.
            content = Service.Export(new BGExcelServiceV3ExportTask
            {
                logger = logger, repo = repo, content = File.ReadAllBytes(path), modelSettingsEntity = new BGMergeSettingsEntity(), useXml = true
            });
            using (var stream = new MemoryStream(content))
            {
                var workbook = new XSSFWorkbook(stream);
                Assert.Equal("keep me", workbook.GetSheet("Notes").GetRow(0).GetCell(0).StringCellValue);
                var row = workbook.GetSheet("item").GetRow(1);
                Assert.Equal("sharp", row.GetCell(commentColumn).StringCellValue);
                // Column 2 is price, per the column order set by NewRepo.
                Assert.Equal(50d, row.GetCell(2).NumericCellValue);
            }
        }

        [Fact]
        public void ExcelConfigRules()
        {
            var (repo, items, types) = NewRepo();
            var path = TempFile(".xlsx");

            //names mapping: table "item" is sheet "Goods", field "price" is column "Cost"; relations by name
            var nameMap = new BGSyncNameMapConfig();
            // Maps are keyed by the table's id string. EnsureMetaMap is called again on the next
            // line for the same id, and the header check below shows both the sheet name and the
            // column name take effect.
            nameMap.EnsureMetaMap(items.Id.ToString()).Name = "Goods";
            nameMap.EnsureMetaMap(items.Id.ToString()).EnsureFieldMap(items.GetField("price").Id.ToString()).Name = "Cost";
            // The Name default makes relation cells hold the related row's name instead of its id.
            var relations = new BGSyncRelationsConfig { DefaultConfig = BGSyncRelationsConfig.DefaultRelationConfigEnum.Name };
            Assert.Null(nameMap.GetError(repo));

            File.WriteAllBytes(path, Service.Export(new BGExcelServiceV3ExportTask
            {
                repo = repo, modelSettingsEntity = new BGMergeSettingsEntity(), useXml = true, nameMapConfig = nameMap, relationsConfig = relations
            }));
            using (var stream = File.OpenRead(path))
            {
                var workbook = new XSSFWorkbook(stream);
                Assert.Null(workbook.GetSheet("item"));
                var header = workbook.GetSheet("Goods").GetRow(0);
                var cells = new System.Collections.Generic.List<string>();
                for (var i = 0; i < header.LastCellNum; i++) cells.Add(header.GetCell(i)?.StringCellValue);
                // Header order is unchanged by renaming; only the sheet name and the price
                // column's name differ.
                Assert.Equal(new[] {"_id", "name", "Cost", "type"}, cells);
            }

            //the relation cell holds the related row's name
            SetCell(path, "Goods", "sword", "type", "b");
            SetCell(path, "Goods", "sword", "Cost", 99d);
            SetCell(path, "Goods", "shield", "Cost", 77d);

            //merge settings: table "item" updates matching rows, but only the "type" field (price is disabled and stays)
            var settings = new BGMergeSettingsEntity();
            var itemSettings = settings.Ensure(items.Id, true);
            // With included fields on, only fields added to this entity's list are merged; here
            // that is just type.
            itemSettings.UseIncludedFields = true;
            itemSettings.AddField(items.GetField("type").Id);
            Assert.True(settings.IsFieldIncluded(items.GetField("type")));
            Assert.False(settings.IsFieldIncluded(items.GetField("price")));

            Service.Import(new BGExcelServiceV3ImportTask
            {
                repo = repo, content = File.ReadAllBytes(path), modelSettingsEntity = settings, useXml = true, nameMapConfig = nameMap, relationsConfig = relations
            });
            Assert.Equal("b", items.GetEntity("sword").Get<BGEntity>("type").Name);
            // The file says 99 for sword and 77 for shield, but price is excluded, so both keep
            // their repo values.
            Assert.Equal(10, items.GetEntity("sword").Get<int>("price"));
            Assert.Equal(20, items.GetEntity("shield").Get<int>("price"));

            //a new row with an empty id in the file: added on import, its new id written back (updateNewIds)
            IWorkbook book;
            using (var stream = File.OpenRead(path)) book = new XSSFWorkbook(stream);
            // Rows 0 to 2 are the header, sword and shield, so LastRowNum + 1 is row 3; its _id
            // cell (column 0) is left empty.
            var newRow = book.GetSheet("Goods").CreateRow(book.GetSheet("Goods").LastRowNum + 1);
            newRow.CreateCell(1).SetCellValue("bow");
            newRow.CreateCell(2).SetCellValue(5d);
            using (var stream = File.Create(path)) book.Write(stream);
            // This import uses default merge settings, so new rows are added. Because updateNewIds
            // is set, it returns the workbook bytes with the new row's id filled in, instead of
            // null.
            var written = Service.Import(new BGExcelServiceV3ImportTask
            {
                repo = repo, content = File.ReadAllBytes(path), modelSettingsEntity = new BGMergeSettingsEntity(), useXml = true, nameMapConfig = nameMap,
                relationsConfig = relations, updateNewIds = true
            });
            var bow = items.GetEntity("bow");
            Assert.NotNull(bow);
            Assert.Equal(5, bow.Get<int>("price"));
            Assert.NotNull(written);
            using (var stream = new MemoryStream(written))
                Assert.Equal(bow.Id.ToString(), new XSSFWorkbook(stream).GetSheet("Goods").GetRow(3).GetCell(0).StringCellValue);
        }

        [Fact]
        public void ExcelRowsMapping()
        {
            var (repo, items, types) = NewRepo();
            var path = TempFile(".xlsx");

            //rows of "item" are matched by the name field, rows of "type" by position: no "_id" columns
            var idConfig = new BGSyncIdConfig();
            var itemConfig = idConfig.EnsureMetaConfig(items.Id);
            // Item rows are matched on the name field's value instead of an _id column.
            itemConfig.configType = BGSyncIdConfig.IdConfigEnum.Field;
            itemConfig.fieldIdStr = items.GetField("name").Id.ToString();
            // Type rows are matched by their position in the sheet.
            idConfig.EnsureMetaConfig(types.Id).configType = BGSyncIdConfig.IdConfigEnum.RowIndex;
            Assert.Null(idConfig.GetError(repo));

            File.WriteAllBytes(path, Service.Export(new BGExcelServiceV3ExportTask { repo = repo, useXml = true, idConfig = idConfig }));
            using (var stream = File.OpenRead(path))
            {
                var workbook = new XSSFWorkbook(stream);
                // With these configs neither sheet gets an _id column, so name is first.
                Assert.Equal("name", workbook.GetSheet("item").GetRow(0).GetCell(0).StringCellValue);
                Assert.Equal("name", workbook.GetSheet("type").GetRow(0).GetCell(0).StringCellValue);
            }

            SetCell(path, "item", "shield", "price", 33d);
            // Types are matched by position, so the second type row still maps to b's entity and
            // the import renames it to bb.
            SetCell(path, "type", "b", "name", "bb");
            var swordId = items.GetEntity("sword").Id;
            var bId = types.GetEntity("b").Id;
            Service.Import(new BGExcelServiceV3ImportTask
            {
                repo = repo, content = File.ReadAllBytes(path), modelSettingsEntity = new BGMergeSettingsEntity(), useXml = true, idConfig = idConfig
            });
            Assert.Equal(33, items.GetEntity("shield").Get<int>("price"));
            // Matching by name finds the existing sword, so its id is kept.
            Assert.Equal(swordId, items.GetEntity("sword").Id);
            // Renaming by position keeps b's id and adds no new type, as the count check below
            // confirms.
            Assert.Equal(bId, types.GetEntity("bb").Id);
            Assert.Equal(2, types.CountEntities);
        }

        [Fact]
        public void DataSourceSettingsRoundTrip()
        {
            var excel = new BGDsExcel { Path = "Data/db.xlsx", ActionsType = BGDataSource.ActionsTypeEnum.ExportOnly, IdConfigEnabled = true, NameMapConfigEnabled = true };
            // The config entry is keyed by a newly generated id; it need not belong to an existing
            // table to survive the round trip.
            excel.IdConfig.EnsureMetaConfig(BGId.NewId).configType = BGSyncIdConfig.IdConfigEnum.RowIndex;
            excel.NameMapConfig = new BGSyncNameMapConfig();
            excel.NameMapConfig.EnsureMetaMap("m").Name = "Sheet";
            var copy = new BGDsExcel();
            // ConfigToString and ConfigFromString carry path, actions, id config and name map into
            // a fresh data source.
            copy.ConfigFromString(excel.ConfigToString());
            Assert.Equal("Data/db.xlsx", copy.Path);
            // ExportOnly makes the copy allow export but not import.
            Assert.False(copy.IsImportAllowed);
            Assert.True(copy.IsExportAllowed);
            Assert.Equal(BGSyncIdConfig.IdConfigEnum.RowIndex, copy.IdConfig.metas[0].configType);
            Assert.Equal("Sheet", copy.NameMapConfig.GetMetaMap("m").Name);
            // RealPath resolves the stored relative path; the check uses Path.Combine so it holds
            // with either directory separator.
            Assert.EndsWith(Path.Combine("Data", "db.xlsx"), copy.RealPath);
            Assert.Equal("File path is not set", new BGDsJson().Error);

            // With a spreadsheet id and all OAuth2 fields filled in, Error is null, as the copy's
            // check shows.
            var sheets = new BGDsGoogleSheets { SpreadSheetId = "id", ClientId = "c", ClientSecret = "s", RefreshToken = "r", DataSourceType = BGDsGoogleSheets.DataSourceTypeEnum.OAth2 };
            var sheetsCopy = new BGDsGoogleSheets();
            sheetsCopy.ConfigFromString(sheets.ConfigToString());
            Assert.Equal("r", sheetsCopy.RefreshToken);
            Assert.Null(sheetsCopy.Error);
            Assert.Equal("Spreadsheet ID is not set", new BGDsGoogleSheets().Error);
        }

        [Fact]
        public void GoogleSheetsThroughStandIn()
        {
            // The server serves each spreadsheet from a JSON file in this folder named by its id;
            // sheet1.json starts with a title and no sheets.
            var data = Path.Combine(Path.GetTempPath(), "bg-sheets-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "sheet1.json"), "{\"properties\":{\"title\":\"Test book\",\"locale\":\"en_US\"},\"sheets\":[]}");
            // The data folder is passed as the server's argument, and url is its address.
            using (StandInServer.Start("GoogleSheets", out var url, data))
            {
                // The data source reads this variable for its service address; the finally block
                // clears it.
                Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, url);
                try
                {
                    var ds = new BGDsGoogleSheets
                    {
                        DataSourceType = BGDsGoogleSheets.DataSourceTypeEnum.OAth2, ClientId = "client", ClientSecret = "secret", ApplicationName = "app",
                        SpreadSheetId = "sheet1"
                    };
                    Assert.Null(ds.Error);

                    //sign in: the sign-in page redirects to the local port with a code, the code gives the tokens
                    var signIn = (BGGoogleSheetRefreshTokenServiceIV2) ds.TryToCreateService().CreateRefreshTokenService();
                    // Auto-redirect is off, so the sign-in response itself comes back and its
                    // Location header can be read instead of being followed.
                    var handler = new System.Net.Http.HttpClientHandler { AllowAutoRedirect = false };
                    using (var client = new System.Net.Http.HttpClient(handler))
                    {
                        var redirect = client.GetAsync(signIn.GetUrl(5555)).Result;
                        var location = redirect.Headers.Location.ToString();
                        Assert.StartsWith("http://127.0.0.1:5555/?code=", location);
                        signIn.Exchange(5555, Uri.UnescapeDataString(location.Substring(location.IndexOf("code=", StringComparison.Ordinal) + 5)), out ds.AccessToken, out ds.RefreshToken);
                    }

                    Assert.False(string.IsNullOrEmpty(ds.AccessToken));
                    Assert.False(string.IsNullOrEmpty(ds.RefreshToken));

                    //export, change a cell on the service, import
                    var (repo, items, _) = NewRepo();
                    var service = (BGGoogleSheetServiceV4) ds.TryToCreateService(new BGLogger(true));
                    // Export writes one sheet per table into sheet1.json on the server, as the
                    // JSON read below shows.
                    service.Export(new BGGoogleSheetServiceV4ExportTask { repo = repo, modelSettingsEntity = new BGMergeSettingsEntity() });
                    Assert.Equal("Test book", ((BGGoogleSheetSpreadsheetInfoProvider) service).GetInfo().name);

                    var file = Path.Combine(data, "sheet1.json");
                    var json = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(file));
                    // Sheet index 1 is item, as the next assertion confirms. In its values, row 0
                    // is the header, column 2 is price and row 1 is sword.
                    var itemSheet = json["sheets"].AsArray()[1];
                    Assert.Equal("item", (string) itemSheet["properties"]["title"]);
                    Assert.Equal("price", (string) itemSheet["values"][0][2]);
                    itemSheet["values"][1][2] = 55;
                    File.WriteAllText(file, json.ToJsonString());

                    ds.AccessToken = "expired"; //rejected: the refresh token gets a new one
                    service.Import(new BGGoogleSheetServiceV4ImportTask { repo = repo, modelSettingsEntity = new BGMergeSettingsEntity() });
                    Assert.Equal(55, items.GetEntity("sword").Get<int>("price"));
                    // The token stored on the data source was replaced during import.
                    Assert.NotEqual("expired", ds.AccessToken);

                    //structure of the spreadsheet (import structure wizard)
                    var structure = ((BGGoogleSheetDataStructureProvider) service).Extract(new BGGoogleSheetDataStructureProviderContext());
                    // The extracted structure lists the two exported tables.
                    Assert.Equal(2, structure.metas.Count);
                }
                finally
                {
                    Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, null);
                }
            }
        }
    }
}
