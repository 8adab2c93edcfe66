/*
 * Supplies editor tools that convert a localization table's field type between locale string and
 * locale text. The provider picks one tool from the table kind and current field type. Run asks
 * for confirmation and then converts inside a repo transaction. The conversion snapshots every
 * locale's values, switches the table's FieldType, and deletes and recreates each locale field
 * with the same id. It then resyncs loaded locale repos and writes the saved values back by row
 * index.
 */
using System;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGMetaCustomToolProviderLocalization : BGMetaCustomToolProvider
    {
        public override BGMetaCustomTool[] GetTools(BGMetaEntity meta)
        {
            switch (meta)
            {
                case BGMetaLocalizationSingleValue single:
                    if(single.FieldType == typeof(BGFieldLocaleString)) return new BGMetaCustomTool[] {new BGMetaCustomToolLocaleSString2Text(single)};
                    if(single.FieldType == typeof(BGFieldLocaleText)) return new BGMetaCustomTool[] {new BGMetaCustomToolLocaleSText2String((single))};
                    break;
                case BGMetaLocalization localization:
                    if(localization.FieldType == typeof(BGFieldLocaleString)) return new BGMetaCustomTool[] {new BGMetaCustomToolLocaleString2Text(localization)};
                    if(localization.FieldType == typeof(BGFieldLocaleText)) return new BGMetaCustomTool[] {new BGMetaCustomToolLocaleText2String((localization))};
                    break;
            }

            // Tables with any other field type, and any other kind of meta, get null, meaning no
            // tools.
            return null;
        }
    }
    
    abstract class BGMetaCustomToolA: BGMetaCustomTool
    {
        protected readonly BGMetaLocalizationA meta;
        protected readonly BGAddonLocalization addon;

        protected BGMetaCustomToolA(BGMetaLocalizationA meta) : base(meta)
        {
            this.meta = meta;
            // The addon is looked up once here; LoadStringValues iterates its Locales.
            addon = meta.Repo.Addons.Get<BGAddonLocalization>();
        }

        public override void Run()
        {
            if (!BGEditorUtility.Confirm("Are you sure you want to convert table's field type?")) return;

            BGEditorUtility.CatchException(() =>
            {
                // RunInternal runs as one repo transaction, and CatchException handles any
                // exception it throws.
                meta.Repo.Transaction(RunInternal);
            });
        }
        
        protected abstract System.Type TargetFieldType { get; }
        protected abstract void RunInternal();

        /// <summary>
        /// The cast assumes the created field type stores strings, which holds for both locale
        /// string and locale text targets.
        /// </summary>
        protected BGField<string> CreateLocaleField(System.Type fieldType, string fieldName, BGId id)
        {
            return (BGField<string>) BGField.Create(meta, fieldType.AssemblyQualifiedName, id, fieldName);
        }

        protected System.Collections.Generic.List<LocaleData> LoadStringValues()
        {
            var list = new System.Collections.Generic.List<LocaleData>();

            foreach (BGEntity locale in addon.Locales)
            {
                var field = meta.GetField<string>(locale.Name);
                // A locale repo that is not loaded yet is loaded first, so the reads below return
                // its stored values.
                if (!BGLocalizationReposCache.IsLoaded(locale.Name)) BGLocalizationReposCache.Load((BGFieldLocaleA<string>) field);
                var localeData = new LocaleData(locale, field);
                list.Add(localeData);
                // Values and ids are stored at entity.Index, in arrays sized to CountEntities by
                // LocaleData.
                meta.ForEachEntity(entity => {
                    localeData.values[entity.Index] = field[entity.Index];
                    localeData.rowIds[entity.Index] = entity.Id;
                });
            }

            return list;
        }

        protected void ChangeFieldType()
        {
            // Called before RecreateFields in RunInternal, so the meta already reports the target
            // type when the new fields are created.
            BGPrivate.SetProperty(meta, "FieldType", TargetFieldType);
        }

        protected void RecreateFields(System.Collections.Generic.List<LocaleData> list)
        {
            foreach (var localeData in list)
            {
                // The old field's id and the locale name are reused, so each locale keeps a field
                // with the same identity but the new type.
                localeData.field.Delete();
                CreateLocaleField(TargetFieldType, localeData.locale.Name, localeData.field.Id);
            }

            // For each loaded locale repo, the table's old copy is deleted and Sync rebuilds it
            // from the recreated field.
            BGLocalizationReposCache.ForEachLoadedLocale((locale, localeRepo) => {
                var field = meta.GetField(locale);
                localeRepo.GetMeta(meta.Id)?.Delete();
                BGLocalizationSaveManager.Sync(localeRepo, field);
            });
        }

        /// <summary>
        /// Snapshot of one locale taken before conversion: the locale entity, the old field, and
        /// per-row values and row ids.
        /// </summary>
        protected class LocaleData
        {
            public readonly BGEntity locale;
            public readonly BGField field;
            public readonly string[] values;
            public readonly BGId[] rowIds;


            public LocaleData(BGEntity locale, BGField field)
            {
                this.locale = locale;
                this.field = field;
                values = new string[field.Meta.CountEntities];
                rowIds = new BGId[field.Meta.CountEntities];
            }
        }
    }
    
    //------------------------------------local string v locale text conv--------- ---------------------------------------------

    abstract class BGMetaCustomToolLocaleS:BGMetaCustomToolA
    {
        protected BGMetaCustomToolLocaleS(BGMetaLocalizationSingleValue meta) : base(meta)
        {
        }
        
        /// <summary>
        /// Order matters: values must be read before the fields are deleted, and written back only
        /// after the new fields exist. Example: a table with 3 rows and locales en and de yields
        /// two LocaleData entries with 3-element arrays, and rows 0 to 2 of each new field receive
        /// the saved strings.
        /// </summary>
        protected override void RunInternal()
        {
            var list = LoadStringValues();
            ChangeFieldType();
            RecreateFields(list);


            foreach (var localeData in list)
            {
                var field = meta.GetField<string>(localeData.locale.Name);
                for (var i = 0; i < localeData.values.Length; i++)
                {
                    field[i] = localeData.values[i];
                }
            }
        }
    }

    /// <summary>
    /// Offered for single-value tables whose field is currently BGFieldLocaleString.
    /// </summary>
    class BGMetaCustomToolLocaleSString2Text : BGMetaCustomToolLocaleS
    {
        public BGMetaCustomToolLocaleSString2Text(BGMetaLocalizationSingleValue meta) : base(meta)
        {
        }

        public override string Name => "Convert field type [string->text]";

        protected override Type TargetFieldType => typeof(BGFieldLocaleText);
    }


    /// <summary>
    /// Offered for single-value tables whose field is currently BGFieldLocaleText.
    /// </summary>
    class BGMetaCustomToolLocaleSText2String : BGMetaCustomToolLocaleS
    {
        public BGMetaCustomToolLocaleSText2String(BGMetaLocalizationSingleValue meta) : base(meta)
        {
        }
        public override string Name => "Convert field type [text->string]";

        protected override Type TargetFieldType => typeof(BGFieldLocaleString);
    }
}
