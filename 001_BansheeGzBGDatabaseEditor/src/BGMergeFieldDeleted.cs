/*
 * Merge step that deletes a local field absent from the other database, after the `Check` and
 * system-field checks.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeFieldDeleted : BGMergeFieldA
    {
        public override OperationEnum Operation
        {
            get { return OperationEnum.Deleted; }
        }

        /// <summary>
        /// The field's own repository is the local one, and `repo2` is the other.
        /// </summary>
        public BGMergeFieldDeleted(BGRepo repo2, BGField field):base(field.Meta.Repo, repo2, field)
        {
        }

        public override void Apply()
        {
            BGMergeMetaA.Check(Field, "field");
            CheckNotSystem(Field);
            Field.Delete();
        }
    }
}
