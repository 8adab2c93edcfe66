using BansheeGz.BGDatabase;
using Xunit;

namespace BGDatabase.Tests
{
    /// <summary>
    /// Merge of one database's rows into another under merge settings (BGMergerEntity, BGMergeSettingsEntity).
    /// </summary>
    [Collection(HostRunner.ProcessState)]
    public class MergeTests
    {
        /// <summary>
        /// Target: one table with rows a(1), b(2), c(3). Source: a copy where b is changed to 20, c is deleted and d(4) is added.
        /// </summary>
        private static (BGRepo target, BGRepo source, BGMetaEntity meta) NewRepos()
        {
            var target = new BGRepo();
            var meta = new BGMetaRow(target, "item");
            new BGFieldInt(meta, "count");
            foreach (var (name, count) in new[] {("a", 1), ("b", 2), ("c", 3)})
            {
                var entity = meta.NewEntity();
                entity.Name = name;
                entity.Set("count", count);
            }

            var binary = new BGRepoBinary();
            var source = binary.Read(binary.Write(target));
            var sourceMeta = source["item"];
            sourceMeta.GetEntity("b").Set("count", 20);
            sourceMeta.GetEntity("c").Delete();
            var added = sourceMeta.NewEntity();
            added.Name = "d";
            added.Set("count", 4);
            return (target, source, meta);
        }

        private static string Rows(BGMetaEntity meta)
        {
            var rows = "";
            meta.ForEachEntity(entity => rows += (rows.Length == 0 ? "" : ",") + entity.Name + "=" + entity.Get<int>("count"));
            return rows;
        }

        [Fact]
        public void DefaultSettingsAddUpdateRemoveAndSkippedTableIsLeftAlone()
        {
            var (target, source, meta) = NewRepos();
            var result = new BGMergerEntity(new BGMergeSettingsEntity()).Merge(source, target);

            Assert.Equal("a=1,b=20,d=4", Rows(meta));
            Assert.Equal(source["item"].GetEntity("d").Id, meta.GetEntity("d").Id);
            Assert.Equal((1, 1, 1), (result.Added, result.Updated, result.Removed));

            // the table set to skip (custom settings, all off)
            (target, source, meta) = NewRepos();
            var settings = new BGMergeSettingsEntity();
            settings.Ensure(meta.Id, false);
            Assert.False(settings.IsMetaIncluded(meta.Id));
            result = new BGMergerEntity(settings).Merge(source, target);

            Assert.Equal("a=1,b=2,c=3", Rows(meta));
            Assert.Equal((0, 0, 0), (result.Added, result.Updated, result.Removed));
        }

        [Fact]
        public void EachRuleCanBeTurnedOffPerTable()
        {
            void Check(System.Action<BGMergeSettingsEntity.MetaSettings> setUp, string expected)
            {
                var (target, source, meta) = NewRepos();
                var settings = new BGMergeSettingsEntity();
                setUp(settings.Ensure(meta.Id, true));
                new BGMergerEntity(settings).Merge(source, target);
                Assert.Equal(expected, Rows(meta));
            }

            Check(s => s.AddMissing = false, "a=1,b=20");
            Check(s => s.RemoveOrphaned = false, "a=1,b=20,c=3,d=4");
            Check(s => s.UpdateMatching = false, "a=1,b=2,d=4");
            // fields to update chosen, "count" not among them: rows are added and removed, values not updated
            Check(s => s.UseIncludedFields = true, "a=1,b=2,d=4");
        }
    }
}
