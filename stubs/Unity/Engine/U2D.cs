// Stands in for UnityEngine.U2D.SpriteAtlas: an atlas asset holding its packables (sprites, folders) and packed sprites.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.U2D
{
    public class SpriteAtlas : Object
    {
        /// <summary>What the atlas packs (sprites, textures, folders), as set in the editor; UnityEditor.U2D reads and edits it.</summary>
        internal readonly List<Object> PackablesInternal = new List<Object>();

        /// <summary>The sprites packed into the atlas (the asset loader fills it when it reads the atlas).</summary>
        internal readonly List<Sprite> SpritesInternal = new List<Sprite>();

        /// <summary>The atlas texture's filter mode (UnityEditor.U2D texture settings).</summary>
        internal FilterMode FilterModeInternal = FilterMode.Bilinear;

        public bool isVariant => false;

        public string tag => name;

        public int spriteCount => SpritesInternal.Count;

        public bool CanBindTo(Sprite sprite) => sprite != null && SpritesInternal.Any(s => s == sprite || s.name == sprite.name);

        /// <summary>A copy of the packed sprite with that name (named "name(Clone)", as the engine does), or null.</summary>
        public Sprite GetSprite(string name)
        {
            var sprite = SpritesInternal.FirstOrDefault(s => s && s.name == name);
            return sprite == null ? null : CloneSprite(sprite);
        }

        public int GetSprites(Sprite[] sprites)
        {
            var count = Math.Min(sprites.Length, SpritesInternal.Count);
            for (var i = 0; i < count; i++) sprites[i] = CloneSprite(SpritesInternal[i]);
            return count;
        }

        public int GetSprites(Sprite[] sprites, string name)
        {
            var matching = SpritesInternal.Where(s => s && s.name == name).ToList();
            var count = Math.Min(sprites.Length, matching.Count);
            for (var i = 0; i < count; i++) sprites[i] = CloneSprite(matching[i]);
            return count;
        }

        private static Sprite CloneSprite(Sprite sprite)
        {
            var copy = Instantiate(sprite);
            copy.packed = true;
            copy.packingMode = SpritePackingMode.Rectangle;
            return copy;
        }
    }
}
