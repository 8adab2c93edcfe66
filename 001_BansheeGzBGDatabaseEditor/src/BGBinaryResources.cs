/*
 * Picks each editor icon from one of two skin-specific sets. Every static property reads
 * BGStyle.GuiSkin at the moment it is accessed. It returns the member of the same name from
 * BGBinaryResourcesLight when the skin is Light, or from BGBinaryResourcesDark when it is Dark.
 * Nothing is cached here, so a change to BGStyle.GuiSkin takes effect on the next read, and two
 * reads made either side of such a change can come from different sets. Any GuiSkin value other
 * than Light or Dark makes the getter throw an ArgumentException whose message is the text
 * "BGStyle.GuiSkin".
 */
using UnityEngine;
namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Has no fields and no instance members, only static get-only BGEditorIcon properties, so
    /// callers go through the type name and creating an instance gains nothing. Adding an icon
    /// means adding a same-named member to both BGBinaryResourcesLight and BGBinaryResourcesDark
    /// and a property here with the same two-case switch. If either member is left out, the
    /// property here will not compile.
    /// </summary>
    public class BGBinaryResources
    {
        /// <summary>
        /// Resolves BGAttention for the skin active at this read. With GuiSkin equal to Light the
        /// result is BGBinaryResourcesLight.BGAttention, and with Dark it is
        /// BGBinaryResourcesDark.BGAttention.
        /// </summary>
        public static BGEditorIcon BGAttention
        {
            get
            {
                // The switch runs on every get because nothing is stored, so the returned icon
                // always matches the GuiSkin value at the time of the call, not the value when the
                // class was first used.
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGAttention;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGAttention;
                    default:
                        // Reached for any GuiSkin value other than Light or Dark, including an
                        // out-of-range cast integer. The message names the property path, not the
                        // value that was found.
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns the BGBackground member of the Light or Dark resource class according to
        /// BGStyle.GuiSkin, and throws ArgumentException for any other skin value.
        /// </summary>
        public static BGEditorIcon BGBackground
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGBackground;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGBackground;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGBatchWrite in the skin set chosen by BGStyle.GuiSkin at this moment. For
        /// example, under Dark this returns BGBinaryResourcesDark.BGBatchWrite.
        /// </summary>
        public static BGEditorIcon BGBatchWrite
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGBatchWrite;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGBatchWrite;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Counterpart of BGBatchWrite resolved through the same switch. Both therefore come from
        /// one skin set provided GuiSkin does not change between the two reads.
        /// </summary>
        public static BGEditorIcon BGBatchWritePressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGBatchWritePressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGBatchWritePressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Yields BGBinderIcon from BGBinaryResourcesLight under the Light skin and from
        /// BGBinaryResourcesDark under the Dark skin. Other skin values throw.
        /// </summary>
        public static BGEditorIcon BGBinderIcon
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGBinderIcon;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGBinderIcon;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Selects BGBinderSelectedIcon by the current GuiSkin. A caller that switches between
        /// BGBinderIcon and this property gets both from the same skin set as long as the skin
        /// stays fixed.
        /// </summary>
        public static BGEditorIcon BGBinderSelectedIcon
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGBinderSelectedIcon;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGBinderSelectedIcon;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns the skin-matched BGBorder. The value is not stored, so each read re-evaluates
        /// BGStyle.GuiSkin.
        /// </summary>
        public static BGEditorIcon BGBorder
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGBorder;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGBorder;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Delegates to BGBinaryResourcesLight.BGButton or BGBinaryResourcesDark.BGButton depending
        /// on GuiSkin, and throws ArgumentException when the skin is neither.
        /// </summary>
        public static BGEditorIcon BGButton
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButton;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButton;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGButtonAdd from the set of the active skin. With GuiSkin equal to Light the
        /// call reads BGBinaryResourcesLight.BGButtonAdd.
        /// </summary>
        public static BGEditorIcon BGButtonAdd
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonAdd;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonAdd;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns the Pressed counterpart of BGButtonAdd for the same skin, picked by an identical
        /// Light/Dark switch.
        /// </summary>
        public static BGEditorIcon BGButtonAddPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonAddPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonAddPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGButtonBackground by the current GuiSkin. An unsupported skin value raises
        /// ArgumentException instead of falling back to either set.
        /// </summary>
        public static BGEditorIcon BGButtonBackground
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonBackground;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonBackground;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns the skin-specific BGButtonBackgroundLB, a member separate from
        /// BGButtonBackground, chosen by the same GuiSkin rule.
        /// </summary>
        public static BGEditorIcon BGButtonBackgroundLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonBackgroundLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonBackgroundLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGButtonClearFilter from the Light or Dark set according to BGStyle.GuiSkin at
        /// call time.
        /// </summary>
        public static BGEditorIcon BGButtonClearFilter
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonClearFilter;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonClearFilter;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGButtonClearFilterActive for the current skin. It is a member distinct from
        /// BGButtonClearFilter, so callers choose between the two themselves.
        /// </summary>
        public static BGEditorIcon BGButtonClearFilterActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonClearFilterActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonClearFilterActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGButtonClearFilterActivePressed through the shared Light/Dark switch. Under
        /// Dark the result is BGBinaryResourcesDark.BGButtonClearFilterActivePressed.
        /// </summary>
        public static BGEditorIcon BGButtonClearFilterActivePressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonClearFilterActivePressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonClearFilterActivePressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGButtonClearFilterPressed from the skin set selected by GuiSkin, and throws for
        /// any skin outside Light and Dark.
        /// </summary>
        public static BGEditorIcon BGButtonClearFilterPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonClearFilterPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonClearFilterPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGButtonDelete in BGBinaryResourcesLight or BGBinaryResourcesDark according to
        /// the skin read on this access.
        /// </summary>
        public static BGEditorIcon BGButtonDelete
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonDelete;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonDelete;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGButtonDeleteNB for the active skin. It is a member of its own, not derived
        /// from BGButtonDelete.
        /// </summary>
        public static BGEditorIcon BGButtonDeleteNB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonDeleteNB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonDeleteNB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGButtonDeleteNBPressed by GuiSkin, the Pressed counterpart of BGButtonDeleteNB
        /// taken from the same skin set.
        /// </summary>
        public static BGEditorIcon BGButtonDeleteNBPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonDeleteNBPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonDeleteNBPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGButtonDeletePressed matched to the current skin. Pairing it with
        /// BGButtonDelete gives consistent sets only while GuiSkin stays the same between reads.
        /// </summary>
        public static BGEditorIcon BGButtonDeletePressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonDeletePressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonDeletePressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Selects BGButtonError from the Light or Dark set, throwing ArgumentException if GuiSkin
        /// holds any other value.
        /// </summary>
        public static BGEditorIcon BGButtonError
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonError;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonError;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGButtonErrorPressed for the active skin, using the same two-case switch as
        /// BGButtonError.
        /// </summary>
        public static BGEditorIcon BGButtonErrorPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonErrorPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonErrorPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGButtonNoValue by BGStyle.GuiSkin. With Light this reads
        /// BGBinaryResourcesLight.BGButtonNoValue.
        /// </summary>
        public static BGEditorIcon BGButtonNoValue
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonNoValue;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonNoValue;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGButtonNoValuePressed from the skin set chosen at this read.
        /// </summary>
        public static BGEditorIcon BGButtonNoValuePressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonNoValuePressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonNoValuePressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGButtonPressed by the current skin. It is paired with BGButton and resolved
        /// independently on each access.
        /// </summary>
        public static BGEditorIcon BGButtonPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns the skin-matched BGButtonReload, re-evaluating GuiSkin every time it is read.
        /// </summary>
        public static BGEditorIcon BGButtonReload
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonReload;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonReload;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGButtonReloadPressed from BGBinaryResourcesLight or BGBinaryResourcesDark per
        /// GuiSkin.
        /// </summary>
        public static BGEditorIcon BGButtonReloadPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonReloadPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonReloadPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGButtonRevert for the active skin, and throws ArgumentException when GuiSkin is
        /// neither Light nor Dark.
        /// </summary>
        public static BGEditorIcon BGButtonRevert
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonRevert;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonRevert;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGButtonRevertPressed through the same Light/Dark switch. Under Dark it returns
        /// BGBinaryResourcesDark.BGButtonRevertPressed.
        /// </summary>
        public static BGEditorIcon BGButtonRevertPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonRevertPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonRevertPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGButtonSettings from the set that matches BGStyle.GuiSkin at call time.
        /// </summary>
        public static BGEditorIcon BGButtonSettings
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonSettings;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonSettings;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGButtonSettingsPressed by skin, the pressed form that goes with
        /// BGButtonSettings.
        /// </summary>
        public static BGEditorIcon BGButtonSettingsPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonSettingsPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonSettingsPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGButtonSettingsRed for the current skin. It is a separate member from
        /// BGButtonSettings, not a tint applied here.
        /// </summary>
        public static BGEditorIcon BGButtonSettingsRed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonSettingsRed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonSettingsRed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGButtonSettingsRedPressed in the active skin set. Other GuiSkin values throw.
        /// </summary>
        public static BGEditorIcon BGButtonSettingsRedPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGButtonSettingsRedPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGButtonSettingsRedPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCell from the Light or Dark resource class as chosen by GuiSkin on this
        /// access.
        /// </summary>
        public static BGEditorIcon BGCell
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCell;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCell;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCell2 by the active skin. It is a member distinct from BGCell in both
        /// resource classes.
        /// </summary>
        public static BGEditorIcon BGCell2
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCell2;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCell2;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCell2LB for the current skin using the same two-way selection.
        /// </summary>
        public static BGEditorIcon BGCell2LB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCell2LB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCell2LB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGCellActive by BGStyle.GuiSkin. With Light the result is
        /// BGBinaryResourcesLight.BGCellActive.
        /// </summary>
        public static BGEditorIcon BGCellActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellButton from the skin set in effect. Nothing is remembered between calls.
        /// </summary>
        public static BGEditorIcon BGCellButton
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButton;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButton;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCellButtonInvalid for the current skin, and throws ArgumentException for an
        /// unsupported skin value.
        /// </summary>
        public static BGEditorIcon BGCellButtonInvalid
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonInvalid;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonInvalid;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellButtonInvalidLB matched to GuiSkin, read fresh on every access.
        /// </summary>
        public static BGEditorIcon BGCellButtonInvalidLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonInvalidLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonInvalidLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGCellButtonInvalidPressed in BGBinaryResourcesLight or BGBinaryResourcesDark
        /// per the skin.
        /// </summary>
        public static BGEditorIcon BGCellButtonInvalidPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonInvalidPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonInvalidPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellButtonInvalidPressedLB for the active skin, the LB member of the invalid
        /// pressed group.
        /// </summary>
        public static BGEditorIcon BGCellButtonInvalidPressedLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonInvalidPressedLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonInvalidPressedLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCellButtonLB by GuiSkin. Under Dark it reads
        /// BGBinaryResourcesDark.BGCellButtonLB.
        /// </summary>
        public static BGEditorIcon BGCellButtonLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellButtonNoValue from the skin set chosen when the getter runs.
        /// </summary>
        public static BGEditorIcon BGCellButtonNoValue
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonNoValue;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonNoValue;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGCellButtonNoValueLB through the shared Light/Dark switch, and throws for any
        /// other skin.
        /// </summary>
        public static BGEditorIcon BGCellButtonNoValueLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonNoValueLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonNoValueLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellButtonNoValuePressed for the current skin.
        /// </summary>
        public static BGEditorIcon BGCellButtonNoValuePressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonNoValuePressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonNoValuePressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCellButtonNoValuePressedLB from the active skin set. Its name combines the
        /// Pressed and LB suffixes, and it is still a single member lookup.
        /// </summary>
        public static BGEditorIcon BGCellButtonNoValuePressedLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonNoValuePressedLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonNoValuePressedLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellButtonPressed matched to BGStyle.GuiSkin at this read.
        /// </summary>
        public static BGEditorIcon BGCellButtonPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGCellButtonPressedLB by skin, the LB member paired with BGCellButtonPressed.
        /// </summary>
        public static BGEditorIcon BGCellButtonPressedLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonPressedLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonPressedLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellButtonWithArrow from the Light or Dark set per GuiSkin.
        /// </summary>
        public static BGEditorIcon BGCellButtonWithArrow
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonWithArrow;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonWithArrow;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCellButtonWithArrowInvalid for the active skin. An unknown skin value raises
        /// ArgumentException.
        /// </summary>
        public static BGEditorIcon BGCellButtonWithArrowInvalid
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonWithArrowInvalid;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonWithArrowInvalid;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellButtonWithArrowInvalidLB for the current skin, selected the same way as
        /// its siblings.
        /// </summary>
        public static BGEditorIcon BGCellButtonWithArrowInvalidLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonWithArrowInvalidLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonWithArrowInvalidLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGCellButtonWithArrowInvalidPressed by GuiSkin. With Light this is
        /// BGBinaryResourcesLight.BGCellButtonWithArrowInvalidPressed.
        /// </summary>
        public static BGEditorIcon BGCellButtonWithArrowInvalidPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonWithArrowInvalidPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonWithArrowInvalidPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellButtonWithArrowInvalidPressedLB from the skin set active on this call.
        /// </summary>
        public static BGEditorIcon BGCellButtonWithArrowInvalidPressedLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonWithArrowInvalidPressedLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonWithArrowInvalidPressedLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCellButtonWithArrowLB by the current skin, re-read on each access.
        /// </summary>
        public static BGEditorIcon BGCellButtonWithArrowLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonWithArrowLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonWithArrowLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellButtonWithArrowPressed matched to GuiSkin.
        /// </summary>
        public static BGEditorIcon BGCellButtonWithArrowPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonWithArrowPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonWithArrowPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGCellButtonWithArrowPressedLB in BGBinaryResourcesLight or
        /// BGBinaryResourcesDark per skin, and throws otherwise.
        /// </summary>
        public static BGEditorIcon BGCellButtonWithArrowPressedLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellButtonWithArrowPressedLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellButtonWithArrowPressedLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellEntityId for the active skin.
        /// </summary>
        public static BGEditorIcon BGCellEntityId
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellEntityId;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellEntityId;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCellEntityIdPressed through the same switch as BGCellEntityId, so both match
        /// while GuiSkin is unchanged.
        /// </summary>
        public static BGEditorIcon BGCellEntityIdPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellEntityIdPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellEntityIdPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellIncluded from the skin set chosen by BGStyle.GuiSkin at this moment.
        /// </summary>
        public static BGEditorIcon BGCellIncluded
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellIncluded;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellIncluded;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGCellLB by GuiSkin. It is a separate member from BGCell.
        /// </summary>
        public static BGEditorIcon BGCellLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellNoValue for the current skin, and throws ArgumentException for any skin
        /// besides Light and Dark.
        /// </summary>
        public static BGEditorIcon BGCellNoValue
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellNoValue;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellNoValue;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCellNoValueLB from the active skin set.
        /// </summary>
        public static BGEditorIcon BGCellNoValueLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellNoValueLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellNoValueLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellPopup matched to GuiSkin. Under Dark it reads
        /// BGBinaryResourcesDark.BGCellPopup.
        /// </summary>
        public static BGEditorIcon BGCellPopup
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellPopup;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellPopup;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGCellPopupActive by skin on every read.
        /// </summary>
        public static BGEditorIcon BGCellPopupActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellPopupActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellPopupActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellPopupActiveLB for the current skin.
        /// </summary>
        public static BGEditorIcon BGCellPopupActiveLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellPopupActiveLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellPopupActiveLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCellPopupLB from BGBinaryResourcesLight or BGBinaryResourcesDark per GuiSkin.
        /// </summary>
        public static BGEditorIcon BGCellPopupLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellPopupLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellPopupLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellSelected for the active skin. No state is kept, so a skin switch is
        /// reflected on the next call.
        /// </summary>
        public static BGEditorIcon BGCellSelected
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellSelected;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellSelected;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGCellToggle by the current GuiSkin.
        /// </summary>
        public static BGEditorIcon BGCellToggle
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellToggle;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellToggle;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellToggleLB from the skin set in effect, and throws for an unsupported skin.
        /// </summary>
        public static BGEditorIcon BGCellToggleLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellToggleLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellToggleLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCellToggleOn by skin. It is a member separate from BGCellToggle, and callers
        /// choose which one to read.
        /// </summary>
        public static BGEditorIcon BGCellToggleOn
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellToggleOn;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellToggleOn;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCellToggleOnLB for the current skin.
        /// </summary>
        public static BGEditorIcon BGCellToggleOnLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCellToggleOnLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCellToggleOnLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGCheckerbox in the Light or Dark set according to BGStyle.GuiSkin.
        /// </summary>
        public static BGEditorIcon BGCheckerbox
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCheckerbox;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCheckerbox;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCopy from the active skin set. With Light it is BGBinaryResourcesLight.BGCopy.
        /// </summary>
        public static BGEditorIcon BGCopy
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCopy;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCopy;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCopyButton by GuiSkin at the time of the call.
        /// </summary>
        public static BGEditorIcon BGCopyButton
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCopyButton;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCopyButton;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCopyButtonPressed, the counterpart of BGCopyButton for the same skin.
        /// </summary>
        public static BGEditorIcon BGCopyButtonPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCopyButtonPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCopyButtonPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGCopyDisabled by skin. Other GuiSkin values throw ArgumentException.
        /// </summary>
        public static BGEditorIcon BGCopyDisabled
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCopyDisabled;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCopyDisabled;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCopyEnabled for the active skin. It is a separate member from BGCopyDisabled,
        /// and this class does not decide between them.
        /// </summary>
        public static BGEditorIcon BGCopyEnabled
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCopyEnabled;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCopyEnabled;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGCopyIndicator from the skin set selected on this access.
        /// </summary>
        public static BGEditorIcon BGCopyIndicator
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCopyIndicator;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCopyIndicator;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCopyIndicator2 for the current skin, a member distinct from BGCopyIndicator.
        /// </summary>
        public static BGEditorIcon BGCopyIndicator2
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCopyIndicator2;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCopyIndicator2;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGCopySourceCicle by GuiSkin. The member name is used exactly as spelled in
        /// both resource classes.
        /// </summary>
        public static BGEditorIcon BGCopySourceCicle
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCopySourceCicle;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCopySourceCicle;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGCutIndicator matched to the active skin.
        /// </summary>
        public static BGEditorIcon BGCutIndicator
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGCutIndicator;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGCutIndicator;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGDeltaMode from BGBinaryResourcesLight or BGBinaryResourcesDark per
        /// BGStyle.GuiSkin.
        /// </summary>
        public static BGEditorIcon BGDeltaMode
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGDeltaMode;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGDeltaMode;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGDeselect for the current skin, and throws for any value outside Light and
        /// Dark.
        /// </summary>
        public static BGEditorIcon BGDeselect
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGDeselect;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGDeselect;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGDeselectPressed through the same Light/Dark switch as BGDeselect.
        /// </summary>
        public static BGEditorIcon BGDeselectPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGDeselectPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGDeselectPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGDown from the active skin set. Under Dark it reads
        /// BGBinaryResourcesDark.BGDown.
        /// </summary>
        public static BGEditorIcon BGDown
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGDown;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGDown;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGDownPressed by GuiSkin.
        /// </summary>
        public static BGEditorIcon BGDownPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGDownPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGDownPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGDragHere for the skin in effect at this read.
        /// </summary>
        public static BGEditorIcon BGDragHere
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGDragHere;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGDragHere;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGEntityIcon in the Light or Dark resource class according to the current skin.
        /// </summary>
        public static BGEditorIcon BGEntityIcon
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGEntityIcon;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGEntityIcon;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGFilter for the active skin, re-evaluating GuiSkin on each access.
        /// </summary>
        public static BGEditorIcon BGFilter
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGFilter;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGFilter;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGFilterOn by skin. It is a member of its own, separate from BGFilter.
        /// </summary>
        public static BGEditorIcon BGFilterOn
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGFilterOn;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGFilterOn;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGFirst from the skin set chosen by BGStyle.GuiSkin.
        /// </summary>
        public static BGEditorIcon BGFirst
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGFirst;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGFirst;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGFoldIn for the current skin, and throws ArgumentException when GuiSkin is
        /// unsupported.
        /// </summary>
        public static BGEditorIcon BGFoldIn
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGFoldIn;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGFoldIn;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGFoldOut matched to GuiSkin. Read together with BGFoldIn it gives a same-skin
        /// pair unless the skin changes in between.
        /// </summary>
        public static BGEditorIcon BGFoldOut
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGFoldOut;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGFoldOut;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGGraphCollapse from the active skin set.
        /// </summary>
        public static BGEditorIcon BGGraphCollapse
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGGraphCollapse;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGGraphCollapse;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGGraphCollapsePressed for the current skin.
        /// </summary>
        public static BGEditorIcon BGGraphCollapsePressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGGraphCollapsePressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGGraphCollapsePressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGGraphExpand by GuiSkin. With Light this is
        /// BGBinaryResourcesLight.BGGraphExpand.
        /// </summary>
        public static BGEditorIcon BGGraphExpand
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGGraphExpand;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGGraphExpand;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGGraphExpandPressed from the skin set in effect.
        /// </summary>
        public static BGEditorIcon BGGraphExpandPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGGraphExpandPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGGraphExpandPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGGraphStart for the active skin.
        /// </summary>
        public static BGEditorIcon BGGraphStart
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGGraphStart;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGGraphStart;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGHeader from BGBinaryResourcesLight or BGBinaryResourcesDark per GuiSkin, and
        /// throws for any other value.
        /// </summary>
        public static BGEditorIcon BGHeader
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGHeader;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGHeader;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGHeaderAsc by the current skin.
        /// </summary>
        public static BGEditorIcon BGHeaderAsc
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGHeaderAsc;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGHeaderAsc;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGHeaderDesc for the active skin, selected the same way as BGHeaderAsc.
        /// </summary>
        public static BGEditorIcon BGHeaderDesc
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGHeaderDesc;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGHeaderDesc;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGHeaderLRB by GuiSkin.
        /// </summary>
        public static BGEditorIcon BGHeaderLRB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGHeaderLRB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGHeaderLRB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGHeaderLTB from the skin set chosen at call time.
        /// </summary>
        public static BGEditorIcon BGHeaderLTB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGHeaderLTB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGHeaderLTB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGHelp for the current skin. Under Dark it reads BGBinaryResourcesDark.BGHelp.
        /// </summary>
        public static BGEditorIcon BGHelp
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGHelp;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGHelp;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGHScrollBack matched to BGStyle.GuiSkin.
        /// </summary>
        public static BGEditorIcon BGHScrollBack
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGHScrollBack;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGHScrollBack;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGHScrollLeft by skin, and throws ArgumentException when the skin is neither
        /// Light nor Dark.
        /// </summary>
        public static BGEditorIcon BGHScrollLeft
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGHScrollLeft;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGHScrollLeft;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGHScrollRight for the active skin.
        /// </summary>
        public static BGEditorIcon BGHScrollRight
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGHScrollRight;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGHScrollRight;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGHScrollThumb from the Light or Dark set on each access.
        /// </summary>
        public static BGEditorIcon BGHScrollThumb
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGHScrollThumb;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGHScrollThumb;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGIncluded for the current skin.
        /// </summary>
        public static BGEditorIcon BGIncluded
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGIncluded;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGIncluded;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGIncludedSelected by GuiSkin. It is separate from BGIncluded and is looked up
        /// independently.
        /// </summary>
        public static BGEditorIcon BGIncludedSelected
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGIncludedSelected;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGIncludedSelected;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGLast from the skin set in effect.
        /// </summary>
        public static BGEditorIcon BGLast
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGLast;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGLast;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGLogo according to BGStyle.GuiSkin. With Light the result is
        /// BGBinaryResourcesLight.BGLogo.
        /// </summary>
        public static BGEditorIcon BGLogo
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGLogo;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGLogo;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGMenu for the active skin.
        /// </summary>
        public static BGEditorIcon BGMenu
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGMenu;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGMenu;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGMenuPressed through the same switch as BGMenu.
        /// </summary>
        public static BGEditorIcon BGMenuPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGMenuPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGMenuPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGMergeApply matched to GuiSkin, and throws for unsupported skins.
        /// </summary>
        public static BGEditorIcon BGMergeApply
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGMergeApply;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGMergeApply;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGMergeApplyPressed for the current skin.
        /// </summary>
        public static BGEditorIcon BGMergeApplyPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGMergeApplyPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGMergeApplyPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGMergeEqual from the active skin set.
        /// </summary>
        public static BGEditorIcon BGMergeEqual
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGMergeEqual;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGMergeEqual;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGMoveDown by skin, re-read on each access.
        /// </summary>
        public static BGEditorIcon BGMoveDown
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGMoveDown;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGMoveDown;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGMoveDownPressed for the current skin.
        /// </summary>
        public static BGEditorIcon BGMoveDownPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGMoveDownPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGMoveDownPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGMoveUp in BGBinaryResourcesLight or BGBinaryResourcesDark per GuiSkin.
        /// </summary>
        public static BGEditorIcon BGMoveUp
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGMoveUp;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGMoveUp;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGMoveUpPressed for the active skin. Under Dark it is
        /// BGBinaryResourcesDark.BGMoveUpPressed.
        /// </summary>
        public static BGEditorIcon BGMoveUpPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGMoveUpPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGMoveUpPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGNavBack from the skin set chosen at this read.
        /// </summary>
        public static BGEditorIcon BGNavBack
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNavBack;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNavBack;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGNavBackPressed, the counterpart of BGNavBack for the same skin.
        /// </summary>
        public static BGEditorIcon BGNavBackPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNavBackPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNavBackPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGNavForward by GuiSkin, and throws ArgumentException if the skin is unrecognised.
        /// </summary>
        public static BGEditorIcon BGNavForward
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNavForward;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNavForward;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGNavForwardPressed for the current skin.
        /// </summary>
        public static BGEditorIcon BGNavForwardPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNavForwardPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNavForwardPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGNavigateBack by skin. It is a member separate from BGNavBack.
        /// </summary>
        public static BGEditorIcon BGNavigateBack
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNavigateBack;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNavigateBack;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGNavMore from the active skin set.
        /// </summary>
        public static BGEditorIcon BGNavMore
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNavMore;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNavMore;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGNavMorePressed for the skin in effect.
        /// </summary>
        public static BGEditorIcon BGNavMorePressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNavMorePressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNavMorePressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGNext matched to BGStyle.GuiSkin.
        /// </summary>
        public static BGEditorIcon BGNext
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNext;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNext;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGNotValid for the current skin.
        /// </summary>
        public static BGEditorIcon BGNotValid
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNotValid;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNotValid;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGNotValidOnly by GuiSkin, and throws for values other than Light and Dark.
        /// </summary>
        public static BGEditorIcon BGNotValidOnly
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNotValidOnly;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNotValidOnly;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGNotValidOnlyOn from the active skin set. It is distinct from BGNotValidOnly.
        /// </summary>
        public static BGEditorIcon BGNotValidOnlyOn
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGNotValidOnlyOn;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGNotValidOnlyOn;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGPasteIndicator for the current skin. With Light it reads
        /// BGBinaryResourcesLight.BGPasteIndicator.
        /// </summary>
        public static BGEditorIcon BGPasteIndicator
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGPasteIndicator;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGPasteIndicator;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGPasteIndicator2 by skin, a separate member from BGPasteIndicator.
        /// </summary>
        public static BGEditorIcon BGPasteIndicator2
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGPasteIndicator2;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGPasteIndicator2;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGPin from the skin set chosen on this access.
        /// </summary>
        public static BGEditorIcon BGPin
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGPin;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGPin;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGPinned for the active skin.
        /// </summary>
        public static BGEditorIcon BGPinned
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGPinned;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGPinned;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGPinPressed matched to GuiSkin.
        /// </summary>
        public static BGEditorIcon BGPinPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGPinPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGPinPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGPrevious by the current skin, and throws ArgumentException for unsupported
        /// values.
        /// </summary>
        public static BGEditorIcon BGPrevious
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGPrevious;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGPrevious;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGProtectionAddOff for the active skin.
        /// </summary>
        public static BGEditorIcon BGProtectionAddOff
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGProtectionAddOff;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGProtectionAddOff;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGProtectionAddOn by GuiSkin. It is separate from BGProtectionAddOff, and the
        /// caller decides which to read.
        /// </summary>
        public static BGEditorIcon BGProtectionAddOn
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGProtectionAddOn;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGProtectionAddOn;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGProtectionClearOff from the skin set in effect.
        /// </summary>
        public static BGEditorIcon BGProtectionClearOff
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGProtectionClearOff;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGProtectionClearOff;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGProtectionClearOn for the current skin.
        /// </summary>
        public static BGEditorIcon BGProtectionClearOn
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGProtectionClearOn;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGProtectionClearOn;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGProtectionOff by GuiSkin. Under Dark it reads
        /// BGBinaryResourcesDark.BGProtectionOff.
        /// </summary>
        public static BGEditorIcon BGProtectionOff
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGProtectionOff;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGProtectionOff;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGProtectionOn for the active skin.
        /// </summary>
        public static BGEditorIcon BGProtectionOn
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGProtectionOn;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGProtectionOn;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGProtectionRemoveOff matched to BGStyle.GuiSkin.
        /// </summary>
        public static BGEditorIcon BGProtectionRemoveOff
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGProtectionRemoveOff;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGProtectionRemoveOff;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGProtectionRemoveOn by skin, and throws when GuiSkin is neither Light nor
        /// Dark.
        /// </summary>
        public static BGEditorIcon BGProtectionRemoveOn
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGProtectionRemoveOn;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGProtectionRemoveOn;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGRemoveIcon from the active skin set.
        /// </summary>
        public static BGEditorIcon BGRemoveIcon
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGRemoveIcon;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGRemoveIcon;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGRemoveNullable for the current skin.
        /// </summary>
        public static BGEditorIcon BGRemoveNullable
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGRemoveNullable;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGRemoveNullable;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGRemoveNullableLB by GuiSkin, a member distinct from BGRemoveNullable.
        /// </summary>
        public static BGEditorIcon BGRemoveNullableLB
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGRemoveNullableLB;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGRemoveNullableLB;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGSelected for the skin in effect at this read.
        /// </summary>
        public static BGEditorIcon BGSelected
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGSelected;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGSelected;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGSplitPane from BGBinaryResourcesLight or BGBinaryResourcesDark per skin.
        /// </summary>
        public static BGEditorIcon BGSplitPane
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGSplitPane;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGSplitPane;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGSplitPaneL for the active skin.
        /// </summary>
        public static BGEditorIcon BGSplitPaneL
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGSplitPaneL;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGSplitPaneL;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGSplitPaneR matched to GuiSkin, and throws ArgumentException otherwise.
        /// </summary>
        public static BGEditorIcon BGSplitPaneR
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGSplitPaneR;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGSplitPaneR;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGTab for the current skin. With Light it is BGBinaryResourcesLight.BGTab.
        /// </summary>
        public static BGEditorIcon BGTab
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTab;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTab;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGTabCompact by skin.
        /// </summary>
        public static BGEditorIcon BGTabCompact
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTabCompact;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTabCompact;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGTabCompactActive from the active skin set.
        /// </summary>
        public static BGEditorIcon BGTabCompactActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTabCompactActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTabCompactActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGTabCompactBack for the current skin.
        /// </summary>
        public static BGEditorIcon BGTabCompactBack
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTabCompactBack;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTabCompactBack;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGTabCompactUnderline by GuiSkin.
        /// </summary>
        public static BGEditorIcon BGTabCompactUnderline
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTabCompactUnderline;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTabCompactUnderline;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGTabFocus for the skin in effect.
        /// </summary>
        public static BGEditorIcon BGTabFocus
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTabFocus;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTabFocus;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGTableBack according to BGStyle.GuiSkin, and throws for unsupported values.
        /// </summary>
        public static BGEditorIcon BGTableBack
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTableBack;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTableBack;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGTableName from the active skin set.
        /// </summary>
        public static BGEditorIcon BGTableName
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTableName;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTableName;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGTabPressed by skin, the counterpart of BGTab.
        /// </summary>
        public static BGEditorIcon BGTabPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTabPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTabPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGTools for the current skin. Under Dark it reads BGBinaryResourcesDark.BGTools.
        /// </summary>
        public static BGEditorIcon BGTools
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTools;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTools;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGToolsPressed through the same switch as BGTools.
        /// </summary>
        public static BGEditorIcon BGToolsPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGToolsPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGToolsPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGTransparentBox matched to GuiSkin.
        /// </summary>
        public static BGEditorIcon BGTransparentBox
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTransparentBox;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTransparentBox;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGTreeNodeCollapsed for the active skin.
        /// </summary>
        public static BGEditorIcon BGTreeNodeCollapsed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTreeNodeCollapsed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTreeNodeCollapsed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGTreeNodeExpanded by GuiSkin. Paired with BGTreeNodeCollapsed it comes from one
        /// skin set only while the skin does not change between reads.
        /// </summary>
        public static BGEditorIcon BGTreeNodeExpanded
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTreeNodeExpanded;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTreeNodeExpanded;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGTreeNodeLeaf for the current skin, and throws ArgumentException for other
        /// values.
        /// </summary>
        public static BGEditorIcon BGTreeNodeLeaf
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGTreeNodeLeaf;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGTreeNodeLeaf;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGUnderscore from the skin set in effect.
        /// </summary>
        public static BGEditorIcon BGUnderscore
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGUnderscore;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGUnderscore;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGUp by skin.
        /// </summary>
        public static BGEditorIcon BGUp
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGUp;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGUp;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGUpdateAvailable for the active skin.
        /// </summary>
        public static BGEditorIcon BGUpdateAvailable
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGUpdateAvailable;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGUpdateAvailable;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks BGUpPressed by GuiSkin, the counterpart of BGUp.
        /// </summary>
        public static BGEditorIcon BGUpPressed
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGUpPressed;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGUpPressed;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGValOff for the current skin. With Light it is BGBinaryResourcesLight.BGValOff.
        /// </summary>
        public static BGEditorIcon BGValOff
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGValOff;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGValOff;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGValOn from the active skin set.
        /// </summary>
        public static BGEditorIcon BGValOn
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGValOn;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGValOn;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGVScrollBack matched to BGStyle.GuiSkin.
        /// </summary>
        public static BGEditorIcon BGVScrollBack
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGVScrollBack;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGVScrollBack;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up BGVScrollBottom for the skin in effect, and throws for unsupported values.
        /// </summary>
        public static BGEditorIcon BGVScrollBottom
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGVScrollBottom;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGVScrollBottom;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGVScrollThumb by GuiSkin.
        /// </summary>
        public static BGEditorIcon BGVScrollThumb
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGVScrollThumb;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGVScrollThumb;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves BGVScrollTop for the current skin.
        /// </summary>
        public static BGEditorIcon BGVScrollTop
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGVScrollTop;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGVScrollTop;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Still selects by GuiSkin like every other property, so under the Light skin this returns
        /// BGBinaryResourcesLight.BGWindowIconDark. The Dark in the name does not pick the set.
        /// </summary>
        public static BGEditorIcon BGWindowIconDark
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGWindowIconDark;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGWindowIconDark;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Likewise selected by GuiSkin, not by its name. Under the Dark skin this returns
        /// BGBinaryResourcesDark.BGWindowIconLight.
        /// </summary>
        public static BGEditorIcon BGWindowIconLight
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGWindowIconLight;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGWindowIconLight;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns BGWindowTitle from the active skin set.
        /// </summary>
        public static BGEditorIcon BGWindowTitle
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.BGWindowTitle;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.BGWindowTitle;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorHelpBoxNormal by skin. It follows the same Light/Dark switch as the
        /// BG-prefixed properties.
        /// </summary>
        public static BGEditorIcon EditorHelpBoxNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorHelpBoxNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorHelpBoxNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorHelpBoxOnNormal for the current skin, and throws ArgumentException for
        /// other GuiSkin values.
        /// </summary>
        public static BGEditorIcon EditorHelpBoxOnNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorHelpBoxOnNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorHelpBoxOnNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up EditorLabelActive by GuiSkin.
        /// </summary>
        public static BGEditorIcon EditorLabelActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorLabelActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorLabelActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorLabelFocused for the active skin.
        /// </summary>
        public static BGEditorIcon EditorLabelFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorLabelFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorLabelFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorMiniButtonActive from BGBinaryResourcesLight or BGBinaryResourcesDark per
        /// skin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonFocused for the skin in effect.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks EditorMiniButtonLeftActive by GuiSkin. Under Dark it reads
        /// BGBinaryResourcesDark.EditorMiniButtonLeftActive.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonLeftActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonLeftActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonLeftActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonLeftFocused for the current skin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonLeftFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonLeftFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonLeftFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorMiniButtonLeftNormal from the active skin set.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonLeftNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonLeftNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonLeftNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonLeftOnActive by skin, and throws when GuiSkin is unsupported.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonLeftOnActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonLeftOnActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonLeftOnActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up EditorMiniButtonLeftOnFocused for the current skin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonLeftOnFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonLeftOnFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonLeftOnFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonLeftOnNormal matched to GuiSkin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonLeftOnNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonLeftOnNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonLeftOnNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorMiniButtonMidActive for the active skin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonMidActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonMidActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonMidActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonMidFocused by GuiSkin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonMidFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonMidFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonMidFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks EditorMiniButtonMidNormal from the skin set in effect.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonMidNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonMidNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonMidNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonMidOnActive for the current skin. With Light it reads
        /// BGBinaryResourcesLight.EditorMiniButtonMidOnActive.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonMidOnActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonMidOnActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonMidOnActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorMiniButtonMidOnFocused by skin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonMidOnFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonMidOnFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonMidOnFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonMidOnNormal for the active skin, and throws ArgumentException
        /// otherwise.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonMidOnNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonMidOnNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonMidOnNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up EditorMiniButtonNormal by GuiSkin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonOnActive for the current skin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonOnActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonOnActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonOnActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorMiniButtonOnFocused from the active skin set.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonOnFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonOnFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonOnFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonOnNormal matched to BGStyle.GuiSkin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonOnNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonOnNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonOnNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks EditorMiniButtonRightActive for the skin in effect.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonRightActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonRightActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonRightActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonRightFocused by GuiSkin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonRightFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonRightFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonRightFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorMiniButtonRightNormal for the current skin, and throws for unsupported
        /// skins.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonRightNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonRightNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonRightNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonRightOnActive from the active skin set.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonRightOnActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonRightOnActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonRightOnActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up EditorMiniButtonRightOnFocused by skin.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonRightOnFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonRightOnFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonRightOnFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniButtonRightOnNormal for the current skin. Under Dark it is
        /// BGBinaryResourcesDark.EditorMiniButtonRightOnNormal.
        /// </summary>
        public static BGEditorIcon EditorMiniButtonRightOnNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniButtonRightOnNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniButtonRightOnNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorMiniPopupActive by GuiSkin.
        /// </summary>
        public static BGEditorIcon EditorMiniPopupActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniPopupActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniPopupActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorMiniPopupFocused for the active skin.
        /// </summary>
        public static BGEditorIcon EditorMiniPopupFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniPopupFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniPopupFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks EditorMiniPopupNormal from the skin set in effect, and throws ArgumentException
        /// for other values.
        /// </summary>
        public static BGEditorIcon EditorMiniPopupNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorMiniPopupNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorMiniPopupNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorTextAreaFocused by GuiSkin.
        /// </summary>
        public static BGEditorIcon EditorTextAreaFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorTextAreaFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorTextAreaFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorTextAreaNormal for the current skin.
        /// </summary>
        public static BGEditorIcon EditorTextAreaNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorTextAreaNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorTextAreaNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorTextFieldFocused from the active skin set.
        /// </summary>
        public static BGEditorIcon EditorTextFieldFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorTextFieldFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorTextFieldFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up EditorTextFieldNormal by skin. With Light it reads
        /// BGBinaryResourcesLight.EditorTextFieldNormal.
        /// </summary>
        public static BGEditorIcon EditorTextFieldNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorTextFieldNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorTextFieldNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorToggleActive for the current skin.
        /// </summary>
        public static BGEditorIcon EditorToggleActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorToggleActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorToggleActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorToggleFocused by GuiSkin.
        /// </summary>
        public static BGEditorIcon EditorToggleFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorToggleFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorToggleFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorToggleNormal for the active skin, and throws when GuiSkin is neither Light
        /// nor Dark.
        /// </summary>
        public static BGEditorIcon EditorToggleNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorToggleNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorToggleNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks EditorToggleOnActive from the skin set in effect.
        /// </summary>
        public static BGEditorIcon EditorToggleOnActive
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorToggleOnActive;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorToggleOnActive;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorToggleOnFocused by skin.
        /// </summary>
        public static BGEditorIcon EditorToggleOnFocused
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorToggleOnFocused;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorToggleOnFocused;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves EditorToggleOnNormal for the current skin.
        /// </summary>
        public static BGEditorIcon EditorToggleOnNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorToggleOnNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorToggleOnNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns EditorWindowNormal matched to BGStyle.GuiSkin.
        /// </summary>
        public static BGEditorIcon EditorWindowNormal
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.EditorWindowNormal;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.EditorWindowNormal;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Looks up Example2D for the active skin. It sits outside the BG and Editor prefixes but
        /// uses the same selection.
        /// </summary>
        public static BGEditorIcon Example2D
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.Example2D;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.Example2D;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns Example3D by GuiSkin. Under Dark it reads BGBinaryResourcesDark.Example3D.
        /// </summary>
        public static BGEditorIcon Example3D
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.Example3D;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.Example3D;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Resolves ExampleAll for the current skin, and throws ArgumentException for unsupported
        /// values.
        /// </summary>
        public static BGEditorIcon ExampleAll
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.ExampleAll;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.ExampleAll;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns ExampleLocalization from the active skin set.
        /// </summary>
        public static BGEditorIcon ExampleLocalization
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.ExampleLocalization;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.ExampleLocalization;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Picks LandingBackground by GuiSkin, re-evaluated on every read.
        /// </summary>
        public static BGEditorIcon LandingBackground
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.LandingBackground;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.LandingBackground;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
        /// <summary>
        /// Returns LandingTitle for the skin in effect. Like every property here, it throws
        /// ArgumentException when GuiSkin is neither Light nor Dark.
        /// </summary>
        public static BGEditorIcon LandingTitle
        {
            get
            {
                switch (BGStyle.GuiSkin)
                {
                    case BGGuiSkin.Light:
                        return BGBinaryResourcesLight.LandingTitle;
                    case BGGuiSkin.Dark:
                        return BGBinaryResourcesDark.LandingTitle;
                    default:
                        throw new System.ArgumentException("BGStyle.GuiSkin");
                }
            }
        }
    }
}
