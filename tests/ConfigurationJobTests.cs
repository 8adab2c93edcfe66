/*
 * Drives the Configuration tab of the BGDatabase editor window through the EditorHost process,
 * then checks both the printed frames and the database file the host saved. NewProject writes a
 * binary database with table Heroes (int field hp, row "one" = 7), plus whatever the build
 * callback adds. Run puts the window-opening steps before the test's script, fails on a non-zero
 * exit code and returns the text output. Each test asserts on dialog, label and button lines in
 * that output, reloads the saved file through Saved to check the result, and deletes the temporary
 * project folder in finally.
 */
using System;
using System.IO;
using System.Linq;
using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// The Configuration tab of the main window: each test opens `menu Window/BGDatabase` on a project
    /// with a database file, does the job through the host, saves and reads the saved file back with the runtime.
    /// </summary>
    public class ConfigurationJobTests
    {
        /// <summary>
        /// The button's label is this whole help sentence, so a script clicks it by the exact text;
        /// it is joined into the script by string concatenation.
        /// </summary>
        private const string ValidationButton = "Validation let you highlight records/GameObjects, which are not valid. Both 'Database' and 'Scene Explorer' support highlighting of not valid records/GameObjects.";
        /// <summary>
        /// Label of the menu button on each field row. As a verbatim string, the \n stays a
        /// backslash and an n, which is how the host prints the label. In scripts, the #N suffix
        /// picks which row's button is meant: #2 is hp, since name is the first field.
        /// </summary>
        private const string FieldMenu = @"Press LeftMouse to open menu\nOR Press LeftControl to Copy Id to clipboard";

        /// <summary>a project whose database file holds table Heroes (field hp, row "one" with hp=7), plus what build adds</summary>
        private static string NewProject(Action<BGRepo> build = null)
        {
            var project = HostRunner.NewProject();
            var repo = new BGRepo();
            var heroes = new BGMetaRow(repo, "Heroes");
            var hp = new BGFieldInt(heroes, "hp");
            var one = heroes.NewEntity();
            one.Name = "one";
            one.Set(hp, 7);
            // Runs after Heroes exists, so a callback can look it up with GetMeta("Heroes") and
            // add tables, fields, keys or rows before anything is written.
            build?.Invoke(repo);
            // WriteAllBytes does not create folders, so Assets/Resources is made first.
            Directory.CreateDirectory(Path.Combine(project, "Assets", "Resources"));
            // The repo is serialized once, in binary, at the path DatabaseFile gives, which is
            // where the host loads it from.
            File.WriteAllBytes(DatabaseFile(project), new BGRepoBinary().Write(repo));
            return project;
        }

        /// <summary>
        /// NewProject writes to this path and Saved reads from it.
        /// </summary>
        private static string DatabaseFile(string project) => Path.Combine(project, "Assets", "Resources", "bansheegz_database.bytes");

        /// <summary>
        /// Loads the file the host wrote on Save Repo with the runtime loader, so the assertions
        /// check what was persisted rather than the editor's in-memory state.
        /// </summary>
        private static BGRepo Saved(string project) => new BGLoaderForRepoFile(DatabaseFile(project)).Load();

        private static string Run(string project, string script)
        {
            // Each script begins by opening the main window and switching to the Configuration
            // tab. Script lines are newline-separated commands such as menu, click, set, window,
            // answer, choose and dump.
            var (exitCode, output) = HostRunner.Run(project, "menu Window/BGDatabase\nclick Configuration\n" + script);
            // The whole host output becomes the failure message, so a failed run shows its log.
            Assert.True(exitCode == 0, output);
            return output;
        }

        /// <summary>
        /// Adds row table Items and view Things, includes Items in the view, and gives the view the
        /// fields box (relation to Heroes) and self (relation to itself). It renames Items to the
        /// invalid 2bad and then to Goods, and deletes Heroes and view Old.
        /// </summary>
        [Fact]
        public void TablesAreAddedRenamedAndDeleted()
        {
            // Weapons.owner relates to Heroes, Heroes.slots is a nested field with its own nested
            // table, and Weapons.old points at view Old; all of them depend on tables this test
            // deletes.
            var project = NewProject(repo =>
            {
                new BGFieldRelationSingle(new BGMetaRow(repo, "Weapons"), "owner", repo.GetMeta("Heroes"));
                new BGFieldNested(repo.GetMeta("Heroes"), "slots");
                new BGFieldViewRelationSingle(repo.GetMeta("Weapons"), "old", new BGMetaView(repo, "Old"));
            });
            try
            {
                // Each "answer Yes" comes before the click that opens its confirmation, so the
                // reply is ready when the dialog appears.
                var output = Run(project, @"
click BGButtonAdd
window BGPopup
set Meta name Items
click Add
window BGRepoWindow
click BGButtonAdd
window BGPopup
set Meta name Things
set Meta type view
click Add
window BGRepoWindow
set Include table Items
click Press to add
window BGPopup
set Name box
click relationSingle
set Related Heroes
click Add field
window BGRepoWindow
click Press to add
window BGPopup
set Name self
click viewRelationSingle
set Related Things
click Add field
window BGRepoWindow
click Items
set Name 2bad
set Name Goods
click Heroes
answer Yes
click BGButtonDelete
click Old
answer Yes
click BGButtonDelete
click Weapons
click Save Repo
dump
");
                // A name that starts with a digit is refused; the next set then renames the table
                // to Goods.
                Assert.Contains("[Dialog] Error: Name (2bad) is invalid", output);
                // The confirmation counts the rows of the table being deleted: Heroes holds the
                // single row "one".
                Assert.Contains("[Dialog] Confirmation: You are about to delete [Heroes] meta and 1 entity(s) of this meta. Are you sure? [Yes | No] -> Yes", output);
                // Cuts the output at the last "Metas:" label, so only the tree from the final dump
                // is checked, not earlier frames that still list Heroes.
                var tree = output.Substring(output.LastIndexOf("[Label] Metas:", StringComparison.Ordinal));
                Assert.Contains("[Label] Goods:", tree);
                Assert.Contains("[Label] Things:", tree);
                Assert.DoesNotContain("[Label] Heroes:", tree);
                Assert.DoesNotContain("[Exception]", output);

                var saved = Saved(project);
                Assert.Null(saved.GetMeta("Heroes"));
                var goods = saved.GetMeta("Goods");
                Assert.IsType<BGMetaRow>(goods);
                // The rename keeps the table and changes only its name, so nothing is left under
                // Items.
                Assert.Null(saved.GetMeta("Items"));
                var view = saved.GetView("Things");
                Assert.NotNull(view);
                // Goods is the renamed Items and keeps its id, so the include mapping set before
                // the rename still matches.
                Assert.True(view.Mappings.IsIncluded(goods.Id));
                // box related to the deleted Heroes, so it is gone; self relates the view to
                // itself and remains.
                Assert.Null(view.DelegateMeta.GetField("box", false));
                Assert.Same(view, Assert.IsType<BGFieldViewRelationSingle>(view.DelegateMeta.GetField("self")).View);
                // Both Weapons fields pointed at deleted tables (Heroes and view Old), so both are
                // removed.
                Assert.Null(saved.GetMeta("Weapons").GetField("owner", false));
                Assert.Null(saved.GetMeta("Weapons").GetField("old", false));
                // The nested table slots, owned by Heroes, goes away with its owner.
                Assert.Null(saved.GetMeta("slots"));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// Adds fields of six kinds to Heroes through the add-field popup, changes the enum's type,
        /// moves icon up, and deletes hp; then checks field names, order and types in the saved
        /// file.
        /// </summary>
        [Fact]
        public void FieldsOfEachFamilyAreAddedEditedReorderedAndDeleted()
        {
            var project = NewProject();
            try
            {
                var output = Run(project, @"
click Heroes
click Press to add
window BGPopup
set Name level
click int?
click Add field
window BGRepoWindow
click Press to add
window BGPopup
set Name tags
click listString
click Add field
window BGRepoWindow
click Press to add
window BGPopup
set Name kind
click enum
set Full Enum type name System.DayOfWeek
click Add field
window BGRepoWindow
click Press to add
window BGPopup
set Name friend
click relationSingle
click Add field
window BGRepoWindow
click Press to add
window BGPopup
set Name slots
click nested
click Add field
window BGRepoWindow
click Press to add
window BGPopup
set Name icon
click unitySprite
click Add field
window BGRepoWindow
# the enum field's settings: another enum type
click BGButtonSettings
window BGPopup
set Enum full type name System.ConsoleColor
click Change enum type
window BGRepoWindow
# icon one place up, before slots
click Table tools
choose Change fields order
window BGPopup
click BGMoveUp #7
window BGRepoWindow
# delete hp (the tree's delete button is the first of that icon; name's own is disabled)
answer Yes
click BGButtonDelete #2
click Save Repo
dump
");
                // The delete confirmation names the field whose values are lost.
                Assert.Contains("[Dialog] Confirmation: Are you sure you want to delete (hp) field? All values for this field will be lost [Yes | No] -> Yes", output);
                Assert.Contains("[Label] slots:", output);
                Assert.Contains("[Label] NESTED:", output);
                Assert.DoesNotContain("[Exception]", output);

                var saved = Saved(project);
                var heroes = saved.GetMeta("Heroes");
                // FindFields(null, null) returns every field in table order; the built-in name
                // field comes first.
                var fields = heroes.FindFields(null, null);
                // icon was added last and moved up once, so it sits before slots; hp is missing
                // because it was deleted.
                Assert.Equal(new[] {"name", "level", "tags", "kind", "friend", "icon", "slots"}, fields.Select(f => f.Name).ToArray());
                Assert.IsType<BGFieldIntNullable>(heroes.GetField("level"));
                Assert.IsType<BGFieldListString>(heroes.GetField("tags"));
                // kind was created with DayOfWeek and then changed in its settings popup, so the
                // saved type is ConsoleColor.
                Assert.Equal(typeof(ConsoleColor), Assert.IsType<BGFieldEnum>(heroes.GetField("kind")).EnumType);
                // friend was added without choosing a related table, and the saved field relates
                // to Heroes itself.
                Assert.Same(heroes, Assert.IsType<BGFieldRelationSingle>(heroes.GetField("friend")).To);
                Assert.IsType<BGFieldUnitySprite>(heroes.GetField("icon"));
                // The nested field created a table named slots whose owner is Heroes.
                var nested = Assert.IsType<BGMetaNested>(saved.GetMeta("slots"));
                Assert.Same(heroes, nested.Owner);
                // Adding and deleting fields keeps the row "one".
                Assert.Equal(1, heroes.CountEntities);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// Changes three field types in BGChangeFieldTypeWindow: hp from int to long, friend from
        /// single to multiple relation, and bag from string to nested. It then checks that the
        /// existing values were carried over.
        /// </summary>
        [Fact]
        public void FieldTypeIsChangedInTheChangeTypeWindow()
        {
            var project = NewProject(repo =>
            {
                var heroes = repo.GetMeta("Heroes");
                new BGFieldRelationSingle(heroes, "friend", heroes);
                // Row "one" points at itself, so the relation conversion has a value to carry
                // over.
                heroes.GetEntity(0).Set("friend", heroes.GetEntity(0));
                new BGFieldString(heroes, "bag");
            });
            try
            {
                // The first dump is taken inside the change-type window, before confirming, to
                // check its labels.
                var output = Run(project, $@"
click Heroes
click {FieldMenu} #2
choose Change field type
window BGChangeFieldTypeWindow
click [Select]
window BGPopup
click long
window BGChangeFieldTypeWindow
dump
click Change field type
window BGRepoWindow
click {FieldMenu} #3
choose Change field type
window BGChangeFieldTypeWindow
click [Select]
window BGPopup
click relationMultiple
window BGChangeFieldTypeWindow
click Change field type
window BGRepoWindow
click {FieldMenu} #4
choose Change field type
window BGChangeFieldTypeWindow
click [Select]
window BGPopup
click nested
window BGChangeFieldTypeWindow
click Change field type
window BGRepoWindow
click Save Repo
dump
");
                Assert.Contains("[Label] Current field : Heroes.hp:", output);
                Assert.Contains("[Button] long:", output);
                Assert.DoesNotContain("[Exception]", output);

                var saved = Saved(project);
                var hp = Assert.IsType<BGFieldLong>(saved.GetMeta("Heroes").GetField("hp"));
                // The int 7 is saved as the long 7.
                Assert.Equal(7L, hp[0]);
                var friend = Assert.IsType<BGFieldRelationMultiple>(saved.GetMeta("Heroes").GetField("friend"));
                // The single relation becomes a list that holds that one row.
                Assert.Equal("one", friend[0].Single().Name);
                // a field changed to nested gets its nested table in this database
                var bag = Assert.IsType<BGFieldNested>(saved.GetMeta("Heroes").GetField("bag"));
                Assert.Equal("Heroes", bag.NestedMeta.Owner.Name);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// Creates the unique key byHp on hp in BGKeyWindow and the index hpIndex on hp in its
        /// popup, then checks both in the saved file.
        /// </summary>
        [Fact]
        public void KeyIsMadeInTheKeyWindowAndIndexInItsPopup()
        {
            var project = NewProject();
            try
            {
                var output = Run(project, @"
click Heroes
click Keys
click Press to add
window BGKeyWindow
set Key name: byHp
click Is unique
click Press to add
window BGPopup
click hp
window BGKeyWindow
click Submit
window BGRepoWindow
click Indexes
click Press to add
window BGPopup
set Name hpIndex
set Field hp
click Create
window BGRepoWindow
click Keys
click Save Repo
dump
");
                // In the final dump, taken after returning to Keys, the key's name appears as a
                // disabled text field.
                Assert.Contains("[TextField] : byHp (disabled)", output);
                Assert.DoesNotContain("[Exception]", output);

                var heroes = Saved(project).GetMeta("Heroes");
                var key = heroes.GetKey("byHp");
                Assert.True(key.IsUnique);
                Assert.Equal(new[] {"hp"}, key.FindFields(null, null).Select(f => f.Name).ToArray());
                // Single also fails the test if more than one index is named hpIndex.
                Assert.Equal("hp", heroes.FindIndexes(null, null).Single(i => i.Name == "hpIndex").Field.Name);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// The extraction wizard reads the public members of UnityEngine.Vector3 and turns its
        /// three float fields x, y and z into three float fields on Heroes.
        /// </summary>
        [Fact]
        public void FieldsExtractionWizardAddsTheMembersOfAStruct()
        {
            var project = NewProject();
            try
            {
                var output = Run(project, @"
click Heroes
click Table tools
choose Fields extraction wizard
window BGFieldsExtractionWizard
set Class/struct full name: UnityEngine.Vector3
click Extract!
click Create fields!
window BGRepoWindow
click Save Repo
dump
");
                // The wizard shows one dialog after extracting and another after creating; each is
                // confirmed with Ok.
                Assert.Contains("[Dialog] Information: 3 fields extracted! [Ok] -> Ok", output);
                Assert.Contains("[Dialog] Information: 3 fields created! [Ok] -> Ok", output);
                Assert.DoesNotContain("[Exception]", output);

                var heroes = Saved(project).GetMeta("Heroes");
                Assert.IsType<BGFieldFloat>(heroes.GetField("x"));
                Assert.IsType<BGFieldFloat>(heroes.GetField("y"));
                Assert.IsType<BGFieldFloat>(heroes.GetField("z"));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// Enables colorization in Preferences, sets Heroes to SolidColor in BGColoringWindow and
        /// saves. The settings are written to a separate JSON file, not to the database.
        /// </summary>
        [Fact]
        public void ColoringWindowColorsATableAndSavesItsSettings()
        {
            var project = NewProject();
            try
            {
                var output = Run(project, @"
click Settings
click Preferences
set Colorization enabled true
click Open settings
window BGColoringWindow
click Heroes
set Heroes SolidColor
click Save
dump
");
                // The color line is matched exactly as the host prints it.
                Assert.Contains("[ColorField] Color: RGBA(1, 0, 0, 0.2)", output);
                Assert.DoesNotContain("[Exception]", output);

                var heroesId = Saved(project).GetMeta("Heroes").Id.ToString();
                // Searches the whole project tree by file-name pattern; Assert.Single then
                // requires exactly one such file.
                var colors = Directory.GetFiles(project, "BGS_colors_*.json", SearchOption.AllDirectories);
                var json = File.ReadAllText(Assert.Single(colors));
                // The entry is found by the table id read back from the saved database, followed
                // directly by Mode 1, in that key order.
                Assert.Contains("\"MetaId\":\"" + heroesId + "\",\"Mode\":1", json);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// A field made required in the Configuration tab and a unique key with duplicates show validation
        /// messages; an empty or taken table name, on add or rename, is refused with the code's own message.
        /// </summary>
        [Fact]
        public void ValidationMessagesAndNameMistakesShowTheCodesMessages()
        {
            // Row "two" repeats hp 7 from "one", so the unique key byHp has duplicate values.
            // Items gets row "box" so that a required field has an empty cell to report.
            var project = NewProject(repo =>
            {
                var heroes = repo.GetMeta("Heroes");
                new BGKey("byHp", heroes.GetField("hp")) {IsUnique = true};
                var two = heroes.NewEntity();
                two.Name = "two";
                two.Set("hp", 7);
                new BGMetaRow(repo, "Items").NewEntity().Name = "box";
            });
            try
            {
                // the 4th unlabeled toggle of the Items fields table: the Required cell of the new field
                var output = Run(project, @"
click BGButtonAdd
window BGPopup
click Add
window BGRepoWindow
click BGButtonAdd
window BGPopup
set Meta name Heroes
click Add
window BGRepoWindow
click Items
set Name Heroes
click Press to add
window BGPopup
set Name note
click string
click Add field
window BGRepoWindow
click "" #4""
click " + ValidationButton + @"
click Database
dump
click Save Repo
dump
");
                Assert.Contains("[Dialog] Error: Unable to create: Name can not be empty [Ok] -> Ok", output);
                Assert.Contains("[Dialog] Error: Unable to create: Table with name Heroes already exists [Ok] -> Ok", output);
                Assert.Contains("[Dialog] Error: Table with name Heroes already exists [Ok] -> Ok", output);
                // Both validation lines are verbatim strings, because the host prints \n as two
                // characters.
                Assert.Contains(@"[Label] Unique key [Heroes.byHp] has 1 rows with duplicate values\n:", output);
                // Row box, entity #0 of Items, has no value for note.
                Assert.Contains(@"[Label] Field [Items.note] is required, but has no value at entity #0 [Items.box]\n:", output);

                var saved = Saved(project);
                // Sorted, because FindMetas order is not under test. The failed adds and the
                // refused rename leave exactly Heroes and Items.
                Assert.Equal(new[] {"Heroes", "Items"}, saved.FindMetas(null, null).Select(m => m.Name).OrderBy(n => n).ToArray());
                // The toggle clicked in the fields table is saved as the field's Required flag.
                Assert.True(saved.GetMeta("Items").GetField("note").Required);
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }

        /// <summary>
        /// Renames hp to health, gives it default value 5 and attaches the project's formatter
        /// class through the field menu, then saves.
        /// </summary>
        [Fact]
        public void FieldIsRenamedAndGetsADefaultValueInTheFieldsTable()
        {
            var project = NewProject();
            try
            {
                // the enabled unlabelled fields: the filter box, the name row's two toggles and default value, then hp's name and default value;
                // Save Repo as the last step: the frame the host draws after it writes the file
                // and gets a custom string formatter, a class of the project's scripts
                File.WriteAllText(Path.Combine(project, "Assets", "HpFormatter.cs"), "public class HpFormatter : BansheeGz.BGDatabase.BGStringFormatter<int> {}");
                // FieldMenu #2 is the row of the field just renamed to health. Its menu entry
                // shows [None] while no formatter is set, and opens the popup where HpFormatter is
                // picked.
                var output = Run(project, "click Heroes\nset \"\" #5 health\nset \"\" #7 5\n" +
                                          $"click {FieldMenu} #2\nchoose Custom string formatter [None]\nwindow BGPopup\nset String Formatter HpFormatter\ndump\nwindow BGRepoWindow\nclick Save Repo\n");
                // Checked in the dump taken inside the formatter popup, before the window returns
                // and saves.
                Assert.Contains("[Label] Status: Ok (loaded).", output);

                var heroes = Saved(project).GetMeta("Heroes");
                // The default value is stored as the text typed into the cell.
                Assert.Equal("5", heroes.GetField("health").DefaultValue);
                Assert.Equal("HpFormatter", heroes.GetField("health").CustomStringFormatterTypeAsString);
                // Renaming leaves no field named hp.
                Assert.Null(heroes.GetField("hp", false));
            }
            finally
            {
                Directory.Delete(project, true);
            }
        }
    }
}
