/*
 * Each test drives the editor host through a scripted run on a fresh project, then checks the
 * dialog and label lines in the printed output and the files the run left behind. Configure builds
 * the command lines that set up one code generator's Settings view; the first test chains it three
 * times and later regenerates with no script settings at all, and the second feeds settings that
 * must fail. The third test writes a package and a plug-in list into a folder, serves them through
 * StandInServer and points the editor at them with BG_PLUGINS_URL. Every test deletes its project
 * in a finally block, so a failed assertion leaves no directory behind.
 */
using System;
using System.Formats.Tar;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Run through the host from `menu Window/BGDatabase`: the visual-scripting generators (Bolt units,
    /// FlowCanvas nodes, Playmaker actions), configured in their Settings views, write a class per table into the
    /// configured file; the maker's plug-in list from the download site's stand-in (stubs/PluginsSite).
    /// </summary>
    public class PluginsJobTests
    {
        /// <summary>
        /// The result is one newline-joined block of host commands. The view name is quoted because
        /// names such as Flow Canvas contain spaces. Use default is clicked before the prefix and
        /// file are entered, so the two custom entries are set after the reset. The file line comes
        /// before click Choose file, so the path is already given when the chooser button is
        /// pressed. For example, ("Playmaker", "Assets/Scripts/Playmaker.cs", "PM_") yields five
        /// lines ending in file Assets/Scripts/Playmaker.cs and click Choose file.
        /// </summary>
        private static string Configure(string view, string file, string prefix) => string.Join("\n",
            "click \"" + view + "\"", "click Use default", "set \"Class names prefix\" " + prefix,
            "file " + file, "click Choose file");

        /// <summary>
        /// All three generators are configured, saved and run in one host process, each block
        /// finishing with Save settings and then Generate.
        /// </summary>
        [Fact]
        public void BoltFlowCanvasAndPlaymakerGeneratorsWriteAClassPerTableAndRegenerateFromKeptSettings()
        {
            var project = AddonsJobTests.NewProjectWithDatabase();
            try
            {
                var output = AddonsJobTests.RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Settings",
                    Configure("Visual Scripting (ex-Bolt)", "Assets/Scripts/Bolt.cs", "VS_"), "click Save settings", "click Generate",
                    Configure("Flow Canvas", "Assets/Scripts/Flow.cs", "FC_"), "click Save settings", "click Generate",
                    Configure("Playmaker", "Assets/Scripts/Playmaker.cs", "PM_"), "click Save settings", "click Generate"));
                // Regex.Escape is needed because the brackets and the exclamation mark are regex
                // metacharacters. Counting exactly three matches shows that each Generate click
                // succeeded, not only one of them.
                Assert.Equal(3, Regex.Matches(output, Regex.Escape("[Dialog] Information: Generated ok!")).Count);

                var bolt = File.ReadAllText(Path.Combine(project, "Assets/Scripts/Bolt.cs"));
                var flow = File.ReadAllText(Path.Combine(project, "Assets/Scripts/Flow.cs"));
                var playmaker = File.ReadAllText(Path.Combine(project, "Assets/Scripts/Playmaker.cs"));
                // The class name is prefix + table + "GetById", so prefix VS_ and table Hero must
                // give VS_HeroGetById in the first file. Each table must appear in all three
                // files.
                foreach (var table in new[] {"Hero", "Item"})
                {
                    Assert.Contains("public partial class VS_" + table + "GetById : Unit", bolt);
                    Assert.Contains("public partial class FC_" + table + "GetById : FlowNode", flow);
                    Assert.Contains("public partial class PM_" + table + "GetById : FsmStateAction", playmaker);
                }

                // a member per field
                Assert.Contains("public ValueOutput hp;", bolt);
                Assert.Contains("public ValueOutput speed;", bolt);
                Assert.Contains("public ValueOutput owner;", bolt);
                // In this file the per-field members are getter methods whose return types follow
                // the field types: hp gives System.Int32 and speed gives System.Single. For owner,
                // only the method name is pinned.
                Assert.Contains("public System.Int32 __gethp(", flow);
                Assert.Contains("public System.Single __getspeed(", flow);
                Assert.Contains("__getowner(", flow);
                // This file wraps values in Fsm types per field type. The leading space in "
                // owner;" makes the match end a declaration rather than fall inside a longer
                // identifier.
                Assert.Contains("public FsmInt hp;", playmaker);
                Assert.Contains("public FsmFloat speed;", playmaker);
                Assert.Contains(" owner;", playmaker);

                // reopen: the header CodeGen button runs all three generators from the settings file
                foreach (var name in new[] {"Bolt", "Flow", "Playmaker"}) File.Delete(Path.Combine(project, "Assets/Scripts/" + name + ".cs"));
                // The three files were deleted above and this run only clicks CodeGen, so their
                // reappearance with the same prefixes shows that prefixes and paths come from the
                // settings saved in the first run.
                output = AddonsJobTests.RunOk(project, "menu Window/BGDatabase\nclick CodeGen\n");
                Assert.Contains("[Dialog] Information: Generated ok!", output);
                Assert.Contains("public partial class VS_HeroGetById : Unit", File.ReadAllText(Path.Combine(project, "Assets/Scripts/Bolt.cs")));
                Assert.Contains("public partial class FC_HeroGetById : FlowNode", File.ReadAllText(Path.Combine(project, "Assets/Scripts/Flow.cs")));
                Assert.Contains("public partial class PM_HeroGetById : FsmStateAction", File.ReadAllText(Path.Combine(project, "Assets/Scripts/Playmaker.cs")));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// Both the missing output file and the non-identifier prefix are reported through the
        /// generators' own error dialogs.
        /// </summary>
        [Fact]
        public void GeneratorMistakesShowTheGeneratorMessage()
        {
            var project = AddonsJobTests.NewProjectWithDatabase();
            try
            {
                // no output file set (Bolt, FlowCanvas); a class prefix that is not an identifier start (Playmaker)
                var output = AddonsJobTests.RunOk(project, string.Join("\n",
                    "menu Window/BGDatabase", "click Settings",
                    "click \"Visual Scripting (ex-Bolt)\"", "click Use default", "click Save settings", "click Generate",
                    "click \"Flow Canvas\"", "click Use default", "click Save settings", "click Generate",
                    Configure("Playmaker", "Assets/Scripts/Playmaker.cs", "9PM"), "click Save settings", "click Generate"), true);
                // The double space inside the bracketed generator name is part of the expected
                // text, and the match is exact.
                Assert.Contains("[Dialog] Error: [Visual Scripting  units generator] error: Source File is not defined", output);
                Assert.Contains("[Dialog] Error: [Flow Canvas nodes generator] error: Source File is not defined", output);
                // The prefix 9PM starts with a digit, which fails the check, even though an output
                // path was set for this generator.
                Assert.Contains("error: Class Prefix should start with a letter or underscore", output);
                // Because the prefix check failed, no file may be written even though the path was
                // valid.
                Assert.False(File.Exists(Path.Combine(project, "Assets/Scripts/Playmaker.cs")));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void PluginsListFromTheSiteShowsVersionsAndUpdateMarkImportsAPackageAndChecksDependencies()
        {
            var project = AddonsJobTests.NewProjectWithDatabase();
            // This folder holds the package and plugins.json and is handed to the server, so its
            // files are served under the returned url.
            var data = Path.Combine(project, "site");
            Directory.CreateDirectory(data);
            // a package of one asset: <guid>/pathname, <guid>/asset, <guid>/asset.meta in a gzipped tar
            using (var tar = new TarWriter(new GZipStream(File.Create(Path.Combine(data, "sample.unitypackage")), CompressionLevel.Optimal)))
                foreach (var (entry, text) in new[] {("pathname", "Assets/Sample/readme.txt"), ("asset", "sample plug-in"), ("asset.meta", "fileFormatVersion: 2\nguid: 5e1ec7ed5e1ec7ed5e1ec7ed5e1ec7ed\n")})
                    tar.WriteEntry(new PaxTarEntry(TarEntryType.RegularFile, "5e1ec7ed5e1ec7ed5e1ec7ed5e1ec7ed/" + entry) {DataStream = new MemoryStream(Encoding.UTF8.GetBytes(text))});
            // a list read a moment ago and empty: only "Update now" brings the site's list
            Directory.CreateDirectory(Path.Combine(project, "BGDatabaseSettings"));
            // readTime is DateTime.Now.Ticks, so the cached list counts as just read and is not
            // fetched again on its own.
            File.WriteAllText(Path.Combine(project, "BGDatabaseSettings", "bgdatabase-plugins.json"), "{\"readTime\":" + DateTime.Now.Ticks + ",\"plugins\":[]}");
            // The server runs only inside this using block. Its url is known only after Start,
            // which is why plugins.json is written afterwards, with the url embedded.
            using (StandInServer.Start("PluginsSite", out var url, data))
            {
                // Both entries download the same package. The first entry has version 1.2 and a
                // pluginClass that the test expects to be installed at version 1.1, which produces
                // the update mark. The second entry's dependency names a class to check that the
                // test expects to be missing, which produces the dialog about the required asset.
                File.WriteAllText(Path.Combine(data, "plugins.json"), "{\"plugins\":[" +
                    "{\"id\":\"00000000-0000-0000-0000-000000000001\",\"name\":\"Addressables\",\"version\":\"1.2\",\"pluginClass\":\"BansheeGz.BGDatabase.Editor.BGAssetLoaderManagerAddressablesDelegate\"," +
                    "\"url\":\"" + url + "/addressables\",\"downloadUrl\":\"" + url + "/sample.unitypackage\"}," +
                    "{\"id\":\"00000000-0000-0000-0000-000000000002\",\"name\":\"Sample\",\"version\":\"1.0\",\"pluginClass\":\"Sample.SamplePlugin\",\"downloadUrl\":\"" + url + "/sample.unitypackage\"," +
                    "\"dependencies\":[{\"classToCheck\":\"Missing.Asset\",\"asset\":\"Missing asset\"}]}]}");
                // The variable is read by the editor inside the host run, so it must be set before
                // RunOk. It is cleared in finally because it is process-wide state.
                Environment.SetEnvironmentVariable("BG_PLUGINS_URL", url + "/plugins.json");
                try
                {
                    // The first entry is selected and dumped, then Home page opens its url and
                    // Import silently installs the package. The second entry is selected, dumped
                    // and imported, which raises the dependency check.
                    var output = AddonsJobTests.RunOk(project, string.Join("\n", "menu Window/BGDatabase", "click Plugins", "click Update now",
                        "click Addressables", "dump", "click Home page", "click Import silently", "click Sample", "dump", "click Import silently"));
                    Assert.Contains("[Tab] Plugins: selected marked BGUpdateAvailable", output);
                    Assert.Contains("[Label] Installed (version 1.1)", output);
                    Assert.Contains("[Label] Last plugin version : 1.2", output);
                    Assert.Contains("[Label] Update available!", output);
                    Assert.Contains("[OpenURL] " + url + "/addressables", output);
                    // The imported file sits at the path held in the pathname entry of the tar,
                    // and its content is the asset entry of the tar.
                    Assert.Equal("sample plug-in", File.ReadAllText(Path.Combine(project, "Assets", "Sample", "readme.txt")));
                    Assert.Contains("[Label] Not installed", output);
                    Assert.Contains("[Dialog] Information: It looks like the required asset [Missing asset] is not installed!", output);
                }
                finally
                {
                    // Cleared before the project is deleted, so later runs in this process do not
                    // read a url whose server is gone.
                    Environment.SetEnvironmentVariable("BG_PLUGINS_URL", null);
                    Directory.Delete(project, true);
                }
            }
        }
    }
}
