using System;
using System.IO;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Job 15 (part 002, the Addressables asset loader), run through the host from `menu Window/BGDatabase` on a
    /// project with two addressable sprites and a table whose sprite field loads through Addressables.
    /// </summary>
    public class AddressablesJobTests
    {
        private const string Open = "menu Window/BGDatabase\n";

        /// <summary>Save Repo writes the file two editor ticks later: two more frames</summary>
        private const string Save = "click Save Repo\nwindow BGRepoWindow\nwindow BGRepoWindow\n";

        private const string HeroGuid = "1111111111111111aaaaaaaaaaaaaaaa";
        private const string VillainGuid = "2222222222222222bbbbbbbbbbbbbbbb";

        private static string DatabasePath(string project) => Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");

        /// <summary>
        /// Assets/Sprites/hero.png and villain.png (sprites), addressable as "chars/hero" and "chars/villain";
        /// a table "items" with one row and a sprite field "icon" loaded by the given loader.
        /// </summary>
        private static string NewProject(BGAssetLoaderA loader)
        {
            var project = HostRunner.NewProject();
            var repo = new BGRepo();
            var items = new BGMetaRow(repo, "items");
            var icon = new BGFieldUnitySprite(items, "icon") {AssetLoader = loader};
            items.NewEntity().Name = "sword";
            Directory.CreateDirectory(Path.GetDirectoryName(DatabasePath(project)));
            File.WriteAllBytes(DatabasePath(project), new BGRepoBinary().Write(repo));

            var sprites = Path.Combine(project, "Assets", "Sprites");
            Directory.CreateDirectory(sprites);
            WriteSprite(sprites, "hero", HeroGuid);
            WriteSprite(sprites, "villain", VillainGuid);
            var data = Path.Combine(project, "Assets", "AddressableAssetsData");
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(data, "entries.json"),
                "[{\"guid\": \"" + HeroGuid + "\", \"address\": \"chars/hero\", \"group\": \"Default Local Group\", \"labels\": []},\n" +
                " {\"guid\": \"" + VillainGuid + "\", \"address\": \"chars/villain\", \"group\": \"Default Local Group\", \"labels\": [\"bad\"]}]");
            return project;
        }

        /// <summary>a 4x4 PNG (signature, IHDR, IEND) with a meta whose importer makes it a single sprite</summary>
        private static void WriteSprite(string folder, string name, string guid)
        {
            var png = new byte[]
            {
                0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A,
                0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, 4, 0, 0, 0, 4, 8, 6, 0, 0, 0, 0xA9, 0xF1, 0x9E, 0x7E,
                0, 0, 0, 0, 0x49, 0x45, 0x4E, 0x44, 0xAE, 0x42, 0x60, 0x82
            };
            File.WriteAllBytes(Path.Combine(folder, name + ".png"), png);
            File.WriteAllText(Path.Combine(folder, name + ".png.meta"),
                "fileFormatVersion: 2\nguid: " + guid + "\nTextureImporter:\n  textureType: 8\n  spriteMode: 1\n");
        }

        private static BGFieldUnitySprite SavedIcon(string project) =>
            (BGFieldUnitySprite) new BGRepoBinary().Read(File.ReadAllBytes(DatabasePath(project)))["items"].GetField("icon");

        private static string Run(string project, string script)
        {
            var (exitCode, output) = HostRunner.Run(project, script);
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("[Exception]", output);
            return output;
        }

        [Fact]
        public void Scratch()
        {
            var project = NewProject(new BGAssetLoaderAddressables());
            File.WriteAllText("/tmp/job002/proj.txt", project);
        }
    }
}
