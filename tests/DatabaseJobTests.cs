/*
 * Drives the BGDatabase editor window through scripted steps handed to HostRunner.Run, on a
 * project whose database file is built in code and written with BGRepoBinary. Each test builds its
 * project with NewProject, which a callback such as FiveRows can extend. It then runs one script
 * through Run, which fails the test on a nonzero exit code or on any "[Exception]" in the output.
 * Most tests end the script with Save and read the file back with Saved. Dumped frames are cut
 * apart on their "== BGRepoWindow" header, and every test deletes its project folder in a finally
 * block.
 */
using System;
using System.IO;
using System.Linq;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// The Database tab, run through the host from `menu Window/BGDatabase` on a project whose database
    /// file the test builds with the runtime; each test saves and checks the file loaded back.
    /// </summary>
    public class DatabaseJobTests
    {
        /// <summary>
        /// Every script starts with this step, so the clicks after it find the main window open.
        /// </summary>
        private const string Open = "menu Window/BGDatabase\n";

        /// <summary>Save Repo writes the file two editor ticks later: two more frames</summary>
        private const string Save = "click Save Repo\nwindow BGRepoWindow\nwindow BGRepoWindow\n";

        /// <summary>
        /// NewProject writes the database here and Saved reads it back from here, so both sides
        /// must use this one path.
        /// </summary>
        private static string DatabasePath(string project) => Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");

        /// <summary>
        /// A project with a database of one table a field family (so each table's one editable cell is the
        /// first field without a label), a table "other" with rows o1, o2, and a sprite hero.png in Resources.
        /// </summary>
        private static string NewProject(Action<BGRepo> more = null)
        {
            // This folder is the one each test deletes in its finally block.
            var project = HostRunner.NewProject();
            var repo = new BGRepo();
            // "other" is the target of the relations table's field; DeletingARelatedRow... later
            // deletes o2, which is row index 1.
            var other = new BGMetaRow(repo, "other");
            other.NewEntity().Name = "o1";
            other.NewEntity().Name = "o2";
            // values.count is the field that FiveRows fills and that the sort, filter, batch
            // update, row tools and cell copy tests work on.
            new BGFieldInt(new BGMetaRow(repo, "values"), "count");
            new BGFieldIntNullable(new BGMetaRow(repo, "nullables"), "maybe");
            new BGFieldListInt(new BGMetaRow(repo, "lists"), "nums");
            // FontStyle gives the enum cell the option "Bold", and the saved stored value is
            // compared with (int) FontStyle.Bold.
            new BGFieldEnum(new BGMetaRow(repo, "enums"), "kind", typeof(UnityEngine.FontStyle));
            // The coded field starts with no delegate; the test types My.Delegate, which is not in
            // the project, so the cell shows the "Can not find/load delegate type" text.
            new BGFieldCodedInt(new BGMetaRow(repo, "codeds"), "coded", null);
            // The key and value fields only describe the hashtable's key and value types; they are
            // built on a separate BGRepo, not on repo, so the "temp" table is not in the repo that
            // gets written.
            var temp = new BGMetaRow(new BGRepo(), "temp");
            // The key is a string and the value an int, so a pair typed with only a key shows and
            // saves as k1=0.
            new BGFieldHashtable(new BGMetaRow(repo, "hashtables"), "table", new BGFieldString(temp, "key"), new BGFieldInt(temp, "value"));
            new BGFieldRelationSingle(new BGMetaRow(repo, "relations"), "ref", other);
            // The tests later read the nested rows as repo["parts"], the nested table this field
            // owns, and look up each row's owner in "owners".
            new BGFieldNested(new BGMetaRow(repo, "owners"), "parts");
            new BGFieldUnitySprite(new BGMetaRow(repo, "assets"), "icon");
            // The callback runs after every base table exists, so FiveRows and the other callbacks
            // can look up repo["values"] and its "count" field.
            more?.Invoke(repo);

            var resources = Path.Combine(project, "Assets", "Resources");
            Directory.CreateDirectory(resources);
            // The database is written before the sprite files, but both are on disk before
            // HostRunner.Run starts the host.
            File.WriteAllBytes(DatabasePath(project), new BGRepoBinary().Write(repo));
            File.WriteAllText(Path.Combine(resources, "hero.png"), "PNG");
            // The .meta file gives hero.png a fixed guid and the importer settings the summary's
            // sprite needs; Asset to row later finds this as the one sprite in Assets/Resources.
            File.WriteAllText(Path.Combine(resources, "hero.png.meta"),
                "fileFormatVersion: 2\nguid: 0123456789abcdef0123456789abcdef\nTextureImporter:\n  textureType: 8\n  spriteMode: 1\n");
            return project;
        }

        /// <summary>
        /// This reads the file the window saved, not the repo built in NewProject, so the asserts
        /// see only what the Save step wrote.
        /// </summary>
        private static BGRepo Saved(string project) => new BGRepoBinary().Read(File.ReadAllBytes(DatabasePath(project)));

        /// <summary>
        /// The output is passed as the assert message, so a failing run shows the host's full log.
        /// </summary>
        private static string Run(string project, string script)
        {
            var (exitCode, output) = HostRunner.Run(project, script);
            Assert.True(exitCode == 0, output);
            // A run can exit with code 0 and still have logged an exception; this check fails the
            // test in that case too.
            Assert.DoesNotContain("[Exception]", output);
            return output;
        }

        [Fact]
        public void RowsAreAddedEditedAndDeletedWithACellOfEachFamily()
        {
            var project = NewProject();
            // A second sprite in a subfolder, used only by this test, so its path relative to
            // Resources is "Ui/MyResources".
            var ui = Path.Combine(project, "Assets", "Resources", "Ui");
            Directory.CreateDirectory(ui);
            File.WriteAllText(Path.Combine(ui, "MyResources.png"), "PNG");
            // Its file name contains "Resources", and the saved path must keep that word while
            // dropping the folder prefix and extension.
            File.WriteAllText(Path.Combine(ui, "MyResources.png.meta"),
                "fileFormatVersion: 2\nguid: 1123456789abcdef0123456789abcdef\nTextureImporter:\n  textureType: 8\n  spriteMode: 1\n");
            try
            {
                // In the values table, the second new row gets the default name values_2; "set
                // Find:" narrows the table to that row before its delete button is clicked. "set
                // \"\" 5" targets the unlabelled count field of the first row, so one row with
                // count 5 remains.
                var output = Run(project, Open +
                                          // value: two rows, the first gets 5, the second is found and deleted
                                          "click values\nclick Press to add\nclick Press to add\nset \"\" 5\n" +
                                          "set Find: values_2\nclick BGButtonDelete\nclick Remove quick filter value\n" +
                                          // nullable: created, then set
                                          "click nullables\nclick Press to add\nclick Create\nset \"\" 7\ndump\n" +
                                          // list: two elements in the list popup
                                          "click lists\nclick Press to add\nclick [0]\nwindow BGPopup\nclick Press to add\nclick Press to add\nset 0 3\nset 1 4\nwindow BGRepoWindow\ndump\n" +
                                          // enum
                                          "click enums\nclick Press to add\nset \"\" Bold\ndump\n" +
                                          // coded: the cell's own delegate class
                                          "click codeds\nclick Press to add\nclick 0\nwindow BGPopup\nset Custom delegate My.Delegate\nwindow BGRepoWindow\ndump\n" +
                                          // hashtable: one pair, in the regular hashtable window, applied
                                          "click hashtables\nclick Press to add\nclick no value\nwindow BGPopup\nclick Switch to regular window\n" +
                                          "window HashtableWindow\nclick Press to add\nset \"\" k1\nclick Apply\nwindow BGRepoWindow\n" +
                                          // relation: picked in the related rows popup
                                          "click relations\nclick Press to add\nclick None\nwindow BGPopup2\nclick o2\nwindow BGRepoWindow\ndump\n" +
                                          // nested: the owner's cell opens its nested rows; one is added; back to the owners
                                          "click owners\nclick Press to add\nclick [0]\nclick Press to add\nclick Back to owners\ndump\n" +
                                          // asset: chosen through the file panel; the second one's file name holds "Resources"
                                          "click assets\nclick Press to add\nclick None\nwindow BGPopup\nfile Assets/Resources/hero.png\nclick Choose\nwindow BGRepoWindow\n" +
                                          "click Press to add\nclick None\nwindow BGPopup\nfile Assets/Resources/Ui/MyResources.png\nclick Choose\nwindow BGRepoWindow\n" +
                                          "dump\nclick hashtables\ndump\n" + Save);

                // each family's cell as the table shows it (the coded cell names its delegate class, which is not in the project)
                Assert.Contains("[IntField] : 7", output);
                // The list cell shows its element count in brackets, then the elements in the
                // order set in the popup.
                Assert.Contains("[Button] [2] 3, 4: ", output);
                Assert.Contains("[EnumPopup] : Bold", output);
                // The coded cell shows the lookup error for its delegate class, while the saved
                // field still holds the class name (see the check on codeds below).
                Assert.Contains("[Button] Can not find/load delegate type My.Delegate of field codeds.coded: ", output);
                Assert.Contains("[Button] o2: ", output);
                // The owner's cell shows how many nested rows it has, then their names; parts_1 is
                // the default name of the first nested row.
                Assert.Contains("[Button] [1] parts_1: ", output);
                Assert.Contains("[Button] hero: ", output);
                // Only the key k1 was typed in the hashtable window, so the int value stays 0
                // after Apply.
                Assert.Contains("[Button] [1]: k1=0: ", output);

                var repo = Saved(project);
                var values = repo["values"];
                // Two rows were added and values_2 was deleted, so one row remains: index 0, with
                // count 5.
                Assert.Equal(1, values.CountEntities);
                Assert.Equal(5, ((BGFieldInt) values.GetField("count"))[0]);
                Assert.Equal(7, ((BGFieldIntNullable) repo["nullables"].GetField("maybe"))[0]);
                Assert.Equal(new[] {3, 4}, ((BGFieldListInt) repo["lists"].GetField("nums"))[0]);
                // The enum field stores its value as an int, so the saved value is compared with
                // the cast FontStyle.Bold.
                Assert.Equal((int) UnityEngine.FontStyle.Bold, ((BGFieldEnum) repo["enums"].GetField("kind")).GetStoredValue(0));
                // ToString(0) gives the delegate class name as stored, even though that type
                // cannot be loaded.
                Assert.Equal("My.Delegate", repo["codeds"].GetField("coded").ToString(0));
                var hashtable = ((BGFieldHashtable) repo["hashtables"].GetField("table"))[0];
                Assert.Equal(0, (int) hashtable["k1"]);
                Assert.Equal("o2", ((BGFieldRelationSingle) repo["relations"].GetField("ref"))[0].Name);
                // The nested table is named after the field "parts"; the one row added from
                // owners_1's cell must belong to that owner.
                var parts = (BGMetaNested) repo["parts"];
                Assert.Equal(1, parts.CountEntities);
                Assert.Equal(repo["owners"].GetEntity(0), parts.GetOwner(parts.GetEntity(0)));
                // Asset paths are stored relative to Resources and without an extension:
                // Assets/Resources/hero.png gives "hero", and Assets/Resources/Ui/MyResources.png
                // gives "Ui/MyResources".
                Assert.Equal("hero", ((BGFieldUnitySprite) repo["assets"].GetField("icon")).GetAssetPath(0));
                Assert.Equal("Ui/MyResources", ((BGFieldUnitySprite) repo["assets"].GetField("icon")).GetAssetPath(1));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
        /// <summary>table "values" with rows v1..v5 whose counts are 5, 3, 9, 1, 7</summary>
        private static void FiveRows(BGRepo repo)
        {
            // This assumes NewProject has already created "values" with its int field "count"; it
            // runs as NewProject's callback.
            var meta = repo["values"];
            var count = (BGFieldInt) meta.GetField("count");
            // Row indexes 0 to 4 hold v1 to v5, so sorting by count ascending gives v4(1), v2(3),
            // v1(5), v5(7), v3(9), as the sort test expects.
            var counts = new[] {5, 3, 9, 1, 7};
            for (var i = 0; i < counts.Length; i++)
            {
                var entity = meta.NewEntity();
                entity.Name = "v" + (i + 1);
                count[entity.Index] = counts[i];
            }
        }

        [Fact]
        public void ListPopupAndHashtableWindowAddRemoveRevertAndApply()
        {
            var project = NewProject();
            try
            {
                // The list gets 3, 4, 5 and the remove button takes the first element, leaving 4,
                // 5. The hashtable gets k1 applied; then a removal is reverted, so the cell still
                // reads k1=0 for the next click. After that, k1 is removed and k2 is added and
                // applied, so one pair, k2=0, is saved.
                Run(project, Open +
                             // list popup: three elements, the first removed
                             "click lists\nclick Press to add\nclick [0]\nwindow BGPopup\n" +
                             "click Press to add\nclick Press to add\nclick Press to add\nset 0 3\nset 1 4\nset 2 5\nclick BGRemoveNullableLB\nwindow BGRepoWindow\n" +
                             // hashtable window: k1 applied; then a removal reverted (the cell still shows k1)
                             "click hashtables\nclick Press to add\nclick no value\nwindow BGPopup\nclick Switch to regular window\n" +
                             "window HashtableWindow\nclick Press to add\nset \"\" k1\nclick Apply\nwindow BGRepoWindow\n" +
                             "click [1]: k1=0\nwindow HashtableWindow\nclick BGRemoveNullableLB\nclick Revert\nwindow BGRepoWindow\n" +
                             // then k1 removed, k2 added and applied
                             "click [1]: k1=0\nwindow HashtableWindow\nclick BGRemoveNullableLB\nclick Press to add\nset \"\" k2\nclick Apply\nwindow BGRepoWindow\n" +
                             "click [1]: k2=0\nwindow BGRepoWindow\n" + Save);

                var repo = Saved(project);
                // The first element was the one removed, so 3 is gone and the order of the rest is
                // kept.
                Assert.Equal(new[] {4, 5}, ((BGFieldListInt) repo["lists"].GetField("nums"))[0]);
                var hashtable = ((BGFieldHashtable) repo["hashtables"].GetField("table"))[0];
                Assert.Single(hashtable);
                Assert.Equal(0, (int) hashtable["k2"]);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void HeaderSortThenFilterWithSortIsBuiltAppliedPagedAndKeptInSettings()
        {
            var project = NewProject(FiveRows);
            try
            {
                // Clicking the count header twice sorts ascending, then descending; each click is
                // dumped. The filter keeps count > 4 and sorts by count: v1(5), v5(7), v3(9). The
                // page size field, labelled [3/5] since three of the five rows pass, is set to 2,
                // so page 1 holds v1 and v5 and page 2 holds v3.
                var output = Run(project, Open + "click values\n" +
                                          // header sort: count ascending, then descending
                                          "click count\ndump\nclick count\ndump\n" +
                                          "click Enable/disable filter\nclick Build\nwindow BGFilterEditorWindow\n" +
                                          // WHERE count moreThan 4
                                          "click Root Group (AND)\nclick Add Function\nclick None\nwindow BGPopup\nclick count\nwindow BGFilterEditorWindow\n" +
                                          "set Operator moreThan\nset Value 4\n" +
                                          // ORDER BY count
                                          "click Root Group (AND)\nclick Add Sort Field\nwindow BGPopup\nclick count\nwindow BGFilterEditorWindow\n" +
                                          "click Apply & Close\nwindow BGRepoWindow\n" +
                                          // two rows a page, page 1 then page 2
                                          "set [3/5] 2\ndump\nclick BGNext\ndump\nclick Save settings\n");

                // The filter editor's text shows the built condition and sort as one query string.
                Assert.Contains("[TextArea] : WHERE (count moreThan 4) ORDER BY count ASC", output);
                // frames[0] is the output before the first dump; frames[1] and frames[2] are the
                // ascending and descending header-sort dumps.
                var frames = output.Split("== BGRepoWindow");
                Assert.Equal(new[] {"v4", "v2", "v1", "v5", "v3"}, RowNames(frames[1]));
                Assert.Equal(new[] {"v3", "v5", "v1", "v2", "v4"}, RowNames(frames[2]));
                // The last two frames are the dumps of page 1 and page 2 of the filtered table.
                var page1 = frames[frames.Length - 2];
                var page2 = frames[frames.Length - 1];
                Assert.Contains("[IntField] Page:: 1", page1);
                // The number before each name is the row's index in the table, not its place on
                // the page: v1 is 0 and v5 is 4, and v1 must come first.
                Assert.True(page1.IndexOf("[TextField] 0: v1", StringComparison.Ordinal) < page1.IndexOf("[TextField] 4: v5", StringComparison.Ordinal));
                Assert.DoesNotContain(": v3", page1);
                Assert.DoesNotContain(": v2", page1);
                Assert.Contains("[IntField] Page:: 2", page2);
                Assert.Contains("[TextField] 2: v3", page2);
                Assert.DoesNotContain(": v1", page2);

                // "Save settings" writes a JSON file under BGDatabaseSettings; the first one found
                // must hold the filter operator and the enabled flag.
                var settings = File.ReadAllText(Directory.GetFiles(Path.Combine(project, "BGDatabaseSettings"), "*.json")[0]);
                Assert.Contains("BGFilterOperatorMoreThan", settings);
                Assert.Contains("\"FilterEnabled\": true", settings);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void FilterOnANullableShortFieldKeepsOnlyTheRowsThatPass()
        {
            var project = NewProject(repo =>
            {
                var levels = new BGMetaRow(repo, "levels");
                var level = new BGFieldShortNullable(levels, "lvl");
                // s3 has no value, so with moreThan 4 only s2 (7) should pass: s1 (3) fails and
                // the null row must be dropped, not treated as passing.
                foreach (var (name, value) in new (string, short?)[] {("s1", 3), ("s2", 7), ("s3", null)})
                {
                    var entity = levels.NewEntity();
                    entity.Name = name;
                    level[entity.Index] = value;
                }
            });
            try
            {
                // WHERE lvl moreThan 4
                var output = Run(project, Open + "click levels\nclick Enable/disable filter\nclick Build\nwindow BGFilterEditorWindow\n" +
                                          "click Root Group (AND)\nclick Add Function\nclick None\nwindow BGPopup\nclick lvl\nwindow BGFilterEditorWindow\n" +
                                          "set Operator moreThan\nset Value 4\nclick Apply & Close\nwindow BGRepoWindow\ndump\n");

                // The last frame is the table after the filter is applied.
                var filtered = output.Substring(output.LastIndexOf("== BGRepoWindow", StringComparison.Ordinal));
                Assert.Contains(": s2", filtered);
                Assert.DoesNotContain(": s1", filtered);
                Assert.DoesNotContain(": s3", filtered);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>the names of the rows a dumped frame shows, top to bottom</summary>
        private static string[] RowNames(string frame) =>
            System.Text.RegularExpressions.Regex.Matches(frame, @"\[TextField\] \d+: (v\d)").Select(m => m.Groups[1].Value).ToArray();

        [Fact]
        public void RowIsCopiedAndPastedAndSelectedRowsAreBatchUpdated()
        {
            var project = NewProject(FiveRows);
            try
            {
                // The menu button's label has a line break; it is written as backslash-n so the
                // script step stays on one line, and the " #3" suffix below picks the third
                // control with this label.
                const string rowMenu = "click Press LeftMouse to open menu\\nOR Press LeftControl to Copy Id to clipboard";
                // Copying v1 and pasting it after v3 gives counts 5, 3, 9, 5, 1, 7, with the copy
                // at index 3. Find v1 then shows both v1 rows, which are selected. The batch
                // update sets both selected counts to 42: 42, 3, 9, 42, 1, 7.
                Run(project, Open + "click values\n" +
                             // copy v1, paste after v3
                             rowMenu + "\nchoose Copy row\n" + rowMenu + " #3\nchoose Paste row\n" +
                             // select the two visible rows named v1
                             "set Find: v1\nclick Clear selection\nwindow BGPopup\nclick Select visible (2 / +2)\nwindow BGRepoWindow\nclick Remove quick filter value\n" +
                             // batch update of the selected rows: count = 42
                             "click Utility tools\nchoose Batch update\nwindow BGBatchUpdateWindow\nclick None\nwindow BGPopup\nclick count\n" +
                             "window BGBatchUpdateWindow\nset Value 42\nclick Update selected 2 rows!\nwindow BGRepoWindow\n" + Save);

                var repo = Saved(project);
                var meta = repo["values"];
                var count = (BGFieldInt) meta.GetField("count");
                // Five rows plus the pasted copy make six, and the copy sits at index 3 with v1's
                // name.
                Assert.Equal(6, meta.CountEntities);
                Assert.Equal("v1", meta.GetEntity(3).Name);
                Assert.Equal(new[] {42, 3, 9, 42, 1, 7}, new[] {count[0], count[1], count[2], count[3], count[4], count[5]});
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
        [Fact]
        public void RowEditWindowNestedRowsAndNavigationBackAndForward()
        {
            var project = NewProject(repo =>
            {
                FiveRows(repo);
                //a table whose rows have no names: its edit window shows its other fields
                var quiet = new BGMetaRow(repo, "quiet") {EmptyName = true};
                new BGFieldInt(quiet, "level");
                quiet.NewEntity();
            });
            try
            {
                // The " #2" menu opens row index 1 (v2), which is renamed with count 33. owners_1
                // gets two nested rows. Two back steps return to the values table, and one forward
                // step reopens owners_1's nested view.
                var output = Run(project, Open + "click values\n" +
                                          // the second row in the row edit window
                                          "click Press LeftMouse to open menu\\nOR Press LeftControl to Copy Id to clipboard #2\nchoose Edit in popup form\n" +
                                          "window BGEntityEditWindow\nset name renamed\nset count 33\nclick Close\nwindow BGRepoWindow\n" +
                                          // two nested rows of owners_1
                                          "click owners\nclick Press to add\nclick [0]\nclick Press to add\nclick Press to add\nclick Back to owners\n" +
                                          // history: back twice to the values table, forward once
                                          "click Back to owners.owners_1\nclick Back to values\ndump\nclick Forward to owners.owners_1\ndump\n" +
                                          "click quiet\nclick Press LeftMouse to open menu\\nOR Press LeftControl to Copy Id to clipboard\nchoose Edit in popup form\n" +
                                          "window BGEntityEditWindow\nset level 8\nclick Close\nwindow BGRepoWindow\n" + Save);

                var frames = output.Split("== BGRepoWindow");
                // The second-to-last frame is the values table after going back; the last is
                // owners_1's view after going forward.
                var back = frames[frames.Length - 2];
                var forward = frames[frames.Length - 1];
                Assert.Contains("[TextField] 1: renamed", back);
                Assert.Contains("[IntField] : 33", back);
                // After going back, the history still offers the step forward to owners_1.
                Assert.Contains("[Button] Forward to owners.owners_1", back);
                Assert.Contains("[TextField] 0: owners_1", forward);
                Assert.Contains("[Button] [2] parts_1, parts_2", forward);
                Assert.Contains("[Button] Back to values", forward);

                var repo = Saved(project);
                var values = repo["values"];
                Assert.Equal("renamed", values.GetEntity(1).Name);
                Assert.Equal(33, ((BGFieldInt) values.GetField("count"))[1]);
                // The quiet row has no name, yet its level set in the edit window must be saved.
                Assert.Equal(8, ((BGFieldInt) repo["quiet"].GetField("level"))[0]);
                var parts = (BGMetaNested) repo["parts"];
                var owner = repo["owners"].GetEntity(0);
                // GetNested returns the owner's nested rows in the order they were added.
                Assert.Equal(new[] {"parts_1", "parts_2"}, parts.GetNested(owner).ConvertAll(e => e.Name).ToArray());
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void RowToolsCopyRowsCopyAndClearFieldValuesTurnAssetsToRowsAndAssignPrefabComponents()
        {
            var project = NewProject(repo =>
            {
                FiveRows(repo);
                // "spare" is the field that Copy field values fills from count before count is
                // cleared.
                new BGFieldInt(repo["values"], "spare");
                new BGFieldInt(new BGMetaRow(repo, "copies"), "count");
                var model = new BGFieldUnityPrefab(new BGMetaRow(repo, "prefabs"), "model");
                var enemy = model.Meta.NewEntity();
                enemy.Name = "enemy";
                // The prefab field stores the path "enemy", which the enemy.prefab file written
                // below belongs to.
                model.SetStoredValue(enemy.Index, "enemy");
            });
            var prefab = Path.Combine(project, "Assets", "Resources", "enemy.prefab");
            // The prefab starts with no components, so a BGEntityGo found in it after the run was
            // added by the tool.
            File.WriteAllText(prefab, "{\"name\": \"enemy\", \"components\": []}");
            try
            {
                // The copy to "copies" runs on all five rows and maps name and count by field
                // name. count is then copied to spare and cleared. Asset to row scans
                // Assets/Resources for sprites, and Scan ScriptableObjects is run with no type
                // chosen. Finally the prefab tool runs over the model field and the project is
                // saved, so the prefab file on disk is updated.
                var output = Run(project, Open + "click values\n" +
                                          // all rows of values copied to copies (name and count map by name)
                                          "click Utility tools\nchoose Move or copy rows between tables\nwindow ToolsWindow\nclick None\nwindow BGPopup\nclick copies\n" +
                                          "window ToolsWindow\nclick All\nanswer Yes\nclick Run\nwindow BGRepoWindow\n" +
                                          // count copied to spare, then count cleared
                                          "click Utility tools\nchoose Copy field values\nwindow Copy field values\nclick None\nwindow BGPopup\nclick count\n" +
                                          "window Copy field values\nclick None\nwindow BGPopup\nclick spare\nwindow Copy field values\nclick Run\nwindow BGRepoWindow\n" +
                                          "click Utility tools\nchoose Clear field values\nwindow Clear field values\nclick None\nwindow BGPopup\nclick count\n" +
                                          "window Clear field values\nclick Run\nwindow BGRepoWindow\n" +
                                          // a row for each sprite in Assets/Resources
                                          "click assets\nclick Utility tools\nchoose Asset to row\nwindow Asset to row\nclick None\nwindow BGPopup\nclick icon\n" +
                                          "window Asset to row\nfile Assets/Resources\nclick Choose\nclick Run\nwindow BGRepoWindow\n" +
                                          // scanning ScriptableObjects with no type chosen is refused
                                          "click Utility tools\nchoose Scan ScriptableObjects\nwindow BGPopup\nclick Run\nwindow BGRepoWindow\n" +
                                          // the prefab of each row gets a BGEntityGo pointing to the row; the project is saved
                                          "click prefabs\nclick Utility tools\nchoose Prefabs tools/Manage database component\nwindow Prefabs tools/Manage database component\n" +
                                          "click None\nwindow BGPopup\nclick model\nwindow Prefabs tools/Manage database component\nclick Run\nwindow BGRepoWindow\n" +
                                          "menu File/Save Project\n" + Save);

                Assert.Contains("[Dialog] Information: 5 entities copied.", output);
                // Only hero.png is in Assets/Resources in this test, so exactly one row is added.
                Assert.Contains("[Dialog] Information: Import completed. 1 rows added, 0 rows deleted.", output);
                Assert.Contains("[Dialog] Error: Please, choose ScriptableObject type", output);

                var repo = Saved(project);
                var values = repo["values"];
                var count = (BGFieldInt) values.GetField("count");
                var spare = (BGFieldInt) values.GetField("spare");
                var copies = repo["copies"];
                var copiedCount = (BGFieldInt) copies.GetField("count");
                // The copies were made before count was cleared, so each copied count equals the
                // original count now held in spare, while count itself reads 0.
                Assert.Equal(5, copies.CountEntities);
                for (var i = 0; i < 5; i++)
                {
                    Assert.Equal(values.GetEntity(i).Name, copies.GetEntity(i).Name);
                    Assert.Equal(spare[i], copiedCount[i]);
                    Assert.Equal(0, count[i]);
                }

                // spare keeps FiveRows' original counts in row order.
                Assert.Equal(new[] {5, 3, 9, 1, 7}, new[] {spare[0], spare[1], spare[2], spare[3], spare[4]});
                var assets = repo["assets"];
                // The assets table had no rows before, so its only row comes from Asset to row and
                // points at hero.
                Assert.Equal(1, assets.CountEntities);
                Assert.Equal("hero", ((BGFieldUnitySprite) assets.GetField("icon")).GetAssetPath(0));
                var prefabText = File.ReadAllText(prefab);
                // The component must name the BGEntityGo type and carry the id of the "enemy" row.
                Assert.Contains("BansheeGz.BGDatabase.BGEntityGo", prefabText);
                Assert.Contains(repo["prefabs"].GetEntity(0).Id.ToString(), prefabText);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
        [Fact]
        public void HarmlessMistakesInRowToolsAndFilterShowTheCodesOwnMessages()
        {
            var project = NewProject(repo =>
            {
                FiveRows(repo);
                new BGFieldInt(new BGMetaRow(repo, "copies"), "count");
            });
            try
            {
                // Each step is refused with a dialog. The final "click count" on the header, made
                // while the filter is on, is refused too, with the sort error asserted below.
                var output = Run(project, Open + "click values\n" +
                                          // paste before any copy
                                          "click Press LeftMouse to open menu\\nOR Press LeftControl to Copy Id to clipboard\nchoose Paste row\n" +
                                          // batch insert of 0 rows
                                          "click Utility tools\nchoose Batch insert\nwindow BGPopup\nset Insert (number of rows) 0\nclick Insert\nwindow BGRepoWindow\n" +
                                          // copy of the selected rows with none selected
                                          "click Utility tools\nchoose Move or copy rows between tables\nwindow ToolsWindow\nclick None\nwindow BGPopup\nclick copies\n" +
                                          "window ToolsWindow\nclick Run\nwindow BGRepoWindow\n" +
                                          // a filter value that is not a number: the filter shows its error and hides no row
                                          "click Enable/disable filter\nclick Build\nwindow BGFilterEditorWindow\nclick Root Group (AND)\nclick Add Function\n" +
                                          "click None\nwindow BGPopup\nclick count\nwindow BGFilterEditorWindow\nset Operator moreThan\nset Value abc\n" +
                                          "click Apply & Close\nwindow BGRepoWindow\nclick count\ndump\n" + Save);

                Assert.Contains("[Dialog] Error: Please, copy row first", output);
                // This dialog comes from the header click on count, made while the filter was
                // enabled.
                Assert.Contains("[Dialog] Error: You have filter enabled. Filter has it's own sort fields. Turn off the filter to be able to sort by a field", output);
                Assert.Contains("[Dialog] Error: Invalid number of rows 0. It should be more than 0", output);
                Assert.Contains("[Dialog] Error: You chose to move/copy only selected entities, but there are no selected entities", output);
                var frames = output.Split("== BGRepoWindow");
                var last = frames[frames.Length - 1];
                // An invalid value shows the operator error in the filter text instead of hiding
                // rows.
                Assert.Contains("[TextArea] : Error: Operator error: Not valid value abc", last);
                // Carriage returns are dropped so each name followed by a newline matches whatever
                // line endings the output uses; all five rows must still be listed.
                for (var i = 1; i <= 5; i++) Assert.Contains(": v" + i + "\n", last.Replace("\r", ""));

                var repo = Saved(project);
                // None of the refused steps changed data: five rows remain and nothing was copied.
                Assert.Equal(5, repo["values"].CountEntities);
                Assert.Equal(0, repo["copies"].CountEntities);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void DeletingARelatedRowAsksFirstAndLeavesTheRelationCellEmpty()
        {
            var project = NewProject(repo =>
            {
                var relation = (BGFieldRelationSingle) repo["relations"].GetField("ref");
                var row = relation.Meta.NewEntity();
                row.Name = "r1";
                // r1 relates to o2, row index 1 of "other".
                relation[row.Index] = repo["other"].GetEntity(1);
            });
            try
            {
                // the quick find over all fields finds r1 by its related row's name
                var output = Run(project, Open + "click relations\nset Find: o2\ndump\nclick Remove quick filter value\n" +
                                          // o2: refused once, then deleted
                                          "click other\nanswer No\nclick BGButtonDelete #2\nclick BGButtonDelete #2\nclick relations\ndump\n" + Save);

                var frames = output.Split("== BGRepoWindow");
                // frames[1] is the relations table filtered by "o2": r1 is shown, with its
                // relation cell naming o2.
                Assert.Contains("[TextField] 0: r1", frames[1]);
                Assert.Contains("[Button] o2: ", frames[1]);
                Assert.Contains("[Dialog] Confirmation: Are you sure you want to delete entity [o2]?", output);
                Assert.Contains("-> No", output);
                // Once o2 is deleted, the relation cell shows None.
                Assert.Contains("[Button] None: ", frames[frames.Length - 1]);

                var repo = Saved(project);
                // Only o1 remains in "other", and the saved relation is null rather than pointing
                // at a deleted row.
                Assert.Equal(new[] {"o1"}, repo["other"].EntitiesToList().ConvertAll(e => e.Name).ToArray());
                Assert.Null(((BGFieldRelationSingle) repo["relations"].GetField("ref"))[0]);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void HashtableDropDownKeepsItsPairsWhenAnotherCellsPopupOpens()
        {
            var project = NewProject();
            try
            {
                // the first row's pair typed in the drop-down; turning back to the table closes it; the second row's cell opens
                var output = Run(project, Open + "click hashtables\nclick Press to add\nclick Press to add\nclick no value\nwindow BGPopup\n" +
                                          "click Press to add\nset \"\" k1\nwindow BGRepoWindow\nclick no value\nwindow BGPopup\nwindow BGRepoWindow\ndump\n");

                Assert.Contains("[Button] [1]: k1=0: ", output.Substring(output.LastIndexOf("== BGRepoWindow", StringComparison.Ordinal)));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void ArrowKeysOnATableListOfSeparatorsOnlyKeepTheSelection()
        {
            var project = NewProject();
            try
            {
                // a new list view of the tables gets two separators, then every table is hidden while "other" is selected
                var output = Run(project, Open + "click other\nclick BGButtonSettings\nwindow BGPopup\nclick Create new\nclick Add separator\nclick Add separator\n" +
                                          "click Select all\nclick Hide\nwindow BGRepoWindow\nkey UpArrow\nkey DownArrow\ndump\n");

                // After the arrow keys, the window still draws the separators without an
                // exception.
                Assert.Contains("[Label] NewSeparator", output.Substring(output.LastIndexOf("== BGRepoWindow", StringComparison.Ordinal)));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void CellIsCopiedOrCutAndPastedWithCtrlCOrCtrlXAndCtrlV()
        {
            var project = NewProject(FiveRows);
            try
            {
                // with the window focused, the mouse over v1's count cell, then over v3's (the unlabelled fields #1 and #3);
                // then v2's count is cut and pasted into v4's: the cut value arrives and v2's is cleared
                Run(project, Open + "window BGRepoWindow\nclick values\nkey ctrl+c \" #1\"\nkey ctrl+v \" #3\"\n" +
                             "key ctrl+x \" #2\"\nkey ctrl+v \" #4\"\n" + Save);

                var count = (BGFieldInt) Saved(project)["values"].GetField("count");
                Assert.Equal(new[] {5, 0, 5, 3, 7}, new[] {count[0], count[1], count[2], count[3], count[4]});
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void ScanScriptableObjectsAddsOrUpdatesARowForEachAssetOfTheChosenType()
        {
            BGId orcId = default;
            var project = NewProject(repo =>
            {
                var hp = new BGFieldInt(new BGMetaRow(repo, "monsters"), "hp");
                // The orc row starts with hp 0; the scan must update this same row by the id
                // stored in orc.asset.
                orcId = hp.Meta.NewEntity().Id;
            });
            var data = Path.Combine(project, "Assets", "Data");
            Directory.CreateDirectory(data);
            // The type has a BGDatabaseEntityId field, which holds the id of the row matching each
            // asset, and an hp field mapped by name to the table's hp.
            File.WriteAllText(Path.Combine(data, "Monster.cs"), "public class Monster : UnityEngine.ScriptableObject\n{\n    public string BGDatabaseEntityId;\n    public int hp;\n}\n");
            File.WriteAllText(Path.Combine(data, "orc.asset"), "{\"type\": \"Monster\", \"fields\": {\"BGDatabaseEntityId\": \"" + orcId + "\", \"hp\": 10}}");
            // goblin.asset has an empty id, so the scan adds a new row for it.
            File.WriteAllText(Path.Combine(data, "goblin.asset"), "{\"type\": \"Monster\", \"fields\": {\"BGDatabaseEntityId\": \"\", \"hp\": 5}}");
            try
            {
                // orc.asset updates its row, goblin.asset gets a new one and its id written back
                var output = Run(project, Open + "click monsters\nclick Utility tools\nchoose Scan ScriptableObjects\nwindow BGPopup\n" +
                                          "set \"ScriptableObject type\" Monster\nclick Run\nwindow BGRepoWindow\n" + Save);

                // One row added (goblin) and one updated (orc), as the import summary reports.
                Assert.Contains("Import completed. 1 rows added, 1 rows updated, 0 rows deleted.", output);
                var monsters = Saved(project)["monsters"];
                var hp = (BGFieldInt) monsters.GetField("hp");
                Assert.Equal(2, monsters.CountEntities);
                // The orc row keeps its id and takes hp 10 from its asset.
                Assert.Equal(10, hp[monsters[orcId].Index]);
                // The only row without orc's id is the one the scan added for goblin.
                var goblin = monsters.FindEntity(e => e.Id != orcId);
                Assert.Equal(5, hp[goblin.Index]);
                // The new row's id is written into goblin.asset, so the next scan can match that
                // asset to its row.
                Assert.Contains(goblin.Id.ToString(), File.ReadAllText(Path.Combine(data, "goblin.asset")));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
    }
}
