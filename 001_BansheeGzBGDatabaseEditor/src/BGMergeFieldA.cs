/*
 * Base for merge steps on a single field. It holds the field, reports the field's full name and id
 * as its source, and returns an `Order` of 20. `BGMergeFieldTypeChanged` lowers this to 19, and
 * index steps use 23.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGMergeFieldA : BGMergeModelA
    {
        private readonly BGField field;
        public BGField Field
        {
            get { return field; }
        }

        public override SourceEnum Source
        {
            get { return SourceEnum.Field; }
        }

        public override string SourceName
        {
            get { return field.FullName; }
        }

        public override string SourceId
        {
            get { return Field.Id.ToString(); }
        }

        public override int Order
        {
            get { return 20; }
        }

        protected BGMergeFieldA(BGRepo repo, BGRepo repo2, BGField field) : base(repo, repo2)
        {
            this.field = field;
        }
    }
}
