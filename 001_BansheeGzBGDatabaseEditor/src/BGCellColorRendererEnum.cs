/*
 * Colors a cell by the value an enum field holds for the entity, using per-constant colors from
 * the settings. Each enum value keeps its texture together with the color it was made from. When
 * the configured color changes, the old texture is destroyed and a new one is made. The field is
 * looked up again by id whenever it is missing, deleted, or no longer the one the settings name.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCellColorRendererEnum : BGCellColorRenderer
    {
        private readonly BGColoringModelCell settings;
        private readonly BGId metaId;
        /// <summary>
        /// Keyed by the boxed enum value read from the field; the tuple records the color each
        /// texture was built with.
        /// </summary>
        private readonly Dictionary<Enum, Tuple<Color, Texture2D>> enum2Texture = new Dictionary<Enum, Tuple<Color, Texture2D>>();
        private BGField enumField;
        private BGFieldEnumI fieldEnum;

        public BGCellColorRendererEnum(BGColoringModelCell settings, BGMetaEntity meta) : base(settings)
        {
            this.settings = settings;
            metaId = meta.Id;
            AssignFields();
            if (fieldEnum != null)
                settings.EnumModelNotNull.ForEachEnumSetting(setting =>
                {
                    // Converts the stored numeric constant into the field's enum type so these
                    // keys equal the values read from entities.
                    var o = (Enum) Enum.ToObject(fieldEnum.EnumType, setting.Constant);
                    enum2Texture[o] = new Tuple<Color, Texture2D>(setting.Color, BGEditorUtility.Texture1X1(setting.Color));
                });
        }

        private void AssignFields()
        {
            var meta = BGRepo.I.GetMeta(metaId);
            // If the meta is gone, the previously resolved fields are left unchanged.
            if (meta == null)
                return;

            if (BGId.TryParse(settings.EnumModelNotNull.EnumFieldId, out var fieldId))
            {
                enumField = meta.GetField(fieldId, false);
                fieldEnum = enumField as BGFieldEnumI;
            }
            else
            {
                // An unparsable field id clears both fields, so GetTexture returns null.
                enumField = null;
                fieldEnum = null;
            }
        }

        public override Texture2D GetTexture(BGEntityCellRendererContext context)
        {
            // Checked on each call so that renaming, deleting or reselecting the enum field in
            // settings takes effect without rebuilding the renderer.
            if (fieldEnum == null || enumField.IsDeleted || enumField.Id.ToString() != settings.EnumModelNotNull.EnumFieldId)
                AssignFields();

            Enum value = null;
            if (fieldEnum != null)
                value = (Enum) enumField.GetValue(context.Entity.Index);

            if (value == null)
                return null;

            var setting = settings.EnumModelNotNull.GetEnumSetting(value);
            if (setting == null)
                return null;

            // The cached texture is reused only while its recorded color still matches the
            // setting.
            if (enum2Texture.TryGetValue(value, out var t) && t != null && t.Item1 == setting.Color && t.Item2 != null)
                return t.Item2;

            // A stale texture is destroyed before it is replaced.
            if (t != null && t.Item2 != null)
                UnityEngine.Object.DestroyImmediate(t.Item2);

            var texture = BGEditorUtility.Texture1X1(setting.Color);
            enum2Texture[value] = new Tuple<Color, Texture2D>(setting.Color, texture);
            return texture;
        }
    }
}
