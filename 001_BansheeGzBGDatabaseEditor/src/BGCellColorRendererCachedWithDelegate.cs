/*
 * Wraps another cell color renderer and remembers its texture for each entity id in a cache object
 * that the caller passes in. When the wrapped renderer returns null, a shared transparent
 * placeholder is cached instead, so that entity is not asked again. The key is the entity id
 * alone, so cached answers stay until Reset clears the cache.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCellColorRendererCachedWithDelegate : BGCellColorRenderer
    {
        private readonly BGCellColorRenderer delegateRenderer;
        private readonly EntityTextureCache cache;
        private static Texture2D noTexture;
        /// <summary>
        /// Static, so every instance shares one placeholder; it is rebuilt if Unity has destroyed
        /// it, because a destroyed texture compares equal to null.
        /// </summary>
        private static Texture2D NoTexture
        {
            get
            {
                if (noTexture != null)
                    return noTexture;
                noTexture = BGEditorUtility.Texture1X1(Color.clear);
                return noTexture;
            }
        }


        public class EntityTextureCache
        {
            private readonly Dictionary<BGId, Texture2D> entityId2Texture = new Dictionary<BGId, Texture2D>();

            public void Clear()
            {
                entityId2Texture.Clear();
            }

            public bool TryGetValue(BGId entityId, out Texture2D result)
            {
                return entityId2Texture.TryGetValue(entityId, out result);
            }

            public void Add(BGId entityId, Texture2D texture)
            {
                entityId2Texture[entityId] = texture;
            }
        }

        public BGCellColorRendererCachedWithDelegate(BGCellColorRenderer delegateRenderer, EntityTextureCache cache) : base(delegateRenderer.Settings)
        {
            this.delegateRenderer = delegateRenderer;
            this.cache = cache;
        }

        public override void Reset()
        {
            base.Reset();
            cache.Clear();
        }

        /// <summary>
        /// Returns null for entities whose cached entry is the placeholder.
        /// </summary>
        public override Texture2D GetTexture(BGEntityCellRendererContext context)
        {
            var type = NoTexture;
            // A cached texture that has been destroyed compares as null and falls through to be
            // computed again.
            if (cache.TryGetValue(context.Entity.Id, out var texture) && texture != null)
                return type == texture ? null : texture;

            texture = delegateRenderer.GetTexture(context);
            // A null result is stored as the placeholder so misses are cached too.
            cache.Add(context.Entity.Id, texture != null ? texture : type);
            return texture;
        }
    }
}
