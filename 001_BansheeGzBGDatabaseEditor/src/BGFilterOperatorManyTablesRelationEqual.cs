/*
 * Keeps entities whose single cross-meta relation points to one chosen row, matching both MetaId
 * and entity Id. The chosen row is held in relatedId. The editor GUI sets it through an entity
 * picker, and ConfigToString and ConfigFromString save and restore it as JSON. Until a row is
 * chosen, GetError reports a message and Filter lets every entity through.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// many tables operator
    /// </summary>
    public class BGFilterOperatorManyTablesRelationEqual : BGFilterOperatorA
    {
        /// <summary>
        /// The chosen target row; null means nothing is configured.
        /// </summary>
        private BGRowRef relatedId;

        public override string Name => "mRelatedEqual";

        public override bool Support(BGField field)
        {
            return field is BGFieldManyRelationsSingle;
        }


        public override string GetError(BGFilterFunction function)
        {
            if (!(function.Field is BGFieldManyRelationsSingle))
            {
                return "field is not single relation";
            }

            if (relatedId == null)
            {
                return "Related entity not chosen";
            }

            return null;
        }

        public override List<BGEntity> Filter(List<BGEntity> entities, BGFilterFunction function)
        {
            var field = function.Field;
            // A wrong field type or no chosen row leaves the input unfiltered; GetError reports
            // both cases.
            if (!(field is BGFieldManyRelationsSingle relation))
            {
                return entities;
            }

            if (relatedId == null)
            {
                return entities;
            }

            return entities.FindAll(entity =>
            {
                // Entities with no related row never match.
                var value = relation[entity.Index];
                if (value == null)
                {
                    return false;
                }

                // Both ids must match, since this relation can point into more than one meta.
                return value.MetaId == relatedId.MetaId && value.Id == relatedId.EntityId;
            });
        }

        public override string ConfigToString()
        {
            // An empty string stands for no choice, and ConfigFromString reads it back as null.
            return relatedId == null ? "" : relatedId.ToJson();
        }

        public override void ConfigFromString(string config)
        {
            // Reset first so that an empty config clears a previous choice.
            relatedId = null;
            if (string.IsNullOrEmpty(config))
            {
                return;
            }

            relatedId = new BGRowRef(config);
        }

        public override void Gui(BGFilterFunction filterFunction)
        {
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Related entity", 120);

                var field = filterFunction.Field;
                if (!(field is BGFieldManyRelationsSingle relation))
                {
                    BGEditorUtility.Label("field is not single relation");
                    return;
                }

                // The button shows the chosen entity's name, or a placeholder when none is chosen
                // or it is no longer in the repository.
                var label = "[No entity]";
                if (relatedId != null)
                {
                    var entity = relatedId.GetEntity(relation.Repo);
                    label = entity == null ? "[Not found]" : BGEditorUtility.GetEntityName(entity);
                }

                if (BGEditorUtility.Button(label))
                {
                    // The picker offers only the metas this relation can point to; picking nothing
                    // clears the choice.
                    BGMetaManagerA.SelectEntity(e => { relatedId = e == null ? null : new BGRowRef(e.MetaId, e.Id); },
                        m => relation.RelatedMetas.Contains(m));
                }
            });
        }

        public override string ToString(BGFilterFunction function)
        {
            // Starts from the row reference's own text and swaps in the entity's name when the
            // entity can be found.
            var entityName = relatedId == null ? "[value not set]" : relatedId.ToString(function.Field?.Repo);
            //entity value
            if (relatedId == null || !(function.Field is BGFieldManyRelationsSingle field))
            {
                return Name + " " + entityName;
            }

            var entity = relatedId.GetEntity(field.Repo);
            if (entity != null)
            {
                entityName = BGEditorUtility.GetEntityName(entity);
            }

            return Name + " " + entityName;
        }
    }
}
