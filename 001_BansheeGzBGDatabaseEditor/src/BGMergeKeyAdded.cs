/*
 * Adds a key from the other repository to the matching meta of Repo.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeKeyAdded : BGMergeKeyA
    {
        public override OperationEnum Operation
        {
            get { return OperationEnum.Added; }
        }

        public BGMergeKeyAdded(BGRepo repo, BGKey key) : base(repo, key.Meta.Repo, key)
        {
        }

        public override void Apply()
        {
            BGMergeMetaA.Check(Key, "key");

            // The key's own meta lives in the other repository, so the destination meta is looked
            // up in Repo by id. A missing meta or an existing key id throws before anything is
            // cloned.
            var meta = Repo.GetMeta(Key.Meta.Id);
            BGEditorUtility.Throw(meta == null, "Can not add key: meta $ is not found", Key.Meta.Name);
            meta.CheckFieldName(Key.Name);
            BGEditorUtility.Throw(meta.HasKey(Key.Id), "Can not add key: key with id $ already exists", Key.Id);

            //system
            CheckNotSystem(Key);

            //add key
            Key.CloneTo(meta);
        }
    }
}
