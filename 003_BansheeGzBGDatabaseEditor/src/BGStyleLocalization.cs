/*
 * Builds cached GUI styles that draw the incoming and outgoing translation icons as backgrounds
 * with a 4-pixel border on each side. The top-level class routes each request by BGStyle.GuiSkin
 * to a dark or a light holder. Each holder keeps its own static style fields and uses Get to
 * rebuild a style when it is missing or its background texture has become null.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor 
{
    public static class BGStyleLocalization
    {
        static GUIStyle translationIn, translationOut;
        
        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, the getter runs when the style is null, or
        /// when its background is null and noTexture is false. The result is written back through
        /// ref, so later calls reuse it.
        /// </summary>
        public static GUIStyle Get(ref GUIStyle style, Func<GUIStyle> getter, bool noTexture = false)
        {
            if (style == null || !noTexture && style.normal.background == null)
                style = getter();
            return style;
        }

        /// <summary>
        /// Any skin other than Light or Dark throws, and TranslationOut does the same.
        /// </summary>
        public static GUIStyle TranslationIn => BGStyle.GuiSkin switch
        {
            BGGuiSkin.Light => BGStyleLocalizationLight.TranslationIn,
            BGGuiSkin.Dark => BGStyleLocalizationDark.TranslationIn,
            _ => throw new ArgumentException("BGStyle.GuiSkin")
        };

        public static GUIStyle TranslationOut => BGStyle.GuiSkin switch
        {
            BGGuiSkin.Light => BGStyleLocalizationLight.TranslationOut,
            BGGuiSkin.Dark => BGStyleLocalizationDark.TranslationOut,
            _ => throw new ArgumentException("BGStyle.GuiSkin")
        };

    }

    public static class BGStyleLocalizationDark
    {
        #region Vars
        static GUIStyle translationIn, translationOut;
        #endregion

        public static GUIStyle Get(ref GUIStyle style, Func<GUIStyle> getter, bool noTexture =false)
        {
            if (style == null || !noTexture && style.normal.background == null)
                style = getter();
            return style;
        }


        #region Props
        /// <summary>
        /// The texture is fetched from BGLocalizationResources, which chooses the icon by skin
        /// again at the moment the style is built.
        /// </summary>
        public static GUIStyle TranslationIn => Get(ref translationIn, () => new(){ 
            border = new RectOffset(4, 4, 4, 4),
            normal =
            {
                background = BGLocalizationResources.BGTranslationIn.Texture
            }
        });

        public static GUIStyle TranslationOut => Get(ref translationOut, () => new(){ 
            border = new RectOffset(4, 4, 4, 4),
            normal =
            {
                background = BGLocalizationResources.BGTranslationOut.Texture
            }
        });
        #endregion
    }
    /// <summary>
    /// Its static fields are separate from the dark holder's, so the styles for each skin are
    /// cached on their own.
    /// </summary>
    public class BGStyleLocalizationLight
    {
        #region Vars
        static GUIStyle translationIn, translationOut;
        #endregion

        public static GUIStyle Get(ref GUIStyle style, Func<GUIStyle> getter, bool noTexture = false)
        {
            if (style == null || !noTexture && style.normal.background == null)
                style = getter();
            return style;
        }

        #region Props
        public static GUIStyle TranslationIn => Get(ref translationIn, () => new(){ 
            border = new RectOffset(4, 4, 4, 4),
            normal =
            {
                background = BGLocalizationResources.BGTranslationIn.Texture
            }
        });

        public static GUIStyle TranslationOut => Get(ref translationOut, () => new(){ 
            border = new RectOffset(4, 4, 4, 4),
            normal =
            {
                background = BGLocalizationResources.BGTranslationOut.Texture
            }
        });
        #endregion
    }
}
