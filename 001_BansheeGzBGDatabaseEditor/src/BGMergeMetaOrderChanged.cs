/*
 * Fills in the generic order-change step for metas. Get2 and Count2 read the meta order of Repo2
 * by index, while Get finds a meta of Repo by id and SwapObjects swaps two metas of Repo by
 * position.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeMetaOrderChanged : BGMergeOrderChangedA<BGMetaEntity>
    {
        public override SourceEnum Source
        {
            get { return SourceEnum.Metas; }
        }

        public BGMergeMetaOrderChanged(BGRepo repo, BGRepo repo2) : base(repo, repo2)
        {
        }

        protected override void SwapObjects(int index, int index2)
        {
            Repo.SwapMetas(index, index2);
        }

        protected override BGMetaEntity Get(BGId id)
        {
            return Repo.GetMeta(id);
        }

        protected override BGMetaEntity Get2(int index)
        {
            return Repo2.GetMeta(index);
        }

        protected override int Count2
        {
            get { return Repo2.CountMeta; }
        }
    }
}
