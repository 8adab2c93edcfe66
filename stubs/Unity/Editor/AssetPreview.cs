// Stands in for UnityEditor.AssetPreview: previews and thumbnails of assets, blank textures here (nothing is rendered).
using System.Collections.Generic;
using UnityEngine;

namespace UnityEditor
{
    public static class AssetPreview
    {
        private static readonly Dictionary<Object, Texture2D> previews = new Dictionary<Object, Texture2D>(ReferenceEqualityComparer.Instance);
        private static Texture2D thumbnail;

        /// <summary>A blank 128x128 preview, the same texture each time for the same asset; null for no asset.</summary>
        public static Texture2D GetAssetPreview(Object asset)
        {
            if (asset == null) return null;
            lock (previews)
            {
                if (!previews.TryGetValue(asset, out var preview))
                {
                    preview = new Texture2D(128, 128) {name = "Preview of " + asset.name, hideFlags = HideFlags.HideAndDontSave};
                    previews[asset] = preview;
                }
                return preview;
            }
        }

        /// <summary>A blank 16x16 icon, shared by every asset type.</summary>
        public static Texture2D GetMiniThumbnail(Object obj)
        {
            if (obj == null) return null;
            return thumbnail ??= new Texture2D(16, 16) {name = "Mini thumbnail", hideFlags = HideFlags.HideAndDontSave};
        }
    }
}
