/*
 * Tests the localization add-on at the repository level. The first test builds a repo in memory
 * with locales "en" and "fr", a localized table, and a row whose localized string field holds one
 * value per locale. It then writes the main file and one file per locale into a temporary folder,
 * reloads from the main file, and checks the locales, the current locale and both values. The
 * second test copies a repo through a binary write and read, changes a locale row's field in the
 * copy, and expects the localization merger to report it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BansheeGz.BGDatabase;
using BansheeGz.BGDatabase.Editor;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Runtime side: the localization add-on's locales and localized values are saved (main file plus one
    /// file per locale) and survive a reload.
    /// </summary>
    [Collection(HostRunner.ProcessState)]
    public class LocalizationTests
    {
        [Fact]
        public void LocalesAndLocalizedValuesSurviveSaveAndReload()
        {
            // Each run gets its own temporary folder, named with a GUID in "N" format (32 hex
            // digits, no hyphens), so concurrent runs never share files.
            var dir = Path.Combine(Path.GetTempPath(), "bg-localization-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                var path = Path.Combine(dir, "db.bytes");

                //enable the add-on, add locales
                var repo = new BGRepo();
                var addon = new BGAddonLocalization();
                // The add-on receives the repo through OnBeforeAdd before it joins repo.Addons,
                // and locales are added only after both steps.
                addon.OnBeforeAdd(repo);
                repo.Addons.Add(addon);
                addon.Add("en");
                addon.Add("fr");
                // A second "en" is expected to throw BGException mentioning "already exists", and
                // the first locale added is expected to become the current one.
                var duplicate = Assert.Throws<BGException>(() => addon.Add("en"));
                Assert.Contains("already exists", duplicate.Message);
                Assert.Equal("en", addon.CurrentLocale);

                //a localized table and a table with a localized string field
                var texts = new BGMetaLocalization(repo, "Texts", typeof(BGFieldLocaleString));
                // The localized table is created after both locales exist and is expected to hold
                // one field per locale name.
                Assert.True(texts.HasField("en") && texts.HasField("fr"));
                var items = new BGMetaRow(repo, "Items");
                new BGFieldLocalizedString(items, "title", texts);

                //a row for both locales
                var item = items.NewEntity();
                item.Name = "sword";
                item.Set("title", "Sword");
                // CurrentLocale selects which locale's value Set writes and Get reads, so one
                // field holds "Sword" under en and "Epee" under fr.
                addon.CurrentLocale = "fr";
                item.Set("title", "Epee");
                Assert.Equal("Epee", item.Get<string>("title"));
                addon.CurrentLocale = "en";
                Assert.Equal("Sword", item.Get<string>("title"));

                //save: main file with the core's format, a file per locale beside it
                File.WriteAllBytes(path, repo.Save());
                // Save yields pairs keyed by locale name; the assertions below expect
                // GetLocaleFilePath to turn "db.bytes" into "db_locale_en.bytes" and
                // "db_locale_fr.bytes".
                foreach (var pair in BGLocalizationSaveManager.Save(repo))
                    File.WriteAllBytes(BGLocalizationReposCache.GetLocaleFilePath(path, pair.Key), new BGRepoBinary().Write(pair.Value));
                Assert.True(File.Exists(Path.Combine(dir, "db_locale_en.bytes")));
                Assert.True(File.Exists(Path.Combine(dir, "db_locale_fr.bytes")));

                //reload
                var loaded = new BGLoaderForRepoFile(path).Load();
                var loadedAddon = loaded.Addons.Get<BGAddonLocalization>();
                Assert.NotNull(loadedAddon);
                Assert.Equal(new[] {"en", "fr"}, loadedAddon.Locales.ConvertAll(locale => locale.Name).ToArray());
                // The row is looked up by the original item's Id, so this also checks that ids
                // survive the save and reload.
                var loadedItem = loaded["Items"].GetEntity(item.Id);
                Assert.Equal("en", loadedAddon.CurrentLocale);
                Assert.Equal("Sword", loadedItem.Get<string>("title"));
                loadedAddon.CurrentLocale = "fr";
                Assert.Equal("Epee", loadedItem.Get<string>("title"));
            }
            finally
            {
                // Recursive delete in finally removes the folder and its files even when an
                // assertion fails.
                Directory.Delete(dir, true);
            }
        }

        /// <summary>the merge tool's localization merger reports a locale whose own field differs in the other database</summary>
        [Fact]
        public void LocalizationMergerReportsALocaleChangedInTheOtherDatabase()
        {
            var repo = new BGRepo();
            var addon = new BGAddonLocalization();
            addon.OnBeforeAdd(repo);
            repo.Addons.Add(addon);
            addon.Add("en");
            new BGFieldString(addon.LocalesMeta, "note");
            var binary = new BGRepoBinary();
            // A binary write followed by a read gives a separate copy, so the "note" change at
            // index 0 differs only in the other database.
            var other = binary.Read(binary.Write(repo));
            other.Addons.Get<BGAddonLocalization>().LocalesMeta.GetEntity(0).Set("note", "changed");

            var models = new List<BGMergeModelA>();
            new BGCustomMergerLocalization().Process(repo, other, models);

            Assert.Contains(models, model => model is BGMergeLocaleEntityChanged);
        }
    }
}
