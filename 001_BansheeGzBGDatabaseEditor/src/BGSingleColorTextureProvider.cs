/*
 * Lazily creates a 1x1 texture of one fixed color and caches it, making it again if the cached
 * texture was destroyed.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGSingleColorTextureProvider
    {
        private readonly Color color;
        private Texture2D texture;

        public BGSingleColorTextureProvider(Color color)
        {
            this.color = color;
        }

        public Texture2D Texture
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed texture as null, which
                // triggers recreation.
                if (texture != null) return texture;
                texture = BGEditorUtility.Texture1X1(color);
                return texture;
            }
        }
    }
}
