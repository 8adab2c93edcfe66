/*
 * Filter operator for a multiple relation field that keeps entities whose list of related entities
 * contains the chosen one. The chosen BGId persists as text via ConfigToString and BGId.Parse. Gui
 * picks it through the related table's entity chooser in a popup, and ToString renders it with the
 * entity's name when that entity exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFilterOperatorRelationHas : BGFilterOperatorA
    {
        /// <summary>
        /// Empty until chosen; an empty id makes Filter return every input entity and makes
        /// GetError report the missing choice.
        /// </summary>
        private BGId relatedId;
        public override string Name
        {
            get { return "relatedHas"; }
        }

        public override bool Support(BGField field)
        {
            return field is BGFieldRelationMultiple;
        }

        public override string GetError(BGFilterFunction function)
        {
            if (!(function.Field is BGFieldRelationMultiple)) return "field is not multiple relation";
            if (relatedId.IsEmpty) return "Related entity not chosen";
            return null;
        }

        public override List<BGEntity> Filter(List<BGEntity> entities, BGFilterFunction function)
        {
            var field = function.Field;
            var relation = field as BGFieldRelationMultiple;
            if (relation == null) return entities;
            if (relatedId.IsEmpty) return entities;

            // An entity whose related list is null or empty is dropped; otherwise one entry with a
            // matching Id keeps it, so related [A, B] with relatedId B passes.
            return entities.FindAll(entity =>
            {
                var list = relation[entity.Index];
                if (list == null || list.Count == 0) return false;
                return list.FirstOrDefault(e => e.Id == relatedId) != null;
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
                var relation = filterFunction.Field as BGFieldRelationMultiple;
                if (relation == null)
                {
                    BGEditorUtility.Label("field is not multiple relation");
                    return;
                }

                var labelText = "[No entity]";
                BGEntity entity = null;
                if (!relatedId.IsEmpty)
                {
                    // An id whose entity is missing from the related table is labelled "[Not
                    // found]" rather than cleared.
                    entity = relation.RelatedMeta.GetEntity(relatedId);
                    labelText = entity == null ? "[Not found]" : BGEditorUtility.GetEntityName(entity);
                }

                // Nothing below runs unless the button was clicked this frame.
                if (!BGEditorUtility.Button(labelText)) return;
                var metaManager = BGMetaManagerA.GetManager(relation.RelatedMeta.GetType());
                var chooser = metaManager.GetEntityChoser(relation.RelatedMeta);
                if (entity != null) chooser.Selected = entity;
                // Shared by the two callbacks: the chooser's OnSelect stores the pick and sets
                // this flag, and the popup draw closes the window once it sees the flag.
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
            // Raw id text is the fallback when no entity is chosen, when the field type differs,
            // or when the entity cannot be found.
            var text = relatedId.ToString();
            if (relatedId.IsEmpty) return Name + " " + text;
            if (!(function.Field is BGFieldRelationMultiple relation)) return Name + " " + text;
            var entity = relation.RelatedMeta.GetEntity(relatedId);
            if (entity != null) text = BGEditorUtility.GetEntityName(entity);
            return Name + " " + text;
        }
    }
}
