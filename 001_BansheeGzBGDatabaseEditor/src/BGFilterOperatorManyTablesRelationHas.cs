/*
 * Filter operator for a many-tables relation field that keeps entities whose related list contains
 * one chosen entity. The choice is a BGRowRef, which holds both a meta id and an entity id because
 * the field can point into several tables. The choice persists as a string through ConfigToString
 * and ConfigFromString. Gui edits it through an entity selector limited to the field's related
 * metas, and ToString displays it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFilterOperatorManyTablesRelationHas : BGFilterOperatorA
    {
        /// <summary>
        /// Stays null until an entity is chosen; in that state GetError reports the missing choice
        /// and Filter passes every entity through.
        /// </summary>
        private BGRowRef relatedId;

        public override string Name
        {
            get { return "mRelatedHas"; }
        }


        public override bool Support(BGField field)
        {
            return field is BGFieldManyRelationsMultiple;
        }

        public override string GetError(BGFilterFunction function)
        {
            if (!(function.Field is BGFieldManyRelationsMultiple)) return "field is not multiple relation";
            if (relatedId == null) return "Related entity not chosen";
            return null;
        }

        public override List<BGEntity> Filter(List<BGEntity> entities, BGFilterFunction function)
        {
            var field = function.Field;
            var relation = field as BGFieldManyRelationsMultiple;
            if (relation == null) return entities;
            if (relatedId == null) return entities;

            // An entity with no related entries is dropped; otherwise it is kept if any entry
            // matches relatedId.
            return entities.FindAll(entity =>
            {
                var list = relation[entity.Index];
                if (list == null || list.Count == 0) return false;
                return list.FirstOrDefault(e => relatedId.IsMatch(e)) != null;
            });
        }

        public override string ConfigToString()
        {
            return relatedId == null ? "" : relatedId.ToString();
        }

        public override void ConfigFromString(string config)
        {
            // Cleared first so an empty config leaves no earlier choice behind.
            relatedId = null;
            if (string.IsNullOrEmpty(config)) return;
            relatedId = new BGRowRef(config);
        }


        public override void Gui(BGFilterFunction filterFunction)
        {
            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Related entity", 120);
                var field = filterFunction.Field;
                var relation = field as BGFieldManyRelationsMultiple;
                if (relation == null)
                {
                    BGEditorUtility.Label("field is not multiple relation");
                    return;
                }

                var labelText = "[No entity]";
                if (relatedId != null)
                {
                    var entity = relatedId.GetEntity(relation.Repo);
                    labelText = entity == null ? "[Not found]" : BGEditorUtility.GetEntityName(entity);
                }

                if (!BGEditorUtility.Button(labelText)) return;
                // The selector offers only tables in the field's RelatedMetas; picking nothing
                // clears the choice.
                BGMetaManagerA.SelectEntity(e => { relatedId = e == null ? null : new BGRowRef(e.MetaId, e.Id); }, m => relation.RelatedMetas.Contains(m));
            });
        }

        public override string ToString(BGFilterFunction function)
        {
            // Falls back to the row reference's own text when the entity cannot be found in the
            // repository.
            var text = relatedId == null ? "[value not set]" : relatedId.ToString(function.Field?.Repo);
            if (relatedId == null) return Name + " " + text;
            if (!(function.Field is BGFieldManyRelationsMultiple relation)) return Name + " " + text;
            var entity = relatedId.GetEntity(relation.Repo);
            if (entity != null) text = BGEditorUtility.GetEntityName(entity);
            return Name + " " + text;
        }
    }
}
