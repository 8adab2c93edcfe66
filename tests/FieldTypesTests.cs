/*
 * Round-trips field values through BGRepoBinary in memory. Each test builds a repo, sets values,
 * then SaveAndLoad writes it to bytes and reads a new repo back, and the loaded fields are
 * compared with the originals. It covers coded fields computed by delegate classes, hashtable
 * values, relations into several tables or a view, curves, gradients, byte arrays, nullable
 * shorts, table references, and Unity object fields loaded by address or guid. The class is in the
 * ProcessState collection, and the last test points UnityStub.HostState.ProjectFolder at a
 * temporary folder and restores it afterwards.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Delegate of the coded field test: the row's name length
    /// </summary>
    public class FieldTypesTestsNameLength : BGCodedFieldDelegateI<int>
    {
        /// <summary>
        /// The field-wide delegate: "abc" gives 3.
        /// </summary>
        public int Get(BGEntity entity) => entity.Name.Length;
    }

    /// <summary>
    /// Delegate of the coded field test: a constant, set on one cell
    /// </summary>
    public class FieldTypesTestsSeven : BGCodedFieldDelegateI<int>
    {
        /// <summary>
        /// The per-cell delegate: any row it is set on reads 7, whatever its name.
        /// </summary>
        public int Get(BGEntity entity) => 7;
    }

    /// <summary>
    /// Values of the coded, hashtable, many/view relation and asset loader field types survive
    /// BGRepoBinary save and load.
    /// </summary>
    [Collection(HostRunner.ProcessState)]
    public class FieldTypesTests
    {
        /// <summary>
        /// Every value in the returned repo went through the binary writer and reader.
        /// </summary>
        private static BGRepo SaveAndLoad(BGRepo repo) => new BGRepoBinary().Read(new BGRepoBinary().Write(repo));

        /// <summary>
        /// The coded field computes values through a delegate class named by its full type name.
        /// One cell overrides it with its own class, and direct assignment is refused.
        /// </summary>
        [Fact]
        public void CodedFieldKeepsItsDelegatesThroughSaveAndLoad()
        {
            var repo = new BGRepo();
            var meta = new BGMetaRow(repo, "t");
            new BGFieldCodedInt(meta, "len", typeof(FieldTypesTestsNameLength));
            var a = meta.NewEntity();
            a.Name = "abc";
            var b = meta.NewEntity();
            b.Name = "hello";
            var field = (BGFieldCodedInt) meta.GetField("len");
            // Row b's stored value names FieldTypesTestsSeven, so b reads 7 and not 5, the length
            // of "hello".
            field.SetStoredValue(b.Index, new BGFieldCodedValue(field, b) {DelegateClass = typeof(FieldTypesTestsSeven).FullName});
            // Coded values are computed, not stored, so setting one throws BGException.
            Assert.Throws<BGException>(() => field[a.Index] = 1);

            var loaded = (BGFieldCodedInt) SaveAndLoad(repo)["t"].GetField("len");
            Assert.Equal(typeof(FieldTypesTestsNameLength).FullName, loaded.DelegateClass);
            // Row 0 ("abc") uses the field's delegate, giving 3; row 1 uses its own override,
            // giving 7.
            Assert.Equal(3, loaded[0]);
            Assert.Equal(7, loaded[1]);
            Assert.Equal(typeof(FieldTypesTestsSeven).FullName, loaded.GetStoredValue(1).DelegateClass);
        }

        [Fact]
        public void HashtableValueSurvivesSaveAndLoad()
        {
            // The key and value field objects sit on a throwaway table in another repo; they only
            // tell h which types its keys and values have.
            var temp = new BGMetaRow(new BGRepo(), "m");
            var repo = new BGRepo();
            var meta = new BGMetaRow(repo, "t");
            new BGFieldHashtable(meta, "h", new BGFieldInt(temp, "key"), new BGFieldListString(temp, "value"));
            var row = meta.NewEntity();
            var field = (BGFieldHashtable) meta.GetField("h");
            // A list element that contains '|' and an empty list must both come back unchanged.
            field[row.Index] = new Hashtable {{1, new List<string> {"a", "b|c"}}, {2, new List<string>()}};

            var loaded = (BGFieldHashtable) SaveAndLoad(repo)["t"].GetField("h");
            var value = loaded[0];
            Assert.Equal(2, value.Count);
            Assert.Equal(new List<string> {"a", "b|c"}, value[1]);
            Assert.Empty((List<string>) value[2]);
            // The loaded field rebuilds its key and value field types from the saved data.
            loaded.CreateKeyValueDelegates(out var keyField, out var valueField);
            Assert.IsType<BGFieldInt>(keyField);
            Assert.IsType<BGFieldListString>(valueField);
            // The string form of the loaded value equals the original's.
            Assert.Equal(field.ToString(0), loaded.ToString(0));
        }

        [Fact]
        public void ManyAndViewRelationsSurviveSaveAndLoadAndSkipDeletedRows()
        {
            var repo = new BGRepo();
            var heroes = new BGMetaRow(repo, "heroes");
            var monsters = new BGMetaRow(repo, "monsters");
            var view = new BGMetaView(repo, "units");
            view.Mappings.Include(heroes.Id);
            view.Mappings.Include(monsters.Id);
            var meta = new BGMetaRow(repo, "t");
            // Both relation fields may point into heroes or monsters.
            var single = new BGFieldManyRelationsSingle(meta, "single", new List<BGMetaEntity> {heroes, monsters});
            var multiple = new BGFieldManyRelationsMultiple(meta, "multiple", new List<BGMetaEntity> {heroes, monsters});
            var viewSingle = new BGFieldViewRelationSingle(meta, "viewSingle", view);
            var hero = heroes.NewEntity();
            var orc = monsters.NewEntity();
            var goblin = monsters.NewEntity();
            var row = meta.NewEntity();
            single[row.Index] = orc;
            // hero is listed twice, and the assert below shows the field keeps 2 entries, so the
            // repeat is dropped.
            multiple[row.Index] = new List<BGEntity> {hero, goblin, hero};
            viewSingle[row.Index] = hero;
            Assert.Equal(2, multiple[row.Index].Count);
            // row belongs to table t, which is not one of the allowed tables, so the assignment
            // throws.
            Assert.Throws<BGException>(() => single[row.Index] = row);

            var loadedRepo = SaveAndLoad(repo);
            var loaded = loadedRepo["t"];
            Assert.Equal(orc.Id, ((BGFieldManyRelationsSingle) loaded.GetField("single"))[0].Id);
            // Compared by id, because the loaded repo has its own entity objects.
            Assert.Equal(new[] {hero.Id, goblin.Id}, ((BGFieldManyRelationsMultiple) loaded.GetField("multiple"))[0].ConvertAll(e => e.Id));
            var loadedView = (BGFieldViewRelationSingle) loaded.GetField("viewSingle");
            Assert.Equal(hero.Id, loadedView[0].Id);
            Assert.Equal(view.Id, loadedView.ViewId);
            // The view relation's related tables are the tables included in the view, in inclusion
            // order.
            Assert.Equal(new[] {"heroes", "monsters"}, loadedView.RelatedMetas.ConvertAll(m => m.Name));

            // a relation to a deleted row reads as nothing, but keeps its stored reference
            loadedRepo["monsters"].GetEntity(orc.Id).Delete();
            loadedRepo["monsters"].GetEntity(goblin.Id).Delete();
            Assert.Null(((BGFieldManyRelationsSingle) loaded.GetField("single"))[0]);
            Assert.Equal(orc.Id, ((BGFieldManyRelationsSingle) loaded.GetField("single")).GetStoredValue(0).EntityId);
            // goblin is deleted, so only hero remains in the multiple relation.
            Assert.Equal(new[] {hero.Id}, ((BGFieldManyRelationsMultiple) loaded.GetField("multiple"))[0].ConvertAll(e => e.Id));
        }

        [Fact]
        public void CurveGradientBytesAndMetaReferenceValuesSurviveSaveAndLoad()
        {
            var repo = new BGRepo();
            var meta = new BGMetaRow(repo, "t");
            var curve = new BGFieldAnimationCurve2020(meta, "curve");
            var gradient = new BGFieldGradient(meta, "gradient");
            var bytes = new BGFieldArrayByte(meta, "bytes");
            var shortNullable = new BGFieldShortNullable(meta, "short");
            var metaReference = new BGFieldMetaReference(meta, "table");
            meta.NewEntity();
            // The second keyframe has in and out tangents and weights, and the curve loops after
            // its end, so all of these must survive.
            curve[0] = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 2, 0.5f, 0.5f, 0.3f, 0.3f)) {postWrapMode = WrapMode.Loop};
            gradient[0] = new Gradient {mode = GradientMode.Fixed, colorKeys = new[] {new GradientColorKey(Color.red, 0.25f)}};
            bytes[0] = new byte[] {1, 2, 255};
            shortNullable[0] = -5;
            metaReference[0] = meta;

            var loaded = SaveAndLoad(repo)["t"];
            // Curves are compared with the field's own ValuesAreEqual.
            Assert.True(curve.ValuesAreEqual(curve[0], loaded.GetField<AnimationCurve>("curve")[0]));
            Assert.Equal(gradient[0], loaded.GetField<Gradient>("gradient")[0]);
            Assert.Equal(new byte[] {1, 2, 255}, loaded.GetField<byte[]>("bytes")[0]);
            Assert.Equal((short) -5, loaded.GetField<short?>("short")[0]);
            // The table reference resolves to the loaded repo's table t, the very object the test
            // holds as loaded.
            Assert.Same(loaded, loaded.GetField<BGMetaEntity>("table")[0]);
            Assert.Equal(curve.ToString(0), loaded.GetField("curve").ToString(0));
        }

        [Fact]
        public void AddressablesLoaderAndPathSurviveSaveAndLoadAndLoadTheAsset()
        {
            var project = Path.Combine(Path.GetTempPath(), "bg-fields-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(project, "Assets", "Data"));
            Directory.CreateDirectory(Path.Combine(project, "Assets", "AddressableAssetsData"));
            File.WriteAllText(Path.Combine(project, "Assets", "Data", "note.txt"), "hello");
            // Remembered so finally can restore the process-wide folder for the other tests.
            var oldProject = UnityStub.HostState.ProjectFolder;
            try
            {
                UnityStub.HostState.ProjectFolder = project;
                // The guid comes from the stub's AssetDatabase after ProjectFolder points at the
                // new folder.
                var guid = AssetDatabase.AssetPathToGUID("Assets/Data/note.txt");
                // Maps that guid to the address notes/hello, so either key leads to the same file.
                File.WriteAllText(Path.Combine(project, "Assets", "AddressableAssetsData", "entries.json"),
                    "[{\"guid\":\"" + guid + "\",\"address\":\"notes/hello\"}]");

                var repo = new BGRepo();
                var meta = new BGMetaRow(repo, "t");
                var byAddress = new BGFieldUnityObject(meta, "byAddress") {AssetLoader = new BGAssetLoaderAddressables()};
                var byGuid = new BGFieldUnityObject(meta, "byGuid") {AssetLoader = new BGAssetLoaderAddressablesByGuid()};
                meta.NewEntity();
                // byAddress stores the address and byGuid stores the guid, each as its asset path.
                byAddress.SetAssetPath(0, "notes/hello");
                byGuid.SetAssetPath(0, guid);

                var loaded = SaveAndLoad(repo)["t"];
                var loadedByAddress = (BGFieldUnityObject) loaded.GetField("byAddress");
                var loadedByGuid = (BGFieldUnityObject) loaded.GetField("byGuid");
                Assert.IsType<BGAssetLoaderAddressables>(loadedByAddress.AssetLoader);
                Assert.IsType<BGAssetLoaderAddressablesByGuid>(loadedByGuid.AssetLoader);
                Assert.Equal("notes/hello", loadedByAddress.GetAssetPath(0));
                // Indexing the field loads the asset through its loader.
                var asset = loadedByAddress[0];
                Assert.IsType<TextAsset>(asset);
                Assert.Equal("hello", ((TextAsset) asset).text);
                // Both loaders return the same object for the same file.
                Assert.Same(asset, loadedByGuid[0]);
            }
            finally
            {
                UnityStub.HostState.ProjectFolder = oldProject;
                Directory.Delete(project, true);
            }
        }
    }
}
