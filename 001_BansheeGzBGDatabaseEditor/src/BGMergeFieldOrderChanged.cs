/*
 * Plugs fields into `BGMergeOrderChangedA`. Lookups by id go to the local meta. Positional lookups
 * and the count come from `meta2`. Swaps act only on the local meta, so reordering changes the
 * local field order and leaves `meta2` as it is.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeFieldOrderChanged : BGMergeOrderChangedA<BGField>
    {
        private readonly BGMetaEntity meta;
        private readonly BGMetaEntity meta2;

        public override SourceEnum Source
        {
            get { return SourceEnum.Fields; }
        }

        public override string SourceName
        {
            get { return BGMergeMetaA.TwoMetaSourceName(meta, meta2); }
        }

        public BGMergeFieldOrderChanged(BGMetaEntity meta, BGMetaEntity meta2) : base(meta.Repo, meta2.Repo)
        {
            this.meta = meta;
            this.meta2 = meta2;
        }

        protected override void SwapObjects(int index, int index2)
        {
            // Indices refer to positions in the local meta's field list.
            meta.SwapFields(index, index2);
        }

        protected override BGField Get(BGId id)
        {
            return meta.GetField(id, false);
        }

        protected override BGField Get2(int index)
        {
            // Together with `Count2`, this exposes the second meta's field order by position.
            return meta2.GetField(index);
        }

        protected override int Count2
        {
            get { return meta2.CountFields; }
        }

    }
}
