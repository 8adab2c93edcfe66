using System;
using System.IO;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// The calc graph window (BGCalcWindow) and the Diagram add-on's window (BGDiagramWindow), run
    /// through the host from `menu Window/BGDatabase` on a project whose database file the test builds with the runtime.
    /// </summary>
    public class CalcWindowJobTests
    {
        private static string DatabasePath(string project) => Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");

        private static string NewProject(Action<BGRepo> build)
        {
            var project = HostRunner.NewProject();
            var repo = new BGRepo();
            build(repo);
            Directory.CreateDirectory(Path.Combine(project, "Assets", "Resources"));
            File.WriteAllBytes(DatabasePath(project), new BGRepoBinary().Write(repo));
            return project;
        }

        /// <summary>a table "items" with an int field "count" (one row, count 5), a calc int field "total" and a calc action field "act"</summary>
        private static string NewCalcProject()
        {
            return NewProject(repo =>
            {
                var items = new BGMetaRow(repo, "items");
                var count = new BGFieldInt(items, "count");
                new BGFieldCalcInt(items, "total");
                new BGFieldCalcAction(items, "act");
                count[items.NewEntity().Index] = 5;
            });
        }

        private static BGRepo Saved(string project) => new BGRepoBinary().Read(File.ReadAllBytes(DatabasePath(project)));

        private static string Run(string project, string script)
        {
            var (exitCode, output) = HostRunner.Run(project, script);
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("[Exception]", output);
            return output;
        }

        /// <summary>Save Repo writes the file two editor ticks later: two more frames</summary>
        private const string Save = "window BGRepoWindow\nclick Save Repo\nwindow BGRepoWindow\nwindow BGRepoWindow\n";

        /// <summary>from the main window to the calc window of the first row's "total" cell, giving the row its own graph</summary>
        private const string OpenRowGraph = "menu Window/BGDatabase\nclick items\nclick 0\nwindow BGPopup\nclick Create\nclick Edit [1 nodes]\nwindow BGCalcWindow\n";

        [Fact]
        public void CalcCellShowsTheGraphResultOfIntFieldPlusLiteral()
        {
            var project = NewCalcProject();
            try
            {
                var output = Run(project, OpenRowGraph +
                                          "search Get current entity\nsearch Get [items]\nsearch Math/Int/Add\nsearch Int literal\nsearch Set result\n" +
                                          "connect START.Out \"Set result.In\"\n" +
                                          "connect \"Current entity.Entity[Entity]\" \"Get [items].Entity[EntityRuntime]\"\n" +
                                          "connect \"Get [items].count[Int]\" \"Add (int).X[Int]\"\n" +
                                          "connect \"Int literal.Value[Int]\" \"Add (int).Y[Int]\"\n" +
                                          "connect \"Add (int).Sum[Int]\" \"Set result.Result[Int]\"\n" +
                                          // the literal's value: its button opens a small editor window
                                          "click 0\nwindow PopupEditor\nset IntegerField 7\n" +
                                          // the cell shows count + 7; then count changes to 9
                                          "window BGRepoWindow\ndump\nset \"\" 9\ndump\n" + Save +
                                          // an action field's graph changes the database: its units that write are offered
                                          "click [None]\nwindow BGPopup\nclick Create\nclick Edit [1 nodes]\nwindow BGCalcWindow\nsearch Set [items]\nsearch New entity\ndump\n");

                Assert.Contains("[Edge] Add (int).Sum[Int]: Set result.Result[Int]", output);
                Assert.Contains("[Edge] Int literal.Value[Int]: Add (int).Y[Int]", output);
                Assert.Contains("[Button] 7: ", output);
                Assert.Matches(@"\[IntField\] : 5\s+\[Button\] 12: ", output);
                Assert.Matches(@"\[IntField\] : 9\s+\[Button\] 16: ", output);

                var items = Saved(project).GetMeta("items");
                Assert.Equal(9, ((BGFieldInt) items.GetField("count"))[0]);
                var total = (BGFieldCalcInt) items.GetField("total");
                Assert.Equal(6, total.GetStoredValue(0).Graph.UnitsCount);
                Assert.Equal(16, total[0]);
                Assert.Contains("[Node] Set [items]", output);
                Assert.Contains("[Node] New entity", output);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void VariablesAddedInTheWindowAreKeptAfterSaveAndReload()
        {
            var project = NewCalcProject();
            try
            {
                var output = Run(project, OpenRowGraph +
                                          "click BGGraphExpand\nclick Press to add\nwindow BGPopup\nset Var type Int\nset Var name bonus\nclick Add a variable\n" +
                                          // the Public toggle of the new variable (the first control with no label)
                                          "window BGCalcWindow\nclick \" #1\"\n" +
                                          // a second variable of the same name is refused with the code's message
                                          "click Press to add\nwindow BGPopup\nset Var name bonus\nclick Add a variable\n" + Save +
                                          // reload the database from its file and open the graph again
                                          "click Reload\nwindow BGRepoWindow\nclick items\nclick 0\nwindow BGPopup\nclick Edit [1 nodes]\n" +
                                          "window BGCalcWindow\nclick BGGraphExpand\ndump\n");

                Assert.Contains("Name should be unique. Var with such name 'bonus' already exists", output);
                var reopened = output.Substring(output.LastIndexOf("== BGCalcWindow (BGDatabase:Graph) ==", StringComparison.Ordinal));
                Assert.Matches(@"\[TextField\] : bonus\s+\[TextField\] : Int \(disabled\)\s+\[Toggle\] : true", reopened);

                var graph = ((BGFieldCalcInt) Saved(project).GetMeta("items").GetField("total")).GetStoredValue(0).Graph;
                var variable = graph.GetVars().GetVar("bonus");
                Assert.NotNull(variable);
                Assert.True(variable.IsPublic);
                Assert.Single(graph.GetVars().Variables);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void RowGraphDeletedFromItsCellWhileTheWindowIsOpenLeavesTheWindowWithoutAGraph()
        {
            var project = NewCalcProject();
            try
            {
                Run(project, OpenRowGraph + "window BGRepoWindow\nclick 0\nwindow BGPopup\nclick Delete\nwindow BGCalcWindow\ndump\n" + Save);

                Assert.Null(((BGFieldCalcInt) Saved(project).GetMeta("items").GetField("total")).GetStoredValue(0));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>the "items" node is dragged to 400,250 and saved; opened again, it keeps that place and is not new</summary>
        [Fact]
        public void DiagramWindowShowsRelatedTablesAndKeepsAMovedNodePosition()
        {
            BGId itemsId = default;
            var project = NewProject(repo =>
            {
                var shops = new BGMetaRow(repo, "shops");
                var items = new BGMetaRow(repo, "items");
                var heroes = new BGMetaRow(repo, "heroes");
                new BGFieldRelationSingle(items, "shop", shops);
                new BGFieldRelationSingle(heroes, "item", items);
                new BGFieldRelationSingle(heroes, "home", shops);
                itemsId = items.Id;
                repo.Addons.Add(new BGAddonDiagram());
            });
            try
            {
                const string open = "menu Window/BGDatabase\nclick Addons\nclick Diagram\nclick Edit graph\nwindow BGDiagramWindow\n";
                var output = Run(project, open + "dump\ndrag \"(NEW*) items [row]\" 400,250\n" + Save);
                var diagram = output.Substring(output.LastIndexOf("== BGDiagramWindow (BGDatabase:Diagram) ==", StringComparison.Ordinal));
                Assert.Contains("[Edge] (NEW*) items [row].shop [relationSingle]: (NEW*) shops [row].items.shop", diagram);
                Assert.Contains("[Edge] (NEW*) heroes [row].item [relationSingle]: (NEW*) items [row].heroes.item", diagram);
                Assert.Contains("[Edge] (NEW*) heroes [row].home [relationSingle]: (NEW*) shops [row].heroes.home", diagram);

                var position = Saved(project).Addons.Get<BGAddonDiagram>().Get(itemsId);
                Assert.Equal(400, position.X);
                Assert.Equal(250, position.Y);

                // a node with a stored position is not new
                var reopened = Run(project, open + "dump\n");
                Assert.Contains("[Node] items [row]: ", reopened);
                Assert.DoesNotContain("(NEW*) items [row]", reopened);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
    }
}
