/*
 * Supplies the light-themed GUIStyle set for the database editor's drawing code. Each public
 * static property builds one style from inline spacing, colours and textures taken from
 * BGBinaryResources, and keeps it in a matching private static field. All properties go through
 * Get, which reuses the stored style unless the field is null or, for styles that draw a texture,
 * the normal background now reads as null; in those cases the factory runs again and the field is
 * overwritten. Callers just read a property while drawing, with no setup call first. Every caller
 * gets the same shared instance, so a change one caller makes to a returned style is seen by all
 * others until that style is rebuilt.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	/// <summary>
	/// All members are static, so this type works as one process-wide cache of styles rather than
	/// something callers create instances of.
	/// </summary>
	public class BGStyleLight
	{
	    #region styles
	    /// <summary>
	    /// Cache fields for the properties below. Each one starts null and is filled by Get the
	    /// first time its property is read, then replaced only when Get decides the stored style is
	    /// stale.
	    /// </summary>
	    static GUIStyle cellHeader;
        static GUIStyle cellHeaderLTB;
        static GUIStyle cellHeaderLRB;
        static GUIStyle cellHeaderDesc;
        static GUIStyle cellHeaderAsc;
		static GUIStyle cell;
		static GUIStyle cellLB;
		static GUIStyle cell2;
		static GUIStyle cell2LB;
		static GUIStyle cellSelected;
		static GUIStyle cellPopup;
		static GUIStyle cellPopupLB;
		static GUIStyle cellToggle;
		static GUIStyle cellToggleLB;
		static GUIStyle cellButton;
		static GUIStyle cellButtonLB;
		static GUIStyle cellButtonNoValue;
		static GUIStyle cellButtonNoValueLB;
		static GUIStyle cellButtonInvalid;
		static GUIStyle cellButtonInvalidLB;
		static GUIStyle tableName;
		static GUIStyle splitterPaneLeft;
		static GUIStyle splitterPaneRight;
		static GUIStyle buttonAdd;
		static GUIStyle buttonDelete;
		static GUIStyle pane;
		static GUIStyle labelMultiline;
		static GUIStyle logo;
        static GUIStyle tableBack;
        static GUIStyle settings;
        static GUIStyle cellIncluded;
		static GUIStyle button;
		static GUIStyle buttonNoValue;
		static GUIStyle tab;
		static GUIStyle attention;
		static GUIStyle copy;
		static GUIStyle menu;
		static GUIStyle removeNullable;
		static GUIStyle removeNullableLB;
		static GUIStyle notValidOnly;
		static GUIStyle notValidOnlyon;
		static GUIStyle filter;
		static GUIStyle filterOn;
		static GUIStyle settingsRed;
	    static GUIStyle down;
        static GUIStyle downLB;
        static GUIStyle up;
        static GUIStyle upLB;
        static GUIStyle tools;
        static GUIStyle windowTitle;
        static GUIStyle redText;

        /// <summary>
        /// Backs ButtonError. Like most fields here, it is only reset when the stored style's
        /// normal background becomes null.
        /// </summary>
        static GUIStyle buttonError;

        /// <summary>
        /// These fields back the Editor_ properties, which rebuild look-alikes of built-in editor
        /// controls from inline values and BGBinaryResources textures. editor_toggle and
        /// editor_Toggle are separate fields filled by separate properties with identical settings.
        /// </summary>
        static GUIStyle editor_label;
        static GUIStyle editor_textField;
        static GUIStyle editor_toggle;
        static GUIStyle editor_textArea;
        static GUIStyle editor_HelpBox;
        static GUIStyle editor_Toggle;
        static GUIStyle editor_MiniPopup;
        static GUIStyle editor_miniButtonLeft;
        static GUIStyle editor_miniButton;
        static GUIStyle editor_miniButtonMid;
        static GUIStyle editor_miniButtonRight;

        /// <summary>
        /// More cache fields, each used only by the property of the same name.
        /// </summary>
        static GUIStyle buttonDeleteNB;
        static GUIStyle background;
        static GUIStyle buttonMoveUp;
        static GUIStyle buttonMoveDown;
        static GUIStyle buttonDeselect;
        static GUIStyle buttonCopy;
        static GUIStyle buttonReload;
        static GUIStyle buttonClearFilter;
        static GUIStyle buttonClearFilterActive;
        static GUIStyle cellMergeEqual;
        static GUIStyle buttonMergeApply;
        static GUIStyle pin;
        static GUIStyle pinPressed;
        static GUIStyle deltaMode;
        static GUIStyle buttonRevert;


        //extra
        static GUIStyle batchWrite;
        /// <summary>
        /// Like the fields above, these stay null until their property's first read.
        /// </summary>
        static GUIStyle buttonBackground;
        static GUIStyle buttonBackgroundLB;
        static GUIStyle underscore;
        static GUIStyle border;
        static GUIStyle cellNoValue;
        static GUIStyle cellNoValueLB;
        static GUIStyle copyEnabled;
        static GUIStyle copyDisabled;
        static GUIStyle copyIndicator;
        static GUIStyle pasteIndicator;
        static GUIStyle cutIndicator;
        static GUIStyle copyIndicator2;
        static GUIStyle pasteIndicator2;
        static GUIStyle transparentBox;
        static GUIStyle buttonProtectionOn;
        static GUIStyle buttonProtectionOff;
        static GUIStyle buttonProtectionAddOn;
        static GUIStyle buttonProtectionAddOff;
        static GUIStyle buttonProtectionRemoveOn;
        static GUIStyle buttonProtectionRemoveOff;
        static GUIStyle buttonProtectionClearOn;
        static GUIStyle buttonProtectionClearOff;
        static GUIStyle cellButtonWithArrow;
        static GUIStyle cellButtonWithArrowLB;
        static GUIStyle cellButtonWithArrowInvalid;
        static GUIStyle cellButtonWithArrowInvalidLB;
        static GUIStyle buttonBack;
        static GUIStyle buttonFoldIn;
        static GUIStyle buttonFoldOut;
        static GUIStyle cellEntityId;
        static GUIStyle buttonGraphExpand;
        static GUIStyle buttonGraphCollapse;
        static GUIStyle tabCompact;
        static GUIStyle tabCompactActive;
        static GUIStyle tabCompactBack;
        static GUIStyle navBack;
        static GUIStyle navForward;
        static GUIStyle navMore;
    #endregion
    #region getters

        /// <summary>
        /// Returns the cached style, first running getter and storing its result when the cache is
        /// empty or stale. style is passed by ref, so the assignment writes straight into the
        /// caller's static field and the next read finds it there. Example: the first read of Cell
        /// finds cell null, runs the factory once and stores the result; later reads return that
        /// same instance as long as its normal background is not null.
        /// </summary>
        public static GUIStyle Get(ref GUIStyle style, System.Func<GUIStyle> getter, bool noTexture = false)
        {
            // Unity overloads == for UnityEngine.Object, so a destroyed background texture also
            // tests as null here and triggers a rebuild. noTexture skips the texture test for
            // styles that never set normal.background; without it, those styles would fail the
            // test and be rebuilt on every read.
            if (style == null || (!noTexture && style.normal.background == null))
            {
                // The whole style is replaced rather than patched, so any change a caller made to
                // the previous instance is gone after a rebuild.
                style = getter();
            }
            // Whatever getter produced is returned as is. If getter returned null, the field would
            // stay null and the next read would run getter again.
            return style;
        }

        /// <summary>
        /// Plain label look with only text colours and spacing, no textures. It sets no
        /// normal.background and does not pass noTexture, so Get finds a null background on every
        /// read and runs this factory each time. Each read therefore returns a new instance, and
        /// the named-style lookup for the font is repeated on each read. The focused, onActive and
        /// onFocused text colours use an alpha far below 1, while the other states use 1.
        /// </summary>
        public static GUIStyle Editor_label
        {
            get
            {
                // new GUIStyle("label") converts the name to the active GUI skin's style of that
                // name through Unity's implicit string conversion, then copies it; only its font
                // is kept. Blocks such as active = { ... } are C# nested object initializers: they
                // set fields on the GUIStyleState the new style already owns rather than assigning
                // a fresh state.
                return Get(ref editor_label,
                    () => new GUIStyle
                    {
                        border = new RectOffset(0, 0, 0, 0),
                        padding = new RectOffset(2, 2, 1, 2),
                        margin = new RectOffset(4, 4, 2, 2),
                        overflow = new RectOffset(0, 0, 0, 0),
                        font = new GUIStyle("label").font,
                        clipping = TextClipping.Clip,
                        richText = false,
                        active = { textColor = new Color(0f, 0f, 0f, 1f) },
                        focused = { textColor = new Color(0f, 0f, 0f, 0.01960784f) },
                        hover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        normal = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onActive = { textColor = new Color(0f, 0f, 0f, 0.01960784f) },
                        onFocused = { textColor = new Color(0f, 0f, 0f, 0.01960784f) },
                        onHover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onNormal = { textColor = new Color(0f, 0f, 0f, 1f) }
                    });
            }
        }


        /// <summary>
        /// Text field look with textures for the normal and focused states only. Border 3 on every
        /// side keeps a 3-pixel frame of each texture at native size: in a 200x18 field only the
        /// inner 194x12 of the texture is stretched. Padding (3,3,1,2) insets the text 3 pixels
        /// left and right, 1 at the top and 2 at the bottom. ImagePosition.TextOnly means an image
        /// in the GUIContent is not drawn.
        /// </summary>
        public static GUIStyle Editor_textField
        {
            get
            {
                return Get(ref editor_textField,
                    () => new GUIStyle
                    {
                        border = new RectOffset(3, 3, 3, 3),
                        padding = new RectOffset(3, 3, 1, 2),
                        margin = new RectOffset(4, 4, 2, 2),
                        overflow = new RectOffset(0, 0, 0, 0),
                        clipping = TextClipping.Clip,
                        imagePosition = ImagePosition.TextOnly,
                        richText = false,
                        active = { textColor = new Color(0f, 0f, 0f, 1f) },
                        focused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorTextFieldFocused.Texture
                        },
                        hover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        normal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorTextFieldNormal.Texture
                        },
                        onActive = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onFocused = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onHover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onNormal = { textColor = new Color(0f, 0f, 0f, 1f) }
                    });
            }
        }


        /// <summary>
        /// Toggle look. Border (15,0,13,0) keeps the left 15 and top 13 pixels of each texture
        /// unscaled, and padding left 15 starts the label after that area. Overflow (0,0,-2,2)
        /// shifts the drawn background down by 2 pixels: it starts 2 below the rect's top and ends
        /// 2 past its bottom. Normal, active and focused each have an off texture and an on
        /// texture, so checked and unchecked toggles draw differently.
        /// </summary>
        public static GUIStyle Editor_toggle
        {
            get
            {
                return Get(ref editor_toggle,
                    () => new GUIStyle
                    {
                        border = new RectOffset(15, 0, 13, 0),
                        padding = new RectOffset(15, 3, 1, 2),
                        margin = new RectOffset(4, 4, 2, 2),
                        overflow = new RectOffset(0, 0, -2, 2),
                        clipping = TextClipping.Clip,
                        richText = false,
                        active =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleActive.Texture
                        },
                        focused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleFocused.Texture
                        },
                        hover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        normal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleNormal.Texture
                        },
                        onActive =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleOnActive.Texture
                        },
                        onFocused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleOnFocused.Texture
                        },
                        onHover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onNormal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleOnNormal.Texture
                        }
                    });
            }
        }


        /// <summary>
        /// Follows the same frame, padding and texture pattern as Editor_textField but draws the
        /// TextArea textures. wordWrap is on, so text longer than the width breaks onto further
        /// lines inside the area instead of running past it.
        /// </summary>
        public static GUIStyle Editor_textArea
        {
            get
            {
                return Get(ref editor_textArea,
                    () => new GUIStyle
                    {
                        border = new RectOffset(3, 3, 3, 3),
                        padding = new RectOffset(3, 3, 1, 2),
                        margin = new RectOffset(4, 4, 2, 2),
                        overflow = new RectOffset(0, 0, 0, 0),
                        clipping = TextClipping.Clip,
                        wordWrap = true,
                        richText = false,
                        active = { textColor = new Color(0f, 0f, 0f, 1f) },
                        focused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorTextAreaFocused.Texture
                        },
                        hover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        normal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorTextAreaNormal.Texture
                        },
                        onActive = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onFocused = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onHover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onNormal = { textColor = new Color(0f, 0f, 0f, 1f) }
                    });
            }
        }


        /// <summary>
        /// Help box look. Border 4 keeps the 4-pixel edges unstretched, padding (4,4,3,3) insets
        /// the message, and wordWrap lets long messages flow onto several lines. The font is copied
        /// from the skin's HelpBox style. Normal text uses alpha 0.8193277, while the other states
        /// use 1. Only normal and onNormal have textures.
        /// </summary>
        public static GUIStyle Editor_HelpBox
        {
            get
            {
                return Get(ref editor_HelpBox,
                    () => new GUIStyle
                    {
                        border = new RectOffset(4, 4, 4, 4),
                        padding = new RectOffset(4, 4, 3, 3),
                        margin = new RectOffset(4, 4, 4, 4),
                        overflow = new RectOffset(0, 0, 0, 0),
                        font = new GUIStyle("HelpBox").font,
                        clipping = TextClipping.Clip,
                        wordWrap = true,
                        richText = false,
                        active = { textColor = new Color(0f, 0f, 0f, 1f) },
                        focused = { textColor = new Color(0f, 0f, 0f, 1f) },
                        hover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        normal =
                        {
                            textColor = new Color(0f, 0f, 0f, 0.8193277f),
                            background = BGBinaryResources.EditorHelpBoxNormal.Texture
                        },
                        onActive = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onFocused = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onHover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onNormal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorHelpBoxOnNormal.Texture
                        }
                    });
            }
        }


        /// <summary>
        /// Builds exactly the same settings and textures as Editor_toggle but stores them in
        /// editor_Toggle. The two properties therefore return different instances, and a change
        /// made to one is not seen through the other.
        /// </summary>
        public static GUIStyle Editor_Toggle
        {
            get
            {
                return Get(ref editor_Toggle,
                    () => new GUIStyle
                    {
                        border = new RectOffset(15, 0, 13, 0),
                        padding = new RectOffset(15, 3, 1, 2),
                        margin = new RectOffset(4, 4, 2, 2),
                        overflow = new RectOffset(0, 0, -2, 2),
                        clipping = TextClipping.Clip,
                        richText = false,
                        active =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleActive.Texture
                        },
                        focused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleFocused.Texture
                        },
                        hover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        normal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleNormal.Texture
                        },
                        onActive =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleOnActive.Texture
                        },
                        onFocused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleOnFocused.Texture
                        },
                        onHover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        onNormal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorToggleOnNormal.Texture
                        }
                    });
            }
        }


        /// <summary>
        /// fixedHeight 15 makes layout give the popup 15 pixels of height whatever its content.
        /// Border right 14 keeps the rightmost 14 texture pixels unscaled, and padding right 12
        /// ends the text 12 pixels before the right edge, with text aligned middle-left. The off
        /// states use black text on their three textures. The on states only switch to light text
        /// colours and have no textures of their own.
        /// </summary>
        public static GUIStyle Editor_MiniPopup
        {
            get
            {
                return Get(ref editor_MiniPopup,
                    () => new GUIStyle
                    {
                        border = new RectOffset(6, 14, 0, 0),
                        padding = new RectOffset(6, 12, 2, 2),
                        margin = new RectOffset(4, 4, 2, 2),
                        overflow = new RectOffset(0, 0, 0, 1),
                        font = new GUIStyle("MiniPopup").font,
                        clipping = TextClipping.Clip,
                        alignment = TextAnchor.MiddleLeft,
                        richText = false,
                        fixedHeight = 15f,
                        active =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniPopupActive.Texture
                        },
                        focused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniPopupFocused.Texture
                        },
                        hover = { textColor = new Color(0f, 0f, 0f, 1f) },
                        normal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniPopupNormal.Texture
                        },
                        onActive =
                        {
                            textColor = new Color(0.9f, 0.9f, 0.9f, 1f)
                        },
                        onFocused =
                        {
                            textColor = new Color(1f, 1f, 1f, 1f)
                        },
                        onHover =
                        {
                            textColor = new Color(1f, 1f, 1f, 1f)
                        },
                        onNormal =
                        {
                            textColor = new Color(0.9019608f, 0.9019608f, 0.9019608f, 1f)
                        }
                    });
            }
        }


        /// <summary>
        /// Left end of a joined row of mini buttons. Margin (4,0,2,2) keeps 4 pixels before it and
        /// none after, so the next button can sit against it. Mid uses 0 on both sides and Right
        /// uses (0,4,2,2), so a Left, Mid, Right sequence in a horizontal layout reads as one strip
        /// with 4-pixel gaps only on its outer sides. Overflow bottom 1 draws the background one
        /// pixel below the rect.
        /// </summary>
        public static GUIStyle Editor_miniButtonLeft
        {
            get
            {
                return Get(ref editor_miniButtonLeft,
                    () => new GUIStyle
                    {
                        border = new RectOffset(6, 6, 0, 0),
                        padding = new RectOffset(6, 6, 2, 2),
                        margin = new RectOffset(4, 0, 2, 2),
                        overflow = new RectOffset(0, 0, 0, 1),
                        font = new GUIStyle("miniButtonLeft").font,
                        clipping = TextClipping.Clip,
                        alignment = TextAnchor.MiddleCenter,
                        richText = false,
                        active =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonLeftActive.Texture
                        },
                        focused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonLeftFocused.Texture
                        },
                        hover =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f)
                        },
                        normal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonLeftNormal.Texture
                        },
                        onActive =
                        {
                            textColor = new Color(0.9f, 0.9f, 0.9f, 1f),
                            background = BGBinaryResources.EditorMiniButtonLeftOnActive.Texture
                        },
                        onFocused =
                        {
                            textColor = new Color(1f, 1f, 1f, 1f),
                            background = BGBinaryResources.EditorMiniButtonLeftOnFocused.Texture
                        },
                        onHover =
                        {
                            textColor = new Color(1f, 1f, 1f, 1f)
                        },
                        onNormal =
                        {
                            textColor = new Color(0.9019608f, 0.9019608f, 0.9019608f, 1f),
                            background = BGBinaryResources.EditorMiniButtonLeftOnNormal.Texture
                        }
                    });
            }
        }


        /// <summary>
        /// Standalone mini button. It has the same texture scheme as the row pieces but a 4-pixel
        /// margin on both sides, so it keeps a gap from its neighbours. When the button is on, it
        /// shows light text on the On textures; when off, it shows black text on the normal, active
        /// and focused textures.
        /// </summary>
        public static GUIStyle Editor_miniButton
        {
            get
            {
                return Get(ref editor_miniButton,
                    () => new GUIStyle
                    {
                        border = new RectOffset(6, 6, 0, 0),
                        padding = new RectOffset(6, 6, 2, 2),
                        margin = new RectOffset(4, 4, 2, 2),
                        overflow = new RectOffset(0, 0, 0, 1),
                        font = new GUIStyle("miniButton").font,
                        clipping = TextClipping.Clip,
                        alignment = TextAnchor.MiddleCenter,
                        richText = false,
                        active =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonActive.Texture
                        },
                        focused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonFocused.Texture
                        },
                        hover =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f)
                        },
                        normal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonNormal.Texture
                        },
                        onActive =
                        {
                            textColor = new Color(0.9f, 0.9f, 0.9f, 1f),
                            background = BGBinaryResources.EditorMiniButtonOnActive.Texture
                        },
                        onFocused =
                        {
                            textColor = new Color(1f, 1f, 1f, 1f),
                            background = BGBinaryResources.EditorMiniButtonOnFocused.Texture
                        },
                        onHover =
                        {
                            textColor = new Color(1f, 1f, 1f, 1f)
                        },
                        onNormal =
                        {
                            textColor = new Color(0.9019608f, 0.9019608f, 0.9019608f, 1f),
                            background = BGBinaryResources.EditorMiniButtonOnNormal.Texture
                        }
                    });
            }
        }


        /// <summary>
        /// Middle piece of the mini button row. Zero left and right margins let it touch both
        /// neighbours, and its textures come from the MiniButtonMid set. The text colours per state
        /// match Editor_miniButton.
        /// </summary>
        public static GUIStyle Editor_miniButtonMid
        {
            get
            {
                return Get(ref editor_miniButtonMid,
                    () => new GUIStyle
                    {
                        border = new RectOffset(6, 6, 0, 0),
                        padding = new RectOffset(6, 6, 2, 2),
                        margin = new RectOffset(0, 0, 2, 2),
                        overflow = new RectOffset(0, 0, 0, 1),
                        font = new GUIStyle("miniButtonMid").font,
                        clipping = TextClipping.Clip,
                        alignment = TextAnchor.MiddleCenter,
                        richText = false,
                        active =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonMidActive.Texture
                        },
                        focused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonMidFocused.Texture
                        },
                        hover =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f)
                        },
                        normal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonMidNormal.Texture
                        },
                        onActive =
                        {
                            textColor = new Color(0.9f, 0.9f, 0.9f, 1f),
                            background = BGBinaryResources.EditorMiniButtonMidOnActive.Texture
                        },
                        onFocused =
                        {
                            textColor = new Color(1f, 1f, 1f, 1f),
                            background = BGBinaryResources.EditorMiniButtonMidOnFocused.Texture
                        },
                        onHover =
                        {
                            textColor = new Color(1f, 1f, 1f, 1f)
                        },
                        onNormal =
                        {
                            textColor = new Color(0.9019608f, 0.9019608f, 0.9019608f, 1f),
                            background = BGBinaryResources.EditorMiniButtonMidOnNormal.Texture
                        }
                    });
            }
        }


        /// <summary>
        /// Right end of the mini button row. Margin (0,4,2,2) leaves no gap before it and 4 pixels
        /// after it, which closes the strip that Editor_miniButtonLeft opens.
        /// </summary>
        public static GUIStyle Editor_miniButtonRight
        {
            get
            {
                return Get(ref editor_miniButtonRight,
                    () => new GUIStyle
                    {
                        border = new RectOffset(6, 6, 0, 0),
                        padding = new RectOffset(6, 6, 2, 2),
                        margin = new RectOffset(0, 4, 2, 2),
                        overflow = new RectOffset(0, 0, 0, 1),
                        font = new GUIStyle("miniButtonRight").font,
                        clipping = TextClipping.Clip,
                        alignment = TextAnchor.MiddleCenter,
                        richText = false,
                        active =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonRightActive.Texture
                        },
                        focused =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonRightFocused.Texture
                        },
                        hover =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f)
                        },
                        normal =
                        {
                            textColor = new Color(0f, 0f, 0f, 1f),
                            background = BGBinaryResources.EditorMiniButtonRightNormal.Texture
                        },
                        onActive =
                        {
                            textColor = new Color(0.9f, 0.9f, 0.9f, 1f),
                            background = BGBinaryResources.EditorMiniButtonRightOnActive.Texture
                        },
                        onFocused =
                        {
                            textColor = new Color(1f, 1f, 1f, 1f),
                            background = BGBinaryResources.EditorMiniButtonRightOnFocused.Texture
                        },
                        onHover =
                        {
                            textColor = new Color(1f, 1f, 1f, 1f)
                        },
                        onNormal =
                        {
                            textColor = new Color(0.9019608f, 0.9019608f, 0.9019608f, 1f),
                            background = BGBinaryResources.EditorMiniButtonRightOnNormal.Texture
                        }
                    });
            }
        }


        /// <summary>
        /// Header cell with white, centred text of font size 12 over the BGHeader texture. With
        /// border 8 and padding 4, a 120x24 header stretches only the central 104x8 of the texture
        /// and lays its text out in a 112x16 area. Only the normal state is set, so hovering or
        /// pressing does not change the look.
        /// </summary>
        public static GUIStyle CellHeader
        {
            get
            {
                return Get(ref cellHeader,
                    () => new GUIStyle()
                    {
                        fontSize = 12,
                        padding = new RectOffset(4, 4, 4, 4),
                        border = new RectOffset(8, 8, 8, 8),
                        alignment = TextAnchor.MiddleCenter,
                        richText = false,
                        normal =
                            {textColor = Color.white, background = BGBinaryResources.BGHeader.Texture}
                    });
            }
        }

        /// <summary>
        /// Same as CellHeader, including font size 12; only the texture differs (BGHeaderLTB).
        /// </summary>
        public static GUIStyle CellHeaderLTB
        {
            get
            {
                return Get(ref cellHeaderLTB,
                    () => new GUIStyle()
                    {
                        fontSize = 12,
                        padding = new RectOffset(4, 4, 4, 4),
                        border = new RectOffset(8, 8, 8, 8),
                        alignment = TextAnchor.MiddleCenter,
                        richText = false,
                        normal =
                            {textColor = Color.white, background = BGBinaryResources.BGHeaderLTB.Texture}
                    });
            }
        }

        /// <summary>
        /// Like CellHeader but with font size 11 and the BGHeaderLRB texture.
        /// </summary>
        public static GUIStyle CellHeaderLRB
        {
            get
            {
                return Get(ref cellHeaderLRB,
                    () => new GUIStyle()
                    {
                        fontSize = 11,
                        padding = new RectOffset(4, 4, 4, 4),
                        border = new RectOffset(8, 8, 8, 8),
                        alignment = TextAnchor.MiddleCenter,
                        richText = false,
                        normal =
                            {textColor = Color.white, background = BGBinaryResources.BGHeaderLRB.Texture}
                    });
            }
        }

        /// <summary>
        /// Header variant whose border right is 16 instead of 8, so the rightmost 16 texture pixels
        /// stay at native size at any width. Padding right stays 4, so centred text is not kept out
        /// of that 16-pixel area. Font size is 11.
        /// </summary>
        public static GUIStyle CellHeaderDesc
        {
            get
            {
                return Get(ref cellHeaderDesc,
                    () => new GUIStyle()
                    {
                        fontSize = 11,
                        padding = new RectOffset(4, 4, 4, 4),
                        border = new RectOffset(8, 16, 8, 8),
                        alignment = TextAnchor.MiddleCenter,
                        richText = false,
                        normal =
                            {textColor = Color.white, background = BGBinaryResources.BGHeaderDesc.Texture}
                    });
            }
        }

        /// <summary>
        /// Same settings as CellHeaderDesc; it draws BGHeaderAsc instead. If either one's spacing
        /// is changed, compare it with the other.
        /// </summary>
        public static GUIStyle CellHeaderAsc
        {
            get
            {
                return Get(ref cellHeaderAsc,
                    () => new GUIStyle()
                    {
                        fontSize = 11,
                        padding = new RectOffset(4, 4, 4, 4),
                        border = new RectOffset(8, 16, 8, 8),
                        alignment = TextAnchor.MiddleCenter,
                        richText = false,
                        normal=
                            { textColor = Color.white, background = BGBinaryResources.BGHeaderAsc.Texture }
                    });
            }
        }


        /// <summary>
        /// Base data cell. Clipping cuts text at the content edge so it does not spill into the
        /// next cell. Active and focused share BGCellActive, so a pressed cell and a cell with
        /// keyboard focus look the same. No text colour is set here. With padding 4 on every side,
        /// a 100x30 cell gives text a 92x22 area.
        /// </summary>
        public static GUIStyle Cell{
            get {
				return Get(ref cell,
                    () => new GUIStyle() {
						padding = new RectOffset(4, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						richText = false,
						normal = { background = BGBinaryResources.BGCell.Texture },
						active = { background = BGBinaryResources.BGCellActive.Texture },
						focused = { background = BGBinaryResources.BGCellActive.Texture }
					});
            }
        }

        /// <summary>
        /// Identical to Cell except for its normal texture, BGCellLB; the active and focused
        /// textures are the same ones Cell uses.
        /// </summary>
        public static GUIStyle CellLB{
            get {
				return Get(ref cellLB,
                    () => new GUIStyle() {
						padding = new RectOffset(4, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						richText = false,
						normal = { background = BGBinaryResources.BGCellLB.Texture },
						active = { background = BGBinaryResources.BGCellActive.Texture },
						focused = { background = BGBinaryResources.BGCellActive.Texture }
					});
            }
        }

        /// <summary>
        /// Uses a second normal texture, BGCell2, with every other setting equal to Cell, including
        /// the shared BGCellActive for pressed and focused states.
        /// </summary>
        public static GUIStyle Cell2{
            get {
				return Get(ref cell2,
                    () => new GUIStyle() {
						padding = new RectOffset(4, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						richText = false,
						normal = { background = BGBinaryResources.BGCell2.Texture },
						active = { background = BGBinaryResources.BGCellActive.Texture },
						focused = { background = BGBinaryResources.BGCellActive.Texture }
					});
            }
        }

        /// <summary>
        /// Same as Cell2 but with the BGCell2LB normal texture.
        /// </summary>
        public static GUIStyle Cell2LB{
            get {
				return Get(ref cell2LB,
                    () => new GUIStyle() {
						padding = new RectOffset(4, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						richText = false,
						normal = { background = BGBinaryResources.BGCell2LB.Texture },
						active = { background = BGBinaryResources.BGCellActive.Texture },
						focused = { background = BGBinaryResources.BGCellActive.Texture }
					});
            }
        }

        /// <summary>
        /// Selected cell with white text on BGCellSelected. Unlike Cell, it sets no focused
        /// background, only an active one.
        /// </summary>
        public static GUIStyle CellSelected{
            get {
				return Get(ref cellSelected,
                    () => new GUIStyle() {
						padding = new RectOffset(4, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						richText = false,
						normal = { textColor = Color.white, background = BGBinaryResources.BGCellSelected.Texture },
						active = { background = BGBinaryResources.BGCellActive.Texture }
					});
            }
        }

        /// <summary>
        /// Popup cell. Padding (0,18,4,0) ends the text 18 pixels before the right edge and starts
        /// it 4 below the top, and MiddleRight alignment sets the text flush against that limit.
        /// Border (4,20,18,2) keeps the right 20 and top 18 texture pixels at native size, so that
        /// part of the image keeps its size as the cell widens: in a 150-pixel cell only the middle
        /// 126 pixels of width stretch.
        /// </summary>
        public static GUIStyle CellPopup{
            get {
				return Get(ref cellPopup,
                    () => new GUIStyle() {
						padding = new RectOffset(0, 18, 4, 0),
						border = new RectOffset(4, 20, 18, 2),
						clipping = TextClipping.Clip,
						alignment = TextAnchor.MiddleRight,
						richText = false,
						normal = { background = BGBinaryResources.BGCellPopup.Texture },
						active = { background = BGBinaryResources.BGCellPopupActive.Texture },
						focused = { background = BGBinaryResources.BGCellPopupActive.Texture }
					});
            }
        }

        /// <summary>
        /// Same spacing and borders as CellPopup, but with UpperRight alignment instead of
        /// MiddleRight and its own LB textures for the normal, active and focused states.
        /// </summary>
        public static GUIStyle CellPopupLB{
            get {
				return Get(ref cellPopupLB,
                    () => new GUIStyle() {
						padding = new RectOffset(0, 18, 4, 0),
						border = new RectOffset(4, 20, 18, 2),
						clipping = TextClipping.Clip,
						alignment = TextAnchor.UpperRight,
						richText = false,
						normal = { background = BGBinaryResources.BGCellPopupLB.Texture },
						active = { background = BGBinaryResources.BGCellPopupActiveLB.Texture },
						focused = { background = BGBinaryResources.BGCellPopupActiveLB.Texture }
					});
            }
        }

        /// <summary>
        /// Toggle cell. It has no text padding on the left and 22 pixels on the right, with text
        /// aligned middle-right. When the toggle is on, onNormal draws BGCellToggleOn in place of
        /// BGCellToggle. Clipping is left at its default, and no pressed texture is set.
        /// </summary>
        public static GUIStyle CellToggle{
            get {
				return Get(ref cellToggle,
                    () => new GUIStyle() {
						padding = new RectOffset(0, 22, 0, 0),
						border = new RectOffset(4, 22, 19, 2),
						alignment = TextAnchor.MiddleRight,
						richText = false,
						normal = { background = BGBinaryResources.BGCellToggle.Texture },
						onNormal = { background = BGBinaryResources.BGCellToggleOn.Texture }
					});
            }
        }

        /// <summary>
        /// Same as CellToggle with the LB textures for both the off and on states.
        /// </summary>
        public static GUIStyle CellToggleLB{
            get {
				return Get(ref cellToggleLB,
                    () => new GUIStyle() {
						padding = new RectOffset(0, 22, 0, 0),
						border = new RectOffset(4, 22, 19, 2),
						alignment = TextAnchor.MiddleRight,
						richText = false,
						normal = { background = BGBinaryResources.BGCellToggleLB.Texture },
						onNormal = { background = BGBinaryResources.BGCellToggleOnLB.Texture }
					});
            }
        }

        /// <summary>
        /// Clickable cell. wordWrap lets a long value wrap onto several lines, and clipping cuts
        /// whatever still does not fit. Padding left is 8 rather than the plain cells' 4. Pressing
        /// changes both texture and text colour, from Color32(4,86,107,255) to
        /// Color32(117,189,206,255).
        /// </summary>
        public static GUIStyle CellButton{
            get {
				return Get(ref cellButton,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGCellButton.Texture,
							textColor = new Color32(4, 86, 107, 255)
						},
						active = {
							background = BGBinaryResources.BGCellButtonPressed.Texture,
							textColor = new Color32(117, 189, 206, 255)
						}
					});
            }
        }

        /// <summary>
        /// Same as CellButton but with the LB normal and pressed textures; spacing and text colours
        /// are unchanged.
        /// </summary>
        public static GUIStyle CellButtonLB{
            get {
				return Get(ref cellButtonLB,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGCellButtonLB.Texture,
							textColor = new Color32(4, 86, 107, 255)
						},
						active = {
							background = BGBinaryResources.BGCellButtonPressedLB.Texture,
							textColor = new Color32(117, 189, 206, 255)
						}
					});
            }
        }

        /// <summary>
        /// Cell button for a cell without a value. It uses the NoValue textures with grey text,
        /// Color32(80,80,80,255) normally and Color32(161,161,161,255) while pressed. Spacing and
        /// wrapping match CellButton.
        /// </summary>
        public static GUIStyle CellButtonNoValue{
            get {
				return Get(ref cellButtonNoValue,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGCellButtonNoValue.Texture,
							textColor = new Color32(80, 80, 80, 255)
						},
						active = {
							background = BGBinaryResources.BGCellButtonNoValuePressed.Texture,
							textColor = new Color32(161, 161, 161, 255)
						}
					});
            }
        }

        /// <summary>
        /// LB variant of CellButtonNoValue; only the two textures differ.
        /// </summary>
        public static GUIStyle CellButtonNoValueLB{
            get {
				return Get(ref cellButtonNoValueLB,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGCellButtonNoValueLB.Texture,
							textColor = new Color32(80, 80, 80, 255)
						},
						active = {
							background = BGBinaryResources.BGCellButtonNoValuePressedLB.Texture,
							textColor = new Color32(161, 161, 161, 255)
						}
					});
            }
        }

        /// <summary>
        /// fixedHeight 18 keeps the table name bar 18 pixels tall in layout regardless of font.
        /// Padding (14,20,2,2) leaves 14 pixels before the bold text and 20 after it. Only the
        /// normal state is defined.
        /// </summary>
        public static GUIStyle TableName{
            get {
				return Get(ref tableName,
                    () => new GUIStyle() {
						padding = new RectOffset(14, 20, 2, 2),
						border = new RectOffset(8, 8, 8, 8),
						fixedHeight = 18,
						fontStyle = FontStyle.Bold,
						richText = false,
						normal = {
							background = BGBinaryResources.BGTableName.Texture,
							textColor = new Color32(102, 144, 165, 255)
						}
					});
            }
        }

        /// <summary>
        /// Left pane of a split view. Margin (2,0,2,2) has no right margin and SplitterPaneRight
        /// has no left margin, so the two panes meet with no gap between them.
        /// </summary>
        public static GUIStyle SplitterPaneLeft{
            get {
				return Get(ref splitterPaneLeft,
                    () => new GUIStyle() {
						padding = new RectOffset(4, 4, 4, 4),
						margin = new RectOffset(2, 0, 2, 2),
						border = new RectOffset(2, 2, 2, 2),
						richText = false,
						normal = { background = BGBinaryResources.BGSplitPaneL.Texture }
					});
            }
        }

        /// <summary>
        /// Right pane, mirroring SplitterPaneLeft's margin, with its own BGSplitPaneR texture.
        /// </summary>
        public static GUIStyle SplitterPaneRight{
            get {
				return Get(ref splitterPaneRight,
                    () => new GUIStyle() {
						padding = new RectOffset(4, 4, 4, 4),
						margin = new RectOffset(0, 2, 2, 2),
						border = new RectOffset(2, 2, 2, 2),
						richText = false,
						normal = { background = BGBinaryResources.BGSplitPaneR.Texture }
					});
            }
        }

        /// <summary>
        /// Icon button. fixedWidth and fixedHeight of 22 make layout size it 22x22 whatever its
        /// content. The active state shows the pressed texture while the mouse button is held on
        /// it.
        /// </summary>
        public static GUIStyle ButtonAdd{
            get {
				return Get(ref buttonAdd,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGButtonAdd.Texture },
						active = { background = BGBinaryResources.BGButtonAddPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Has no fixed size, so its size comes from the rect or layout the caller gives. Border
        /// (2,2,16,4) keeps the top 16 and bottom 4 texture rows unscaled as the button grows
        /// taller.
        /// </summary>
        public static GUIStyle ButtonDelete{
            get {
				return Get(ref buttonDelete,
                    () => new GUIStyle() {
						border = new RectOffset(2, 2, 16, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGButtonDelete.Texture },
						active = { background = BGBinaryResources.BGButtonDeletePressed.Texture }
					});
            }
        }

        /// <summary>
        /// Same borders as ButtonDelete, drawn with the NB normal and pressed textures.
        /// </summary>
        public static GUIStyle ButtonDeleteNB{
            get {
				return Get(ref buttonDeleteNB,
                    () => new GUIStyle() {
						border = new RectOffset(2, 2, 16, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGButtonDeleteNB.Texture },
						active = { background = BGBinaryResources.BGButtonDeleteNBPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Generic framed pane. Border 2 keeps a 2-pixel texture frame, and padding and margin of 4
        /// separate its content from the frame and the pane from its neighbours.
        /// </summary>
        public static GUIStyle Pane{
            get {
				return Get(ref pane,
                    () => new GUIStyle() {
						border = new RectOffset(2, 2, 2, 2),
						padding = new RectOffset(4, 4, 4, 4),
						margin = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGSplitPane.Texture }
					});
            }
        }

        /// <summary>
        /// Has no background texture, so it passes noTexture to Get; without that, the null
        /// background would force a rebuild on every read. It is the only style here with richText
        /// on, so markup tags in its text are interpreted. wordWrap and LowerCenter alignment place
        /// wrapped text at the bottom centre.
        /// </summary>
        public static GUIStyle LabelMultiline{
            get {
				return Get(ref labelMultiline,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						wordWrap = true,
						richText = true,
						alignment = TextAnchor.LowerCenter
					}, noTexture:true);
            }
        }

        /// <summary>
        /// Logo box. With no border set, the whole texture is scaled to the rect rather than
        /// sliced. Margin and padding of 4 keep space around it.
        /// </summary>
        public static GUIStyle Logo{
            get {
				return Get(ref logo,
                    () => new GUIStyle() {
						margin = new RectOffset(4, 4, 4, 4),
						padding = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGLogo.Texture }
					});
            }
        }

        /// <summary>
        /// Table background with text aligned middle-left in Color32(122,159,178,255). Border 2
        /// keeps the texture's 2-pixel edge unscaled.
        /// </summary>
        public static GUIStyle TableBack{
            get {
				return Get(ref tableBack,
                    () => new GUIStyle() {
						border = new RectOffset(2, 2, 2, 2),
						padding = new RectOffset(4, 4, 4, 4),
						alignment = TextAnchor.MiddleLeft,
						richText = false,
						normal = {
							background = BGBinaryResources.BGTableBack.Texture,
							textColor = new Color32(122, 159, 178, 255)
						}
					});
            }
        }

        /// <summary>
        /// 22x22 icon button using the settings textures, with a pressed texture for the active
        /// state.
        /// </summary>
        public static GUIStyle Settings{
            get {
				return Get(ref settings,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGButtonSettings.Texture },
						active = { background = BGBinaryResources.BGButtonSettingsPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Border 12 keeps a wider unscaled edge than most cells. White text is aligned middle-left
        /// and clipped at the content edge.
        /// </summary>
        public static GUIStyle CellIncluded{
            get {
				return Get(ref cellIncluded,
                    () => new GUIStyle() {
						border = new RectOffset(12, 12, 12, 12),
						padding = new RectOffset(4, 4, 4, 4),
						alignment = TextAnchor.MiddleLeft,
						clipping = TextClipping.Clip,
						richText = false,
						normal = { background = BGBinaryResources.BGCellIncluded.Texture, textColor = Color.white}
					});
            }
        }

        /// <summary>
        /// General text button. Text stays Color32(37,54,60,255) in both normal and active, so
        /// pressing changes only the texture. Margin 1 keeps adjacent buttons 1 pixel apart, and
        /// padding (6,6,2,3) sets the text inside the frame.
        /// </summary>
        public static GUIStyle Button{
            get {
				return Get(ref button,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						padding = new RectOffset(6, 6, 2, 3),
						margin = new RectOffset(1, 1, 1, 1),
						alignment = TextAnchor.MiddleCenter,
						clipping = TextClipping.Clip,
						richText = false,
						normal = {
							background = BGBinaryResources.BGButton.Texture,
							textColor = new Color32(37, 54, 60, 255)
						},
						active = {
							background = BGBinaryResources.BGButtonPressed.Texture,
							textColor = new Color32(37, 54, 60, 255)
						}
					});
            }
        }

        /// <summary>
        /// Same layout and text colour as Button, drawn with the NoValue textures.
        /// </summary>
        public static GUIStyle ButtonNoValue{
            get {
				return Get(ref buttonNoValue,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						padding = new RectOffset(6, 6, 2, 3),
						margin = new RectOffset(1, 1, 1, 1),
						alignment = TextAnchor.MiddleCenter,
						clipping = TextClipping.Clip,
						richText = false,
						normal = {
							background = BGBinaryResources.BGButtonNoValue.Texture,
							textColor = new Color32(37, 54, 60, 255)
						},
						active = {
							background = BGBinaryResources.BGButtonNoValuePressed.Texture,
							textColor = new Color32(37, 54, 60, 255)
						}
					});
            }
        }

        /// <summary>
        /// Tab with fixedHeight 19. onNormal switches to BGTabFocus with white text while the tab's
        /// control is on, such as the selected entry of a toolbar, so it stands out from the
        /// unselected tabs. active sets only a pressed texture.
        /// </summary>
        public static GUIStyle Tab{
            get {
				return Get(ref tab,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						padding = new RectOffset(5, 5, 0, 0),
						alignment = TextAnchor.MiddleCenter,
						fixedHeight = 19,
						richText = false,
						normal = {
							background = BGBinaryResources.BGTab.Texture,
							textColor = new Color32(37, 54, 60, 255)
						},
						active = { background = BGBinaryResources.BGTabPressed.Texture },
						onNormal = { background = BGBinaryResources.BGTabFocus.Texture, textColor = Color.white }
					});
            }
        }

        /// <summary>
        /// Centred text in Color32(120,0,0,255) over the attention texture, with only 1 pixel of
        /// padding.
        /// </summary>
        public static GUIStyle Attention{
            get {
				return Get(ref attention,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						padding = new RectOffset(1, 1, 1, 1),
						alignment = TextAnchor.MiddleCenter,
						richText = false,
						normal = {
							background = BGBinaryResources.BGAttention.Texture,
							textColor = new Color32(120, 0, 0, 255)
						}
					});
            }
        }

        /// <summary>
        /// Only a normal texture with a 4-pixel border; no size, padding or text colour is set.
        /// </summary>
        public static GUIStyle Copy{
            get {
				return Get(ref copy,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGCopy.Texture }
					});
            }
        }

        /// <summary>
        /// Border (2,2,17,4) keeps the top 17 texture rows unscaled. It has a separate pressed
        /// texture and no fixed size.
        /// </summary>
        public static GUIStyle Menu{
            get {
				return Get(ref menu,
                    () => new GUIStyle() {
						border = new RectOffset(2, 2, 17, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGMenu.Texture },
						active = { background = BGBinaryResources.BGMenuPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Border 8 and padding 4, with only a normal texture and no pressed look.
        /// </summary>
        public static GUIStyle RemoveNullable{
            get {
				return Get(ref removeNullable,
                    () => new GUIStyle() {
						border = new RectOffset(8, 8, 8, 8),
						padding = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGRemoveNullable.Texture }
					});
            }
        }

        /// <summary>
        /// LB texture variant of RemoveNullable with the same spacing.
        /// </summary>
        public static GUIStyle RemoveNullableLB{
            get {
				return Get(ref removeNullableLB,
                    () => new GUIStyle() {
						border = new RectOffset(8, 8, 8, 8),
						padding = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGRemoveNullableLB.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 icon with no active texture, so pressing it does not change its look.
        /// NotValidOnlyOn is the matching on-state image.
        /// </summary>
        public static GUIStyle NotValidOnly{
            get {
				return Get(ref notValidOnly,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGNotValidOnly.Texture }
					});
            }
        }

        /// <summary>
        /// On-state counterpart of NotValidOnly: the same size and border, drawing
        /// BGNotValidOnlyOn.
        /// </summary>
        public static GUIStyle NotValidOnlyOn{
            get {
				return Get(ref notValidOnlyon,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGNotValidOnlyOn.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 icon with only a normal texture, so pressing it does not change its look. FilterOn
        /// holds the other image.
        /// </summary>
        public static GUIStyle Filter{
            get {
				return Get(ref filter,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGFilter.Texture }
					});
            }
        }

        /// <summary>
        /// Same as Filter but drawing BGFilterOn.
        /// </summary>
        public static GUIStyle FilterOn{
            get {
				return Get(ref filterOn,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGFilterOn.Texture }
					});
            }
        }

        /// <summary>
        /// Same size and border as Settings, using the red textures for the normal and pressed
        /// states.
        /// </summary>
        public static GUIStyle SettingsRed{
            get {
				return Get(ref settingsRed,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGButtonSettingsRed.Texture },
						active = { background = BGBinaryResources.BGButtonSettingsRedPressed.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 icon button with a pressed texture.
        /// </summary>
        public static GUIStyle Down{
            get {
				return Get(ref down,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGDown.Texture },
						active = { background = BGBinaryResources.BGDownPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Unlike Down, this has no fixed size, and it uses the same (2,2,16,4) border as
        /// ButtonDelete, so its size comes from the caller's rect.
        /// </summary>
        public static GUIStyle Up{
            get {
				return Get(ref up,
                    () => new GUIStyle() {
						border = new RectOffset(2, 2, 16, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGUp.Texture },
						active = { background = BGBinaryResources.BGUpPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Border 8 and margin 2 around the title texture; no text colour is set.
        /// </summary>
        public static GUIStyle WindowTitle{
            get {
				return Get(ref windowTitle,
                    () => new GUIStyle() {
						border = new RectOffset(8, 8, 8, 8),
						margin = new RectOffset(2, 2, 2, 2),
						richText = false,
						normal = { background = BGBinaryResources.BGWindowTitle.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 icon button with a pressed texture.
        /// </summary>
        public static GUIStyle Tools{
            get {
				return Get(ref tools,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGTools.Texture },
						active = { background = BGBinaryResources.BGToolsPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Text-only style with red normal text and no texture, so it passes noTexture to Get to
        /// avoid being rebuilt on every read.
        /// </summary>
        public static GUIStyle RedText{
            get {
				return Get(ref redText,
                    () => new GUIStyle() {
						richText = false,
						normal = { textColor = Color.red }
					}, noTexture:true);
            }
        }

        /// <summary>
        /// Same spacing as Button but with the error textures. Unlike Button, it sets no text
        /// colour.
        /// </summary>
        public static GUIStyle ButtonError{
            get {
				return Get(ref buttonError,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						padding = new RectOffset(6, 6, 2, 3),
						margin = new RectOffset(1, 1, 1, 1),
						alignment = TextAnchor.MiddleCenter,
						clipping = TextClipping.Clip,
						richText = false,
						normal = { background = BGBinaryResources.BGButtonError.Texture },
						active = { background = BGBinaryResources.BGButtonErrorPressed.Texture }
					});
            }
        }

        /// <summary>
        /// stretchWidth and stretchHeight let layout expand it to fill the space it is given.
        /// Normal text is black on BGBackground.
        /// </summary>
        public static GUIStyle Background{
            get {
				return Get(ref background,
                    () => new GUIStyle() {
						stretchHeight = true,
						stretchWidth = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGBackground.Texture,
							textColor = Color.black
						}
					});
            }
        }

        /// <summary>
        /// 22x22 icon button with a pressed texture; ButtonMoveDown below uses the same settings
        /// with its own images.
        /// </summary>
        public static GUIStyle ButtonMoveUp{
            get {
				return Get(ref buttonMoveUp,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGMoveUp.Texture },
						active = { background = BGBinaryResources.BGMoveUpPressed.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 icon button, paired with ButtonMoveUp.
        /// </summary>
        public static GUIStyle ButtonMoveDown{
            get {
				return Get(ref buttonMoveDown,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGMoveDown.Texture },
						active = { background = BGBinaryResources.BGMoveDownPressed.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 icon button with a pressed texture.
        /// </summary>
        public static GUIStyle ButtonDeselect{
            get {
				return Get(ref buttonDeselect,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGDeselect.Texture },
						active = { background = BGBinaryResources.BGDeselectPressed.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 icon button drawing the BGCopyButton textures. Copy, above, draws a different
        /// texture with no size or pressed state.
        /// </summary>
        public static GUIStyle ButtonCopy{
            get {
				return Get(ref buttonCopy,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGCopyButton.Texture },
						active = { background = BGBinaryResources.BGCopyButtonPressed.Texture }
					});
            }
        }

        /// <summary>
        /// No fixed size, unlike the other icon buttons nearby, so the caller's rect decides its
        /// size.
        /// </summary>
        public static GUIStyle ButtonReload{
            get {
				return Get(ref buttonReload,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGButtonReload.Texture },
						active = { background = BGBinaryResources.BGButtonReloadPressed.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 icon button. ButtonClearFilterActive has the same settings with its own pair of
        /// textures.
        /// </summary>
        public static GUIStyle ButtonClearFilter{
            get {
				return Get(ref buttonClearFilter,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGButtonClearFilter.Texture },
						active = { background = BGBinaryResources.BGButtonClearFilterPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Same as ButtonClearFilter but with the Active textures for both states.
        /// </summary>
        public static GUIStyle ButtonClearFilterActive{
            get {
				return Get(ref buttonClearFilterActive,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGButtonClearFilterActive.Texture },
						active = { background = BGBinaryResources.BGButtonClearFilterActivePressed.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 with clipping and only a normal texture, so it does not react visually to being
        /// pressed.
        /// </summary>
        public static GUIStyle CellMergeEqual{
            get {
				return Get(ref cellMergeEqual,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						clipping = TextClipping.Clip,
						richText = false,
						normal = { background = BGBinaryResources.BGMergeEqual.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 icon button with a pressed texture.
        /// </summary>
        public static GUIStyle ButtonMergeApply{
            get {
				return Get(ref buttonMergeApply,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGMergeApply.Texture },
						active = { background = BGBinaryResources.BGMergeApplyPressed.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 image with only a normal texture; PinPressed draws the pressed image as its normal
        /// state.
        /// </summary>
        public static GUIStyle Pin{
            get {
				return Get(ref pin,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGPin.Texture }
					});
            }
        }

        /// <summary>
        /// Uses the pressed pin image as its normal background and has no active texture, so it
        /// shows the same image whether or not it is pressed.
        /// </summary>
        public static GUIStyle PinPressed{
            get {
				return Get(ref pinPressed,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGPinPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Centred text in Color32(127,97,23,255) over BGDeltaMode, with border and padding of 4.
        /// </summary>
        public static GUIStyle DeltaMode{
            get {
				return Get(ref deltaMode,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						padding = new RectOffset(4, 4, 4, 4),
						alignment = TextAnchor.MiddleCenter,
						richText = false,
						normal = {
							background = BGBinaryResources.BGDeltaMode.Texture,
							textColor = new Color32(127, 97, 23, 255)
						}
					});
            }
        }

        /// <summary>
        /// 22x22 icon button with a pressed texture.
        /// </summary>
        public static GUIStyle ButtonRevert{
            get {
				return Get(ref buttonRevert,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGButtonRevert.Texture },
						active = { background = BGBinaryResources.BGButtonRevertPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Same spacing and wrapping as CellButton, but with the Invalid textures and text in
        /// Color32(107,0,6,255) in both states, so pressing changes only the texture.
        /// </summary>
        public static GUIStyle CellButtonInvalid{
            get {
				return Get(ref cellButtonInvalid,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGCellButtonInvalid.Texture,
							textColor = new Color32(107, 0, 6, 255)
						},
						active = {
							background = BGBinaryResources.BGCellButtonInvalidPressed.Texture,
							textColor = new Color32(107, 0, 6, 255)
						}
					});
            }
        }

        /// <summary>
        /// LB variant of CellButtonInvalid; only the two textures differ.
        /// </summary>
        public static GUIStyle CellButtonInvalidLB{
            get {
				return Get(ref cellButtonInvalidLB,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGCellButtonInvalidLB.Texture,
							textColor = new Color32(107, 0, 6, 255)
						},
						active = {
							background = BGBinaryResources.BGCellButtonInvalidPressedLB.Texture,
							textColor = new Color32(107, 0, 6, 255)
						}
					});
            }
        }


        /// <summary>
        /// 22x22 icon button with a pressed texture.
        /// </summary>
        public static GUIStyle BatchWrite{
            get {
				return Get(ref batchWrite,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGBatchWrite.Texture },
						active = { background = BGBinaryResources.BGBatchWritePressed.Texture }
					});
            }
        }

        /// <summary>
        /// Border 8 and padding 4 with only a normal texture. Its LB variant below differs only in
        /// texture.
        /// </summary>
        public static GUIStyle ButtonBackground{
            get {
				return Get(ref buttonBackground,
                    () => new GUIStyle() {
						border = new RectOffset(8, 8, 8, 8),
						padding = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGButtonBackground.Texture }
					});
            }
        }

        /// <summary>
        /// Same as ButtonBackground with the LB texture.
        /// </summary>
        public static GUIStyle ButtonBackgroundLB{
            get {
				return Get(ref buttonBackgroundLB,
                    () => new GUIStyle() {
						border = new RectOffset(8, 8, 8, 8),
						padding = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGButtonBackgroundLB.Texture }
					});
            }
        }

        /// <summary>
        /// Zero margin and padding, so it covers exactly the rect it is drawn in. Border (0,0,0,4)
        /// keeps only the bottom 4 texture rows at native height while everything above them
        /// stretches.
        /// </summary>
        public static GUIStyle Underscore{
            get {
				return Get(ref underscore,
                    () => new GUIStyle() {
						margin = new RectOffset(0, 0, 0, 0),
						padding = new RectOffset(0, 0, 0, 0),
						border = new RectOffset(0, 0, 0, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGUnderscore.Texture }
					});
            }
        }

        /// <summary>
        /// Zero margin and padding with a 2-pixel unscaled frame, so only the middle of the texture
        /// stretches to the rect.
        /// </summary>
        public static GUIStyle Border{
            get {
				return Get(ref border,
                    () => new GUIStyle() {
						margin = new RectOffset(0, 0, 0, 0),
						padding = new RectOffset(0, 0, 0, 0),
						border = new RectOffset(2, 2, 2, 2),
						richText = false,
						normal = { background = BGBinaryResources.BGBorder.Texture }
					});
            }
        }

        /// <summary>
        /// Same as Cell but with the NoValue normal texture; pressed and focused still use
        /// BGCellActive.
        /// </summary>
        public static GUIStyle CellNoValue{
            get {
				return Get(ref cellNoValue,
                    () => new GUIStyle() {
						padding = new RectOffset(4, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						richText = false,
						normal = { background = BGBinaryResources.BGCellNoValue.Texture },
						active = { background = BGBinaryResources.BGCellActive.Texture },
						focused = { background = BGBinaryResources.BGCellActive.Texture }
					});
            }
        }

        /// <summary>
        /// LB variant of CellNoValue.
        /// </summary>
        public static GUIStyle CellNoValueLB{
            get {
				return Get(ref cellNoValueLB,
                    () => new GUIStyle() {
						padding = new RectOffset(4, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						richText = false,
						normal = { background = BGBinaryResources.BGCellNoValueLB.Texture },
						active = { background = BGBinaryResources.BGCellActive.Texture },
						focused = { background = BGBinaryResources.BGCellActive.Texture }
					});
            }
        }

        /// <summary>
        /// 22x22 image with only a normal texture. CopyDisabled is its counterpart with the other
        /// image.
        /// </summary>
        public static GUIStyle CopyEnabled{
            get {
				return Get(ref copyEnabled,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGCopyEnabled.Texture }
					});
            }
        }

        /// <summary>
        /// Same settings as CopyEnabled, drawing BGCopyDisabled.
        /// </summary>
        public static GUIStyle CopyDisabled{
            get {
				return Get(ref copyDisabled,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGCopyDisabled.Texture }
					});
            }
        }

        /// <summary>
        /// Border (18,2,18,2) keeps the left 18 and top 18 texture pixels unscaled, so that corner
        /// keeps its size as the rect grows. The Paste and Cut indicators use the same border.
        /// </summary>
        public static GUIStyle CopyIndicator{
            get {
				return Get(ref copyIndicator,
                    () => new GUIStyle() {
						border = new RectOffset(18, 2, 18, 2),
						richText = false,
						normal = { background = BGBinaryResources.BGCopyIndicator.Texture }
					});
            }
        }

        /// <summary>
        /// Same border as CopyIndicator, drawing BGPasteIndicator.
        /// </summary>
        public static GUIStyle PasteIndicator{
            get {
				return Get(ref pasteIndicator,
                    () => new GUIStyle() {
						border = new RectOffset(18, 2, 18, 2),
						richText = false,
						normal = { background = BGBinaryResources.BGPasteIndicator.Texture }
					});
            }
        }

        /// <summary>
        /// Same border as CopyIndicator, drawing BGCutIndicator.
        /// </summary>
        public static GUIStyle CutIndicator{
            get {
				return Get(ref cutIndicator,
                    () => new GUIStyle() {
						border = new RectOffset(18, 2, 18, 2),
						richText = false,
						normal = { background = BGBinaryResources.BGCutIndicator.Texture }
					});
            }
        }

        /// <summary>
        /// Uses a uniform 4-pixel border instead of the 18-pixel corner of CopyIndicator.
        /// </summary>
        public static GUIStyle CopyIndicator2{
            get {
				return Get(ref copyIndicator2,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGCopyIndicator2.Texture }
					});
            }
        }

        /// <summary>
        /// Same uniform border as CopyIndicator2, drawing BGPasteIndicator2.
        /// </summary>
        public static GUIStyle PasteIndicator2{
            get {
				return Get(ref pasteIndicator2,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = { background = BGBinaryResources.BGPasteIndicator2.Texture }
					});
            }
        }

        /// <summary>
        /// Text in Color32(16,61,72,255) over BGTransparentBox, with border and padding of 4.
        /// </summary>
        public static GUIStyle TransparentBox{
            get {
				return Get(ref transparentBox,
                    () => new GUIStyle() {
						padding = new RectOffset(4, 4, 4, 4),
						border = new RectOffset(4, 4, 4, 4),
						richText = false,
						normal = {
							textColor = new Color32(16, 61, 72, 255),
							background = BGBinaryResources.BGTransparentBox.Texture
						}
					});
            }
        }

        /// <summary>
        /// The active texture is the opposite state's image (BGProtectionOff), so while the button
        /// is held it previews the state a click would switch to. The On/Off pairs below follow the
        /// same swap.
        /// </summary>
        public static GUIStyle ButtonProtectionOn{
            get {
				return Get(ref buttonProtectionOn,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGProtectionOn.Texture },
						active = { background = BGBinaryResources.BGProtectionOff.Texture }
					});
            }
        }

        /// <summary>
        /// Mirror of ButtonProtectionOn: it shows Off normally and On while pressed.
        /// </summary>
        public static GUIStyle ButtonProtectionOff{
            get {
				return Get(ref buttonProtectionOff,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGProtectionOff.Texture },
						active = { background = BGBinaryResources.BGProtectionOn.Texture }
					});
            }
        }

        /// <summary>
        /// Shows AddOn normally and AddOff while pressed.
        /// </summary>
        public static GUIStyle ButtonProtectionAddOn{
            get {
				return Get(ref buttonProtectionAddOn,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGProtectionAddOn.Texture },
						active = { background = BGBinaryResources.BGProtectionAddOff.Texture }
					});
            }
        }

        /// <summary>
        /// Shows AddOff normally and AddOn while pressed.
        /// </summary>
        public static GUIStyle ButtonProtectionAddOff{
            get {
				return Get(ref buttonProtectionAddOff,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGProtectionAddOff.Texture },
						active = { background = BGBinaryResources.BGProtectionAddOn.Texture }
					});
            }
        }

        /// <summary>
        /// Shows RemoveOn normally and RemoveOff while pressed.
        /// </summary>
        public static GUIStyle ButtonProtectionRemoveOn{
            get {
				return Get(ref buttonProtectionRemoveOn,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGProtectionRemoveOn.Texture },
						active = { background = BGBinaryResources.BGProtectionRemoveOff.Texture }
					});
            }
        }

        /// <summary>
        /// Shows RemoveOff normally and RemoveOn while pressed.
        /// </summary>
        public static GUIStyle ButtonProtectionRemoveOff{
            get {
				return Get(ref buttonProtectionRemoveOff,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGProtectionRemoveOff.Texture },
						active = { background = BGBinaryResources.BGProtectionRemoveOn.Texture }
					});
            }
        }

        /// <summary>
        /// Shows ClearOn normally and ClearOff while pressed.
        /// </summary>
        public static GUIStyle ButtonProtectionClearOn{
            get {
				return Get(ref buttonProtectionClearOn,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGProtectionClearOn.Texture },
						active = { background = BGBinaryResources.BGProtectionClearOff.Texture }
					});
            }
        }

        /// <summary>
        /// Shows ClearOff normally and ClearOn while pressed.
        /// </summary>
        public static GUIStyle ButtonProtectionClearOff{
            get {
				return Get(ref buttonProtectionClearOff,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 22,
						fixedHeight = 22,
						richText = false,
						normal = { background = BGBinaryResources.BGProtectionClearOff.Texture },
						active = { background = BGBinaryResources.BGProtectionClearOn.Texture }
					});
            }
        }

        /// <summary>
        /// Same as CellButton except border right 10 instead of 8, which keeps two more texture
        /// columns on the right unscaled. Text colours and wrapping are unchanged.
        /// </summary>
        public static GUIStyle CellButtonWithArrow{
            get {
				return Get(ref cellButtonWithArrow,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 10, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGCellButtonWithArrow.Texture,
							textColor = new Color32(4, 86, 107, 255)
						},
						active = {
							background = BGBinaryResources.BGCellButtonWithArrowPressed.Texture,
							textColor = new Color32(117, 189, 206, 255)
						}
					});
            }
        }

        /// <summary>
        /// LB variant of CellButtonWithArrow with the same border and colours.
        /// </summary>
        public static GUIStyle CellButtonWithArrowLB{
            get {
				return Get(ref cellButtonWithArrowLB,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 10, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGCellButtonWithArrowLB.Texture,
							textColor = new Color32(4, 86, 107, 255)
						},
						active = {
							background = BGBinaryResources.BGCellButtonWithArrowPressedLB.Texture,
							textColor = new Color32(117, 189, 206, 255)
						}
					});
            }
        }

        /// <summary>
        /// Combines the arrow border of CellButtonWithArrow with the invalid text colour
        /// Color32(107,0,6,255) in both states.
        /// </summary>
        public static GUIStyle CellButtonWithArrowInvalid{
            get {
				return Get(ref cellButtonWithArrowInvalid,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 10, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGCellButtonWithArrowInvalid.Texture,
							textColor = new Color32(107, 0, 6, 255)
						},
						active = {
							background = BGBinaryResources.BGCellButtonWithArrowInvalidPressed.Texture,
							textColor = new Color32(107, 0, 6, 255)
						}
					});
            }
        }

        /// <summary>
        /// LB variant of CellButtonWithArrowInvalid.
        /// </summary>
        public static GUIStyle CellButtonWithArrowInvalidLB{
            get {
				return Get(ref cellButtonWithArrowInvalidLB,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 10, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = {
							background = BGBinaryResources.BGCellButtonWithArrowInvalidLB.Texture,
							textColor = new Color32(107, 0, 6, 255)
						},
						active = {
							background = BGBinaryResources.BGCellButtonWithArrowInvalidPressedLB.Texture,
							textColor = new Color32(107, 0, 6, 255)
						}
					});
            }
        }

        /// <summary>
        /// Reuses Button's BGButton textures, but with padding (16,16,2,3), font size 11 and text
        /// in Color32(48,82,99,255) in both states. It therefore looks like Button with wider side
        /// insets.
        /// </summary>
        public static GUIStyle ButtonBack{
            get {
				return Get(ref buttonBack,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						padding = new RectOffset(16, 16, 2, 3),
						alignment = TextAnchor.MiddleCenter,
						clipping = TextClipping.Clip,
						fontSize = 11,
						richText = false,
						normal = {
							background = BGBinaryResources.BGButton.Texture,
							textColor = new Color32(48, 82, 99, 255)
						},
						active = {
							background = BGBinaryResources.BGButtonPressed.Texture,
							textColor = new Color32(48, 82, 99, 255)
						}
					});
            }
        }

        /// <summary>
        /// Only a normal texture with no border, size or padding, so the image is scaled to
        /// whatever rect it is drawn in.
        /// </summary>
        public static GUIStyle ButtonFoldIn{
            get {
				return Get(ref buttonFoldIn,
                    () => new GUIStyle() {
						richText = false,
						normal = { background = BGBinaryResources.BGFoldIn.Texture }
					});
            }
        }

        /// <summary>
        /// Same as ButtonFoldIn with the fold-out image.
        /// </summary>
        public static GUIStyle ButtonFoldOut{
            get {
				return Get(ref buttonFoldOut,
                    () => new GUIStyle() {
						richText = false,
						normal = { background = BGBinaryResources.BGFoldOut.Texture }
					});
            }
        }

        /// <summary>
        /// White text in both states over the EntityId textures, with CellButton's spacing and
        /// wrapping.
        /// </summary>
        public static GUIStyle CellEntityId{
            get {
				return Get(ref cellEntityId,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 4, 4, 4),
						border = new RectOffset(8, 8, 8, 8),
						clipping = TextClipping.Clip,
						wordWrap = true,
						richText = false,
						normal = { background = BGBinaryResources.BGCellEntityId.Texture, textColor = Color.white },
						active = { background = BGBinaryResources.BGCellEntityIdPressed.Texture, textColor = Color.white }
					});
            }
        }

        /// <summary>
        /// 18x18 rather than the 22x22 used by the other icon buttons, with a pressed texture.
        /// </summary>
        public static GUIStyle ButtonGraphExpand{
            get {
				return Get(ref buttonGraphExpand,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 18,
						fixedHeight = 18,
						richText = false,
						normal = { background = BGBinaryResources.BGGraphExpand.Texture },
						active = { background = BGBinaryResources.BGGraphExpandPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Same 18x18 size as ButtonGraphExpand, with the collapse images.
        /// </summary>
        public static GUIStyle ButtonGraphCollapse{
            get {
				return Get(ref buttonGraphCollapse,
                    () => new GUIStyle() {
						border = new RectOffset(4, 4, 4, 4),
						fixedWidth = 18,
						fixedHeight = 18,
						richText = false,
						normal = { background = BGBinaryResources.BGGraphCollapse.Texture },
						active = { background = BGBinaryResources.BGGraphCollapsePressed.Texture }
					});
            }
        }

        /// <summary>
        /// Compact tab with bold text in Color32(102,144,165,255). Border right 12 and padding
        /// right 12 leave the right side of the texture unscaled and free of text.
        /// </summary>
        public static GUIStyle TabCompact{
            get {
				return Get(ref tabCompact,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 12, 2, 2),
						border = new RectOffset(4, 12, 4, 4),
						fontStyle = FontStyle.Bold,
						richText = false,
						normal = {
							background = BGBinaryResources.BGTabCompact.Texture,
							textColor = new Color32(102, 144, 165, 255)
						}
					});
            }
        }

        /// <summary>
        /// Same spacing as TabCompact, but with white text on the Active texture; it is a separate
        /// style, not the on state of TabCompact.
        /// </summary>
        public static GUIStyle TabCompactActive{
            get {
				return Get(ref tabCompactActive,
                    () => new GUIStyle() {
						padding = new RectOffset(8, 12, 2, 2),
						border = new RectOffset(4, 12, 4, 4),
						fontStyle = FontStyle.Bold,
						richText = false,
						normal = {
							background = BGBinaryResources.BGTabCompactActive.Texture,
							textColor = new Color32(255, 255, 255, 255)
						}
					});
            }
        }

        /// <summary>
        /// Border (2,2,0,2) has no top border, so the texture stretches from the top edge. Padding
        /// of 3 surrounds the tabs it contains.
        /// </summary>
        public static GUIStyle TabCompactBack{
            get {
				return Get(ref tabCompactBack,
                    () => new GUIStyle() {
						border = new RectOffset(2, 2, 0, 2),
						padding = new RectOffset(3, 3, 3, 3),
						richText = false,
						normal = { background = BGBinaryResources.BGTabCompactBack.Texture }
					});
            }
        }

        /// <summary>
        /// fixedHeight 18, with border left 18 keeping the left 18 texture pixels unscaled as the
        /// button widens. It has a pressed texture.
        /// </summary>
        public static GUIStyle NavBack{
            get {
				return Get(ref navBack,
                    () => new GUIStyle() {
						border = new RectOffset(18, 4, 4, 4),
						fixedHeight = 18,
						richText = false,
						normal = { background = BGBinaryResources.BGNavBack.Texture },
						active = { background = BGBinaryResources.BGNavBackPressed.Texture }
					});
            }
        }

        /// <summary>
        /// Mirror of NavBack: border right 18 keeps the right side unscaled, and the height is
        /// fixed at 18.
        /// </summary>
        public static GUIStyle NavForward{
            get {
				return Get(ref navForward,
                    () => new GUIStyle() {
						border = new RectOffset(4, 18, 4, 4),
						fixedHeight = 18,
						richText = false,
						normal = { background = BGBinaryResources.BGNavForward.Texture },
						active = { background = BGBinaryResources.BGNavForwardPressed.Texture }
					});
            }
        }

        /// <summary>
        /// fixedHeight 18 with border (1,1,1,8), keeping the bottom 8 texture rows unscaled; it has
        /// a pressed texture.
        /// </summary>
        public static GUIStyle NavMore{
            get {
				return Get(ref navMore,
                    () => new GUIStyle() {
						border = new RectOffset(1, 1, 1, 8),
						fixedHeight = 18,
						richText = false,
						normal = { background = BGBinaryResources.BGNavMore.Texture },
						active = { background = BGBinaryResources.BGNavMorePressed.Texture }
					});
            }
        }

	#endregion
	
	}
}
