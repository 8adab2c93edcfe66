/*
 * Base for merge models about one locale entity, reporting Locale as source and the locale's name
 * as source name, with helpers that read locale-field values.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor{
    public abstract class BGMergeLocaleA:BGMergeModelA{
        private readonly BGEntity locale;

        public BGEntity Locale{
            get { return locale; }
        }

        protected BGMergeLocaleA(BGRepo repo, BGRepo repo2, BGEntity locale) : base(repo, repo2){
            this.locale = locale;
        }

        public override SourceEnum Source{
            get { return SourceEnum.Locale; }
        }
        
        

        public override string SourceName{
            get { return locale.Name; }
        }

        public static void UpdateAllFieldValues(BGRepo repo){
            BGMetaLocalizationA.ForEachMeta(repo, meta => {
                meta.ForEachEntity(UpdateFieldValues);
            });
        }

        public static void UpdateFieldValues(BGEntity entity){
            // Calls GetValue for every BGFieldLocaleI field of the entity; the returned values are
            // not kept.
            entity.Meta.ForEachField(field => field.GetValue(entity.Id), field => field is BGFieldLocaleI);
        }
    }
}
