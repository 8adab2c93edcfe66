using System.IO;
using System.Text;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// The Merge Tool tab, run through the host from `menu Window/BGDatabase`. The project's database has tables "type" (a, b)
    /// and "item" (sword: price 10, shield: price 20); the other database file, made for the run, changes sword's price to 11,
    /// deletes shield and adds bow (price 5).
    /// </summary>
    public class MergeJobTests
    {
        private const string Open = "menu Window/BGDatabase\nclick Merge Tool\n";

        private static BGRepo NewRepo() => SyncTests.NewRepo().repo;

        private static byte[] Bytes(BGRepo repo) => new BGRepoBinary().Write(repo);

        private static BGRepo Copy(BGRepo repo) => new BGRepoBinary().Read(Bytes(repo));

        /// <summary>the other database: sword 11, shield deleted, bow 5 added</summary>
        private static BGRepo Other(BGRepo repo)
        {
            var other = Copy(repo);
            other["item"].GetEntity("sword").Set("price", 11);
            other["item"].GetEntity("shield").Delete();
            var bow = other["item"].NewEntity();
            bow.Name = "bow";
            bow.Set("price", 5);
            return other;
        }

        /// <summary>this database after its own change to the same cell: sword 12</summary>
        private static BGRepo Mine(BGRepo repo)
        {
            var mine = Copy(repo);
            mine["item"].GetEntity("sword").Set("price", 12);
            return mine;
        }

        private static string DatabaseFile(string project) => Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");

        private static void Write(string path, BGRepo repo)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllBytes(path, Bytes(repo));
        }

        private static string Rows(string project)
        {
            var rows = new StringBuilder();
            new BGRepoBinary().Read(File.ReadAllBytes(DatabaseFile(project)))["item"]
                .ForEachEntity(entity => rows.Append(rows.Length == 0 ? "" : ",").Append(entity.Name + "=" + entity.Get<int>("price")));
            return rows.ToString();
        }

        private static string Run(string project, string script)
        {
            var (exitCode, output) = HostRunner.Run(project, script);
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("[Exception]", output);
            return output;
        }

        /// <summary>the conflict page: sword's price is 10 in the base, 12 here, 11 there; "u #n" takes repo #n's value</summary>
        private const string ResolveSwordConflict = "click \"APPLY CHANGES >>\"\ndump\ndump\nclick \"View rows [1]\"\ndump\nclick \"u #{0}\"\nclick BACK\nclick \"APPLY >>\"\ndump\ndump\n"
                                                    + "click \"Save All\"\ndump\n";

        [Fact]
        public void TwoWayMergeAppliesAddedChangedAndDeletedRows() // the changed row by its cell's apply button
        {
            var project = HostRunner.NewProject();
            var repo = NewRepo();
            Write(DatabaseFile(project), repo);
            Write(Path.Combine(project, "other.bytes"), Other(repo));

            var output = Run(project, Open + "set \"Database path:\" other.bytes\nclick \"MERGE >>\"\ndump\ndump\n"
                                      + "click \"1 entities changed\"\nclick BGMergeApply\nclick BACK\nclick Apply\nclick Apply\ndump\nclick \"Save All\"\ndump\n");
            Assert.Contains("1 entities added", output);
            Assert.Contains("1 entities changed", output);
            Assert.Contains("1 entities deleted", output);
            Assert.Contains("[HelpBox] Info: No changes found", output);
            Assert.Equal("sword=11,bow=5", Rows(project));
        }

        [Fact]
        public void ThreeWayMergeShowsTheCellChangedOnBothSidesAndTakesTheChosenSide()
        {
            var project = HostRunner.NewProject();
            var repo = NewRepo();
            Write(DatabaseFile(project), Mine(repo));
            Write(Path.Combine(project, "base.bytes"), repo);
            Write(Path.Combine(project, "other.bytes"), Other(repo));

            var output = Run(project, Open + "click 3Way\nset \"Database path:\" other.bytes\nfile base.bytes\nclick \"Select file #2\"\n"
                                      + "click \"START MERGING >>\"\ndump\ndump\n" + string.Format(ResolveSwordConflict, 2));
            Assert.Contains("[Label] Meta[item] conflicts:", output);
            Assert.Contains("[IntField] : 12 (disabled)", output);
            Assert.Contains("[HelpBox] Info: Finished ok!", output);
            Assert.Equal("sword=11,bow=5", Rows(project));
        }

        /// <summary>
        /// The workspace (CmStandIn) is loaded at changeset 2; changeset 3 on the same branch holds the other database, and the
        /// local file has its own change. The page finds the base (2) and the other (3) versions through `cm` and merges them,
        /// also where the workspace's path has spaces.
        /// </summary>
        [Theory]
        [InlineData("bg-cm-workspace-")]
        [InlineData("bg cm workspace ")]
        public void PlasticScmPageFetchesVersionsThroughCmAndRunsAThreeWayMerge(string workspacePrefix)
        {
            var project = CmStandIn.NewWorkspace(workspacePrefix);
            var repo = NewRepo();
            Write(DatabaseFile(project), Mine(repo));
            var history = Path.Combine(project, ".cmhistory");
            const string serverFile = "Assets/Resources/bansheegz_database.bytes";
            Write(Path.Combine(history, "1", serverFile), repo);
            Write(Path.Combine(history, "2", serverFile), repo);
            Write(Path.Combine(history, "3", serverFile), Other(repo));
            //a download folder an earlier merge left behind
            var stale = Path.Combine(project, "Temp", "BGDatabaseMergesTemp1111", "db_" + BGId.NewId.ToString().Replace("/", "_"));
            Directory.CreateDirectory(stale);

            //the page refreshes its state with cm on a thread while the window redraws
            var output = Run(project, Open + "click \"Plastic SCM\"\nwait\ndump\nclick \"START MERGING >>\"\ndump\ndump\n" + string.Format(ResolveSwordConflict, 1));
            Assert.Contains("[Label] [ok]:", output);
            Assert.Contains("[Label] br:/main@game@localhost:8087:", output);
            Assert.Contains("[HelpBox] Info: Finished ok!", output);
            Assert.Equal("sword=12,bow=5", Rows(project));
            Assert.False(Directory.Exists(stale));
        }

        [Fact]
        public void TwoWayMergeWithoutAFileShowsItsMessage()
        {
            var project = HostRunner.NewProject();
            Write(DatabaseFile(project), NewRepo());

            var output = Run(project, Open + "click \"MERGE >>\"\ndump\n");
            Assert.Contains("[Dialog] Error: Database #2 can not be loaded.", output);
            Assert.Equal("sword=10,shield=20", Rows(project));
        }
    }
}
