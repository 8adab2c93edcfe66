/*
 * Picks the incoming and outgoing translation icons to match the current GUI skin. The dark and
 * light holders each define one icon pair, and the switch properties return the pair for
 * BGStyle.GuiSkin, throwing for any other skin value.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGLocalizationResources
    {
        public static BGEditorLocalizationIcon BGTranslationIn => BGStyle.GuiSkin switch
        {
            BGGuiSkin.Light => BGLocalizationResourcesLight.BGTranslationIn,
            BGGuiSkin.Dark => BGLocalizationResourcesDark.BGTranslationIn,
            _ => throw new ArgumentException("BGStyle.GuiSkin")
        };

        public static BGEditorLocalizationIcon BGTranslationOut => BGStyle.GuiSkin switch
        {
            BGGuiSkin.Light => BGLocalizationResourcesLight.BGTranslationOut,
            BGGuiSkin.Dark => BGLocalizationResourcesDark.BGTranslationOut,
            _ => throw new ArgumentException("BGStyle.GuiSkin")
        };
    }

    public static class BGLocalizationResourcesDark
    {
        /// <summary>
        /// Both icons are 19 by 19 and take 1444 bytes each; the outgoing icon starts at offset
        /// 1444, where the incoming one ends in the shared buffer.
        /// </summary>
        public static readonly BGEditorLocalizationIcon BGTranslationIn = new BGEditorLocalizationIcon(0, 1444, 19, 19);
        public static readonly BGEditorLocalizationIcon BGTranslationOut = new BGEditorLocalizationIcon(1444, 1444, 19, 19);
    }

    public static class BGLocalizationResourcesLight
    {
        /// <summary>
        /// These are the same offsets as the dark set, because the buffer they read comes from
        /// whichever asset Data loaded for the skin.
        /// </summary>
        public static readonly BGEditorLocalizationIcon BGTranslationIn = new BGEditorLocalizationIcon(0, 1444, 19, 19);
        public static readonly BGEditorLocalizationIcon BGTranslationOut = new BGEditorLocalizationIcon(1444, 1444, 19, 19);
    }
}
