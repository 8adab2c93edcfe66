/*
 * Deletes a key of Repo once Check and CheckNotSystem have passed, so a refused key stays in
 * place.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeKeyDeleted : BGMergeKeyA
    {
        public override OperationEnum Operation
        {
            get { return OperationEnum.Deleted; }
        }

        public BGMergeKeyDeleted(BGRepo repo2, BGKey key) : base(key.Meta.Repo, repo2, key)
        {
        }

        public override void Apply()
        {
            BGMergeMetaA.Check(Key, "key");

            //system
            CheckNotSystem(Key);

            //delete
            Key.Delete();
        }
    }
}
