/*
 * Tests drive the BGDatabase editor window through HostRunner with newline-joined command scripts
 * (menu, click, set, file, choose, window, wait, dump), then check the host's exit code and text
 * output and read back the database file it saved. Each test builds a fresh project with
 * NewProjectWithDatabase, runs one or more host sessions against it, and deletes the project
 * folder in a finally block. Output is split on "== BGRepoWindow" so each dumped frame can be
 * checked on its own, and LastFrame keeps only the final one. The live update tests point the host
 * at a server started by StandInServer through an environment variable that is set before the runs
 * and cleared afterwards.
 */
using System;
using System.IO;
using System.Linq;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Run through the host from `menu Window/BGDatabase`: the Addons tab (enable, configure, save,
    /// reopen; code generation; partitions) and the Settings tab (backups, command line, the settings views).
    /// The live update test sets the process's BG_GOOGLE_SHEETS_URL (the host inherits it), hence the collection of HostRunner.ProcessState.
    /// </summary>
    [Collection(HostRunner.ProcessState)]
    public class AddonsJobTests
    {
        /// <summary>
        /// Project-relative path of the main database file. ReadDatabase, the tests that rewrite
        /// the file directly, and the partition test's expected partition file names all build on
        /// it.
        /// </summary>
        private const string DatabasePath = "Assets/Resources/bansheegz_database.bytes";

        /// <summary>a project with a small database: Hero (hp, speed; rows Arthur, Merlin) and Item (owner relation to Hero; row Sword)</summary>
        internal static string NewProjectWithDatabase()
        {
            // The database is built in memory and written with BGRepoBinary, so every session
            // starts from a saved file. Row order matters to the tests: Arthur is Hero row 0 and
            // Merlin is row 1, and Sword is Item row 0.
            var project = HostRunner.NewProject();
            var repo = new BGRepo();
            var hero = new BGMetaRow(repo, "Hero");
            var hp = new BGFieldInt(hero, "hp");
            new BGFieldFloat(hero, "speed");
            var item = new BGMetaRow(repo, "Item");
            var owner = new BGFieldRelationSingle(item, "owner", hero);
            var arthur = hero.NewEntity();
            arthur.Name = "Arthur";
            // Arthur's hp of 10 is the value the delta mode test expects to still find in the main
            // file after editing the row to 12.
            hp[arthur.Index] = 10;
            var merlin = hero.NewEntity();
            merlin.Name = "Merlin";
            hp[merlin.Index] = 7;
            var sword = item.NewEntity();
            sword.Name = "Sword";
            // The relation points Sword at Arthur. The Settings add-on test reads this relation
            // back after a binary, zipped and encrypted save to show that the references survived.
            owner[sword.Index] = arthur;
            var path = Path.Combine(project, DatabasePath);
            // File.WriteAllBytes does not create missing folders, so the Resources folder is
            // created first.
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, new BGRepoBinary().Write(repo));
            // The code generators write into Assets/Scripts. The mistake test relies on this
            // folder existing for a valid path and on Assets/NoSuchFolder not existing.
            Directory.CreateDirectory(Path.Combine(project, "Assets/Scripts"));
            return project;
        }

        /// <summary>
        /// Reads only the main database file. Rows moved to a partition file are not in the result,
        /// which is what the partition test checks.
        /// </summary>
        private static BGRepo ReadDatabase(string project) => new BGRepoBinary().Read(File.ReadAllBytes(Path.Combine(project, DatabasePath)));

        /// <summary>runs the steps: all taken, and no exception unless the code logs one itself (a mistake's error path logs it before its message)</summary>
        internal static string RunOk(string project, string script, bool mistakeLogged = false)
        {
            // HostRunner.Run returns the host's exit code and its full text output, and every
            // assertion below works on those.
            var (exitCode, output) = HostRunner.Run(project, script);
            // The output is passed as the failure message, so a failing run shows the host's whole
            // log.
            Assert.True(exitCode == 0, output);
            // Tests that expect error dialogs pass mistakeLogged as true, because their error path
            // logs an exception before showing the message.
            if (!mistakeLogged) Assert.DoesNotContain("[Exception]", output);
            return output;
        }

        /// <summary>the part of the output from the last frame on</summary>
        private static string LastFrame(string output) => output.Substring(output.LastIndexOf("== BGRepoWindow", StringComparison.Ordinal));

        /// <summary>
        /// One session enables each add-on and sets one option on it, then saves. A second session
        /// opens each add-on's page and dumps it, which gives frames in click order: Diagram 0,
        /// LazyLoad 1, LiveUpdate 2, Modding 3, MT 4, Partition 5, SaveLoad 6.
        /// </summary>
        [Fact]
        public void EachAddonIsEnabledConfiguredAndKeptAfterReopen()
        {
            var project = NewProjectWithDatabase();
            try
            {
                // Each "click Enabled" comes right after an add-on name and applies to that
                // add-on's page, and the click after it sets one option on the same page.
                RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Addons",
                    "click Diagram", "click Enabled",
                    "click LazyLoad", "click Enabled", "click Disconnect Entities",
                    "click LiveUpdate", "click Enabled", "set \"Spreadsheet Id\" sheet123",
                    "click Modding", "click Enabled", "click In builds only",
                    "click MT", "click Enabled", "click Multi-threaded updates",
                    "click Partition", "click Enabled", "click Enable",
                    "click SaveLoad", "click Enabled", "click Add missing entities",
                    "click Save All", "dump"));

                // Reading the saved file shows the add-ons are stored in the database. Clicking
                // Enable on the Partition page also adds a DbPartition table.
                var repo = ReadDatabase(project);
                Assert.True(repo.Addons.Has<BGAddonDiagram>());
                Assert.True(repo.Addons.Get<BGAddonLazyLoad>() != null && repo.Addons.Get<BGAddonModding>() != null && repo.Addons.Get<BGAddonMT>() != null);
                Assert.True(repo.HasMeta("DbPartition"));

                var output = RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Addons",
                    "click Diagram", "dump", "click LazyLoad", "dump", "click LiveUpdate", "dump", "click Modding", "dump",
                    "click MT", "dump", "click Partition", "dump", "click SaveLoad", "dump"));
                // Skip(1) drops the text before the first header, so the seven dumps give exactly
                // seven frames.
                var frames = output.Split("== BGRepoWindow").Skip(1).ToArray();
                Assert.Equal(7, frames.Length);
                Assert.All(frames, frame => Assert.Contains("[Toggle] Enabled: true", frame));
                Assert.Contains("[Toggle] Disconnect Entities: true", frames[1]);
                Assert.Contains("[TextField] Spreadsheet Id: sheet123", frames[2]);
                Assert.Contains("[Toggle] In builds only: true", frames[3]);
                Assert.Contains("[Toggle] Multi-threaded updates: true", frames[4]);
                // No rows were given a partition, so the Partition page reports zero partitions.
                Assert.Contains("[Label] Ok. 0 partition(s) found", frames[5]);
                Assert.Contains("[Toggle] Add missing entities: false", frames[6]);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// Generation is checked three ways. The first session writes the classes, the second
        /// compiles them with the project and runs Check, and the third regenerates from the header
        /// button using only the settings stored in the database.
        /// </summary>
        [Fact]
        public void CodeGenAddonWritesClassesThatCompileAndRegeneratesFromKeptSettings()
        {
            var project = NewProjectWithDatabase();
            try
            {
                // Each "file" line comes before the "Choose file" click that picks that path, and
                // "set Package" becomes the namespace of the generated code.
                var output = RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Addons", "click CodeGen", "click Enabled",
                    "file Assets/Scripts/Db.cs", "click Choose file",
                    "set Package MyGame.Data",
                    "click Save All", "click Generate"));
                Assert.Contains("[Dialog] Information: Generated ok!", output);
                var file = Path.Combine(project, "Assets/Scripts/Db.cs");
                var code = File.ReadAllText(file);
                // With the settings used here, tables become D_-prefixed classes and fields become
                // f_-prefixed properties typed by the field kind: int to Int32, float to Single,
                // and the relation to the target table's class.
                Assert.Contains("namespace MyGame.Data", code);
                Assert.Contains("public partial class D_Hero : BGEntity", code);
                Assert.Contains("public partial class D_Item : BGEntity", code);
                Assert.Contains("public System.Int32 f_hp", code);
                Assert.Contains("public System.Single f_speed", code);
                Assert.Contains("public D_Hero f_owner", code);

                // a second run: the editor compiles the generated file with the project's scripts, and Check finds its classes
                output = RunOk(project, "menu Window/BGDatabase\nclick Addons\nclick CodeGen #2\nclick Check\n");
                Assert.Contains("[Dialog] Information: All classes and fields are found.", output);

                // reopen: the header CodeGen button runs the add-on's generator with the settings kept in the database
                File.Delete(file);
                // The file was deleted just before, so finding it again proves the header button
                // regenerated it.
                output = RunOk(project, "menu Window/BGDatabase\nclick CodeGen\n");
                Assert.Contains("[Dialog] Information: Generated ok!", output);
                Assert.Contains("namespace MyGame.Data", File.ReadAllText(file));
                Assert.Contains("public partial class D_Hero : BGEntity", File.ReadAllText(file));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// Three Generate attempts each fail a different check: no source file, a prefix starting
        /// with a digit, and a folder that does not exist. RunOk gets true because each error path
        /// logs before its dialog.
        /// </summary>
        [Fact]
        public void CodeGenMistakesShowTheGeneratorMessage()
        {
            var project = NewProjectWithDatabase();
            try
            {
                // no source file chosen, then a class prefix that is not an identifier start, then the source file's folder missing
                var output = RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Addons", "click CodeGen", "click Enabled",
                    "click Save All", "click Generate",
                    "set \"Class names prefix\" 1D",
                    "file Assets/Scripts/Db.cs", "click Choose file",
                    "click Save All", "click Generate",
                    "set \"Class names prefix\" D_",
                    "file Assets/NoSuchFolder/Db.cs", "click Choose file",
                    "click Save All", "click Generate"), true);
                Assert.Contains("[Dialog] Error: [CodeGen addon generator] error: Source file is not set", output);
                Assert.Contains("[Dialog] Error: [CodeGen addon generator] error: Class Prefix should start with a letter or underscore", output);
                Assert.Contains("[Dialog] Error: [CodeGen addon generator] error: Folder for source file does not exist", output);
                // None of the attempts wrote the file. The second failed on the prefix even though
                // its path was valid.
                Assert.False(File.Exists(Path.Combine(project, "Assets/Scripts/Db.cs")));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void PartitionedTableIsSavedToItsPartitionFileAndLoadedBack()
        {
            var project = NewProjectWithDatabase();
            try
            {
                // partition Hero by an int field: 1 = the first partition; Arthur goes there through the popup row editor;
                // the add-on is turned on, off and on again first
                RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase",
                    "click Settings", "click Preferences", "click Show editor column",
                    "click Addons", "click Partition", "click Enabled", "click Enabled", "click Enabled", "click Enable",
                    "click Non partitioned metas", "click Enable", "choose Int",
                    "click Database", "click DbPartition", "click Press to add",
                    "click Hero", "click f",
                    "window BGEntityEditWindow", "set dbPartition 1",
                    "window BGRepoWindow", "click Save All", "dump"));

                // The dbPartition value of 1 chose the first partition, whose file carries the
                // partition0 suffix next to the main file.
                var partitionFile = Path.Combine(project, "Assets/Resources/bansheegz_database_partition0.bytes");
                Assert.True(File.Exists(partitionFile));
                // The main file keeps only Merlin, because Arthur was moved to the partition file.
                var main = ReadDatabase(project);
                var hero = main.GetMeta("Hero");
                Assert.Equal(new[] {"Merlin"}, Enumerable.Range(0, hero.CountEntities).Select(i => hero.GetEntity(i).Name).ToArray());

                // reopened, edited and saved twice: the main file and the partitions keep their names
                for (var i = 0; i < 2; i++) RunOk(project, "menu Window/BGDatabase\nclick Database\nclick Hero\nset 0 Morgan" + i + "\nclick Save All\n");
                Assert.False(File.Exists(Path.Combine(project, "Assets/Resources/bansheegz_database_partition0_partition0.bytes")));
                var output = RunOk(project, "menu Window/BGDatabase\nclick Database\nclick Hero\ndump\n");
                // Once reopened, the window lists the main file's row first (Merlin, now Morgan1)
                // and Arthur, loaded from the partition file, after it.
                Assert.Contains("[TextField] 0: Morgan1", output);
                Assert.Contains("[TextField] 1: Arthur", output);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// Saving after adding a Hero row should leave an instant backup of the earlier two-row
        /// file. The Merge Tool then merges that backup back in, which removes the added row.
        /// </summary>
        [Fact]
        public void BackupIsMadeOnSaveAndRestoredThroughTheMergeTool()
        {
            var project = NewProjectWithDatabase();
            try
            {
                // The added third row is what makes the saved file differ from the backup.
                var output = RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Database", "click Hero", "click Press to add", "click Save All",
                    "click Settings", "click Local Backups", "click Refresh data", "dump"));
                Assert.Equal(3, ReadDatabase(project).GetMeta("Hero").CountEntities);
                var frame = LastFrame(output);
                Assert.DoesNotContain("No backups found", frame);
                Assert.Contains("[Toggle] ", frame);
                var folderLine = frame.Split('\n').First(l => l.Contains("[TextField] Backup folder (readonly): "));
                // The folder path is the text after "): ". For example, "Backup folder (readonly):
                // Backups" gives "Backups".
                var folder = folderLine.Substring(folderLine.IndexOf("): ", StringComparison.Ordinal) + 3).Trim();
                // A relative backup folder is resolved against the project folder, not the test's
                // working folder.
                if (!Path.IsPathRooted(folder)) folder = Path.Combine(project, folder);
                // Instant0 holds the file as it was before this save, with two Hero rows. The next
                // assertion checks that count.
                var backup = Path.Combine(folder, "Instant0", "bansheegz_database.bytes");
                Assert.True(File.Exists(backup), backup);
                Assert.Equal(2, new BGRepoBinary().Read(File.ReadAllBytes(backup)).GetMeta("Hero").CountEntities);

                // restore: merge the backup into the database (the added row is deleted) and save
                output = RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Merge Tool",
                    "file " + backup, "click Select file", "click MERGE >>", "dump",
                    "click Apply", "click Save All", "dump"));
                // Merging the two-row backup reports the extra row as deleted. After Apply and
                // Save All, the last frame shows nothing left to merge.
                Assert.Contains("[Button] 1 entities deleted", output);
                Assert.Contains("[HelpBox] Info: No changes found", LastFrame(output));
                var hero = ReadDatabase(project).GetMeta("Hero");
                // The restored table has the original rows in their original order.
                Assert.Equal(new[] {"Arthur", "Merlin"}, Enumerable.Range(0, hero.CountEntities).Select(i => hero.GetEntity(i).Name).ToArray());
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// Three scripts run from the Settings CommandLine view. The first is valid and is saved,
        /// the second has an unknown field type, and the third names a loader class that does not
        /// exist.
        /// </summary>
        [Fact]
        public void CommandLineScriptRunsFromTheSettingsTabAndAMistakeShowsItsError()
        {
            var project = NewProjectWithDatabase();
            try
            {
                // The first line of each script is one CREATE TABLE command and the lines after it
                // are its fields, so script.txt counts as one command.
                File.WriteAllText(Path.Combine(project, "script.txt"), "CREATE TABLE Monster\nattack int\nlabel text\n");
                File.WriteAllText(Path.Combine(project, "bad.txt"), "CREATE TABLE Ghost\nfear intt\n");
                File.WriteAllText(Path.Combine(project, "loader.txt"), "CREATE TABLE Ghost\nicon unitySprite loader=NoSuchLoader\n");
                // "Save Repo" runs only after the first script. No save follows the later runs, so
                // the saved file can hold Monster but not Ghost.
                var output = RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Settings", "click CommandLine",
                    "file script.txt", "click Run file", "dump",
                    "click Save Repo",
                    "file bad.txt", "click Run file", "dump",
                    "click Database", "dump",
                    "click Settings", "file loader.txt", "click Run file", "dump"), true);
                Assert.Contains("1 commands executed successfully.", output);
                var repo = ReadDatabase(project);
                var monster = repo.GetMeta("Monster");
                Assert.NotNull(monster);
                Assert.NotNull(monster.GetField("attack", false));
                Assert.NotNull(monster.GetField("label", false));
                // The Ghost table was not saved, either from the failing scripts or from the
                // absence of a later save.
                Assert.Null(repo.GetMeta("Ghost"));

                // Frames in order: 0 after script.txt, 1 after bad.txt, 2 for the Database tab, 3
                // after loader.txt.
                var frames = output.Split("== BGRepoWindow").Skip(1).ToArray();
                Assert.Contains("<color=#e22626>error</color>", frames[1]);
                Assert.Contains("Error: Unknown field type for 'CREATE TABLE' command, line(2) : intt", frames[1]);
                Assert.Contains("[Label] Monster: ", frames[2]);
                Assert.Contains("Error: Can not find class for loader at line(2), class=NoSuchLoader", frames[3]);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// The first session clicks and dumps each settings view, then changes one backup setting
        /// and saves the settings. The second session checks that the setting was kept and maps a
        /// renamed enum type through Enumerations.
        /// </summary>
        [Fact]
        public void SettingsViewsDrawAndAChangedSettingIsKeptInTheSettingsFile()
        {
            var project = NewProjectWithDatabase();
            // an enum field whose type was renamed (Game.OldColor -> Game.NewColor, a script of the project)
            var repo = ReadDatabase(project);
            // The enum field is created with a system type and then given a type name,
            // Game.OldColor, that no type in the project has. The script written below declares
            // only Game.NewColor.
            new BGFieldEnum(repo.GetMeta("Hero"), "color", typeof(DayOfWeek)).ConfigFromString("Game.OldColor");
            File.WriteAllBytes(Path.Combine(project, DatabasePath), new BGRepoBinary().Write(repo));
            File.WriteAllText(Path.Combine(project, "Assets/Scripts/Colors.cs"), "namespace Game { public enum NewColor { Red, Blue } }");
            try
            {
                // The view order sets the frame indexes the assertions use. For example,
                // Preferences is frame 1 and CommandLine is frame 8.
                var views = new[]
                {
                    "Main", "Preferences", "Local Backups", "MonoBehavior code generation", "Visual Scripting (ex-Bolt)", "Playmaker",
                    "Flow Canvas", "Enumerations", "CommandLine", "Data Binding", "Delta Mode"
                };
                // Each view adds one dumped frame, and the final Local Backups change adds one
                // more, so there are views.Length + 1 frames, twelve in all.
                var output = RunOk(project, "menu Window/BGDatabase\nclick Settings\n" + string.Join("\n", views.Select(v => "click \"" + v + "\"\ndump")) +
                                            "\nclick \"Local Backups\"\nset \"Number of instant backups (0-10)\" 5\nclick Save settings\ndump\n");
                var frames = output.Split("== BGRepoWindow").Skip(1).ToArray();
                Assert.Equal(views.Length + 1, frames.Length);
                Assert.Contains("[TextField] Database path (Resources):: Assets/Resources/bansheegz_database.bytes", frames[0]);
                Assert.Contains("[ColorField] Current row highlight color (Light skin)", frames[1]);
                Assert.Contains("[Label] MonoBehavior Classes", frames[3]);
                Assert.Contains("[Label] Visual Scripting units", frames[4]);
                Assert.Contains("[Label] Playmaker Actions", frames[5]);
                Assert.Contains("[Label] Flow Canvas nodes", frames[6]);
                Assert.Contains("[Button] Type names mapping", frames[7]);
                Assert.Contains("[Button] Run file", frames[8]);
                Assert.Contains("[Label] Binders in opened scenes", frames[9]);

                // Enumerations: the old type name is mapped to the new one; reloaded and saved, the field keeps the new name
                output = RunOk(project, "menu Window/BGDatabase\nclick Settings\nclick \"Local Backups\"\ndump\n" +
                                        "click Enumerations\nclick \"Press to add\"\nset \"\" Game.OldColor\nset \"Not found\" Game.NewColor\n" +
                                        "click Reload\nwindow BGRepoWindow\nwindow BGRepoWindow\nclick \"Save repo\"\nwindow BGRepoWindow\nwindow BGRepoWindow\n");
                Assert.Contains("[TextField] Number of instant backups (0-10): 5", output);
                // The test expects no settings file at Assets/_settings.json after the settings
                // were saved.
                Assert.False(File.Exists(Path.Combine(project, "Assets/_settings.json")));
                // After the mapping, reload and save, the enum field's config string holds the new
                // type name.
                Assert.Equal("Game.NewColor", ReadDatabase(project).GetMeta("Hero").GetField("color", false).ConfigToString());
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// With the Settings add-on enabled, the file format, zipping and encryption it chooses
        /// apply to the saved database file. The JSON save is checked as text, and the binary save
        /// is checked by its bytes and by reading it back.
        /// </summary>
        [Fact]
        public void SettingsAddonIsEnabledAndItsFormatZipAndEncryptorAreUsedForTheSavedFile()
        {
            var project = NewProjectWithDatabase();
            try
            {
                // the Addons list row "Settings" is the second control with that text (the Settings tab is the first)
                RunOk(project, string.Join("\n", "menu Window/BGDatabase", "click Addons", "click Settings #2", "click Enabled", "click JSON", "click Save All", "dump"));
                // The JSON format writes plain text, so the table list and the row names can be
                // found in the file as strings.
                var file = Path.Combine(project, DatabasePath);
                var text = System.Text.Encoding.UTF8.GetString(File.ReadAllBytes(file));
                Assert.Contains("\"metas\":[", text);
                Assert.Contains("\"Arthur\"", text);

                // reopen: the JSON file loads; then binary, zipped and encrypted
                var output = RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Database", "click Item", "dump",
                    "click Addons", "click Settings #2", "click Binary", "click Zipped content",
                    "set \"Encryptor class\" BansheeGz.BGDatabase.BGEncryptorAes", "set \"\" secret", "click Check encryptor",
                    "click Save All", "dump"));
                // The Item row shown after reopening proves that the JSON file loaded.
                Assert.Contains("[TextField] 0: Sword", output);
                // "Check encryptor" shows this dialog for the chosen class and the key typed into
                // the unlabeled field.
                Assert.Contains("[Dialog] Information: It seems like it works ok.", output);
                var bytes = File.ReadAllBytes(file);
                text = System.Text.Encoding.UTF8.GetString(bytes);
                // The binary file starts with the BGDB text. Because the content is zipped and
                // encrypted, neither row nor table names appear in it.
                Assert.StartsWith("BGDB", text);
                Assert.DoesNotContain("Arthur", text);
                Assert.DoesNotContain("Hero", text);
                // BGRepoBinary reads the saved bytes back in this process. The add-on settings and
                // the Item owner relation both come through the read.
                var repo = new BGRepoBinary().Read(bytes);
                var settings = repo.Addons.Get<BGAddonSettings>();
                Assert.True(settings.ZippedContent && settings.Format == BGAddonSettings.FormatEnum.Binary);
                Assert.Equal(typeof(BGEncryptorAes).FullName, settings.EncryptorType);
                Assert.Equal("Arthur", ((BGFieldRelationSingle) repo.GetMeta("Item").GetField("owner", false))[0].Name);

                // A third session shows that the editor loads the encrypted file and that the
                // add-on page keeps its settings, including the key in the text area with no
                // label.
                output = RunOk(project, "menu Window/BGDatabase\nclick Database\nclick Hero\ndump\nclick Addons\nclick Settings #2\ndump\n");
                Assert.Contains("[TextField] 0: Arthur", output);
                var frame = LastFrame(output);
                Assert.Contains("[Toggle] Enabled: true", frame);
                Assert.Contains("[Toggle] Zipped content: true", frame);
                Assert.Contains("[Popup] Encryptor class: BansheeGz.BGDatabase.BGEncryptorAes", frame);
                Assert.Contains("[TextArea] : secret", frame);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
    

        /// <summary>
        /// The legacy MonoBehavior generator is set up from the Settings tab. "Use default #2" and
        /// "Generate #2" pick the second control with each text on that view.
        /// </summary>
        [Fact]
        public void RepoDnaGeneratorWritesClassesThatCompileAgainstTheRuntime()
        {
            var project = NewProjectWithDatabase();
            try
            {
                var output = RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Settings", "click \"MonoBehavior code generation\"", "click \"Legacy (obsolete)\"",
                    "click Use default #2", "file Assets/Scripts/Dna.cs", "click \"Choose file\"", "set \"Repository class (*)\" GameDna",
                    "click Save settings", "click Generate #2"));
                Assert.Contains("[Dialog] Information: Generated ok!", output);
                var code = File.ReadAllText(Path.Combine(project, "Assets/Scripts/Dna.cs"));
                // The repository class takes its name from the "Repository class (*)" field, and
                // each table field becomes a typed BGDnaField declaration named after the field.
                Assert.Contains("public partial class GameDna : BGDna", code);
                Assert.Contains("new BGDnaField<System.Int32>(this, \"hp\")", code);
                // a second run: the editor compiles the generated file with the project's scripts
                Assert.DoesNotContain(": error CS", RunOk(project, "menu Window/BGDatabase\n"));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
    

        /// <summary>a spreadsheet book1 in the Google Sheets stand-in's data folder: a Hero sheet (Orc 99, Troll 77) and an Item sheet (Axe of Troll, and Club without an id)</summary>
        private static string NewSpreadsheet(string project)
        {
            var data = Path.Combine(project, "sheets");
            Directory.CreateDirectory(data);
            var repo = ReadDatabase(project);
            string Id(string meta, int row) => repo.GetMeta(meta).GetEntity(row).Id.ToString();
            // Each sheet has a title, and its values start with a header row (_id, name, then the
            // field) followed by one array per row.
            File.WriteAllText(Path.Combine(data, "book1.json"), "{\"sheets\":[" +
                $"{{\"properties\":{{\"title\":\"Hero\"}},\"values\":[[\"_id\",\"name\",\"hp\"],[\"{Id("Hero", 0)}\",\"Orc\",99],[\"{Id("Hero", 1)}\",\"Troll\",77]]}}," +
                $"{{\"properties\":{{\"title\":\"Item\"}},\"values\":[[\"_id\",\"name\",\"owner\"],[\"{Id("Item", 0)}\",\"Axe\",\"{Id("Hero", 1)}\"],[\"\",\"Club\",\"\"]]}}]}}");
            // Returns the data folder so the tests can pass it to StandInServer.Start and add more
            // files to it.
            return data;
        }

        [Fact]
        public void LiveUpdateBringsTheSheetsValuesOnANewRunAndAWrongSpreadsheetIdLogsTheError()
        {
            var project = NewProjectWithDatabase();
            var data = NewSpreadsheet(project);
            // The server serves the data folder and returns its base address in url. It stops when
            // the using block ends.
            using (StandInServer.Start("GoogleSheets", out var url, data))
            {
                // The host process inherits this variable, so it must be set before the first
                // RunOk.
                Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, url);
                try
                {
                    // The first session only configures and saves the add-on: spreadsheet book1,
                    // an API key, the Info log level and Transfer merge mode.
                    RunOk(project, string.Join("\n",
                        "menu Window/BGDatabase", "click Addons", "click LiveUpdate", "click Enabled", "set \"Spreadsheet Id\" book1", "set \"API key\" key",
                        "click Parameters", "click In Builds only", "set \"Log level\" Info", "click Merge settings", "set \"Merge Mode\" Transfer", "click Save All", "dump"));
                    // In the next session the add-on loads the sheet as the database opens, so the
                    // window shows the sheet's values while the file on disk still holds the
                    // original rows.
                    var output = RunOk(project, "menu Window/BGDatabase\nclick Database\nclick Hero\ndump\nclick Item\ndump\nclick Addons\nclick LiveUpdate\nclick Last log\ndump\n");
                    Assert.Contains("[TextField] 0: Orc", output);
                    Assert.Contains("[TextField] 1: Troll", output);
                    Assert.Contains("99", output);
                    // Club has no id and appears as Item row 1, after Axe in row 0.
                    Assert.Contains("[TextField] 1: Club", output);
                    Assert.Contains("Import table Hero from sheet Hero", LastFrame(output));

                    // The file on disk still holds the original rows. Only the spreadsheet id is
                    // changed, so the next session requests a book that does not exist.
                    var repo = ReadDatabase(project);
                    repo.Addons.Get<BGAddonLiveUpdate>().SpreadsheetId = "nosuch";
                    File.WriteAllBytes(Path.Combine(project, DatabasePath), new BGRepoBinary().Write(repo));
                    output = RunOk(project, "menu Window/BGDatabase\nclick Database\nclick Hero\ndump\nclick Addons\nclick LiveUpdate\nclick Last log\ndump\n");
                    // When the request fails, the window keeps the rows from the file, and the
                    // error shows both in the status label and in the last log.
                    Assert.Contains("[TextField] 0: Arthur", output);
                    Assert.Contains("[Label] Status error. Google Sheets request GET", output);
                    Assert.Contains("[Error] Google Sheets request GET", LastFrame(output));
                }
                finally
                {
                    // Clearing the variable in finally stops later host runs in this collection
                    // from inheriting the address.
                    Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, null);
                    Directory.Delete(project, true);
                }
            }
        }

        [Fact]
        public void LiveUpdateReadsTheVisualizationApiWithoutKeyAndEachWebServerUrlIntoItsTable()
        {
            var project = NewProjectWithDatabase();
            var data = NewSpreadsheet(project);
            // a web server's JSON in the form the Export/Import tab writes, with other names
            var repo = ReadDatabase(project);
            // The renamed rows go only into rows.json. The database file keeps Arthur and Sword,
            // so Paladin or Mace in the window can only come from that JSON.
            repo.GetMeta("Hero").GetEntity(0).Name = "Paladin";
            repo.GetMeta("Item").GetEntity(0).Name = "Mace";
            // EntitiesOnly export writes just the row data, in the same form the Export/Import tab
            // uses.
            File.WriteAllText(Path.Combine(data, "rows.json"), BGJson.ToJson(repo, new BGJson.ExportRequest {mode = BGJsonTransferModeEnum.EntitiesOnly}).ToString());
            // Both servers serve the same data folder. The Google Sheets server answers the sheet
            // requests and the second server serves rows.json.
            using (StandInServer.Start("GoogleSheets", out var url, data))
            using (StandInServer.Start("PluginsSite", out var site, data))
            {
                Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, url);
                try
                {
                    // The Visualization API source is set without an API key. This differs from
                    // the previous test, which set one.
                    RunOk(project, string.Join("\n", "menu Window/BGDatabase", "click Addons", "click LiveUpdate", "click Enabled", "click \"Visualization API\"",
                        "set \"Spreadsheet Id\" book1", "click Parameters", "click In Builds only", "click Merge settings", "set \"Merge Mode\" Transfer", "click Save All"));
                    const string script = "menu Window/BGDatabase\nclick Database\nclick Hero\ndump\nclick Item\ndump\nclick Addons\nclick LiveUpdate\ndump\n";
                    var output = RunOk(project, script);
                    Assert.Contains("[TextField] 0: Orc", output);
                    Assert.Contains("99", output);
                    Assert.Contains("[TextField] 0: Axe", output);
                    Assert.Contains("[Label] Status ok.", output);

                    // WebServer: an Excel URL for Item (its Hero sheet stays out) and a JSON URL for Hero (its Item rows stay out)
                    repo = ReadDatabase(project);
                    // The source changes to WebServer with two URLs. Each is bound to a single
                    // table by MetaId, so each fills only that table.
                    var addon = repo.Addons.Get<BGAddonLiveUpdate>();
                    addon.SourceType = BGLiveUpdateSourceTypeEnum.WebServer;
                    var excel = addon.Urls.AddUrl();
                    // The export path on the sheets server returns book1 in Excel form. It is
                    // bound to Item, so its Hero sheet is not imported.
                    excel.URL = url + "/spreadsheets/d/book1/export";
                    excel.URLType = BGLiveUpdateUrlTypeEnum.Excel;
                    excel.MetaId = repo.GetMeta("Item").Id.ToString();
                    var json = addon.Urls.AddUrl();
                    json.URL = site + "/rows.json";
                    json.MetaId = repo.GetMeta("Hero").Id.ToString();
                    File.WriteAllBytes(Path.Combine(project, DatabasePath), new BGRepoBinary().Write(repo));
                    output = RunOk(project, script);
                    // Hero comes from rows.json (Paladin) and Item from the Excel export (Axe).
                    // The missing Orc and Mace show that neither URL filled the other table.
                    Assert.Contains("[TextField] 0: Paladin", output);
                    Assert.Contains("[TextField] 0: Axe", output);
                    Assert.DoesNotContain("Orc", output);
                    Assert.DoesNotContain("Mace", output);
                }
                finally
                {
                    Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, null);
                    Directory.Delete(project, true);
                }
            }
        }

        [Fact]
        public void LiveUpdateResolvesValuesLoadsAsynchronouslyAndAppliesTheLastDataWhenTheSourceIsGone()
        {
            var project = NewProjectWithDatabase();
            var data = NewSpreadsheet(project);
            // The resolver class is written into the project's scripts for the host to compile. It
            // upper-cases values of the name field and leaves other fields as they are.
            File.WriteAllText(Path.Combine(project, "Assets/Scripts/Upper.cs"), "public class Upper : BansheeGz.BGDatabase.BGLiveUpdateValueResolver {\n" +
                "    public string Resolve(BansheeGz.BGDatabase.BGField field, string value) => field.Name == \"name\" ? value.ToUpperInvariant() : value;\n}\n");
            const string script = "menu Window/BGDatabase\nwait\nclick Database\nclick Hero\ndump\nclick Addons\nclick LiveUpdate\nclick Last log\ndump\n";
            try
            {
                string output;
                using (StandInServer.Start("GoogleSheets", out var url, data))
                {
                    Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, url);
                    // The add-on is set to load asynchronously, to apply the last loaded data when
                    // loading fails, and to pass values through the Upper resolver.
                    RunOk(project, string.Join("\n", "menu Window/BGDatabase", "click Addons", "click LiveUpdate", "click Enabled", "set \"Spreadsheet Id\" book1",
                        "set \"API key\" key", "click Parameters", "click In Builds only", "click Force asynchronous", "click Apply last data on failure",
                        "set \"Value resolver type\" Upper", "click Merge settings", "set \"Merge Mode\" Transfer", "click Save All"));
                    output = RunOk(project, script);
                    // ORC in upper case shows that the resolver ran on the imported name.
                    Assert.Contains("[TextField] 0: ORC", output);
                }

                // the stand-in has stopped: the last data loaded is applied
                output = RunOk(project, script);
                // The server stopped when its using block ended, so this session's request fails.
                // The last loaded data, already resolved, is applied and a warning is logged.
                Assert.Contains("[TextField] 0: ORC", output);
                Assert.Contains("[Warning] Loading failed: the last data loaded", LastFrame(output));

                var repo = ReadDatabase(project);
                // A resolver type that cannot be found stops the update, so the window shows the
                // file's own Arthur row.
                repo.Addons.Get<BGAddonLiveUpdate>().ValueResolverType = "NoSuchResolver";
                File.WriteAllBytes(Path.Combine(project, DatabasePath), new BGRepoBinary().Write(repo));
                output = RunOk(project, script);
                Assert.Contains("[Label] Status error. Value resolver type NoSuchResolver is not found", output);
                Assert.Contains("[TextField] 0: Arthur", output);
            }
            finally
            {
                Environment.SetEnvironmentVariable(BGDsGoogleSheets.UrlVariable, null);
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void DeltaModeOnANewEmptyDeltaFileKeepsAnEditInTheDeltaAndNotInTheDatabase()
        {
            var project = NewProjectWithDatabase();
            try
            {
                // A delta file is created at Assets/delta.bytes and delta mode is enabled. Then
                // the unlabeled field of Hero's first row is set to 12 and everything is saved.
                RunOk(project, string.Join("\n", "menu Window/BGDatabase", "click Settings", "click \"Delta Mode\"",
                    "set \"Delta file path\" Assets/delta.bytes", "click \"Save settings\"", "click \"Create new file at current location\"",
                    "click Enable", "click Database", "click Hero", "set \"\" 12", "click \"Save All\"", "dump"));
                // The main database still holds Arthur's original hp of 10, because the edit was
                // kept out of it.
                Assert.Equal(10, ((BGFieldInt) ReadDatabase(project).GetMeta("Hero").GetField("hp", false))[0]);
                // The edit went into the delta file, which is no longer empty.
                Assert.NotEmpty(File.ReadAllBytes(Path.Combine(project, "Assets/delta.bytes")));

                var output = RunOk(project, "menu Window/BGDatabase\nclick Database\nclick Hero\ndump\n");
                Assert.Contains("[Label] Delta (0/1/0):", output);
                // On reopening, the window shows the delta label and the value 12, which can come
                // only from the delta file since the main file holds 10.
                Assert.Contains("[IntField] : 12", output);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
    }
}
