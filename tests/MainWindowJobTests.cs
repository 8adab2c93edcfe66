/*
 * Drives the editor window end to end. HostRunner.Run takes a project folder and a
 * newline-separated script of commands (menu, click, set, file, dump and others) and returns an
 * exit code plus captured output. Tests assert on the dump lines in that output and on database
 * files read back directly with BGRepoBinary. Each test makes a fresh project with
 * HostRunner.NewProject and deletes it in finally, so runs do not leak files into one another. The
 * tests cover a custom and a StreamingAssets location, creating a database through the window,
 * corrupt files, the create page's folder checks, and play mode.
 */
using System.IO;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Start-up (BGStartUp) and the main window (menu Window/BGDatabase), run through stubs/EditorHost.
    /// </summary>
    public class MainWindowJobTests
    {
        /// <summary>a database file with one table "Heroes" and one row "Conan"</summary>
        private static void WriteDatabase(string file)
        {
            var repo = new BGRepo();
            var meta = new BGMetaRow(repo, "Heroes");
            // The row becomes index 0 in the window, which the dumps show as "[TextField] 0:
            // Conan".
            meta.NewEntity().Name = "Conan";
            // The target folder may not exist yet in a fresh project, so it is created before the
            // write.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, new BGRepoBinary().Write(repo));
        }

        /// <summary>
        /// The file is read without the window, so assertions check what was actually written to
        /// disk.
        /// </summary>
        private static BGRepo ReadDatabase(string file) => new BGRepoBinary().Read(File.ReadAllBytes(file));

        [Fact]
        public void StartUpLoadsTheDatabaseOfTheCustomLocation()
        {
            // the custom location: a database file anywhere under Assets, found by the guid its .meta holds
            var project = HostRunner.NewProject();
            try
            {
                var file = Path.Combine(project, "Assets", "MyDb", "bansheegz_database.bytes");
                WriteDatabase(file);
                // The .meta gives the file a guid; the dump expects the window to report this path
                // as the custom database path.
                File.WriteAllText(file + ".meta", "fileFormatVersion: 2\nguid: 3637ea689da0cff4b8d5c0fb5d609c15\n");

                // Settings then Main shows the path field, and Database then Heroes shows the
                // rows; each dump appends the current frame to the output.
                var (exitCode, output) = HostRunner.Run(project, "menu Window/BGDatabase\nclick Settings\nclick Main\ndump\nclick Database\nclick Heroes\ndump\n");

                Assert.Equal(0, exitCode);
                Assert.DoesNotContain("[Exception]", output);
                Assert.Contains("[TextField] Database path (Custom):: Assets/MyDb/bansheegz_database.bytes", output);
                Assert.Contains("[TextField] 0: Conan", output);

                // the same file in StreamingAssets: loaded, edited and saved there
                var streaming = Path.Combine(project, "Assets", "StreamingAssets", "bansheegz_database.bytes");
                Directory.CreateDirectory(Path.GetDirectoryName(streaming));
                File.Move(file, streaming);
                // The file moves to StreamingAssets and its .meta is deleted, leaving only the
                // StreamingAssets copy for the second run.
                File.Delete(file + ".meta");
                var (exitCode2, output2) = HostRunner.Run(project, "menu Window/BGDatabase\nclick Database\nclick Heroes\nset 0 Kull\nclick Save All\n");
                // The output is passed as the failure message so a non-zero exit shows what the
                // window printed.
                Assert.True(exitCode2 == 0, output2);
                Assert.DoesNotContain("[Exception]", output2);
                // Reading the StreamingAssets file back confirms Save All wrote to the place the
                // database was loaded from.
                Assert.Equal("Kull", ReadDatabase(streaming).GetMeta("Heroes").GetEntity(0).Name);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void MainWindowCreatesDatabaseSwitchesTabsSavesAndReopens()
        {
            var project = HostRunner.NewProject();
            try
            {
                // The Resources folder must exist before the run because the create page's "file
                // Assets/Resources" step chooses it.
                Directory.CreateDirectory(Path.Combine(project, "Assets", "Resources"));
                // The script creates the database file, adds table "Heroes" and a row named Conan,
                // dumps every tab once, then saves.
                var (exitCode, output) = HostRunner.Run(project, @"menu Window/BGDatabase
dump
click Create new database file >>
file Assets/Resources
click Choose
click Create >>
click Configuration
click BGButtonAdd
set Meta name Heroes
click Add
click Database
click Heroes
click Press to add
set 0 Conan
click Configuration
dump
click Scene Explorer
dump
click Merge Tool
dump
click Export/Import
dump
click Plugins
dump
click Addons
dump
click Settings
dump
click Database
click Save All
dump
");
                Assert.Equal(0, exitCode);
                Assert.DoesNotContain("[Exception]", output);
                Assert.Contains("[HelpBox] Info: It looks like there is no database file in your project", output);
                Assert.Contains("[TextField] 0: Conan", output);
                // Every tab is expected to appear as a toolbar entry in the captured frames.
                foreach (var tab in new[] {"Configuration", "Scene Explorer", "Merge Tool", "Export/Import", "Plugins", "Addons", "Settings"}) Assert.Contains("[Toolbar] : " + tab, output);

                // the database file and the settings file named after the database file's guid
                var file = Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");
                var saved = ReadDatabase(file);
                Assert.Equal("Conan", saved.GetMeta("Heroes").GetEntity(0).Name);
                // The guid is the text after "guid: " up to the next newline, trimmed, taken from
                // the .meta the run wrote. The settings file is BGS_ plus that guid plus ".json"
                // under BGDatabaseSettings.
                var guid = File.ReadAllText(file + ".meta").Split("guid: ")[1].Split('\n')[0].Trim();
                var settings = Path.Combine(project, "BGDatabaseSettings", "BGS_" + guid + ".json");
                Assert.Contains("\"DatabaseLeftWidth\"", File.ReadAllText(settings));

                // a second run on the same project shows the same data; an unsaved edit is dropped by Reload
                var (exitCode2, output2) = HostRunner.Run(project, "menu Window/BGDatabase\nclick Database\nclick Heroes\ndump\nset 0 Thulsa\nclick Reload\ndump\ndump\ndump\n");
                Assert.Equal(0, exitCode2);
                Assert.DoesNotContain("[Exception]", output2);
                Assert.DoesNotContain("error, while loading database", output2);
                Assert.Contains("[TextField] 0: Conan", output2);
                Assert.Contains("[Dialog] Confirmation: Reloading will erase all unsaved changes. Are you sure?", output2);
                // Only the text from the last "== BGRepoWindow" marker on is checked, so the Conan
                // shown before the edit cannot satisfy the assertion.
                var lastFrame = output2.Substring(output2.LastIndexOf("== BGRepoWindow", System.StringComparison.Ordinal));
                Assert.Contains("[TextField] 0: Conan", lastFrame);
                // The file still holds Conan because Thulsa was never saved.
                Assert.Equal("Conan", ReadDatabase(file).GetMeta("Heroes").GetEntity(0).Name);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void CorruptDatabaseOrSettingsFileShowsTheLoadError()
        {
            var project = HostRunner.NewProject();
            try
            {
                var file = Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                // Plain text in place of a database file is expected to produce the load error
                // rather than an exception.
                File.WriteAllText(file, "not a database");

                var (exitCode, output) = HostRunner.Run(project, "menu Window/BGDatabase\ndump\n");

                Assert.Equal(0, exitCode);
                Assert.DoesNotContain("[Exception]", output);
                Assert.Contains("There was a following error, while loading database: Can not read database: the data is not a database file", output);
                // The window is expected to leave the unreadable file untouched.
                Assert.Equal("not a database", File.ReadAllText(file));

                // a good database with a broken settings file (the settings file is named after the database file's guid)
                WriteDatabase(file);
                // The settings file name depends on this guid, so the broken JSON below is the one
                // the window tries to load.
                File.WriteAllText(file + ".meta", "fileFormatVersion: 2\nguid: 0123456789abcdef0123456789abcdef\n");
                Directory.CreateDirectory(Path.Combine(project, "BGDatabaseSettings"));
                File.WriteAllText(Path.Combine(project, "BGDatabaseSettings", "BGS_0123456789abcdef0123456789abcdef.json"), "{ broken");

                var (exitCode2, output2) = HostRunner.Run(project, "menu Window/BGDatabase\ndump\n");

                Assert.Equal(0, exitCode2);
                Assert.Contains("There was a following error, while loading editor config: Error while loading editor settings: JSON parse error", output2);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void CreatePageRefusesAMissingOrWrongFolder()
        {
            var project = HostRunner.NewProject();
            try
            {
                Directory.CreateDirectory(Path.Combine(project, "Assets", "Data"));
                // `dump` waits for the page to slide in
                var (exitCode, output) = HostRunner.Run(project, @"menu Window/BGDatabase
click Create new database file >>
dump
click Create >>
set Database folder (under Resources) Assets/Data
click Create >>
dump
");
                Assert.Equal(0, exitCode);
                Assert.DoesNotContain("[Exception]", output);
                // The first Create with no folder set and the second with a folder outside
                // Resources are each expected to show their own error dialog, leaving the Create
                // button on the page.
                Assert.Contains("[Dialog] Error: Repo folder is not set", output);
                Assert.Contains("[Dialog] Error: You need to choose Resources directory", output);
                Assert.Contains("[Button] Create >>: ", output);
                // The search covers every subfolder of the project, so no database file may have
                // been created anywhere.
                Assert.Empty(Directory.GetFiles(project, "bansheegz_database.bytes", SearchOption.AllDirectories));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void PlayModeMarksTheHierarchyAndTheDatabaseWorksAfterItEnds()
        {
            // BGStartUp resets the database for play mode and reloads it after; the Hierarchy marks a row component E, a binder B
            var project = HostRunner.NewProject();
            try
            {
                var file = Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");
                WriteDatabase(file);
                // The script sets up objects Hero and Db with a row component and a binder, then
                // enters play mode and edits the row to Thulsa. After stopping, it sets Kull and
                // saves.
                var (exitCode, output) = HostRunner.Run(project, "menu Window/BGDatabase\nclick Database\nclick Heroes\ninspect BGEntityGo on Hero\ninspect BGDataBinderDatabaseGo on Db\n" +
                                                                 "play\ndump\nwindow BGRepoWindow\nset 0 Thulsa\nstop\nclick Heroes\nset 0 Kull\nclick Save All\ndump\n");
                Assert.Equal(0, exitCode);
                Assert.DoesNotContain("[Exception]", output);
                // The expected text requires each object to be immediately followed by its marker
                // label: E for Hero, B for Db.
                Assert.Contains("[Item] Hero: \n[Label] E: \n[Item] Db: \n[Label] B: ", output);
                // The file holds Kull, the value saved after play mode ended, which shows the
                // database still loads and saves afterwards.
                Assert.Equal("Kull", ReadDatabase(file).GetMeta("Heroes").GetEntity(0).Name);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
    }
}
