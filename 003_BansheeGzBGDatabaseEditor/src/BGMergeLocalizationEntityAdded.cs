/*
 * Merge step for added localization rows. Fields are matched by name between the two metas, and
 * each added entity then has its field values updated through BGMergeLocaleA.UpdateFieldValues.
 */
namespace BansheeGz.BGDatabase.Editor
{
    public class BGMergeLocalizationEntityAdded : BGMergeEntityAdded
    {
        public BGMergeLocalizationEntityAdded(BGMetaLocalizationA meta, BGMetaLocalizationA meta2, System.Collections.Generic.List<BGEntity> entities) : base(meta, meta2, entities)
        {
            getMatchingField = (m, field) => m.GetField(field.Name, false);
        }
        protected override void AfterAdd(BGEntity entity)
        {
            BGMergeLocaleA.UpdateFieldValues(entity);
        }
    }
}
