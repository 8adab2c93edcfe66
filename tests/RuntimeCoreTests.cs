/*
 * BGCommandLine.Run applies a text script of table commands to a BGRepo, and each test checks the
 * result. The first test runs the shared Script, adds rows, writes the database to a temporary
 * file, loads it with BGLoaderForRepoFile and compares every table, field and cell. The second
 * exports the structure with EXPORT TO and replays the exported text into an empty repo. The third
 * checks that malformed scripts throw with exact messages and leave the database untouched.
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
    /// BGCommandLine.Run on a database that is then written with BGRepoBinary and read back.
    /// </summary>
    [Collection(HostRunner.ProcessState)]
    public class RuntimeCoreTests
    {
        /// <summary>
        /// Commands are separated by blank lines, and each CREATE TABLE line is followed by one
        /// "name type [options]" line per field. The script has five commands: three CREATE, one
        /// ALTER and one DROP. Afterwards only weapon and monster remain; monster has lost level
        /// and gained speed at the end, and loot is gone.
        /// </summary>
        private const string Script = @"CREATE TABLE weapon
damage int
price float
title text

CREATE TABLE monster
hp int
weapon relationSingle related=weapon
level long

CREATE TABLE loot
chance double

ALTER TABLE monster
drop level
add speed float

DROP TABLE loot
";

        [Fact]
        public void ScriptRunsAndDatabaseSurvivesBinaryRoundTrip()
        {
            var repo = new BGRepo();
            var log = new List<string>();
            // log.Add receives each message, and the last entry is the summary line checked next.
            BGCommandLine.Run(repo, Script, log.Add);

            Assert.Equal("5 commands executed successfully.", log[log.Count - 1]);
            // The expected order is creation order, and the dropped loot table must be absent.
            Assert.Equal(new[] {"weapon", "monster"}, repo.FindMetas().ConvertAll(m => m.Name));
            var weapon = repo["weapon"];
            var monster = repo["monster"];
            Assert.Equal(new[] {"name", "damage", "price", "title"}, weapon.FindFields().ConvertAll(f => f.Name));
            // name heads both lists without being declared in the script. speed comes last because
            // ALTER appends it after level is dropped.
            Assert.Equal(new[] {"name", "hp", "weapon", "speed"}, monster.FindFields().ConvertAll(f => f.Name));
            Assert.IsType<BGFieldText>(weapon.GetField("title"));
            // related=weapon must resolve to the same meta object, not to a copy.
            Assert.Same(weapon, ((BGFieldRelationSingle) monster.GetField("weapon")).RelatedMeta);

            // some rows, so values go through the file too
            var sword = weapon.NewEntity();
            sword.Name = "sword";
            sword.Set("damage", 12);
            sword.Set("price", 3.5f);
            // The embedded newline checks that multi-line text survives the binary file.
            sword.Set("title", "Long\nsword");
            var orc = monster.NewEntity();
            orc.Name = "orc";
            orc.Set("hp", 40);
            orc.Set<BGEntity>("weapon", sword);

            // saved to a database file and loaded back from it
            var bytes = new BGRepoBinary().Write(repo);
            // The "N" format gives 32 hex digits with no hyphens, so each run gets its own file
            // name.
            var path = Path.Combine(Path.GetTempPath(), "bansheegz_database_" + Guid.NewGuid().ToString("N") + ".bytes");
            File.WriteAllBytes(path, bytes);
            BGRepo loaded;
            try
            {
                // Loading goes through the file loader rather than BGRepoBinary.Read, so reading
                // from a path is covered. The file is removed in finally even if Load throws.
                loaded = new BGLoaderForRepoFile(path).Load();
            }
            finally
            {
                File.Delete(path);
            }

            Assert.Equal(repo.CountMeta, loaded.CountMeta);
            // Tables are matched by id, but fields and rows are matched by position, so their
            // order must survive as well. ToString(j) compares every cell as text.
            repo.ForEachMeta(meta =>
            {
                var meta2 = loaded.GetMeta(meta.Id);
                Assert.NotNull(meta2);
                Assert.Equal(meta.GetType(), meta2.GetType());
                Assert.Equal(meta.Name, meta2.Name);
                Assert.Equal(meta.Index, meta2.Index);
                Assert.Equal(meta.CountFields, meta2.CountFields);
                Assert.Equal(meta.CountEntities, meta2.CountEntities);
                for (var i = 0; i < meta.CountFields; i++)
                {
                    var field = meta.GetField(i);
                    var field2 = meta2.GetField(i);
                    Assert.Equal(field.Id, field2.Id);
                    Assert.Equal(field.Name, field2.Name);
                    Assert.Equal(field.GetType(), field2.GetType());
                    Assert.Equal(field.ConfigToString(), field2.ConfigToString());
                    for (var j = 0; j < meta.CountEntities; j++)
                    {
                        Assert.Equal(meta.GetEntity(j).Id, meta2.GetEntity(j).Id);
                        Assert.Equal(field.ToString(j), field2.ToString(j));
                    }
                }
            });
            Assert.Equal("sword", loaded["monster"].GetEntity("orc").Get<BGEntity>("weapon").Name);
            Assert.Equal("Long\nsword", loaded["weapon"].GetEntity(0).Get<string>("title"));
            // Writing the loaded repo must give the very same bytes, so the round trip loses
            // nothing and the writer output does not vary.
            Assert.Equal(bytes, new BGRepoBinary().Write(loaded));
        }

        [Fact]
        public void ExportedDdlRecreatesTheTables()
        {
            var repo = new BGRepo();
            BGCommandLine.Run(repo, Script);
            //a relation to a table that comes later
            new BGFieldRelationSingle(repo["weapon"], "owner", repo["monster"]);
            // The asset-bundle loader and its bundle name are per-field settings that the exported
            // text must carry. The assertion at the end of the test reads them back from the copy.
            new BGFieldUnityPrefab(repo["weapon"], "model").AssetLoader = new BGAssetLoaderAssetBundle {AssetBundle = "weapons"};
            var path = Path.Combine(Path.GetTempPath(), "bg_ddl_" + Guid.NewGuid().ToString("N") + ".txt");
            try
            {
                BGCommandLine.Run(repo, "EXPORT TO " + path);

                var copy = new BGRepo();
                BGCommandLine.Run(copy, File.ReadAllText(path));
                // Structure gives "table:field Type,field Type|table:...", so order, names and
                // field classes all have to match.
                string Structure(BGRepo r) => string.Join("|", r.FindMetas().ConvertAll(m =>
                    m.Name + ":" + string.Join(",", m.FindFields().ConvertAll(f => f.Name + " " + f.GetType().Name))));
                Assert.Equal(Structure(repo), Structure(copy));
                Assert.Same(copy["weapon"], ((BGFieldRelationSingle) copy["monster"].GetField("weapon")).RelatedMeta);
                Assert.Equal("weapons", ((BGAssetLoaderAssetBundle) ((BGFieldUnityPrefab) copy["weapon"].GetField("model")).AssetLoader).AssetBundle);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void HarmlessMistakesAreRefusedWithTheCodesMessage()
        {
            var repo = new BGRepo();
            BGCommandLine.Run(repo, "CREATE TABLE weapon\ndamage int");

            // unknown field type: refused while reading, before anything runs
            var e = Assert.Throws<BGException>(() => BGCommandLine.Run(repo, "CREATE TABLE monster\nhp int\nspeed integer"));
            // line(3) counts from the first script line, so it points at "speed integer".
            Assert.Equal("Unknown field type for 'CREATE TABLE' command, line(3) : integer", e.Message);
            // The bad type is found while the script is read, so even the first line, CREATE TABLE
            // monster, never runs.
            Assert.False(repo.HasMeta("monster"));

            // empty and blank scripts
            Assert.Equal("Commands are empty", Assert.Throws<Exception>(() => BGCommandLine.Run(repo, "")).Message);
            Assert.Equal("Commands are null", Assert.Throws<Exception>(() => BGCommandLine.Run(repo, null)).Message);
            Assert.Equal("No commands found.", Assert.Throws<Exception>(() => BGCommandLine.Run(repo, "  \n\t\n")).Message);

            // unknown command and a bad table name
            Assert.Equal("Can not find command, line(1): SELECT * FROM weapon",
                Assert.Throws<BGException>(() => BGCommandLine.Run(repo, "SELECT * FROM weapon")).Message);
            // Only the prefix is pinned; whatever follows the colon is not checked.
            Assert.StartsWith("Invalid table name for 'CREATE TABLE' command, line(1) : ",
                Assert.Throws<BGException>(() => BGCommandLine.Run(repo, "CREATE TABLE 1weapon")).Message);

            // the database is as the first script left it
            Assert.Equal(new[] {"weapon"}, repo.FindMetas().ConvertAll(m => m.Name));
            Assert.Equal(new[] {"name", "damage"}, repo["weapon"].FindFields().ConvertAll(f => f.Name));
        }
    }
}
