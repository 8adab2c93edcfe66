using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// One editor icon. The icon art is missing from this project, so every icon is a blank
    /// placeholder texture of its size. Icons are kept in a static registry, so ResetStyles can
    /// release all of their textures at once after a skin change.
    /// </summary>
    public class BGEditorIcon : BGBinaryResourceTexture
    {
        /// <summary>
        /// Size used for icons whose size is not given.
        /// </summary>
        public const int DefaultSize = 16;

        private static readonly List<BGEditorIcon> all = new List<BGEditorIcon>();

        public BGEditorIcon() : this(DefaultSize, DefaultSize)
        {
        }

        public BGEditorIcon(int width, int height) : base(0, 0, width, height)
        {
            lock (all) all.Add(this);
        }

        /// <summary>
        /// There is no embedded image data behind an icon.
        /// </summary>
        protected override byte[] Data => Array.Empty<byte>();

        /// <summary>
        /// Releases the textures of every icon created so far; each one is created again on its
        /// next use, for the skin that is current then.
        /// </summary>
        public static void ResetStyles()
        {
            BGEditorIcon[] icons;
            lock (all) icons = all.ToArray();
            foreach (var icon in icons) icon.ReleaseTexture();
        }

        /// <summary>
        /// Names each icon held in a public static field of the given class after its field.
        /// </summary>
        public static void NameFields(Type holder)
        {
            foreach (var field in holder.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
            {
                if (field.GetValue(null) is BGEditorIcon icon) icon.Name = field.Name;
            }
        }

        /// <summary>
        /// Decompresses a gzip-compressed byte array.
        /// </summary>
        public static byte[] Unzip(byte[] bytes)
        {
            if (bytes == null) throw new ArgumentNullException(nameof(bytes));
            using (var input = new MemoryStream(bytes))
            using (var zip = new GZipStream(input, CompressionMode.Decompress))
            using (var output = new MemoryStream())
            {
                zip.CopyTo(output);
                return output.ToArray();
            }
        }
    }
}
