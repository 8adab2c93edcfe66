/*
 * Builds a one-table repository in memory and loads its saved bytes as the default repository
 * through a custom loader model. It then attaches a field binder to a new game object, points it
 * at a cell of the loaded table and checks that Bind copies the cell's string into a component
 * field. The binder's Error text is checked as each setting is filled in.
 */
using BansheeGz.BGDatabase;
using UnityEngine;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Scene side: a field binder on a game object writes the chosen cell's value into its target component's field.
    /// </summary>
    [Collection(HostRunner.ProcessState)]
    public class SceneTests
    {
        /// <summary>the binder's target: a game's own component</summary>
        public class ItemLabel : MonoBehaviour
        {
            public string text;
        }

        [Fact]
        public void FieldBinderWritesCellValueIntoTargetField()
        {
            var repo = new BGRepo();
            var meta = new BGMetaRow(repo, "Items");
            var title = new BGFieldString(meta, "title");
            var sword = meta.NewEntity();
            sword.Name = "sword";
            title[sword.Index] = "Sharp sword";

            // Save serializes the in-memory repo, and the loader model hands those bytes to
            // BGRepo.Load, so the default repository is a copy of this one rather than a file from
            // the project.
            BGRepo.SetDefaultRepoContentModel(new BGRepoCustomLoaderModel(new BGRepoCustomLoaderModel.DatabaseResource(repo.Save())));
            try
            {
                BGRepo.Load();
                // Meta, field and entity given to the binder all come from BGRepo.I, the loaded
                // copy, not from the repo built above.
                var loadedMeta = BGRepo.I["Items"];

                var go = new GameObject("label");
                var label = go.AddComponent<ItemLabel>();
                var binder = go.AddComponent<BGDataBinderFieldGo>();
                // Error names one unmet setting at a time: the target type is reported first, and
                // after type and meta are set, the missing field is reported.
                Assert.Equal("Target type is not set", binder.Error);

                binder.TargetType = typeof(string);
                binder.Meta = loadedMeta;
                Assert.Equal("Field is not set", binder.Error);
                binder.Field = loadedMeta.GetField("title");
                binder.Entity = loadedMeta.GetEntity("sword");
                binder.TargetComponent = label;
                binder.TargetFieldName = "text";
                Assert.Null(binder.Error);

                binder.Bind();
                Assert.Equal("Sharp sword", label.text);
            }
            finally
            {
                // Resets the global default model and the loaded flag, so later tests in the
                // collection start with no default repository loaded.
                BGRepo.SetDefaultRepoContentModel(null);
                BGRepo.DefaultRepoLoaded = false;
            }
        }
    }
}
