/*
 * Filter operator for a single relation field that keeps entities whose related entity is the
 * chosen one. The chosen id persists as text through ConfigToString and BGId.Parse. Gui picks it
 * through the related table's entity chooser shown in a popup, and ToString renders it with the
 * entity's name when that entity can be found.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFilterOperatorRelationEqual : BGFilterOperatorA
    {
        /// <summary>
        /// Empty until an entity is chosen; while it is empty, GetError reports it and Filter
        /// returns the input list unchanged.
        /// </summary>
        private BGId relatedId;
        public override string Name
        {
            get { return "relatedEqual"; }
        }

        public override bool Support(BGField field)
        {
            return field is BGFieldRelationSingle;
        }

        public override string GetError(BGFilterFunction function)
        {
            if (!(function.Field is BGFieldRelationSingle)) return "field is not single relation";
            if (relatedId.IsEmpty) return "Related entity not chosen";
            return null;
        }

        public override List<BGEntity> Filter(List<BGEntity> entities, BGFilterFunction function)
        {
            var field = function.Field;
            var relation = field as BGFieldRelationSingle;
            if (relation == null) return entities;
            if (relatedId.IsEmpty) return entities;

            // Entities with no related entity are dropped; the rest must reference exactly
            // relatedId.
            return entities.FindAll(entity =>
            {
                var entity1 = relation[entity.Index];
                if (entity1 == null) return false;
                return entity1.Id == relatedId;
            });
        }


        public override string ConfigToString()
        {
            return relatedId.ToString();
        }

        public override void ConfigFromString(string config)
        {
            relatedId = BGId.Parse(config);
        }

        public override void Gui(BGFilterFunction filterFunction)
        {


            BGEditorUtility.Horizontal(() =>
            {
                BGEditorUtility.Label("Related entity", 120);
                var relation = filterFunction.Field as BGFieldRelationSingle;
                if (relation == null)
                {
                    BGEditorUtility.Label("field is not single relation");
                    return;
                }

                var labelText = "[No entity]";
                BGEntity entity = null;
                if (!relatedId.IsEmpty)
                {
                    // Looks up the chosen id in the related table; an id with no entity there is
                    // labelled "[Not found]".
                    entity = relation.RelatedMeta.GetEntity(relatedId);
                    labelText = entity == null ? "[Not found]" : BGEditorUtility.GetEntityName(entity);
                }

                if (!BGEditorUtility.Button(labelText)) return;
                var metaManager = BGMetaManagerA.GetManager(relation.RelatedMeta.GetType());
                var chooser = metaManager.GetEntityChoser(relation.RelatedMeta);
                // Pre-selects the current choice so the chooser opens on it.
                if (entity != null) chooser.Selected = entity;
                // Set by the chooser's OnSelect callback and read by the popup's draw callback,
                // which closes the popup on the first draw that finds it set.
                var closeRequested = false;
                chooser.OnSelect = e =>
                {
                    relatedId = e.Id;
                    closeRequested = true;
                };
                BGPopup.Popup("Choose entity", 600f, 600f, popup =>
                    {

                        chooser.Gui();
                        if (closeRequested) popup.Close();
                    }
                );
            });
        }

        public override string ToString(BGFilterFunction function)
        {
            // Shows the raw id when it is empty, when the field is not a single relation, or when
            // the entity is missing; otherwise shows the entity's name.
            var text = relatedId.ToString();
            if (relatedId.IsEmpty) return Name + " " + text;
            if (!(function.Field is BGFieldRelationSingle relation)) return Name + " " + text;
            var entity = relation.RelatedMeta.GetEntity(relatedId);
            if (entity != null) text = BGEditorUtility.GetEntityName(entity);
            return Name + " " + text;
        }
    }
}
