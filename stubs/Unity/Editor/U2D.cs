// Stands in for UnityEditor.U2D: the editor-side extensions of UnityEngine.U2D.SpriteAtlas (packables and texture settings).
using UnityEngine;
using UnityEngine.U2D;

namespace UnityEditor.U2D
{
    public struct SpriteAtlasTextureSettings
    {
        public FilterMode filterMode;
    }

    public static class SpriteAtlasExtensions
    {
        /// <summary>What the atlas packs: sprites, textures and folders (DefaultAsset).</summary>
        public static Object[] GetPackables(this SpriteAtlas spriteAtlas) => spriteAtlas.PackablesInternal.ToArray();

        public static SpriteAtlasTextureSettings GetTextureSettings(this SpriteAtlas spriteAtlas) =>
            new SpriteAtlasTextureSettings {filterMode = spriteAtlas.FilterModeInternal};
    }
}
