/*
 * Plugs entities into `BGMergeOrderChangedA`. Lookups by id go to the local meta. Positional
 * lookups and the count come from `meta2`. Swaps act only on the local meta, so reordering changes
 * the local entity order and leaves `meta2` as it is.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeEntityOrderChanged : BGMergeOrderChangedA<BGEntity>
    {
        private readonly BGMetaEntity meta;
        private readonly BGMetaEntity meta2;

        public override SourceEnum Source
        {
            get { return SourceEnum.Entities; }
        }

        public override string SourceName
        {
            get { return BGMergeMetaA.TwoMetaSourceName(meta, meta2); }
        }

        public BGMergeEntityOrderChanged(BGMetaEntity meta, BGMetaEntity meta2):base(meta.Repo, meta2.Repo)
        {
            this.meta = meta;
            this.meta2 = meta2;
        }

        protected override void SwapObjects(int index, int index2)
        {
            // Indices refer to positions in the local meta.
            meta.SwapEntities(index, index2);
        }

        protected override BGEntity Get(BGId id)
        {
            return meta.GetEntity(id);
        }

        protected override BGEntity Get2(int i)
        {
            // `Get2` and `Count2` describe the second meta's order, which the base reads by
            // position from 0 to `Count2` - 1.
            return meta2.GetEntity(i);
        }

        protected override int Count2
        {
            get { return meta2.CountEntities; }
        }
    }
}
