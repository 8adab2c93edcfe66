using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// An image resource of a known size. The texture is created on first use and kept until
    /// ReleaseTexture is called (for example after a skin change). The image art is not part of
    /// this project, so the texture is a blank, transparent placeholder of the given size; the
    /// byte slice described by the base class is never read here.
    /// </summary>
    public abstract class BGBinaryResourceTexture : BGBinaryResourceA
    {
        private readonly int width;
        private readonly int height;
        private Texture2D texture;

        protected BGBinaryResourceTexture(int offset, int length, int width, int height) : base(offset, length)
        {
            this.width = width;
            this.height = height;
        }

        public int Width => width;

        public int Height => height;

        /// <summary>
        /// The name the texture gets (the icon's name), so an icon-only control can be told apart.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// The texture for this resource. A texture destroyed outside this class (Unity null) is
        /// created again.
        /// </summary>
        public Texture2D Texture
        {
            get
            {
                if (texture != null) return texture;
                texture = CreateBlank(width, height);
                if (Name != null) texture.name = Name;
                return texture;
            }
        }

        /// <summary>
        /// Destroys the texture, so the next read of Texture creates it again.
        /// </summary>
        public void ReleaseTexture()
        {
            if (texture == null) return;
            Object.DestroyImmediate(texture);
            texture = null;
        }

        /// <summary>
        /// A transparent texture of the given size (at least 1x1), marked not to be saved.
        /// </summary>
        protected static Texture2D CreateBlank(int width, int height)
        {
            var result = new Texture2D(Mathf.Max(1, width), Mathf.Max(1, height), TextureFormat.RGBA32, false)
            {
                hideFlags = HideFlags.HideAndDontSave,
                filterMode = FilterMode.Point
            };
            var pixels = new Color32[result.width * result.height];
            result.SetPixels32(pixels);
            result.Apply();
            return result;
        }
    }
}
