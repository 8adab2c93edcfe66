using System;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>Merge ADD operation on LOCALE entity(i.e. new language was added)</summary>
    //==========================================================================================
    public class BGMergeLocaleAdded : BGMergeLocaleA
    {
        public BGMergeLocaleAdded(BGRepo repo, BGRepo repo2, BGEntity locale) : base(repo, repo2, locale)
        {
        }

        public override OperationEnum Operation => OperationEnum.LocaleAdded;


        /// <summary>
        /// Ordering value among merge steps; deleting a locale uses 6.
        /// </summary>
        public override int Order => 5;

        public override void Apply()
        {
            var localization = Repo.Addons.Get<BGAddonLocalization>();
            // The localization addon must already be in Repo; the step throws rather than create
            // it.
            if (localization == null) throw new BGException("Can not retrieve localization addon");

            var dna = new BGLocalizationDna();
            dna.Bind(Repo);

            var dna2 = new BGLocalizationDna();
            dna2.Bind(Repo2);

            var name = Locale.Name;


            //1. add to settings
            //1.1. check, may be locale with this name already created
            var existing = localization.Find(name);
            // A locale name that already exists is an error, not a merge.
            if (existing != null) throw new BGException("Locale $ already exist", name);

            //1.2. get settings entity
            var settings = dna.Settings.Meta[0];

            //1.3 create new locale entity
            var localesMeta = dna.Locale.NestedDnaMeta.MetaAs<BGMetaNested>();
            // Reuses the source locale's id so both copies refer to the same locale.
            var localeNew = localesMeta.NewEntity(Locale.Id);
            // Attaches the locale to the first settings entity, so settings must hold at least one
            // entity.
            localesMeta.OwnerRelation.SetValue(localeNew.Index, settings);
            localeNew.Name = name;


            //2 create generator fields and all values
            BGMetaLocalizationA.ForEachMeta(Repo, delegate(BGMetaLocalizationA meta)
            {
                BGField fieldL = null;
                // The value field is looked up by locale name in Repo2's matching meta; if that
                // meta is absent, an empty field is made.
                var meta2 = Repo2.GetMeta(meta.Id);
                if (meta2 != null)
                {
                    fieldL = meta2.GetField(name);
                }

                //2.2 newly added locale
                if (fieldL != null)
                {
                    // Reuses Repo2's field id so the field matches across both copies.
                    var field = BGField.Create(meta, meta.FieldType.FullName, fieldL.Id, name, system: true);
                    
                    //2.2. Regenerate all field values
                    //2.1. hackish way to store newly created field value into store....
                    if (BGRepo.DefaultRepo(field.Meta.Repo) && field is BGFieldLocaleI fieldLocaleI) fieldLocaleI.EnsureStore();


                    meta.ForEachEntity(delegate(BGEntity entity)
                    {
                        var entityL = meta2.GetEntity(entity.Id);
                        // Entities missing from Repo2 keep the new field's default value.
                        if (entityL == null) return;
                        field.CopyValue(fieldL, entityL.Id, entityL.Index, entity.Id);

                    });
                }
                //2.3 newly added meta
                else
                {
                    //simply create field
                    BGUtil.Create<BGField>(meta.FieldType, init:false, args:new object[] {meta, name}).System = true; //hide system field
                }
            });

            // Runs once, after every localization meta has its new field.
            UpdateAllFieldValues(Repo);
        }
    }
}
