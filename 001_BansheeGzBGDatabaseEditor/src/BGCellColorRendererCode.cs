/*
 * Asks the provider instance from the settings for a color for each cell and returns a 1x1 texture
 * of that color. Textures are kept per Color32, so colors that differ only below 8-bit precision
 * share one texture.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCellColorRendererCode : BGCellColorRenderer
    {
        private readonly BGCellColorProvider provider;
        private readonly Dictionary<Color32,Texture2D> color2Texture = new Dictionary<Color32, Texture2D>();
        public BGCellColorRendererCode(BGColoringModelCell settings) : base(settings)
        {
            provider = settings.ProviderInstance;
        }

        public override Texture2D GetTexture(BGEntityCellRendererContext context)
        {
            var color = provider?.GetColor(context);
            // With no provider, or when the provider returns null, the cell gets no tint.
            if (color == null)
                return null;

            if (color2Texture.TryGetValue(color.Value, out var texture))
            {
                // A cached texture that Unity destroyed is rebuilt in place.
                return texture != null? texture : Set(color.Value);
            }

            return Set(color.Value);
        }

        private Texture2D Set(Color color)
        {
            var  result = BGEditorUtility.Texture1X1(color);
            color2Texture[color] = result;
            return result;
        }
    }
}
