/*
 * Converts a localization meta's locale fields between string and text types while keeping their
 * data. First it snapshots inbound localized-string fields (stored id and related row name per
 * entity) and clones every other inbound relation into a separate repo. It then loads current
 * locale values and runs ChangeFieldType and RecreateFields. Finally it recreates localized fields
 * with the target type and writes each snapshot back. Subclasses only choose the two target types.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
    internal abstract class BGMetaCustomToolLocale : BGMetaCustomToolA
    {
        protected abstract Type TargetLocalizedFieldType { get; }

        protected BGMetaCustomToolLocale(BGMetaLocalization meta) : base(meta)
        {
        }

        protected override void RunInternal()
        {
            List<Tuple<BGFieldLocalizedA<string>, BGId[], string[]>> locField2Data =
                new List<Tuple<BGFieldLocalizedA<string>, BGId[], string[]>>();
            List<Tuple<BGAbstractRelationI, BGAbstractRelationI>> relationFields =
                new List<Tuple<BGAbstractRelationI, BGAbstractRelationI>>();

            //collect old data
            foreach (var relation in meta.RelationsInbound)
            {
                if (relation is BGFieldLocalizedI)
                {
                    if (relation is BGFieldLocalizedA<string> typedField)
                    {
                        // Arrays are sized by entity count and filled by entity index, so the
                        // restore below can write back by index.
                        var values = new BGId[typedField.Meta.CountEntities];
                        var names = new string[typedField.Meta.CountEntities];

                        typedField.Meta.ForEachEntity(entity =>
                        {
                            // Name comes from the localization row the field points to at this
                            // entity.
                            names[entity.Index] = typedField.GetTo(entity.Index).Name;
                            values[entity.Index] = typedField.GetStoredValue(entity.Index);
                        });

                        locField2Data.Add(
                            new Tuple<BGFieldLocalizedA<string>, BGId[], string[]>(typedField, values, names));
                    }
                }
                else
                {
                    var relationField = (BGField) relation;

                    // Cloning only this field's meta, with this one field, into a new repo keeps
                    // its values keyed by entity id through the type change.
                    BGField clonedField = relationField.Meta.CloneTo(new BGRepo(), null,
                        field => field.Id == relationField.Id, true).GetField(relationField.Id);
                    relationFields.Add(new Tuple<BGAbstractRelationI, BGAbstractRelationI>(relation, (BGAbstractRelationI) clonedField));
                }
            }

            //collect current values
            var locName2Data = LoadStringValues();

            //change type
            ChangeFieldType();

            //restore old data - current values + relation fields + loc
            RecreateFields(locName2Data);

            //restore loc
            foreach (var fieldLocData in locField2Data)
            {
                BGFieldLocalizedA<string> oldField = fieldLocData.Item1;
                BGMetaEntity meta = oldField.Meta;
                // The replacement is created with the old field's id, name, config and system
                // flag, but with the target localized type.
                oldField.Delete();

                var newField = (BGFieldLocalizedA<string>) BGField.Create(meta,
                    TargetLocalizedFieldType.AssemblyQualifiedName, oldField.Id, oldField.Name, oldField.ConfigToString(),
                    oldField.System, null, null, false);
                var rowIds = fieldLocData.Item2;
                var values = fieldLocData.Item3;

                // Values go back by row index, so the meta must still hold the same entities in
                // the same order as when the snapshot was taken.
                for (var i = 0; i < rowIds.Length; i++)
                {
                    newField.SetStoredValue(i, rowIds[i]);
                    // Restores the name of the localization row now reached through the new field
                    // at row i.
                    newField.GetTo(i).Name = values[i];
                }
            }

            //restore relation fields
            foreach (var relationData in relationFields)
            {
                var targetField = (BGField) relationData.Item1;

                var sourceField = (BGField) relationData.Item2;
                // Rows are matched to the clone by entity id; entities missing from the clone are
                // left untouched.
                targetField.Meta.ForEachEntity(targetEntity =>
                {
                    BGEntity id = sourceField.Meta.GetEntity(targetEntity.Id);
                    if (id == null)
                    {
                        return;
                    }

                    targetField.CopyValue(sourceField, id.Id, id.Index, targetEntity.Id);
                });
            }

            //restore locales
            foreach (var localeData in locName2Data)
            {
                // Each locale field is found again by locale name, and values are written to the
                // stored row ids.
                var locField = meta.GetField<string>(localeData.locale.Name, true);
                var values = localeData.values;
                var rowIds = localeData.rowIds;
                for (var i = 0; i < values.Length; i++)
                {
                    locField[rowIds[i]] = values[i];
                }
            }
        }
    }

    internal class BGMetaCustomToolLocaleString2Text : BGMetaCustomToolLocale
    {
        public BGMetaCustomToolLocaleString2Text(BGMetaLocalization meta) : base(meta)
        {
        }

        public override string Name => "Convert field type [string->text]";

        /// <summary>
        /// Targets the text locale field type and the text localized field type.
        /// </summary>
        protected override Type TargetFieldType => typeof(BGFieldLocaleText);
        protected override Type TargetLocalizedFieldType => typeof(BGFieldLocalizedText);
    }

    internal class BGMetaCustomToolLocaleText2String : BGMetaCustomToolLocale
    {
        public BGMetaCustomToolLocaleText2String(BGMetaLocalization meta) : base(meta)
        {
        }

        public override string Name => "Convert field type [text->string]";

        /// <summary>
        /// Targets the string locale field type and the string localized field type.
        /// </summary>
        protected override Type TargetFieldType => typeof(BGFieldLocaleString);
        protected override Type TargetLocalizedFieldType => typeof(BGFieldLocalizedString);
    }
}
