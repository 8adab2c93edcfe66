/*
 * Merge step that copies an index from another database into the matching meta of `Repo`. It first
 * checks the meta, the name, the id, the system flag and the indexed field, then clones the index.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeIndexAdded : BGMergeIndexA
    {
        public override OperationEnum Operation
        {
            get { return OperationEnum.Added; }
        }

        public BGMergeIndexAdded(BGRepo repo, BGIndex index):base(repo, index.Meta.Repo, index)
        {
        }

        public override void Apply()
        {
            BGMergeMetaA.Check(Index, "index");
            // The meta is found by the id of the index's meta in the other database.
            var meta = Repo.GetMeta(Index.Meta.Id);
            BGEditorUtility.Throw(meta == null, "Can not add index: meta $ is not found", Index.Meta.Name);
            // The index name is validated with the meta's field-name check.
            meta.CheckFieldName(Index.Name);
            BGEditorUtility.Throw(meta.HasIndex(Index.Id), "Can not add index: index with id $ already exists", Index.Id);
            CheckNotSystem(Index);
            var field = Index.Field;
            // The indexed field must already exist in the target meta, matched by id, before the
            // index can be cloned.
            BGEditorUtility.Throw(!meta.HasField(field.Id), "Can not add index: index field id $ is not found. Field name is $", field.Id, field.Name);
            Index.CloneTo(meta);
        }
    }
}
