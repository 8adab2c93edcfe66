// Stands in for UnityEngine asset types (Texture, Texture2D, Sprite, TextAsset, Font, Material, AudioClip, Shader, Mesh) and their enums; textures are blank.
using System;
using System.Text;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14
    }

    public enum SpritePackingMode
    {
        Tight = 0,
        Rectangle = 1
    }

    public enum SpritePackingRotation
    {
        None = 0,
        Any = 15
    }

    public class Texture : Object
    {
        private int texWidth;
        private int texHeight;

        public virtual int width
        {
            get => texWidth;
            set => texWidth = value;
        }

        public virtual int height
        {
            get => texHeight;
            set => texHeight = value;
        }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        public int anisoLevel { get; set; } = 1;
    }

    /// <summary>A texture whose pixels are kept in memory: blank (clear) until code sets them.</summary>
    public class Texture2D : Texture
    {
        private static Texture2D white;
        private static Texture2D black;

        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            base.width = Math.Max(0, width);
            base.height = Math.Max(0, height);
            format = textureFormat;
            mipmapCount = mipChain ? 1 + (int) Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2)) : 1;
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain)
        {
        }

        public TextureFormat format { get; }
        public int mipmapCount { get; }
        public bool isReadable => true;

        public static Texture2D whiteTexture => white ??= Filled(new Color(1, 1, 1, 1));
        public static Texture2D blackTexture => black ??= Filled(new Color(0, 0, 0, 1));

        private static Texture2D Filled(Color color)
        {
            var texture = new Texture2D(4, 4, TextureFormat.RGBA32, false) {hideFlags = HideFlags.HideAndDontSave};
            for (var x = 0; x < 4; x++)
            for (var y = 0; y < 4; y++)
                texture.SetPixel(x, y, color);
            return texture;
        }

        /// <summary>
        /// Out-of-range coordinates are always clamped here; Unity clamps or repeats them by
        /// wrapMode.
        /// </summary>
        private int Index(int x, int y)
        {
            if (width == 0 || height == 0) return -1;
            x = Mathf.Clamp(x, 0, width - 1);
            y = Mathf.Clamp(y, 0, height - 1);
            return y * width + x;
        }

        public Color GetPixel(int x, int y)
        {
            var i = Index(x, y);
            return pixels == null || i < 0 ? Color.clear : pixels[i];
        }

        /// <summary>
        /// The mip level is ignored: every overload here reads and writes the single full-size
        /// level.
        /// </summary>
        public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);

        /// <summary>
        /// Nearest pixel, not filtered: Unity blends the four pixels around (u, v).
        /// </summary>
        public Color GetPixelBilinear(float u, float v) => GetPixel((int) (u * width), (int) (v * height));

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= width || y >= height) return;
            pixels ??= new Color[width * height];
            pixels[y * width + x] = color;
        }

        public void SetPixel(int x, int y, Color color, int mipLevel) => SetPixel(x, y, color);

        public Color[] GetPixels()
        {
            var result = new Color[width * height];
            if (pixels != null) Array.Copy(pixels, result, result.Length);
            return result;
        }

        public Color[] GetPixels(int miplevel) => GetPixels();

        public Color32[] GetPixels32()
        {
            var colors = GetPixels();
            var result = new Color32[colors.Length];
            for (var i = 0; i < colors.Length; i++) result[i] = colors[i];
            return result;
        }

        public void SetPixels(Color[] colors)
        {
            if (colors == null) throw new ArgumentNullException(nameof(colors));
            if (colors.Length < width * height) throw new ArgumentException("Array size must be at least width*height");
            pixels = new Color[width * height];
            Array.Copy(colors, pixels, pixels.Length);
        }

        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);

        public void SetPixels32(Color32[] colors)
        {
            var converted = new Color[colors.Length];
            for (var i = 0; i < colors.Length; i++) converted[i] = colors[i];
            SetPixels(converted);
        }

        /// <summary>
        /// Apply does nothing here and the texture stays readable; Unity uploads the pixels to the
        /// GPU and, with makeNoLongerReadable, drops the CPU copy.
        /// </summary>
        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps)
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable)
        {
        }

        public bool Reinitialize(int width, int height)
        {
            base.width = width;
            base.height = height;
            pixels = null;
            return true;
        }

        public bool Resize(int width, int height) => Reinitialize(width, height);

        /// <summary>Image data is not decoded (textures are blank): the size stays, and the call reports success.</summary>
        public bool LoadImage(byte[] data) => data != null && data.Length > 0;

        public bool LoadImage(byte[] data, bool markNonReadable) => LoadImage(data);
    }

    public class Sprite : Object
    {
        private Texture2D spriteTexture;
        private Rect spriteRect;
        private Vector2 spritePivot;
        private float spritePixelsPerUnit = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) throw new ArgumentNullException(nameof(texture));
            return new Sprite
            {
                spriteTexture = texture,
                spriteRect = rect,
                spritePivot = new Vector2(rect.width * pivot.x, rect.height * pivot.y),
                spritePixelsPerUnit = pixelsPerUnit
            };
        }

        public Texture2D texture => spriteTexture;
        public Rect rect => spriteRect;
        public Rect textureRect => spriteRect;
        public Vector2 textureRectOffset => Vector2.zero;
        public Vector2 pivot => spritePivot;
        public float pixelsPerUnit => spritePixelsPerUnit;
        /// <summary>
        /// Centred on the origin here; Unity shifts the bounds centre by the pivot.
        /// </summary>
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(spriteRect.width / spritePixelsPerUnit, spriteRect.height / spritePixelsPerUnit, 0));

        /// <summary>True when the sprite came out of a sprite atlas.</summary>
        public bool packed { get; internal set; }

        public SpritePackingMode packingMode { get; internal set; } = SpritePackingMode.Rectangle;
        public SpritePackingRotation packingRotation => SpritePackingRotation.None;
    }

    public class TextAsset : Object
    {
        private readonly byte[] data;

        public TextAsset() : this(Array.Empty<byte>())
        {
        }

        public TextAsset(string text) : this(Encoding.UTF8.GetBytes(text ?? ""))
        {
        }

        /// <summary>An asset holding a file's raw bytes (the host builds one a file).</summary>
        public TextAsset(byte[] bytes)
        {
            data = bytes ?? Array.Empty<byte>();
        }

        public byte[] bytes => (byte[]) data.Clone();

        public string text
        {
            get
            {
                // a UTF-8 byte order mark is not part of the text
                if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) return Encoding.UTF8.GetString(data, 3, data.Length - 3);
                return Encoding.UTF8.GetString(data);
            }
        }

        public long dataSize => data.Length;

        public override string ToString() => text;
    }

    public class Font : Object
    {
        public Font()
        {
        }

        public Font(string name)
        {
            this.name = name;
        }

        public int fontSize { get; set; }
        public bool dynamic => true;
    }

    public class Shader : Object
    {
        /// <summary>
        /// Never null here: any name gives a new shader, while Unity returns null for a shader it
        /// can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader {name = name};
    }

    public class Material : Object
    {
        /// <summary>For the asset loader: a material read from a file.</summary>
        internal Material()
        {
        }

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        /// <summary>
        /// Only shader, color and mainTexture are copied here; Unity copies all the source's
        /// properties.
        /// </summary>
        public Material(Material source)
        {
            shader = source.shader;
            color = source.color;
            mainTexture = source.mainTexture;
        }

        public Shader shader { get; set; }
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
    }

    public class AudioClip : Object
    {
        public float length { get; internal set; }
        public int samples { get; internal set; }
        public int channels { get; internal set; } = 1;
        public int frequency { get; internal set; } = 44100;
    }

    public class Mesh : Object
    {
    }
}
