/*
 * Merge step that copies a field from another database into the matching meta of `Repo`. `Apply`
 * runs all its checks first: the meta exists, the name and id are free, the field is not a system
 * field, and related metas are present. Only then does it clone the field. Nested fields are
 * cloned by `BGMergeMetaA.CloneNestedField`; every other type goes through `CloneTo`.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeFieldAdded : BGMergeFieldA
    {
        public override OperationEnum Operation
        {
            get { return OperationEnum.Added; }
        }

        /// <summary>
        /// `repo` is the target. The field's own repository becomes the second repository.
        /// </summary>
        public BGMergeFieldAdded(BGRepo repo, BGField field):base(repo, field.Meta.Repo, field)
        {
        }

        public override string Details
        {
            get
            {
                // Shows the field type's descriptor name, or the plain type name when the type has
                // no such attribute.
                var attribute = BGUtil.GetAttribute<BGField.FieldDescriptor>(Field.GetType(), false);
                return attribute == null ? Field.GetType().Name : attribute.Name;
            }
        }

        public override void Apply()
        {
            BGMergeMetaA.Check(Field, "field");
            // The meta is found by the field's meta id, not by its name.
            var meta = Repo.GetMeta(Field.MetaId);
            BGEditorUtility.Throw(meta == null, "Can not add field: meta $ is not found", Field.MetaName);
            BGEditorUtility.Throw(meta.HasField(Field.Name), "Can not add field: field with name $ already exists", Field.Name);
            meta.CheckFieldName(Field.Name);
            BGEditorUtility.Throw(meta.HasField(Field.Id), "Can not add field: field with id $ already exists", Field.Id);
            CheckNotSystem(Field);

            // Only the first matching case runs. Field types outside these three cases need no
            // extra check.
            switch (Field)
            {
                case BGFieldNested nested:
                    BGMergeMetaA.CloneNestedField(meta, nested);
                    break;
                case BGRelationI relation:
                    var related = relation.RelatedMeta;
                    BGEditorUtility.Throw(related == null, "Can not add field: related meta is null");
                    // A relation can only be added when its target meta, looked up by id, already
                    // exists in the target repository.
                    BGEditorUtility.Throw(!meta.Repo.HasMeta(related.Id), "Can not add field: related meta $ with id $ does not exist in target repo!", related.Name, related.Id);
                    break;
                case BGManyTablesRelationI manyRelation:
                    var relatedMetas = manyRelation.RelatedMetas;
                    // Every related meta must exist in the target, not just one of them.
                    foreach (var related1 in relatedMetas)
                    {
                        BGEditorUtility.Throw(!meta.Repo.HasMeta(related1.Id), "Can not add field: related meta $ with id $ does not exist in target repo!", related1.Name, related1.Id);
                    }
                    break;
            }
            
            // The nested case already cloned the field, so nested fields are skipped here.
            if(!(Field is BGFieldNested)) Field.CloneTo(meta, true);
        }
    }
}
