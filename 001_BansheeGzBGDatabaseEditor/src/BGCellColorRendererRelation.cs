/*
 * Colors a cell by which entity a single-relation field points to, using per-target colors from
 * the settings. Textures are cached per target id together with their color, so a changed color
 * replaces the old texture and destroys it. The relation field is looked up again whenever it is
 * missing, deleted, or no longer the one the settings name.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCellColorRendererRelation : BGCellColorRenderer
    {
        /// <summary>
        /// Fixed id used as the key when the relation is empty, so the settings can give empty
        /// cells their own color.
        /// </summary>
        public static readonly BGId NoValueId = new BGId("kp17baL6+0GokC2ofmaMZA");
        private readonly BGColoringModelCell settings;
        private readonly BGId metaId;
        private readonly Dictionary<BGId, Tuple<Color, Texture2D>> entity2Texture = new Dictionary<BGId, Tuple<Color, Texture2D>>();
        private BGField relationField;
        private BGFieldRelationSingle fieldRelation;


        public BGCellColorRendererRelation(BGColoringModelCell settings, BGMetaEntity meta) : base(settings)
        {
            this.settings = settings;
            metaId = meta.Id;
            AssignFields();
            if (fieldRelation != null)
                settings.RelationModelNotNull.ForEachRelationSetting(setting =>
                {
                    // Settings whose id does not parse are skipped.
                    if (!BGId.TryParse(setting.Id, out var id))
                        return;

                    entity2Texture[id] = new Tuple<Color, Texture2D>(setting.Color, BGEditorUtility.Texture1X1(setting.Color));
                });
        }

        private void AssignFields()
        {
            var meta = BGRepo.I.GetMeta(metaId);
            if (meta == null)
                return;

            if (BGId.TryParse(settings.RelationModelNotNull.RelationFieldId, out var fieldId))
            {
                relationField = meta.GetField(fieldId, false);
                fieldRelation = relationField as BGFieldRelationSingle;
            }
            else
            {
                // An unparsable field id clears both fields, so GetTexture returns null.
                relationField = null;
                fieldRelation = null;
            }
        }

        public override Texture2D GetTexture(BGEntityCellRendererContext context)
        {
            // Checked on each call so that changes to the chosen relation field take effect
            // without rebuilding the renderer.
            if (fieldRelation == null || relationField.IsDeleted || relationField.Id.ToString() != settings.RelationModelNotNull.RelationFieldId)
                AssignFields();

            if (fieldRelation == null)
                return null;

            // Reads the related entity at the row's index; an empty relation maps to NoValueId.
            var man = fieldRelation[context.Entity.Index];
            var id = man?.Id ?? NoValueId;
            var setting = settings.RelationModelNotNull.GetRelationSetting(id);
            if (setting == null)
                return null;

            // The cached texture is reused only while its recorded color still matches the
            // setting.
            if (entity2Texture.TryGetValue(id, out var t) && t != null && t.Item1 == setting.Color && t.Item2 != null)
                return t.Item2;

            // A stale texture is destroyed before it is replaced.
            if (t != null && t.Item2 != null)
                UnityEngine.Object.DestroyImmediate(t.Item2);

            var texture = BGEditorUtility.Texture1X1(setting.Color);
            entity2Texture[id] = new Tuple<Color, Texture2D>(setting.Color, texture);
            return texture;
        }
    }
}
