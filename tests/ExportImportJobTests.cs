/*
 * Drives the BGDatabase editor through HostRunner scripts to check export and import jobs for
 * Excel, JSON and Google Sheets data sources, and the import structure wizard. Each test writes a
 * fresh project database with NewProjectWithDatabase, then runs a script that adds a data source
 * and a job, exports and saves. It then edits the exported file directly with NPOI, JsonNode or
 * raw zip access, runs a second script that imports and saves, and reads the result back with
 * SavedRepo. Because Run fails on a nonzero exit code or any "[Exception]" in the output, every
 * script also acts as a crash check. Google Sheets tests point the data source at a local server
 * by setting BGDsGoogleSheets.UrlVariable for the process, and clear it again in a finally block.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using BansheeGz.BGDatabase;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// The Export/Import tab and the import structure wizard, run through the host from `menu Window/BGDatabase` on a project
    /// whose database has tables "type" (a, b) and "item" (sword: price 10, type a; shield: price 20, type b).
    /// The Google Sheets test sets the process's BG_GOOGLE_SHEETS_URL (the host inherits it): tests doing the same belong in this collection.
    /// </summary>
    [Collection(HostRunner.ProcessState)]
    public class ExportImportJobTests
    {
        /// <summary>
        /// Every script starts with this, so each Run begins on the window's Export/Import tab
        /// before its own steps.
        /// </summary>
        private const string Open = "menu Window/BGDatabase\nclick Export/Import\n";

        /// <summary>
        /// The repo from SyncTests.NewRepo is written to the path DatabaseFile gives, which is
        /// where SavedRepo later reads what "Save All" left. The Resources folder is created first
        /// because File.WriteAllBytes does not create missing directories.
        /// </summary>
        private static string NewProjectWithDatabase()
        {
            var project = HostRunner.NewProject();
            var (repo, _, _) = SyncTests.NewRepo();
            var path = DatabaseFile(project);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new BGRepoBinary().Write(repo));
            return project;
        }

        /// <summary>
        /// The tests that change the database outside the host (the icon field, the deleted price
        /// field) overwrite this same file, so the next Run loads their edit.
        /// </summary>
        private static string DatabaseFile(string project) => Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");

        /// <summary>
        /// Parses the file again on every call, so it must be called after the Run whose "Save All"
        /// wrote the state being checked.
        /// </summary>
        private static BGRepo SavedRepo(string project) => new BGRepoBinary().Read(File.ReadAllBytes(DatabaseFile(project)));

        /// <summary>steps adding a data source of that type with that name (it is selected after)</summary>
        private static string AddDataSource(string type, string name) =>
            $"click Data Sources\nclick BGButtonAdd\nwindow BGPopup\nset Name {name}\nset \"DataSource Type\" {type}\nclick Add\nwindow BGRepoWindow\n";

        /// <summary>steps adding a job of that type with that name using the data source</summary>
        private static string AddJob(string type, string name, string dataSource) =>
            $"click Jobs\nclick BGButtonAdd\nwindow BGPopup\nset Name {name}\nset \"Job Type\" {type}\nclick Add\nwindow BGRepoWindow\nset DataSource {dataSource}\n";

        /// <summary>
        /// Passing a locale such as "de_DE.UTF-8" runs the host under that culture. The whole
        /// output is the assertion message for the exit code check, so a failing script shows its
        /// dump.
        /// </summary>
        private static string Run(string project, string script, string locale = null)
        {
            var (exitCode, output) = HostRunner.Run(project, script, locale);
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("[Exception]", output);
            return output;
        }

        /// <summary>
        /// The read stream is closed before File.Create truncates the same path; if it were opened
        /// for writing while still being read, the workbook would be lost.
        /// </summary>
        private static void EditSheet(string path, Action<IWorkbook> edit)
        {
            IWorkbook workbook;
            using (var stream = File.OpenRead(path)) workbook = new XSSFWorkbook(stream);
            edit(workbook);
            using (var stream = File.Create(path)) workbook.Write(stream);
        }

        /// <summary>the cell of a sheet in the column with that header, on the row whose "name" column holds the name</summary>
        private static ICell Cell(IWorkbook workbook, string sheetName, string rowName, string column)
        {
            // A missing sheet fails here with a clear assertion instead of a null reference
            // further down.
            var sheet = workbook.GetSheet(sheetName);
            Assert.NotNull(sheet);
            // Row 0 is taken as the header row; data rows are searched from row 1.
            var header = sheet.GetRow(0);
            int Column(string name)
            {
                // In NPOI, LastCellNum is one past the last cell index, so the strict comparison
                // visits every header cell; empty header cells give null and never match.
                for (var i = 0; i < header.LastCellNum; i++)
                    if (header.GetCell(i)?.StringCellValue == name)
                        return i;
                throw new Exception("no column " + name + " in " + sheetName);
            }

            // Row lookup always goes through the "name" column, so a sheet without that header
            // throws here even when another column is wanted.
            var nameColumn = Column("name");
            // LastRowNum is the last row index itself, so this bound is inclusive; rows that do
            // not exist come back null and are skipped by the null check.
            for (var r = 1; r <= sheet.LastRowNum; r++)
            {
                var row = sheet.GetRow(r);
                // The first matching row wins. If that row has no cell in the wanted column, one
                // is created, so a caller can write into an empty spot.
                if (row?.GetCell(nameColumn)?.StringCellValue == rowName) return row.GetCell(Column(column)) ?? row.CreateCell(Column(column));
            }

            throw new Exception("no row " + rowName);
        }

        [Fact]
        public void ExcelJobExportsThenImportsAnEditedCell()
        {
            var project = NewProjectWithDatabase();
            // The relative file name puts the workbook in the project root, where the test reads
            // it next. "Save All" keeps the data source and job, so the second Run can select the
            // job by its label.
            Run(project, Open + AddDataSource("Excel", "xls") + "set File data.xlsx\n" + AddJob("Excel", "xjob", "xls") + "click Export\nclick \"Save All\"\ndump\n");

            var file = Path.Combine(project, "data.xlsx");
            EditSheet(file, book =>
            {
                // These checks confirm the export format before editing: price is a numeric cell
                // holding 10, and referenced rows have their own "type" sheet.
                Assert.Equal(10d, Cell(book, "item", "sword", "price").NumericCellValue);
                Assert.Equal("a", Cell(book, "type", "a", "name").StringCellValue);
                Cell(book, "item", "sword", "price").SetCellValue(42d);
            });

            // The job's label is its type in brackets followed by its name, as the earlier AddJob
            // created it.
            Run(project, Open + "click Jobs\nclick \"[Excel] xjob\"\nclick Import\nclick \"Save All\"\ndump\n");
            var items = SavedRepo(project)["item"];
            Assert.Equal(42, items.GetEntity("sword").Get<int>("price"));
            // The shield row was not edited. Its price and its reference to type b must survive
            // the import unchanged.
            Assert.Equal(20, items.GetEntity("shield").Get<int>("price"));
            Assert.Equal("b", items.GetEntity("shield").Get<BGEntity>("type").Name);
        }

        [Fact]
        public void JsonJobExportsThenImportsAnEditedValue()
        {
            var project = NewProjectWithDatabase();
            Run(project, Open + AddDataSource("Json", "js") + "set File data.json\n" + AddJob("Json", "jjob", "js") + "click Export\nclick \"Save All\"\ndump\n");

            //the "item" table's rows: a header row, then one array a row
            var file = Path.Combine(project, "data.json");
            var json = JsonNode.Parse(File.ReadAllText(file));
            var edited = false;
            // Each entry in "metas" describes one table. Only the one named "item" is edited.
            foreach (var meta in json["metas"].AsArray())
            {
                if ((string) meta["name"] != "item") continue;
                var rows = meta["rows"].AsArray();
                var header = rows[0].AsArray();
                // Column positions are read from the header instead of being fixed, so the test
                // does not depend on the order of exported columns.
                int nameColumn = -1, priceColumn = -1;
                for (var i = 0; i < header.Count; i++)
                {
                    if ((string) header[i] == "name") nameColumn = i;
                    if ((string) header[i] == "price") priceColumn = i;
                }
                for (var r = 1; r < rows.Count; r++)
                {
                    if ((string) rows[r][nameColumn] != "shield") continue;
                    // Comparing through ToString lets this check pass whether the export wrote the
                    // price as the number 20 or as a string.
                    Assert.Equal("20", rows[r][priceColumn].ToString());
                    // The new value is written as a string; the assertion after import shows it is
                    // still read into the int field as 25.
                    rows[r][priceColumn] = "25";
                    edited = true;
                }
            }

            // This guards against the loop silently finding no "shield" row, in which case the
            // import check would test nothing.
            Assert.True(edited);
            File.WriteAllText(file, json.ToJsonString());

            Run(project, Open + "click Jobs\nclick \"[Json] jjob\"\nclick Import\nclick \"Save All\"\ndump\n");
            var repo = SavedRepo(project);
            Assert.Equal(25, repo["item"].GetEntity("shield").Get<int>("price"));
            Assert.Equal(10, repo["item"].GetEntity("sword").Get<int>("price"));
            Assert.Equal("a", repo["item"].GetEntity("sword").Get<BGEntity>("type").Name);
            // The "type" table must still have exactly its two rows after the import.
            Assert.Equal(2, repo["type"].CountEntities);
        }

        [Fact]
        public void GoogleSheetsJobSignsInThroughTheStandInExportsAndImports()
        {
            var project = NewProjectWithDatabase();
            var data = Path.Combine(project, "sheets");
            Directory.CreateDirectory(data);
            var book = Path.Combine(data, "book1.json");
            // The spreadsheet starts with no sheets, so any sheet read back later was created by
            // the export.
            File.WriteAllText(book, "{\"properties\":{\"title\":\"Test book\",\"locale\":\"en_US\"},\"sheets\":[]}");
            using (StandInServer.Start("GoogleSheets", out var url, data))
            {
                // It is set before Run, so the host process inherits it and its Google Sheets data
                // source uses the local server.
                Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, url);
                try
                {
                    //the person signs in with the browser: the sign-in page shows the code to copy into the token window
                    string code;
                    // Fetching the sign-in page does what the browser would do; the regex pulls
                    // out the code to type into the token window. Match.Value is empty when
                    // nothing matches, which the next assertion catches.
                    using (var client = new HttpClient()) code = Regex.Match(client.GetStringAsync(url + "/auth?client_id=client").Result, "code-[0-9a-f]+").Value;
                    Assert.NotEmpty(code);

                    // Credentials and spreadsheet id go in first. "Get new tokens" opens the
                    // redirect window, where the code is entered by hand, and "Go!" returns to the
                    // main window to add and run the job.
                    var output = Run(project, Open + AddDataSource("GoogleSheets", "gs")
                                              + "set \"Client Id\" client\nset \"Client secret\" secret\nset \"Application name\" app\nset \"Spreadsheet ID\" book1\n"
                                              + "click Get new tokens\nwindow BGOath2WindowRedirect\nclick I want to enter token manually >>\nset \"Code:\" " + code
                                              + "\nclick Go!\nwindow BGRepoWindow\n"
                                              + AddJob("GoogleSheets", "gjob", "gs") + "click Export\nclick \"Save All\"\ndump\n");
                    // The output must show that the host asked to open the sign-in URL of the
                    // local server.
                    Assert.Contains("[OpenURL] " + url + "/auth?", output);

                    // This reads the book as the server stored it after the export.
                    var json = JsonNode.Parse(File.ReadAllText(book));
                    JsonNode itemSheet = null;
                    foreach (var sheet in json["sheets"].AsArray())
                        if ((string) sheet["properties"]["title"] == "item")
                            itemSheet = sheet;
                    Assert.NotNull(itemSheet);
                    // In the exported sheet the header is row 0, the name is at column 1 and the
                    // price at column 2, so values[1][2] is the sword's price.
                    Assert.Equal("price", (string) itemSheet["values"][0][2]);
                    Assert.Equal("sword", (string) itemSheet["values"][1][1]);
                    // A JSON number is written here, unlike the string used in the JSON test.
                    itemSheet["values"][1][2] = 55;
                    File.WriteAllText(book, json.ToJsonString());

                    Run(project, Open + "click Jobs\nclick \"[GoogleSheets] gjob\"\nclick Import\nclick \"Save All\"\ndump\n");
                    Assert.Equal(55, SavedRepo(project)["item"].GetEntity("sword").Get<int>("price"));
                }
                finally
                {
                    // This clears the variable even when an assertion fails, so later tests in the
                    // collection do not inherit the URL.
                    Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, null);
                }
            }
        }

        [Fact]
        public void GoogleSheetsNumberFormatsShowTheirOwnCulture()
        {
            var project = NewProjectWithDatabase();
            // Both formats are dumped under a German locale: first the default, then after
            // switching to SystemDefault.
            var output = Run(project, Open + AddDataSource("GoogleSheets", "gs")
                                      + "click Misc\ndump\nset \"Number format for export\" SystemDefault\ndump\n", "de_DE.UTF-8");
            // The invariant format shows 1000.12 with a point, whatever the host's locale.
            Assert.Matches(@"format for export: InvariantCulture\n.*Invariant Language \(Invariant Country\), 1000\.12=1000\.12", output);
            // SystemDefault follows the de_DE culture, so the same sample shows a comma as decimal
            // separator.
            Assert.Matches(@"format for export: SystemDefault\n.*1000\.12=1000,12", output);
        }

        /// <summary>
        /// The Excel data source maps table "item" to sheet "Goods" and field "price" to column "Cost"; the job's merge
        /// settings update only the "name" field of "item": a changed price in the file stays out, a changed name comes in.
        /// </summary>
        [Fact]
        public void NamesMapAndFieldsToUpdateChangeWhatMoves()
        {
            var project = NewProjectWithDatabase();
            // Names mappings rename the table's sheet and the price column. The custom merge
            // settings turn on updating of matching rows, limited to the chosen fields, with name
            // included.
            var output = Run(project, Open + AddDataSource("Excel", "xls") + "set File data.xlsx\nclick Names mappings\nset Enable true\n"
                         + "set \"Meta [row] item\" Goods\nset \"Field: [int] price\" Cost\n"
                         + AddJob("Excel", "xjob", "xls") + "click Export\n"
                         + "click \"Merge Settings [2]\"\nclick Create custom settings\nset Update matching true\nset Choose fields to update true\nset Include true\n"
                         + "click \"Save All\"\ndump\n");
            // The dump lists the entity name field among the fields that can be chosen for
            // updating.
            Assert.Contains("Field: [entityName(string)] name", output);

            var file = Path.Combine(project, "data.xlsx");
            EditSheet(file, book =>
            {
                // With the mapping on, the table is exported only under its mapped sheet name.
                Assert.Null(book.GetSheet("item"));
                Assert.Equal(10d, Cell(book, "Goods", "sword", "Cost").NumericCellValue);
                Cell(book, "Goods", "sword", "Cost").SetCellValue(99d);
                Cell(book, "Goods", "shield", "name").SetCellValue("buckler");
            });

            Run(project, Open + "click Jobs\nclick \"[Excel] xjob\"\nclick Import\nclick \"Save All\"\ndump\n");
            var items = SavedRepo(project)["item"];
            // The edited Cost of 99 is ignored because price is not among the fields to update.
            Assert.Equal(10, items.GetEntity("sword").Get<int>("price"));
            // The shield row now carries the name "buckler", and it keeps its price of 20, so the
            // rename was applied to the existing row.
            Assert.Null(items.GetEntity("shield"));
            Assert.Equal(20, items.GetEntity("buckler").Get<int>("price"));
        }

        /// <summary>steps through the open import structure wizard with data: read, import, then save the database</summary>
        private const string WizardSteps = "window BGImportStructureWizard\nset \"Transfer data\" true\nclick \"(Step 1/3) Read data >>\"\ndump\n"
                                           + "answer Yes\nclick \"(Step 2/3) Import >>\"\ndump\nwindow BGRepoWindow\nclick \"Save All\"\ndump\n";

        [Fact]
        public void ImportStructureWizardCreatesTablesAndFieldsFromAnExcelFile()
        {
            var project = NewProjectWithDatabase();
            // The "weapon" sheet becomes a new table with a numeric and a text column, while the
            // "item" sheet adds a column to an existing table.
            var workbook = new XSSFWorkbook();
            var sheet = workbook.CreateSheet("weapon");
            var header = sheet.CreateRow(0);
            header.CreateCell(0).SetCellValue("name");
            header.CreateCell(1).SetCellValue("damage");
            header.CreateCell(2).SetCellValue("note");
            var row = sheet.CreateRow(1);
            row.CreateCell(0).SetCellValue("axe");
            row.CreateCell(1).SetCellValue(7d);
            row.CreateCell(2).SetCellValue("heavy");
            //the existing table item gains the column rarity
            var items = workbook.CreateSheet("item");
            header = items.CreateRow(0);
            header.CreateCell(0).SetCellValue("name");
            header.CreateCell(1).SetCellValue("rarity");
            row = items.CreateRow(1);
            row.CreateCell(0).SetCellValue("sword");
            row.CreateCell(1).SetCellValue("rare");
            using (var stream = File.Create(Path.Combine(project, "weapons.xlsx"))) workbook.Write(stream);

            // These are the same steps as WizardSteps, with an extra dump of a fields view between
            // reading and importing.
            var output = Run(project, Open + AddDataSource("Excel", "xls") + "set File weapons.xlsx\nclick Data structure extraction wizard\n"
                                      + "window BGImportStructureWizard\nset \"Transfer data\" true\nclick \"(Step 1/3) Read data >>\"\ndump\nclick \"View fields [2]\"\ndump\n"
                                      + "answer Yes\nclick \"(Step 2/3) Import >>\"\ndump\nwindow BGRepoWindow\nclick \"Save All\"\ndump\n");

            // The output must show a new table, the success message and no error count.
            Assert.Contains("[Label] Ok (New):", output);
            Assert.Contains("Info: Changes were applied to the database.", output);
            Assert.DoesNotContain("error(s)", output);
            var weapon = SavedRepo(project)["weapon"];
            Assert.True(weapon != null, output);
            // The damage column is only checked to exist, while note must be a string field.
            Assert.NotNull(weapon.GetField("damage", false));
            Assert.IsType<BGFieldString>(weapon.GetField("note", false));
            Assert.Equal(1, weapon.CountEntities);
            Assert.Equal("axe", weapon.GetEntity(0).Name);
            // The existing "item" table gains a string field for the added column.
            Assert.IsType<BGFieldString>(SavedRepo(project)["item"].GetField("rarity"));
        }

        [Fact]
        public void DisabledConfigLeavesItsTableOutOfTheImportStructureWizard()
        {
            var project = NewProjectWithDatabase();
            var workbook = new XSSFWorkbook();
            // Both sheets hold only a name column and one row, so the only difference between them
            // is the Disabled config.
            foreach (var (sheetName, rowName) in new[] {("weapon", "axe"), ("armor", "helmet")})
            {
                var sheet = workbook.CreateSheet(sheetName);
                sheet.CreateRow(0).CreateCell(0).SetCellValue("name");
                sheet.CreateRow(1).CreateCell(0).SetCellValue(rowName);
            }
            using (var stream = File.Create(Path.Combine(project, "gear.xlsx"))) workbook.Write(stream);

            // The unlabeled text field of the added config entry is set with an empty label to the
            // sheet name "weapon".
            var output = Run(project, Open + AddDataSource("Excel", "xls") + "set File gear.xlsx\nclick Disabled config\nclick Press to add\nset \"\" weapon\n"
                                      + "click Data structure extraction wizard\n"
                                      + WizardSteps);

            //the wizard shows the table the config names as ignored, and imports only the other one
            Assert.Matches(@"\[TextField\] : weapon.*\n.*\n.*\[Toggle\] : true.*\n.*\[Label\] Disabled:", output);
            // Only armor gets an import line. The saved database then has no weapon table, and
            // armor holds its one row.
            Assert.Contains("Import table armor from sheet armor", output);
            Assert.DoesNotContain("Import table weapon", output);
            var repo = SavedRepo(project);
            Assert.Null(repo["weapon"]);
            Assert.Equal("helmet", repo["armor"].GetEntity(0).Name);
        }

        [Fact]
        public void JobWithADataSourceWithoutFileShowsTheDataSourceError()
        {
            var project = NewProjectWithDatabase();
            // No file path is set, so the export must stop with the data source's error.
            var output = Run(project, Open + AddDataSource("Excel", "xls") + AddJob("Excel", "xjob", "xls") + "click Export\n");
            Assert.Contains("[Dialog] Error: DataSource [xls] error: File path is not set", output);
            // The failed export must not create the file the other tests use.
            Assert.False(File.Exists(Path.Combine(project, "data.xlsx")));
        }

        /// <summary>runs the steps while the stand-in holds spreadsheet "book2" with these sheets, BG_GOOGLE_SHEETS_URL pointing at it</summary>
        private static void WithSpreadsheet(string project, string sheets, Action run)
        {
            var data = Path.Combine(project, "sheets");
            Directory.CreateDirectory(data);
            // Each call writes its own book2 file, whose sheets are the JSON array passed in.
            File.WriteAllText(Path.Combine(data, "book2.json"), "{\"properties\":{\"title\":\"Book\"},\"sheets\":" + sheets + "}");
            using (StandInServer.Start("GoogleSheets", out var url, data))
            {
                Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, url);
                try
                {
                    run();
                }
                finally
                {
                    Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, null);
                }
            }
        }

        /// <summary>
        /// Anonymous access only needs the spreadsheet id, with no sign-in.
        /// </summary>
        private const string AnonymousDataSource = "click Anonymous\nset \"Spreadsheet ID\" book2\n";

        [Fact]
        public void AnonymousGoogleSheetsJobImportsTheSpreadsheetsExport()
        {
            var project = NewProjectWithDatabase();
            WithSpreadsheet(project, "[{\"properties\":{\"title\":\"type\"},\"values\":[[\"name\"],[\"c\"],[\"d\"]]},"
                                     + "{\"properties\":{\"title\":\"item\"},\"values\":[[\"name\",\"price\"],[\"bow\",30],[\"axe\",15],[\"spear\",25]]}]", () =>
            {
                // The first Import click only produces the write-access warning. The script then
                // turns off updating ids and imports again.
                var output = Run(project, Open + AddDataSource("GoogleSheets", "gs") + AnonymousDataSource + AddJob("GoogleSheets", "gjob", "gs")
                                          + "click Import\nset \"Update Ids on Import (turn this on if you adding new rows with empty ids)\" false\nclick Import\nclick \"Save All\"\ndump\n");
                Assert.Contains("You toggled on 'update new Ids on import' parameter on, which means you need write access.", output);
            });
            var repo = SavedRepo(project);
            // The rows come from the spreadsheet, so bow, spear and type d exist in the saved
            // database.
            Assert.Equal(30, repo["item"].GetEntity("bow").Get<int>("price"));
            Assert.Equal(25, repo["item"].GetEntity("spear").Get<int>("price"));
            Assert.NotNull(repo["type"].GetEntity("d"));
        }

        [Fact]
        public void ImportStructureWizardReadsTheGoogleSheetsExport()
        {
            var project = NewProjectWithDatabase();
            WithSpreadsheet(project, "[{\"properties\":{\"title\":\"weapon\"},\"values\":[[\"name\",\"damage\",\"note\"],[\"axe\",7,\"heavy\"],[\"bow\",4,\"long\"]]},"
                                     + "{\"properties\":{\"title\":\"armor\"},\"values\":[[\"name\",\"defense\"],[\"helmet\",3],[\"shield\",5]]}]", () =>
            {
                var output = Run(project, Open + AddDataSource("GoogleSheets", "gs") + AnonymousDataSource + "click Data structure extraction wizard\n" + WizardSteps);
                // The regex ties each table to its "Ok (New)" state and field count: three fields
                // for weapon and two for armor.
                Assert.Matches(@": weapon(.*\n){4}.*Ok \(New\).*\n.*View fields \[3\](.*\n){2}.*: armor(.*\n){4}.*Ok \(New\).*\n.*View fields \[2\]", output);
            });
            var repo = SavedRepo(project);
            Assert.Equal("long", repo["weapon"].GetEntity("bow").Get<string>("note"));
            Assert.Equal(7, repo["weapon"].GetEntity("axe").Get<int>("damage"));
            Assert.Equal(5, repo["armor"].GetEntity("shield").Get<int>("defense"));
        }

        [Fact]
        public void ExcelJobWithAssetsConfigTransfersImagesIntoTheFileAndReadsThemBack()
        {
            var project = NewProjectWithDatabase();
            var repo = SavedRepo(project);
            // A texture field named icon is added to "item" with an asset path for the entity at
            // index 0. The database is written back before the host runs.
            new BGFieldUnityTexture2d(repo["item"], "icon").SetAssetPath(0, "icons/sword");
            File.WriteAllBytes(DatabaseFile(project), new BGRepoBinary().Write(repo));
            var image = Path.Combine(project, "Assets", "Resources", "icons", "sword.png");
            Directory.CreateDirectory(Path.GetDirectoryName(image));
            // The image is placed under Resources at the asset path, so the export can find it and
            // the import can overwrite it.
            File.WriteAllBytes(image, AddressablesJobTests.Png);
            // Turning on the Assets config with image transfer makes the export embed the picture
            // in the workbook.
            Run(project, Open + AddDataSource("Excel", "xls") + "set File data.xlsx\nclick Assets\nset Enable true\nset \"Transfer images\" true\n"
                         + AddJob("Excel", "xjob", "xls") + "click Export\nclick \"Save All\"\ndump\n");

            //the picture in the file is replaced: import writes it over the asset's file
            var edited = AddressablesJobTests.Png.Concat(new byte[] {1, 2, 3}).ToArray();
            // An xlsx file is a zip archive, and the picture is opened as its only entry under
            // xl/media/.
            using (var zip = ZipFile.Open(Path.Combine(project, "data.xlsx"), ZipArchiveMode.Update))
            {
                var media = zip.Entries.Single(e => e.FullName.StartsWith("xl/media/"));
                using (var stream = media.Open()) Assert.Equal(AddressablesJobTests.Png, ReadAll(stream));
                var name = media.FullName;
                // The entry is deleted and created again under the same name, so its content is
                // fully replaced by the longer bytes.
                media.Delete();
                using (var stream = zip.CreateEntry(name).Open()) stream.Write(edited);
            }

            Run(project, Open + "click Jobs\nclick \"[Excel] xjob\"\nclick Import\nclick \"Save All\"\ndump\n");
            // The import must write the picture from the file over the asset, and the field must
            // keep its path.
            Assert.Equal(edited, File.ReadAllBytes(image));
            Assert.Equal("icons/sword", ((BGFieldUnityTexture2d) SavedRepo(project)["item"].GetField("icon")).GetAssetPath(0));
        }

        /// <summary>
        /// Entries in a zip archive give streams that cannot report their length, so the bytes are
        /// gathered by copying into a MemoryStream.
        /// </summary>
        private static byte[] ReadAll(Stream stream)
        {
            using (var copy = new MemoryStream())
            {
                stream.CopyTo(copy);
                return copy.ToArray();
            }
        }

        /// <summary>the rows mapping matches "item" rows by the field "price"; the field is deleted after: the tab shows the setting's error</summary>
        [Fact]
        public void RowsMappingByADeletedFieldShowsItsError()
        {
            var project = NewProjectWithDatabase();
            // Rows of "item" are set to match by the price field instead of the default id column,
            // and saved so the mapping stays in the database.
            Run(project, Open + AddDataSource("Excel", "xls") + "set File data.xlsx\nclick \"Rows mappings\"\nset Enable true\n"
                         + "click \"Default (_id column) #2\"\nchoose \"Field [price] as ID\"\nclick \"Save All\"\ndump\n");
            var repo = SavedRepo(project);
            // The field is removed outside the host, leaving the saved mapping pointing at a field
            // that no longer exists.
            repo["item"].GetField("price").Delete();
            File.WriteAllBytes(DatabaseFile(project), new BGRepoBinary().Write(repo));

            var output = Run(project, Open + "click \"Data Sources\"\nclick \"[Excel] xls\"\nclick \"Rows mappings\"\ndump\n");
            // Opening the data source's rows mappings must report the missing field as an error
            // label, not throw.
            Assert.Contains("[Label] Error: Table [item]: the field for rows mapping is not found", output);
        }
    }
}
