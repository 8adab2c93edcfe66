/*
 * Builds a throwaway project on disk with two sprite files, an addressable entries list naming
 * them, and a database whose single table has a sprite field. Each test then drives the editor
 * with a newline-separated script through HostRunner.Run, and asserts on the popup dumps in the
 * output and on the database read back from disk after Save. The host's output is the only view
 * into the UI, so the asserted strings must match its dump lines exactly.
 */
using System;
using System.IO;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Part 002, the Addressables asset loader, run through the host from `menu Window/BGDatabase` on a
    /// project with two addressable sprites and a table whose sprite field loads through Addressables.
    /// </summary>
    public class AddressablesJobTests
    {
        /// <summary>
        /// Every script begins with this so the database window is open before any click is sent.
        /// </summary>
        private const string Open = "menu Window/BGDatabase\n";

        /// <summary>Save Repo writes the file two editor ticks later: two more frames</summary>
        private const string Save = "click Save Repo\nwindow BGRepoWindow\nwindow BGRepoWindow\n";

        /// <summary>
        /// Each GUID is written into its sprite's .meta file and into entries.json, which ties the
        /// file to its address; in guid mode the GUID itself becomes the stored path.
        /// </summary>
        private const string HeroGuid = "1111111111111111aaaaaaaaaaaaaaaa";
        private const string VillainGuid = "2222222222222222bbbbbbbbbbbbbbbb";

        /// <summary>
        /// Written by NewProject and read back by SavedIcon, so both must agree on this location.
        /// </summary>
        private static string DatabasePath(string project) => Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");

        /// <summary>
        /// Assets/Sprites/hero.png and villain.png (sprites), addressable as "chars/hero" and "chars/villain";
        /// a table "items" with one row "sword" and a sprite field "icon" loaded by the given loader, holding storedPath.
        /// </summary>
        private static string NewProject(BGAssetLoaderA loader, string storedPath = null)
        {
            // The field is created on a fresh repo and serialized straight to disk, so the host
            // starts from exactly this state.
            var project = HostRunner.NewProject();
            var repo = new BGRepo();
            var items = new BGMetaRow(repo, "items");
            var icon = new BGFieldUnitySprite(items, "icon") {AssetLoader = loader};
            items.NewEntity().Name = "sword";
            // Index 0 is the table's only row, "sword", created on the line above.
            icon.SetAssetPath(0, storedPath);
            // The Resources folder must exist before WriteAllBytes, which does not create folders.
            Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath(project)));
            File.WriteAllBytes(DatabasePath(project), new BGRepoBinary().Write(repo));

            var sprites = Path.Combine(project, "Assets", "Sprites");
            Directory.CreateDirectory(sprites);
            WriteSprite(sprites, "hero", HeroGuid);
            WriteSprite(sprites, "villain", VillainGuid);
            var data = Path.Combine(project, "Assets", "AddressableAssetsData");
            Directory.CreateDirectory(data);
            // Only hero and villain get entries, so any sprite written later, such as plain.png,
            // has no address, and the refusal test depends on that.
            File.WriteAllText(Path.Combine(data, "entries.json"),
                "[{\"guid\": \"" + HeroGuid + "\", \"address\": \"chars/hero\", \"group\": \"Default Local Group\", \"labels\": []},\n" +
                " {\"guid\": \"" + VillainGuid + "\", \"address\": \"chars/villain\", \"group\": \"Default Local Group\", \"labels\": [\"bad\"]}]");
            return project;
        }

        /// <summary>a 4x4 transparent PNG</summary>
        internal static readonly byte[] Png =
        {
            0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A,
            0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 4, 0, 0, 0, 4, 8, 6, 0, 0, 0, 0xA9, 0xF1, 0x9E, 0x7E,
            0, 0, 0, 12, 0x49, 0x44, 0x41, 0x54, 0x78, 0xDA, 0x63, 0x60, 0xA0, 0x1C, 0, 0, 0, 0x44, 0, 0x01, 0xE9, 0x1E, 0x9B, 0x51,
            0, 0, 0, 0, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82
        };

        /// <summary>the PNG with a meta whose importer makes it a single sprite</summary>
        private static void WriteSprite(string folder, string name, string guid)
        {
            File.WriteAllBytes(Path.Combine(folder, name + ".png"), Png);
            // The .meta supplies the GUID that entries.json refers to, so the file and its entry
            // are linked only through this value.
            File.WriteAllText(Path.Combine(folder, name + ".png.meta"),
                "fileFormatVersion: 2\nguid: " + guid + "\nTextureImporter:\n  textureType: 8\n  spriteMode: 1\n");
        }

        /// <summary>
        /// Reading from disk means assertions see what Save actually wrote, not state kept in the
        /// test.
        /// </summary>
        private static BGFieldUnitySprite SavedIcon(string project) =>
            (BGFieldUnitySprite) new BGRepoBinary().Read(File.ReadAllBytes(DatabasePath(project)))["items"].GetField("icon");

        private static string Run(string project, string script)
        {
            // A nonzero exit or a logged exception fails the test, with the whole host output as
            // the message for diagnosis.
            var (exitCode, output) = HostRunner.Run(project, script);
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("[Exception]", output);
            return output;
        }

        [Fact]
        public void SpriteIsPickedByAddressKeptAfterReloadAndResolvedByGuid()
        {
            var project = NewProject(new BGAssetLoaderAddressables());
            try
            {
                // the row's sprite is chosen in the Database tab: the file is looked up among the addressable entries
                Run(project, Open + "click items\nclick None\nwindow BGPopup\nfile Assets/Sprites/hero.png\nclick Choose\nwindow BGRepoWindow\n" + Save);
                // Picking the file stores its address, not its asset path.
                Assert.Equal("chars/hero", SavedIcon(project).GetAssetPath(0));

                // reloaded: the cell loads the entry; then the field's loader is switched to guid mode in the
                // Configuration tab and the other sprite is chosen
                var output = Run(project, Open + "click items\nclick hero\nwindow BGPopup\ndump\n" +
                                          "window BGRepoWindow\nclick Configuration\nclick items\nclick BGButtonSettings\nwindow BGPopup\nset Loader AddressablesByGuid\n" +
                                          "window BGRepoWindow\nclick Database\nclick items\nclick hero\nwindow BGPopup\nfile Assets/Sprites/villain.png\nclick Choose\n" +
                                          "window BGRepoWindow\nclick villain.png\nwindow BGPopup\ndump\nwindow BGRepoWindow\n" + Save);
                // The first dump shows address mode resolving "chars/hero" to its file; the
                // second, after the loader switch, shows the GUID stored instead.
                Assert.Contains("[TextField] Loader: Addressables\n", output);
                Assert.Contains("[TextField] Path: chars/hero\n", output);
                Assert.Contains("[TextField] Full Path: Assets/Sprites/hero.png\n", output);
                Assert.Contains("[Label] Size: 69.00 Bytes", output);
                Assert.Contains("[TextField] Loader: AddressablesByGuid\n", output);
                Assert.Contains("[TextField] Path: " + VillainGuid + "\n", output);
                Assert.Contains("[TextField] Full Path: Assets/Sprites/villain.png\n", output);

                var icon = SavedIcon(project);
                // The loader choice made in the Configuration tab is saved with the field, not
                // only the new path.
                Assert.IsType<BGAssetLoaderAddressablesByGuid>(icon.AssetLoader);
                Assert.Equal(VillainGuid, icon.GetAssetPath(0));
            }
            finally
            {
                // Removes the temporary project even when an assertion throws.
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void AddressNoEntryHasIsNotLoadedAndAFileThatIsNotAddressableIsRefused()
        {
            // "chars/ghost" has no entry in entries.json, so the cell shows as not loaded and its
            // dump reports the asset as missing.
            var project = NewProject(new BGAssetLoaderAddressables(), "chars/ghost");
            try
            {
                var sprites = Path.Combine(project, "Assets", "Sprites");
                // plain.png gets a valid .meta but no addressable entry, so choosing it must be
                // refused.
                WriteSprite(sprites, "plain", "3333333333333333cccccccccccccccc");

                var output = Run(project, Open + "click items\nclick None[not loaded]\nwindow BGPopup\ndump\n" +
                                          "file Assets/Sprites/plain.png\nclick Choose\nwindow BGRepoWindow\n" + Save);
                Assert.Contains("[TextField] Path: chars/ghost\n", output);
                Assert.Contains("[TextField] : Asset can not be found", output);
                Assert.Contains("[Dialog] Error: Asset is not addressable!", output);
                // The refused choice leaves the stored address unchanged through Save.
                Assert.Equal("chars/ghost", SavedIcon(project).GetAssetPath(0));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
    }
}
