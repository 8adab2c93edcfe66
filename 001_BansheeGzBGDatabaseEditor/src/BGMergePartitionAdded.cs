/*
 * Copies the partition addon from the second repository into the first: it looks up the two
 * partition metas in Repo2, rejects any name clash with Repo, clones them into Repo, then
 * registers a new addon there.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergePartitionAdded : BGMergeAddonA
    {
        public BGMergePartitionAdded( BGRepo repo,  BGRepo repo2,  BGAddonPartition addon): base(repo, repo2, addon){}
        public override void Apply()
        {
            var addon = new BGAddonPartition();

            //partition
            var meta = Repo2.GetMeta("DbPartition");
            if (meta != null)
            {
                CanAdd(meta);
            }
            var meta2 = Repo2.GetMeta("DbPartitionVertical");
            if (meta2 != null)
            {
                CanAdd(meta2);
            }

            // All clash checks run before any clone, so a clash throws before Repo has been
            // changed.
            if (meta != null) BGMergerPartition.Clone(meta, Repo);
            if (meta2 != null) BGMergerPartition.Clone(meta2, Repo);

            // The addon registered is the new instance, not the one given to the constructor.
            Repo.Addons.Add(addon);
        }

        private void CanAdd(BGMetaEntity meta)
        {
            if (Repo.HasMeta(meta.Name))
                throw new BGException("Can not activate addon: meta with name $ already exists! Please, rename this meta before enabling partition addon", meta.Name);

            // Recurses through nested fields, so each nested meta's name must also be free in
            // Repo.
            meta.ForEachField(field => CanAdd(((BGFieldNested)field).NestedMeta), field => field is BGFieldNested);
        }

        public override BGMergeModelA.OperationEnum Operation => BGMergeModelA.OperationEnum.Added;
    }
}
