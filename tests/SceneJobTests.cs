/*
 * Each test builds a fresh project whose database file is written by the runtime, then runs one
 * host script and checks the last dumped frame of each inspector or window and the files the host
 * saved. NewProject writes the data and the prefab files, and Pick composes the commands that open
 * a chooser pop-up, pick an item and return. Run fails the test on a non-zero exit or any
 * [Exception] line, LastOf cuts one frame out of the output, and Saved reads the database file
 * back from disk. Tests that expect error output call HostRunner.Run directly and check only the
 * exit code. InProject wraps every test so the project is deleted even when an assertion throws.
 */
using System;
using System.IO;
using System.Linq;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// The scene side, run through the host: components on game objects of the open scene
    /// (`inspect`), their custom inspectors and property drawers, the Scene Explorer tab and the row tools' prefab pages,
    /// on a project whose database of two tables (Items, Heroes) the test builds with the runtime.
    /// The open scene lives only in the host process, so each test does its scene work in one run.
    /// </summary>
    public class SceneJobTests
    {
        /// <summary>
        /// The window line turns the following commands to the database window, as Pick does with
        /// pop-ups; scripts prepend this before any tab clicks.
        /// </summary>
        private const string Open = "menu Window/BGDatabase\nwindow BGRepoWindow\n";

        /// <summary>Save Repo writes the file two editor ticks later: two more frames</summary>
        private const string Save = "click Save Repo\nwindow BGRepoWindow\nwindow BGRepoWindow\n";

        /// <summary>
        /// The validation button is clicked by this full text, so the string must match the
        /// button's label character for character.
        /// </summary>
        private const string ValidationButton = "Validation let you highlight records/GameObjects, which are not valid. Both 'Database' and 'Scene Explorer' support highlighting of not valid records/GameObjects.";

        /// <summary>
        /// NewProject writes and Saved reads this one path, so both sides see the same file.
        /// </summary>
        private static string DatabasePath(string project) => Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");

        /// <summary>
        /// Items (title, price, prefab; rows sword -> prefab Prefabs/Sword, shield without one) and Heroes (Conan, Xena);
        /// the prefab files Sword.prefab and Shield.prefab under Assets/Resources/Prefabs.
        /// </summary>
        private static string NewProject()
        {
            var project = HostRunner.NewProject();
            var repo = new BGRepo();
            var items = new BGMetaRow(repo, "Items");
            var title = new BGFieldString(items, "title");
            var price = new BGFieldInt(items, "price");
            var prefab = new BGFieldUnityPrefab(items, "prefab");
            var sword = items.NewEntity();
            sword.Name = "sword";
            // Cells are set through the field indexer at the row's index, right after NewEntity
            // creates the row.
            title[sword.Index] = "Sharp sword";
            price[sword.Index] = 10;
            // The prefab cell holds a path relative to Resources with no extension. The shield's
            // cell is left unset, which the prefab-scan test relies on.
            prefab.SetStoredValue(sword.Index, "Prefabs/Sword");
            var shield = items.NewEntity();
            shield.Name = "shield";
            title[shield.Index] = "Round shield";
            price[shield.Index] = 7;
            var heroes = new BGMetaRow(repo, "Heroes");
            heroes.NewEntity().Name = "Conan";
            heroes.NewEntity().Name = "Xena";

            var prefabs = Path.Combine(project, "Assets", "Resources", "Prefabs");
            Directory.CreateDirectory(prefabs);
            // The file must exist before the host starts, since the host reads this database
            // rather than the in-memory repo.
            File.WriteAllBytes(DatabasePath(project), new BGRepoBinary().Write(repo));
            // Sword.prefab starts with no components. The prefab tools test later expects a
            // BGEntityGo to be written into it, and expects Shield.prefab to stay without one.
            File.WriteAllText(Path.Combine(prefabs, "Sword.prefab"), "{\"name\": \"Sword\", \"components\": []}");
            File.WriteAllText(Path.Combine(prefabs, "Shield.prefab"), "{\"name\": \"Shield\", \"components\": []}");
            return project;
        }

        /// <summary>
        /// The file is read anew on every call, so the result reflects what the host saved, and ids
        /// match those shown in the host's frames.
        /// </summary>
        private static BGRepo Saved(string project) => new BGRepoBinary().Read(File.ReadAllBytes(DatabasePath(project)));

        /// <summary>clicks the button that opens a chooser pop-up, picks the item there, and turns back to the window</summary>
        private static string Pick(string button, string item, string back) => "click " + button + "\nwindow BGPopup\nclick " + item + "\nwindow " + back + "\n";

        /// <summary>
        /// The output is passed as the failure message, so a failed run prints its whole log. A run
        /// that exits 0 but reports any exception still fails.
        /// </summary>
        private static string Run(string project, string script)
        {
            var (exitCode, output) = HostRunner.Run(project, script);
            Assert.True(exitCode == 0, output);
            Assert.DoesNotContain("[Exception]", output);
            return output;
        }

        /// <summary>the lines of the last frame of an inspector (or window) titled so</summary>
        private static string LastOf(string output, string title)
        {
            // LastIndexOf picks the last frame, so a later dump of the same title replaces earlier
            // ones. The title only has to begin the header, so "BGRepoWindow" also matches a
            // longer header.
            var start = output.LastIndexOf("== " + title, StringComparison.Ordinal);
            Assert.True(start >= 0, "no frame of " + title + " in\n" + output);
            // A frame ends at the next header or at the end of the output. For example, "==
            // A\nx\n== B\ny" with title A gives "== A\nx".
            var end = output.IndexOf("\n== ", start + 1, StringComparison.Ordinal);
            return end < 0 ? output.Substring(start) : output.Substring(start, end - start);
        }

        /// <summary>
        /// The project is deleted in finally, so a failed test leaves no directory behind.
        /// </summary>
        private static void InProject(Action<string> test)
        {
            var project = NewProject();
            try
            {
                test(project);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        [Fact]
        public void EntityComponentInspectorsStoreTheChosenTableAndRow()
        {
            InProject(project =>
            {
                // This name is the window that Pick returns to after each pop-up on Hero.
                const string entity = "BGEntityGo";
                // a component for one table, as the MonoBehaviour code generator writes it: its table is fixed, its row is picked
                Directory.CreateDirectory(Path.Combine(project, "Assets", "Scripts"));
                // ItemGo fixes its table through MetaConstraint, so the script below picks only a
                // row for it, never a table.
                File.WriteAllText(Path.Combine(project, "Assets", "Scripts", "ItemGo.cs"),
                    "public class ItemGo : BansheeGz.BGDatabase.BGEntityGo\n{\n    public override BansheeGz.BGDatabase.BGMetaEntity MetaConstraint => BansheeGz.BGDatabase.BGRepo.I[\"Items\"];\n}\n");
                var output = Run(project, "inspect BGEntityGo on Hero\n" + Pick("None", "Items", entity) + Pick("None", "shield", entity) +
                                          "inspect ItemGo on Sword\n" + Pick("None", "sword", "ItemGo") +
                                          "inspect BGWithId on Thing\nclick New id\n" +
                                          "inspect BGDatabasePreloaderGo on Loader\nclick Print loading time\ndump\n");

                // The ids are read from the saved file because NewProject does not return its
                // repo.
                var items = Saved(project)["Items"];
                var entityGo = LastOf(output, "Inspector: BGEntityGo on Hero");
                Assert.Contains("[Button] shield:", entityGo);
                Assert.Contains("[TextField] title: Round shield", entityGo);
                Assert.Contains("[IntField] price: 7", entityGo);
                // The component stores its choice as id strings, so both the table and the row
                // must show the ids from the file.
                Assert.Contains("[TextField] Meta Id String: " + items.Id, entityGo);
                Assert.Contains("[TextField] Entity Id String: " + items.GetEntity("shield").Id, entityGo);
                Assert.Contains("[Button] sword:", LastOf(output, "Inspector: ItemGo on Sword"));

                Assert.Contains("[Dialog] Confirmation: Are you sure you want to assign new id?", output);
                var withId = LastOf(output, "Inspector: BGWithId on Thing");
                Assert.DoesNotContain("Id is not valid", withId);
                // The id is the rest of the line after the label. For example, "[TextField] Id
                // String: X\n" yields X.
                var id = withId.Split("[TextField] Id String: ")[1].Split('\n')[0].Trim();
                Assert.True(BGId.TryParse(id, out _), id);

                // The toggle was turned on by the click in the script, so the frame must show
                // true.
                Assert.Contains("[Toggle] Print loading time: true", LastOf(output, "Inspector: BGDatabasePreloaderGo on Loader"));
            });
        }

        [Fact]
        public void DataBinderInspectorsStoreTheirChoiceAndTheFieldBinderWritesTheCellIntoItsTarget()
        {
            InProject(project =>
            {
                const string field = "BGDataBinderFieldGo";
                const string components = "BGDataBinderComponentsGo";
                // The field binder is given the type System.String, the target caption, the table
                // Items, the field title and the row shield, and then Bind runs. The graph
                // binder's graph is built in BGCalcWindow by searching for two nodes and
                // connecting their ports before returning to the inspector.
                var output = Run(project, "inspect BGExampleComponent on Label\ninspect BGDataBinderFieldGo on Label\n" +
                                          Pick("[None]", "System.String", field) + "click [None]\nchoose BGExampleComponent/caption\n" +
                                          Pick("[None]", "Items", field) + Pick("[None]", "title", field) + Pick("None", "shield", field) +
                                          "click Bind\n" +
                                          // every BGExampleComponent of the scene: its caption from the price of the sword
                                          "inspect BGDataBinderComponentsGo on Binders\nset Component class EditorHost.BGExampleComponent\n" +
                                          "click [None]\nchoose caption [field]\n" +
                                          Pick("[None]", "Items", components) + Pick("[None]", "price", components) + Pick("None", "sword", components) +
                                          "inspect BGDataBinderBatchGo on Batch\nclick Show results\nclick Manual\n" +
                                          "inspect BGDataBinderDatabaseGo on Db\nclick Debug Mode\n" +
                                          "inspect BGDataBinderGraphGo on Label\nclick [None]\nchoose BGExampleComponent/caption\n" +
                                          // the graph binder's graph: the game object it runs on is its result
                                          "click Edit\nwindow BGCalcWindow\nsearch Set result\nsearch Get current GameObject\nconnect START.Out \"Set result.In\"\n" +
                                          "connect \"Current GameObject.GameObject[Object]\" \"Set result.Result[String]\"\nwindow BGDataBinderGraphGo\n" +
                                          "inspect BGDataBinderTemplateGo on Label\nset \"Template\" Price: {price}\nset Source Method Manual\ndump\n");

                var fieldBinder = LastOf(output, "Inspector: BGDataBinderFieldGo on Label");
                Assert.Contains("[Button] BGExampleComponent.caption:", fieldBinder);
                Assert.Contains("[TextField] title: Round shield", fieldBinder);
                Assert.DoesNotContain("[HelpBox] Error", fieldBinder);
                // After Bind, the example component's caption holds the shield's title, so the
                // binder wrote the cell into its target.
                Assert.Contains("[TextField] Caption: Round shield", LastOf(output, "Inspector: BGExampleComponent on Label"));

                var componentsBinder = LastOf(output, "Inspector: BGDataBinderComponentsGo on Binders");
                Assert.Contains("[Button] caption:", componentsBinder);
                Assert.Contains("[Button] price:", componentsBinder);
                Assert.Contains("[Button] sword:", componentsBinder);

                var batch = LastOf(output, "Inspector: BGDataBinderBatchGo on Batch");
                Assert.Contains("[Toggle] Show results: true", batch);
                // The warning appears only after Manual was clicked in the script.
                Assert.Contains("[HelpBox] Warning: You choose manual binding, meaning binding will not be applied automatically", batch);
                Assert.Contains("[Toggle] Debug Mode: true", LastOf(output, "Inspector: BGDataBinderDatabaseGo on Db"));

                var graph = LastOf(output, "Inspector: BGDataBinderGraphGo on Label");
                Assert.Contains("[Button] BGExampleComponent.caption:", graph);
                Assert.Contains("[HelpBox] Info: Executed ok", graph);
                // The graph's result is the game object itself, printed through its ToString as
                // name plus type.
                Assert.Contains("[Label] Result: Label (UnityEngine.GameObject)", graph);

                var template = LastOf(output, "Inspector: BGDataBinderTemplateGo on Label");
                Assert.Contains("[TextField] Template: Price: {price}", template);
                Assert.Contains("[EnumPopup] Source Method: Manual", template);
            });
        }

        [Fact]
        public void PropertyDrawersPickATableARowRowsAndAField()
        {
            InProject(project =>
            {
                const string example = "BGExampleComponent";
                // Four drawers are filled in order, and each [None] click reaches the next one
                // because a filled drawer no longer shows [None]. They are a table, a row (table,
                // then Xena), rows (table, then Conan and Xena in the multi-select pop-up) and a
                // field (table, then price).
                var output = Run(project, "inspect BGExampleComponent on Example\n" +
                                          Pick("[None]", "Items", example) +
                                          Pick("[None]", "Heroes", example) + Pick("[None]", "Xena", example) +
                                          Pick("[None]", "Heroes", example) +
                                          "click [None]\nwindow BGPopup2\nclick Conan\nclick Xena\nwindow " + example + "\n" +
                                          Pick("[None]", "Items", example) + Pick("[None]", "price", example) + "dump\n");

                var drawers = LastOf(output, "Inspector: BGExampleComponent on Example");
                // The lines are trimmed so that each drawer label can be found exactly. The
                // buttons that follow a label hold its choice.
                var lines = drawers.Split('\n').Select(l => l.Trim()).ToList();
                Assert.Equal("[Button] Items:", lines[lines.IndexOf("[Label] Table:") + 1]);
                Assert.Equal(new[] {"[Button] Heroes:", "[Button] Xena:"}, lines.GetRange(lines.IndexOf("[Label] Row:") + 1, 2));
                // Two selected rows are shown as a count, not by their names.
                Assert.Equal(new[] {"[Button] Heroes:", "[Button] 2 entities:"}, lines.GetRange(lines.IndexOf("[Label] Rows:") + 1, 2));
                Assert.Equal(new[] {"[Button] Items:", "[Button] price:"}, lines.GetRange(lines.IndexOf("[Label] Field:") + 1, 2));
            });
        }

        [Fact]
        public void SceneExplorerListsTheDatabaseObjectsAndFlagsOneWhoseRowWasDeleted()
        {
            InProject(project =>
            {
                const string hero = "BGEntityGo on Hero";
                const string villain = "BGEntityGo on Villain";
                // Hero points at Xena and Villain at Conan, Label carries a field binder and Plain
                // only a BGWithId. Xena is then deleted as row #2 of Heroes, and the explorer is
                // revisited with validation on.
                var output = Run(project, "inspect BGEntityGo on Hero\n" + Pick("None", "Heroes", hero) + Pick("None", "Xena", hero) +
                                          "inspect BGEntityGo on Villain\n" + Pick("None", "Heroes", villain) + Pick("None", "Conan", villain) +
                                          "inspect BGDataBinderFieldGo on Label\ninspect BGWithId on Plain\n" +
                                          Open + "click Scene Explorer\nclick Hero\ndump\n" +
                                          // Xena deleted in the Database tab: Hero's entity is gone, and validation flags it
                                          "click Database\nclick Heroes\nclick BGButtonDelete #2\n" +
                                          "click Scene Explorer\nclick " + ValidationButton + "\nclick Hero\ndump\n");

                // The second-to-last piece is the window frame before the final one, taken as the
                // explorer's first dump.
                var frames = output.Split("== BGRepoWindow");
                var before = frames[frames.Length - 2];
                Assert.Contains("[Label] Hero:", before);
                Assert.Contains("[Label] Villain:", before);
                Assert.Contains("[Label] Label:", before);
                // An object carrying only BGWithId is not listed by the explorer.
                Assert.DoesNotContain("[Label] Plain:", before);
                Assert.Contains("Entity [<color=blue>Xena</color>] of [<color=blue>Heroes</color>] type", before);

                Assert.Contains("[Dialog] Confirmation: Are you sure you want to delete entity [Xena]?", output);
                var after = LastOf(output, "BGRepoWindow");
                var lines = after.Split('\n').Select(l => l.Trim()).ToList();
                // The doubled backslash is C#, so the expected output holds a literal backslash
                // and n, not a line break.
                Assert.Equal("[Label] Entity is not defined\\n:", lines[lines.IndexOf("[Label] Hero:") + 1]);
                Assert.Contains("[Label] Villain:", after);
                Assert.Contains("[BansheeGz.BGDatabase.BGEntityGo] <color=red>Entity not defined</color>", after);
                // With validation on, the deleted row marks the Scene Explorer tab as not valid,
                // while the Merge Tool tab carries no mark.
                Assert.Contains("[Tab] Scene Explorer: selected marked BGNotValid", after);
                Assert.Contains("[Tab] Merge Tool: \n", after);
            });
        }

        [Fact]
        public void PrefabToolsAssignTheRowComponentAndAddRowsForTheScenesPrefabs()
        {
            InProject(project =>
            {
                const string assign = "Prefabs tools/Manage database component";
                const string scan = "Prefabs tools/Scan opened scene prefabs";
                // The assign page adds to Sword.prefab a BGEntityGo pointing to the sword row, and
                // File/Save Project writes it out. Both prefabs are then put into the scene and
                // scanned. Save comes last so the database file exists before the host exits.
                var output = Run(project, Open + "click Database\nclick Items\n" +
                                          // the sword's prefab gets a BGEntityGo pointing to its row; the project is saved
                                          "click Utility tools\nchoose " + assign + "\nwindow " + assign + "\n" + Pick("None", "prefab", assign) +
                                          "click Run\nmenu File/Save Project\n" +
                                          // both prefabs dragged into the scene; the scan adds a row for the shield's prefab only
                                          "inspect BGEntityGo on Assets/Resources/Prefabs/Sword.prefab\n" +
                                          "inspect BGWithId on Assets/Resources/Prefabs/Shield.prefab\n" +
                                          "window BGRepoWindow\nclick Utility tools\nchoose " + scan + "\nwindow " + scan + "\n" + Pick("None", "prefab", scan) +
                                          "click Run\nwindow BGRepoWindow\nclick Scene Explorer\nclick Sword\ndump\n" + Save);

                var repo = Saved(project);
                var items = repo["Items"];
                var prefabText = File.ReadAllText(Path.Combine(project, "Assets", "Resources", "Prefabs", "Sword.prefab"));
                Assert.Contains("BansheeGz.BGDatabase.BGEntityGo", prefabText);
                // The prefab file must hold the sword row's id, which is how its component points
                // at that row.
                Assert.Contains(items.GetEntity("sword").Id.ToString(), prefabText);
                // Shield has no prefab cell, so the assign tool leaves its file untouched.
                Assert.DoesNotContain("BGEntityGo", File.ReadAllText(Path.Combine(project, "Assets", "Resources", "Prefabs", "Shield.prefab")));

                // the instance carries the prefab's component: its inspector and the Scene Explorer show the sword
                Assert.Contains("[Button] sword:", LastOf(output, "Inspector: BGEntityGo on Sword"));
                Assert.Contains("Entity [<color=blue>sword</color>] of [<color=blue>Items</color>] type", LastOf(output, "BGRepoWindow"));

                // Only one row is added because the Sword instance already carries a row
                // component, so just the Shield prefab gets a new row.
                Assert.Contains("[Dialog] Info: Finished ok! Added 1 rows", output);
                var prefab = (BGFieldUnityPrefab) items.GetField("prefab");
                // The three rows are sword, shield and the row added by the scan.
                Assert.Equal(3, items.CountEntities);
                // The new row sits at index 2 and stores its path in the same Resources-relative
                // form as the sword's.
                Assert.Equal("Prefabs/Shield", prefab.GetStoredValue(2));
            });
        }

        /// <summary>
        /// Harmless mistakes: a field binder with no field chosen, a components binder whose class does not exist,
        /// and the scan page run with no prefab field each show the code's own message.
        /// </summary>
        [Fact]
        public void BinderAndPrefabToolMistakesShowTheCodesOwnMessages()
        {
            // HostRunner.Run is called directly because these mistakes print errors, and only the
            // exit code is asserted.
            InProject(project =>
            {
                const string field = "BGDataBinderFieldGo";
                const string scan = "Prefabs tools/Scan opened scene prefabs";
                var (exitCode, output) = HostRunner.Run(project, "inspect BGExampleComponent on Label\ninspect BGDataBinderFieldGo on Label\n" +
                                                                 Pick("[None]", "System.String", field) + "click [None]\nchoose BGExampleComponent/caption\n" +
                                                                 Pick("[None]", "Items", field) +
                                                                 "inspect BGDataBinderComponentsGo on Binders\nset Component class NoSuchComponent\n" +
                                                                 Open + "click Database\nclick Items\nclick Utility tools\nchoose " + scan + "\nwindow " + scan + "\n" +
                                                                 "click Run\ndump\n");
                Assert.True(exitCode == 0, output);

                var fieldBinder = LastOf(output, "Inspector: BGDataBinderFieldGo on Label");
                Assert.Contains("[HelpBox] Error: Field is not set", fieldBinder);
                // With no field chosen, the Bind button is not drawn at all.
                Assert.DoesNotContain("[Button] Bind:", fieldBinder);
                Assert.Contains("[Label] Field: Component class can not be found", LastOf(output, "Inspector: BGDataBinderComponentsGo on Binders"));
                Assert.Contains("[Dialog] Error: Field is not selected", output);
                // The failed scan adds no row, so the saved table still holds its two rows.
                Assert.Equal(2, Saved(project)["Items"].CountEntities);
            });
        }

        [Fact]
        public void DatabaseBinderBindsOnAClassCompiledFromTheProjectsAssets()
        {
            InProject(project =>
            {
                // a script of the project, compiled by the editor: the binder finds its objects by their BGDatabaseEntityId field
                Directory.CreateDirectory(Path.Combine(project, "Assets", "Scripts"));
                // The binder finds ItemView objects by their BGDatabaseEntityId field and fills
                // the member named like a table field, here price.
                File.WriteAllText(Path.Combine(project, "Assets", "Scripts", "ItemView.cs"), "public class ItemView : UnityEngine.MonoBehaviour\n{\n    public string BGDatabaseEntityId;\n    public int price;\n}\n");
                var id = Saved(project)["Items"].GetEntity("sword").Id;
                // The sword's id is typed into the field before Bind, which ties this object to
                // the sword row.
                var output = Run(project, "inspect ItemView on Sword\nset \"BG Database Entity Id\" " + id + "\ninspect BGDataBinderDatabaseGo on Db\nclick Bind\ndump\n");
                Assert.Contains("[Label] MonoBehaviour types: 1: ", LastOf(output, "Inspector: BGDataBinderDatabaseGo on Db"));
                // The price 10 comes from the sword's row in NewProject.
                Assert.Contains("[IntField] Price: 10", LastOf(output, "Inspector: ItemView on Sword"));
            });
        }

        /// <summary>A field binder row of the batch binder is added by dropping a game object on its table; a template binder's target game object is set.</summary>
        [Fact]
        public void BatchBinderRowIsAddedByDragAndATemplateBindersTargetIsSet()
        {
            InProject(project =>
            {
                // Dragging Sign onto the BGDragHere target adds a field binder row for it to the
                // batch binder.
                var output = Run(project, "inspect BGExampleComponent on Sign\ninspect BGDataBinderBatchGo on Batch\ndrag Sign BGDragHere\n" +
                                          "inspect BGDataBinderTemplateGo on Sign\nset Target Game Object Sign\ndump\n");

                var batch = LastOf(output, "Inspector: BGDataBinderBatchGo on Batch");
                // Only the text before the template binders label is searched, so the Sign row
                // must sit among the field binders.
                Assert.Contains("[Button] Sign:", batch.Split("[Label] Template binders:")[0]);
                Assert.Contains("[ObjectField] Target Game Object: Sign", LastOf(output, "Inspector: BGDataBinderTemplateGo on Sign"));
            });
        }

        [Fact]
        public void DataBindingBindOfAnIntCellIntoAStringMemberShowsTheBindersOwnError()
        {
            InProject(project =>
            {
                const string components = "BGDataBinderComponentsGo";
                // The bind error is expected in the output, so Run's check for [Exception] lines
                // is skipped by calling HostRunner.Run.
                var (exitCode, output) = HostRunner.Run(project, "inspect BGExampleComponent on Label\ninspect BGDataBinderComponentsGo on Binders\n" +
                                                                 "set Component class EditorHost.BGExampleComponent\nclick [None]\nchoose caption [field]\n" +
                                                                 Pick("[None]", "Items", components) + Pick("[None]", "price", components) + Pick("None", "sword", components) +
                                                                 Open + "click Settings\nclick \"Data Binding\"\nclick Bind\ndump\n");
                Assert.True(exitCode == 0, output);
                // price is an int and caption a string, so the database-wide Bind from the Data
                // Binding settings must refuse with this message.
                Assert.Contains("BGException: Value of type Int32 can not be assigned to caption of type String", output);
            });
        }
    }
}
