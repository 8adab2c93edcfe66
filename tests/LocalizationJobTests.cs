/*
 * Runs the localization add-on through EditorHost: building a database and locales from an empty
 * project, the BGLocalizationGo inspector, error messages, machine translation against a local
 * process, and merging another database's locale changes. NewLocalizedProject builds a ready repo
 * with locales en and fr and table Phrases. WriteDatabase writes it as a main file plus one file
 * per locale, and the host loads that set. RunOk runs a script and fails on a non-zero exit code
 * or any "[Exception]" line. The translation test starts a StandIn process, reads its addresses
 * from its output and types them into the Translation settings. Several checks depend on the order
 * in which values appear in the output.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Run through the host: the localization add-on (part 003) enabled from the Addons tab, locales and a
    /// localized field filled and saved to the locale files, reloaded; the BGLocalizationGo inspector; machine
    /// translation through the three service stand-ins (stubs/Translation); merge of locales; mistakes.
    /// </summary>
    public class LocalizationJobTests
    {
        /// <summary>
        /// Relative to the project folder; it is used both for writing and for loading the saved
        /// file back.
        /// </summary>
        private const string DatabasePath = "Assets/Resources/bansheegz_database.bytes";

        /// <summary>
        /// A project whose database has the localization add-on with locales en and fr (each with its language code for
        /// the three services) and the table "Phrases" (single values, string) with the row "greeting" (en: Hello).
        /// </summary>
        private static string NewLocalizedProject(out BGRepo repo)
        {
            var project = HostRunner.NewProject();
            repo = new BGRepo();
            var addon = new BGAddonLocalization();
            // The add-on is given the repo before it joins repo.Addons;
            // MistakesShowTheCodesOwnMessages sets it up in the same order.
            addon.OnBeforeAdd(repo);
            repo.Addons.Add(addon);
            var en = addon.Add("en");
            var fr = addon.Add("fr");
            // Adds three string columns to the locales table, one per translation service, holding
            // each locale's language code: "en" for en and "fr" for fr.
            foreach (var name in new[] {"watsonLanguage", "yandexLanguage", "amazonLanguage"})
            {
                var language = new BGFieldString(addon.LocalesMeta, name);
                language[en.Index] = "en";
                language[fr.Index] = "fr";
            }

            // A single-value localization table whose per-locale columns are strings; Set("en",
            // ...) fills the en column.
            var phrases = new BGMetaLocalizationSingleValue(repo, "Phrases", typeof(BGFieldLocaleString));
            var greeting = phrases.NewEntity();
            greeting.Name = "greeting";
            greeting.Set("en", "Hello");
            WriteDatabase(project, repo);
            return project;
        }

        /// <summary>the main file and one file per locale beside it</summary>
        private static void WriteDatabase(string project, BGRepo repo, string path = DatabasePath)
        {
            var file = Path.Combine(project, path);
            // The path may point into folders that do not exist yet.
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllBytes(file, repo.Save());
            // Save returns one repo per locale, keyed by locale name, and each goes to the file
            // GetLocaleFilePath derives from the main file.
            foreach (var pair in BGLocalizationSaveManager.Save(repo))
                File.WriteAllBytes(BGLocalizationReposCache.GetLocaleFilePath(file, pair.Key), new BGRepoBinary().Write(pair.Value));
        }

        private static string RunOk(string project, string script)
        {
            var (exitCode, output) = HostRunner.Run(project, script);
            Assert.True(exitCode == 0, output);
            // Rejects a logged exception even when the host exits with 0.
            Assert.DoesNotContain("[Exception]", output);
            return output;
        }

        /// <summary>the part of the output from the last frame of the main window on</summary>
        private static string LastFrame(string output) => output.Substring(output.LastIndexOf("== BGRepoWindow", StringComparison.Ordinal));

        //================================================================================================
        //                                              Add-on, locales, values, files
        //================================================================================================
        [Fact]
        public void AddonLocalesAndLocalizedValuesAreSavedToLocaleFilesAndReloaded()
        {
            var project = HostRunner.NewProject();
            Directory.CreateDirectory(Path.Combine(project, "Assets", "Resources"));
            // Doubled quotes in the verbatim string put "New locale" in the script, quoting a
            // label that contains a space.
            var output = RunOk(project, @"
menu Window/BGDatabase
click Create new database file >>
file Assets/Resources
click Choose
click Create >>
click Addons
click Localization
click Enabled
click Database
click Localization
click Press to add
set ""New locale"" en
click Create
click Press to add
set ""New locale"" fr
click Create
click Configuration
click BGButtonAdd
window BGPopup
set ""Meta name"" Texts
set ""Meta type"" localization
click Add
window BGRepoWindow
click BGButtonAdd
window BGPopup
set ""Meta name"" Items
click Add
window BGRepoWindow
click Items
click Press to add
window BGPopup
set Name title
click localizedString
click Add field
window BGRepoWindow
click Database
click Items
click Press to add
set """" Hello
click Localization
click en
window BGPopup
click fr
window BGRepoWindow
click Items
set """" Bonjour
click Save All
dump
");
            // The fr value typed last is what the final main-window frame shows.
            Assert.Contains("[TextField] : Bonjour", LastFrame(output));

            // the main file and one file per locale beside it, each locale's value in its own file
            var file = Path.Combine(project, DatabasePath);
            var en = BGLocalizationReposCache.GetLocaleFilePath(file, "en");
            var fr = BGLocalizationReposCache.GetLocaleFilePath(file, "fr");
            Assert.True(File.Exists(en) && File.Exists(fr));
            // The typed values are read from the first row of Texts, the localization table, with
            // each locale's value found only in that locale's file.
            Assert.Equal("Hello", new BGRepoBinary().Read(File.ReadAllBytes(en))["Texts"].GetEntity(0).Get<string>("en"));
            Assert.Equal("Bonjour", new BGRepoBinary().Read(File.ReadAllBytes(fr))["Texts"].GetEntity(0).Get<string>("fr"));

            // a second run reloads them: the current locale (fr) first, then en
            output = RunOk(project, @"
menu Window/BGDatabase
click Database
click Items
dump
click Localization
click fr
window BGPopup
click en
window BGRepoWindow
click Items
dump
");
            // Bonjour must appear first, and Hello after it.
            var fromFr = output.IndexOf("[TextField] : Bonjour", StringComparison.Ordinal);
            Assert.True(fromFr >= 0 && output.IndexOf("[TextField] : Hello", fromFr, StringComparison.Ordinal) > fromFr, output);
        }

        //================================================================================================
        //                                              Inspector
        //================================================================================================
        [Fact]
        public void LocalizationComponentInspectorPicksARowAndATarget()
        {
            // Only the project is needed; the out repo is discarded.
            var project = NewLocalizedProject(out _);
            // the game object also holds a component with a string field: the value's target
            var output = RunOk(project, @"
inspect BGWithId on Label
inspect BGLocalizationGo on Label
click None
window BGPopup
click Phrases
window BGLocalizationGo on Label
click None
window BGPopup
click greeting
window BGLocalizationGo on Label
set Target BGWithId.IdString
dump
");
            // Checks only the last inspector frame, after the row and the target have been chosen.
            var frame = output.Substring(output.LastIndexOf("== Inspector: BGLocalizationGo on Label ==", StringComparison.Ordinal));
            Assert.Contains("[Button] Phrases: ", frame);
            Assert.Contains("[Button] greeting: ", frame);
            // The chosen row's en value is shown from the database.
            Assert.Contains("[TextField] en: Hello", frame);
            Assert.Contains("[Label] Target type: string: ", frame);
            // the chosen target is stored in the component's serialized fields
            Assert.Contains("[ObjectField] Target Component: Label", frame);
            Assert.Contains("[TextField] Target Field: IdString", frame);
        }

        //================================================================================================
        //                                              Mistakes
        //================================================================================================
        [Fact]
        public void MistakesShowTheCodesOwnMessages()
        {
            var project = HostRunner.NewProject();
            var repo = new BGRepo();
            var addon = new BGAddonLocalization();
            addon.OnBeforeAdd(repo);
            repo.Addons.Add(addon);
            // en already exists, so the script's attempt to add it again is refused, and one
            // locale is too few for translation.
            addon.Add("en");
            new BGMetaLocalizationSingleValue(repo, "Phrases", typeof(BGFieldLocaleString));
            new BGMetaRow(repo, "Items");
            WriteDatabase(project, repo);

            // the failed field add logs its exception (Debug.LogException) and shows its message
            var (exitCode, output) = HostRunner.Run(project, @"
menu Window/BGDatabase
click Database
click Localization
click Press to add
set ""New locale"" en
click Create
window BGRepoWindow
click Phrases
dump
click Configuration
click Items
click Press to add
window BGPopup
set Name title
click localizedString
click Add field
dump
");
            // Only the exit code is checked, not RunOk's exception check, because the failed add
            // logs an exception on purpose.
            Assert.True(exitCode == 0, output);
            // a duplicate locale: the add-on's own message
            Assert.Contains("[Dialog] Error: Locale en already exists", output);
            // machine translation needs two locales
            Assert.Contains("Error: You need at least 2 locales to use translation service", output);
            // a localized field needs a localization table to relate to
            Assert.Contains("[Label] Related meta of type 'localization' is required field!: ", output);
            // Nothing was saved, and reading the file back still gives only en.
            Assert.Equal(new[] {"en"}, new BGLoaderForRepoFile(Path.Combine(project, DatabasePath)).Load().Addons.Get<BGAddonLocalization>().Locales.ConvertAll(l => l.Name).ToArray());
        }

        //================================================================================================
        //                                              Translation
        //================================================================================================
        [Fact]
        public void RowIsTranslatedFromEnToFrThroughEachService()
        {
            var project = NewLocalizedProject(out _);
            // Disposing ends the StandIn process after the test.
            using (var standIn = StandIn.Start())
            {
                // Each service's address is read from Settings under the key the process printed.
                // Each Setup popup picks a service, with en as the source locale for Watson, and
                // three dumps follow each Translate click.
                var output = RunOk(project, $@"
menu Window/BGDatabase
click Settings
click Translation
set ""Access Key (*)"" amazon-key
set ""Access Secret (*)"" amazon-secret
set Endpoint {standIn.Settings["AmazonUrl"]}
set ""Url (*)"" {standIn.Settings["WatsonTranslatorUrl"]}
set ""API KEY (*)"" watson-key
set ""API Key (*)"" yandex-key
set Url {standIn.Settings["YandexUrl"]}
click Database
click Phrases
click Setup
window BGPopup
set Service Watson
set ""Source Locale"" en
set """" true
window BGRepoWindow
click Translate to all destination locales using this locale
dump
dump
dump
click Setup
window BGPopup
set Service Yandex
window BGRepoWindow
set """" ""Good day""
click Translate to all destination locales using this locale
dump
dump
dump
click Setup
window BGPopup
set Service Amazon
window BGRepoWindow
set """" Bye
click Translate to all destination locales using this locale
dump
dump
dump
click Save All
dump
");
                // each service answered in turn (the stand-in logs each request it serves)
                string log;
                // Log is appended from the output-reading callback, so it is read under the same
                // lock.
                lock (standIn.Log) log = standIn.Log.ToString();
                // Each service returns the target code in brackets before the source text, for
                // example "Hello" becomes "[fr] Hello".
                var watson = output.IndexOf("[TextField] : [fr] Hello", StringComparison.Ordinal);
                var yandex = output.IndexOf("[TextField] : [fr] Good day", StringComparison.Ordinal);
                var amazon = output.IndexOf("[TextField] : [fr] Bye", StringComparison.Ordinal);
                // Results must appear in the order the services were used: Watson, then Yandex,
                // then Amazon.
                Assert.True(watson >= 0 && yandex > watson && amazon > yandex, output);
                Assert.Contains("POST /watson/v3/translate", log);
                Assert.Contains("POST /yandex/translate/v2/translate", log);
                Assert.Contains("POST /amazon/", log);

                // the translation is saved in the fr locale file
                var saved = new BGLoaderForRepoFile(Path.Combine(project, DatabasePath)).Load();
                // Save All writes the last translation; the loader reads it back from the fr
                // locale file.
                Assert.Equal("[fr] Bye", saved["Phrases"].GetEntity(0).Get<string>("fr"));
            }
        }

        //================================================================================================
        //                                              Merge
        //================================================================================================
        [Fact]
        public void LocaleChangesAreMergedFromAnotherDatabase()
        {
            // other is the repo just written to the main file; it is changed afterwards and
            // written as other.bytes, while the main file keeps the original.
            var project = NewLocalizedProject(out var other);
            // the other database (the same one, changed): locale de added, greeting in fr and de
            other.Addons.Get<BGAddonLocalization>().Add("de");
            var greeting = other["Phrases"].GetEntity(0);
            greeting.Set("fr", "Bonjour");
            greeting.Set("de", "Hallo");
            // Also relative to the project folder; its locale files, including de, are written
            // beside it.
            WriteDatabase(project, other, "other.bytes");

            var output = RunOk(project, @"
menu Window/BGDatabase
click Merge Tool
set ""Database path:"" other.bytes
click ""MERGE >>""
dump
click Apply
click Apply
dump
click Save All
dump
");
            // the localization merger reports a locale and the localized values, not the raw tables and fields
            Assert.Contains("[Label] LocaleAdded: ", output);
            // The merge report covers one changed row, greeting.
            Assert.Contains("[Button] 1 entities changed: ", output);
            Assert.DoesNotContain("Locale.watsonLanguage", output);
            // After both Apply clicks, the merge view has nothing left to apply.
            Assert.Contains("[HelpBox] Info: No changes found", output);

            var file = Path.Combine(project, DatabasePath);
            // Save All creates a file for the new locale de.
            Assert.True(File.Exists(BGLocalizationReposCache.GetLocaleFilePath(file, "de")));
            var merged = new BGLoaderForRepoFile(file).Load();
            // de comes after the existing locales.
            Assert.Equal(new[] {"en", "fr", "de"}, merged.Addons.Get<BGAddonLocalization>().Locales.ConvertAll(locale => locale.Name).ToArray());
            var mergedGreeting = merged["Phrases"].GetEntity(0);
            Assert.Equal("Hello", mergedGreeting.Get<string>("en"));
            Assert.Equal("Bonjour", mergedGreeting.Get<string>("fr"));
            Assert.Equal("Hallo", mergedGreeting.Get<string>("de"));
        }

        //================================================================================================
        //                                              Stand-in
        //================================================================================================
        /// <summary>stubs/Translation, built once and started on a free port; its settings lines name its addresses</summary>
        private sealed class StandIn : IDisposable
        {
            /// <summary>
            /// Shared by every instance in the process, so the build runs at most once per test
            /// run.
            /// </summary>
            private static string dll;
            private Process process;
            /// <summary>
            /// Key=value lines the process prints at start, such as AmazonUrl, WatsonTranslatorUrl
            /// and YandexUrl.
            /// </summary>
            public readonly System.Collections.Generic.Dictionary<string, string> Settings = new System.Collections.Generic.Dictionary<string, string>();
            /// <summary>
            /// Every output line, appended under a lock on this builder.
            /// </summary>
            public readonly System.Text.StringBuilder Log = new System.Text.StringBuilder();

            public static StandIn Start()
            {
                if (dll == null)
                {
                    // A unique temporary folder holds both the build output and the build
                    // artifacts.
                    var bin = Path.Combine(Path.GetTempPath(), "bg-translation-bin-" + Guid.NewGuid().ToString("N"));
                    Run("dotnet", "build", Path.Combine(RepoRoot(), "stubs", "Translation", "Translation.csproj"), "-o", Path.Combine(bin, "bin"),
                        "--artifacts-path", Path.Combine(bin, "artifacts"), "-v", "q", "-nologo");
                    dll = Path.Combine(bin, "bin", "translation-standin.dll");
                }

                var start = new ProcessStartInfo("dotnet") {UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true};
                start.ArgumentList.Add(dll);
                // Argument 0: the process picks a free port and prints its addresses.
                start.ArgumentList.Add("0");
                var result = new StandIn {process = Process.Start(start)};
                var ready = new System.Threading.ManualResetEventSlim();
                // The handler is attached before BeginOutputReadLine, so no early line is missed.
                result.process.OutputDataReceived += (sender, args) =>
                {
                    if (args.Data == null) return;
                    lock (result.Log)
                    {
                        result.Log.AppendLine(args.Data);
                        var equals = args.Data.IndexOf('=');
                        // Lines with '=' after the first character, other than the Listening line,
                        // are stored as settings; a repeated key keeps its last value.
                        if (equals > 0 && !args.Data.StartsWith("Listening", StringComparison.Ordinal)) result.Settings[args.Data.Substring(0, equals)] = args.Data.Substring(equals + 1);
                        // Three settings mean every address is known and the test can go on.
                        if (result.Settings.Count == 3) ready.Set();
                    }
                };
                result.process.BeginOutputReadLine();
                // Waits up to 30 seconds for the addresses.
                Assert.True(ready.Wait(30000), "the translation stand-in did not start");
                return result;
            }

            public void Dispose()
            {
                try
                {
                    // Closing its input asks the process to stop; if it is still running after 5
                    // seconds it is killed.
                    process.StandardInput.Close();
                    if (!process.WaitForExit(5000)) process.Kill();
                }
                catch (Exception)
                {
                    // already gone
                }

                // Runs even when ending the process threw.
                process.Dispose();
            }

            private static void Run(string program, params string[] args)
            {
                var start = new ProcessStartInfo(program) {UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true};
                foreach (var arg in args) start.ArgumentList.Add(arg);
                using (var process = Process.Start(start))
                {
                    // stderr is read asynchronously while stdout is read, so neither pipe fills up
                    // and stalls the build.
                    var error = process.StandardError.ReadToEndAsync();
                    var output = process.StandardOutput.ReadToEnd();
                    process.WaitForExit();
                    // A failed build throws with both outputs in the message.
                    if (process.ExitCode != 0) throw new Exception("Can not build the translation stand-in: " + output + error.Result);
                }
            }

            private static string RepoRoot([CallerFilePath] string sourceFile = null)
            {
                // Walks up from the test binaries' folder to the first folder that contains
                // stubs/Translation/Translation.csproj.
                for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
                    if (File.Exists(Path.Combine(dir.FullName, "stubs", "Translation", "Translation.csproj")))
                        return dir.FullName;
                // Otherwise the fallback is the folder two levels above this source file;
                // CallerFilePath is filled in at compile time.
                return Path.GetDirectoryName(Path.GetDirectoryName(sourceFile));
            }
        }
    }
}
