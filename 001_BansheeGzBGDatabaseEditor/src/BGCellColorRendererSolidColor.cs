/*
 * Gives every cell of a field the same 1x1 texture in the field's configured color. The texture is
 * rebuilt, and the old one destroyed, whenever the configured color changes or Unity has destroyed
 * it.
 */
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCellColorRendererSolidColor : BGCellColorRenderer
    {
        public Texture2D Texture
        {
            get
            {
                // Compares against the live settings on each access, so a color edit shows on the
                // next draw.
                if (texture == null || color != fieldSettings.Color)
                {
                    color = fieldSettings.Color;
                    if (texture != null)
                        UnityEngine.Object.DestroyImmediate(texture);

                    texture = BGEditorUtility.Texture1X1(color);
                }

                return texture;
            }
        }

        private readonly BGColoringModelField fieldSettings;
        private Color color;
        private Texture2D texture;


        public BGCellColorRendererSolidColor(BGColoringModelField settings) : base(settings)
        {
            fieldSettings = settings;
            color = settings.Color;
            texture = BGEditorUtility.Texture1X1(color);
        }

        /// <summary>
        /// Ignores the context; every entity gets the same texture.
        /// </summary>
        public override Texture2D GetTexture(BGEntityCellRendererContext context)
        {
            return Texture;
        }
    }
}
