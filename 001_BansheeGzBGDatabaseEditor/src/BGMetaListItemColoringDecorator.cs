/*
 * Tints meta list rows by drawing the default row and then, on repaint, stretching a 1x1 texture
 * of the meta's configured color over the returned rect. Textures are cached per meta index along
 * with the color they were made from. The whole cache is destroyed and rebuilt when the meta count
 * changes, an entry is missing, or the configured color differs from the cached one.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <inheritdoc />
    public class BGMetaListItemColoringDecorator : BGMetaListItemRendererI
    {
        /// <summary>
        /// Starts empty, so the count check in GetTexture forces a build on the first call once any
        /// meta exists.
        /// </summary>
        private Tuple<Texture2D, Color>[] overlays = new Tuple<Texture2D, Color>[0];

        /// <summary>
        /// Render meta list item
        /// </summary>
        /// <param name="context"></param>
        public void RenderItem(BGMetaListItemRendererContext context)
        {
            var rect = context.RenderDefault();
            if (!BGEditorUtility.EventIsRepaint) return;

            if (!BGColoringSettings.Enabled) return;


            var texture = GetTexture(context.Meta.Index, context.Meta.Id, context.IsCurrent);
            if (texture != null)
            {
                GUI.DrawTexture(rect, texture);
            }
        }

        /// <summary>
        /// Get cached texture of given color
        /// </summary>
        public Texture2D GetTexture(int metaIndex, BGId metaId, bool isCurrent)
        {
            var metaSetting = BGColoringSettings.Model.GetMetaSetting(metaId);
            // Returns no texture for metas without settings or set to NoColor. The selected row
            // also gets none unless ApplyToSelectedMeta is on.
            if (metaSetting == null || metaSetting.Mode == BGColoringModelMeta.BGColoringModeEnum.NoColor) return null;

            if (isCurrent && !BGColoringSettings.Model.ApplyToSelectedMeta) return null;

            //next line should not happen, but who knows
            if (BGRepo.I.CountMeta != overlays.Length) RebuildTextures();

            var tuple = overlays[metaIndex];

            if (tuple == null || tuple.Item1 == null || tuple.Item2 != metaSetting.Color)
            {
                RebuildTextures();
                tuple = overlays[metaIndex];
            }

            return tuple?.Item1;
        }

        private void RebuildTextures()
        {
            // Old textures are destroyed explicitly because Unity objects are not freed by garbage
            // collection alone. Metas without settings leave null entries.
            foreach (var tuple in overlays)
            {
                if (tuple != null && tuple.Item1 != null)
                {
                    Object.DestroyImmediate(tuple.Item1);
                }
            }

            var length = BGRepo.I.CountMeta;
            overlays = new Tuple<Texture2D, Color>[length];
            for (var i = 0; i < length; i++)
            {
                var meta = BGRepo.I.GetMeta(i);

                var metaSetting = BGColoringSettings.Model.GetMetaSetting(meta.Id);
                if (metaSetting == null) continue;

                var texture = BGEditorUtility.Texture1X1(metaSetting.Color);
                overlays[i] = Tuple.Create(texture, metaSetting.Color);
            }
        }
    }
}
