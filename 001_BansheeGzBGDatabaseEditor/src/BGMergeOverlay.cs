/*
 * Tints the last drawn editor control with a faint colour chosen by a key, so table cells can be
 * colour-coded by kind. Each texture provider builds its key-to-texture map once, from its
 * constructor. Overlay draws over the previous layout rect, and only during repaint. Shared red
 * and green textures are created lazily and reused.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGMergeOverlay
    {
        public abstract class TextureProviderA<T>
        {
            /// <summary>
            /// Called from the base constructor, before subclass constructor bodies run, so
            /// subclasses register every key here; a key that was never added makes the indexer
            /// throw.
            /// </summary>
            protected abstract void Init();

            private readonly Dictionary<T, Texture2D> key2Texture = new Dictionary<T, Texture2D>();

            public TextureProviderA()
            {
                Init();
            }

            public Texture2D this[T key] => key2Texture[key];

            protected void Add(T key, Texture2D texture2D)
            {
                key2Texture.Add(key, texture2D);
            }
        
            protected static Texture2D New(byte R, byte G, byte B)
            {
                // Alpha is fixed at 35 of 255, about 14% opacity, for every tint.
                return BGEditorUtility.Texture1X1(new Color32(R, G, B, 35));
            }
        }

        
        public static void Overlay<T>(TextureProviderA<T> textureProvider, T modelOperation)
        {
            // Layout rects are only valid on repaint events, so other events return early.
            if (!BGEditorUtility.EventIsRepaint) return;
 
            var lastRect = GUILayoutUtility.GetLastRect();
            
            GUI.DrawTexture(lastRect, textureProvider[modelOperation]);
        }

        private static Texture2D redTexture;
        public static Texture2D RedTexture
        {
            get
            {
                if (redTexture != null) return redTexture;
                BGEditorUtility.Texture1X1(ref redTexture, () => new Color(1f, 0, 0, .1f));
                return redTexture;
            }
        }
        private static Texture2D greenTexture;

        public static Texture2D GreenTexture
        {
            get
            {
                if (greenTexture != null) return greenTexture;
                BGEditorUtility.Texture1X1(ref greenTexture, () => new Color(0, 1f, 0, .1f));
                return greenTexture;
            }
        }
    }
}
