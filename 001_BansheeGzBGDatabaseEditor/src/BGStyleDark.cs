/*
 * Lazily builds and caches the dark-themed GUIStyle objects the editor UI draws with: table cells
 * and headers, icon buttons, tabs, panes, drag indicators, and dark versions of several built-in
 * editor control styles. Each public static property pairs with a private static field and passes
 * that field by reference, together with a lambda that constructs the style, to Get. Get runs the
 * lambda only when the field is empty or, for styles that expect a texture, when the normal
 * background texture is gone. Textures come from BGBinaryResources, text colors are mostly fixed
 * greys, and rich text is off everywhere except LabelMultiline. Every caller receives the same
 * shared instance, so a caller that mutates a returned style changes it for every later reader
 * until Get rebuilds it.
 */
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    //styles are cached here to avoid GUIStyle(GUIStyle style) contructor to be called, since it takes some time
    public class BGStyleDark
    {
        /// <summary>
        /// Grey text color for the Editor_ styles; 180/255 gives about 0.706 per channel. Color is
        /// a struct and is copied into textColor when a style is built, so reassigning this public
        /// static only affects styles built after the change; cached styles keep the color they
        /// were created with.
        /// </summary>
        public static Color LabelColor = new Color(180f / 255, 180f / 255, 180f / 255);

        /// <summary>
        /// Cache slot for CellHeader. It is null until the first access, and Get overwrites it
        /// whenever the cached style's normal background reads as null.
        /// </summary>
        private static GUIStyle cellHeader;

        /// <summary>
        /// Centered 12-point header cell. RectOffset takes left, right, top, bottom, so a border of
        /// 8 on every side keeps an 8-pixel frame of the header texture unscaled while only the
        /// middle stretches: a 100x24 header stretches a middle region of 84x8 pixels.
        /// </summary>
        public static GUIStyle CellHeader
        {
            get
            {
    
                // The lambda is only invoked by Get when a rebuild is needed, so
                // BGBinaryResources.BGHeader.Texture is read on the first access and again only
                // after the cached background has been lost.
                return Get(ref cellHeader,()=>new GUIStyle{fontSize = 12, padding = new RectOffset(4, 4, 4, 4),border = new RectOffset(8, 8, 8, 8), alignment = TextAnchor.MiddleCenter, richText = false,   normal = {textColor = new Color(0.77f, 0.77f, 0.77f), background = BGBinaryResources.BGHeader.Texture}});
            }
        }
        private static GUIStyle cellHeaderLTB;

        /// <summary>
        /// Same padding, border, alignment and 12-point font as CellHeader; only the background
        /// texture differs. Because each lambda spells its values out, a change to shared header
        /// metrics has to be repeated in every header variant.
        /// </summary>
        public static GUIStyle CellHeaderLTB
        {
            get
            {
    
                return Get(ref cellHeaderLTB,()=>new GUIStyle{fontSize = 12, padding = new RectOffset(4, 4, 4, 4),border = new RectOffset(8, 8, 8, 8), alignment = TextAnchor.MiddleCenter, richText = false,   normal = {textColor = new Color(0.77f, 0.77f, 0.77f), background = BGBinaryResources.BGHeaderLTB.Texture}});
            }
        }
        private static GUIStyle cellHeaderLRB;

        /// <summary>
        /// Like CellHeader except for an 11-point font instead of 12 and the BGHeaderLRB texture.
        /// </summary>
        public static GUIStyle CellHeaderLRB
        {
            get
            {
    
                return Get(ref cellHeaderLRB,()=>new GUIStyle{fontSize = 11, padding = new RectOffset(4, 4, 4, 4),border = new RectOffset(8, 8, 8, 8), alignment = TextAnchor.MiddleCenter, richText = false,   normal = {textColor = new Color(0.77f, 0.77f, 0.77f), background = BGBinaryResources.BGHeaderLRB.Texture}});
            }
        }
        private static GUIStyle cellHeaderDesc;
        /// <summary>
        /// Shares its layout with CellHeaderAsc and differs only in texture. No fontSize is given,
        /// so it stays at GUIStyle's default of 0, which makes the font's own size apply rather
        /// than the 12 of CellHeader.
        /// </summary>
        public static GUIStyle CellHeaderDesc
        {
            get
            {
    
                // Border right is 16 instead of 8, so the right 16 pixels of the texture never
                // stretch: at 120 pixels wide, 120 - 8 - 16 = 96 middle pixels stretch, and
                // whatever is drawn in that right edge keeps its shape at any width.
                return Get(ref cellHeaderDesc,()=>new GUIStyle{padding = new RectOffset(4, 4, 4, 4),border = new RectOffset(8, 16, 8, 8), alignment = TextAnchor.MiddleCenter, richText = false,   normal = {textColor = new Color(0.77f, 0.77f, 0.77f), background = BGBinaryResources.BGHeaderDesc.Texture}});
            }
        }
        private static GUIStyle cellHeaderAsc;
        public static GUIStyle CellHeaderAsc
        {
            get
            {
    
                // Identical to CellHeaderDesc apart from the BGHeaderAsc texture, so the two can
                // be swapped on the same rect without the text moving.
                return Get(ref cellHeaderAsc,()=>new GUIStyle{padding = new RectOffset(4, 4, 4, 4),border = new RectOffset(8, 16, 8, 8), alignment = TextAnchor.MiddleCenter, richText = false,   normal = {textColor = new Color(0.77f, 0.77f, 0.77f), background = BGBinaryResources.BGHeaderAsc.Texture}});
            }
        }
        private static GUIStyle cell;
        /// <summary>
        /// Base data cell. normal is the resting look; active (while the mouse is held on it) and
        /// focused (while it has keyboard focus) both switch to BGCellActive with the same text
        /// color, so only the background changes when a cell is pressed or edited.
        /// </summary>
        public static GUIStyle Cell
        {
            get
            {
    
                // TextClipping.Clip cuts text at the cell edge instead of letting long values
                // spill into neighbouring cells, and richText off makes values containing
                // angle-bracket tags draw literally instead of being parsed as markup.
                return Get(ref cell,()=>new GUIStyle{
                    padding = new RectOffset(4, 4, 4, 4),
                    border = new RectOffset(8, 8, 8, 8),
                    clipping = TextClipping.Clip,
                    richText = false,
                    normal = {background = BGBinaryResources.BGCell.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
                    active = {background = BGBinaryResources.BGCellActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
                    focused = {background = BGBinaryResources.BGCellActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
                });
            }
        }
        private static GUIStyle cellLB;

        /// <summary>
        /// Identical to Cell except for the normal background texture; the active and focused
        /// states reuse Cell's BGCellActive texture.
        /// </summary>
        public static GUIStyle CellLB
        {
            get
            {
    
                return Get(ref cellLB,()=> new GUIStyle
                {
            padding = new RectOffset(4, 4, 4, 4),
            border = new RectOffset(8, 8, 8, 8),
            clipping = TextClipping.Clip,
            richText = false,
            normal = {background = BGBinaryResources.BGCellLB.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            active = {background = BGBinaryResources.BGCellActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            focused = {background = BGBinaryResources.BGCellActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        });
            }
        }
        private static GUIStyle cell2;
        /// <summary>
        /// Another Cell variant that differs only in its normal texture, BGCell2, keeping the same
        /// padding, border, clipping and BGCellActive pressed and focused look.
        /// </summary>
        public  static GUIStyle Cell2
        {
            get
            {
    
                return Get(ref cell2,()=> new GUIStyle
                {
            padding = new RectOffset(4, 4, 4, 4),
            border = new RectOffset(8, 8, 8, 8),
            clipping = TextClipping.Clip,
            richText = false,
            normal = {background = BGBinaryResources.BGCell2.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            active = {background = BGBinaryResources.BGCellActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            focused = {background = BGBinaryResources.BGCellActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        }
                );

            }
        }
        private static GUIStyle cell2LB;

        /// <summary>
        /// Cell2 with the BGCell2LB normal texture; every other value matches Cell.
        /// </summary>
        public static GUIStyle Cell2LB
        {
            get
            {
    
                return Get(ref cell2LB,() => new GUIStyle
                {
            padding = new RectOffset(4, 4, 4, 4),
            border = new RectOffset(8, 8, 8, 8),
            clipping = TextClipping.Clip,
            richText = false,
            normal = {background = BGBinaryResources.BGCell2LB.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            active = {background = BGBinaryResources.BGCellActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            focused = {background = BGBinaryResources.BGCellActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        }
                );

            }
        }
        private static GUIStyle cellSelected;
        /// <summary>
        /// Unlike Cell, the active state here sets only a background and no text color, and there
        /// is no focused entry, so only the normal and pressed backgrounds are defined for a
        /// selected cell.
        /// </summary>
        public static GUIStyle CellSelected
        {
            get
            {
    
                return Get(ref cellSelected,()=>new GUIStyle
        {
                padding = new RectOffset(4, 4, 4, 4), border = new RectOffset(8, 8, 8, 8),
                clipping = TextClipping.Clip,
                richText = false,
                normal = {textColor = new Color(0.77f, 0.77f, 0.77f), background = BGBinaryResources.BGCellSelected.Texture},
                active = {background = BGBinaryResources.BGCellActive.Texture}
        }
                               );

            }
        }
        private static GUIStyle cellPopup;
        /// <summary>
        /// Popup-style cell. Right padding 18 with MiddleRight alignment ends the text 18 pixels
        /// before the right edge: in a 120-pixel cell the text area runs from x 0 to x 102. The
        /// right border of 20 keeps that end of the texture unstretched, so whatever is drawn there
        /// stays clear of the text.
        /// </summary>
        public static GUIStyle CellPopup
        {
            get
            {
    
                // Left and bottom padding are 0, so right-aligned text that fills the cell reaches
                // the left edge; the top padding of 4 shifts the vertical centre of the text down
                // by 2 pixels compared with no padding.
                return Get(ref cellPopup,()=> new GUIStyle
        {
            padding = new RectOffset(0, 18, 4, 0),
            border = new RectOffset(4, 20, 18, 2), clipping = TextClipping.Clip,
            alignment = TextAnchor.MiddleRight,
            richText = false,
            normal = {background = BGBinaryResources.BGCellPopup.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            active = {background = BGBinaryResources.BGCellPopupActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            focused = {background = BGBinaryResources.BGCellPopupActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        }
                );

            }
        }
        private static GUIStyle cellPopupLB;
        /// <summary>
        /// Same as CellPopup except for the LB textures and UpperRight alignment, which puts the
        /// text at the top of the cell instead of the vertical middle; with top padding 4 it starts
        /// 4 pixels down.
        /// </summary>
        public static GUIStyle CellPopupLB
        {
            get
            {
    
                return Get(ref cellPopupLB,()=>new GUIStyle
        {
            padding = new RectOffset(0, 18, 4, 0),
            border = new RectOffset(4, 20, 18, 2), clipping = TextClipping.Clip,
            alignment = TextAnchor.UpperRight,
            richText = false,
            normal = {background = BGBinaryResources.BGCellPopupLB.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            active = {background = BGBinaryResources.BGCellPopupActiveLB.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            focused = {background = BGBinaryResources.BGCellPopupActiveLB.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        }
                );

            }
        }
        private static GUIStyle cellToggle;

        /// <summary>
        /// Toggle cell. GUIStyle draws onNormal while the toggle value is true, so BGCellToggleOn
        /// replaces BGCellToggle when checked. Right padding 22 reserves a 22-pixel strip at the
        /// right for that part of the texture, and right-aligned text ends just left of it.
        /// </summary>
        public static GUIStyle CellToggle
        {
            get
            {
    
                // Border top 19 and bottom 2 keep 21 rows unstretched, so a 24-pixel-high cell
                // stretches only 3 rows of the middle; the right border of 22 matches the right
                // padding.
                return Get(ref cellToggle,()=>new GUIStyle
        {padding = new RectOffset(0, 22, 0, 0), border = new RectOffset(4, 22, 19, 2),
         alignment = TextAnchor.MiddleRight, richText = false,
         normal = {background = BGBinaryResources.BGCellToggle.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
         onNormal = {background = BGBinaryResources.BGCellToggleOn.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        }
                );

            }
        }
        private static GUIStyle cellToggleLB;
        /// <summary>
        /// CellToggle with the LB textures for both the off and on states and identical metrics.
        /// </summary>
        public static GUIStyle CellToggleLB
        {
            get
            {
    
                return Get(ref cellToggleLB,()=>new GUIStyle
        {padding = new RectOffset(0, 22, 0, 0), border = new RectOffset(4, 22, 19, 2), alignment = TextAnchor.MiddleRight, richText = false,
            normal = {background = BGBinaryResources.BGCellToggleLB.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            onNormal =
                {background = BGBinaryResources.BGCellToggleOnLB.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        }
                );

            }
        }
        private static GUIStyle cellButton;
        /// <summary>
        /// Button-like cell with 8 pixels of left padding instead of Cell's 4. wordWrap is on, so
        /// long text breaks onto further lines and is then clipped at the rect; pressing swaps the
        /// texture and darkens the text from 0.77 to 0.65 grey.
        /// </summary>
        public static GUIStyle CellButton
        {
            get
            {
    
                // 0.77 grey is about 196/255 per channel and is the default text color of most
                // styles in this class.
                return Get(ref cellButton, ()=>new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 8, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {background = BGBinaryResources.BGCellButton.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
                    active = {background = BGBinaryResources.BGCellButtonPressed.Texture, textColor = new Color(0.65f, 0.65f, 0.65f)}
                }
                );

            }
        }
        private static GUIStyle cellButtonLB;

        /// <summary>
        /// CellButton with the LB textures for both states; colors and metrics are unchanged.
        /// </summary>
        public static GUIStyle CellButtonLB
        {
            get
            {
    
                return Get(ref cellButtonLB, ()=> new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 8, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {background = BGBinaryResources.BGCellButtonLB.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
                    active = {background = BGBinaryResources.BGCellButtonPressedLB.Texture, textColor = new Color(0.65f, 0.65f, 0.65f)}
                }
                );

            }
        }
        private static GUIStyle cellButtonNoValue;
        /// <summary>
        /// Dimmer text than CellButton, 0.61 at rest and 0.55 pressed against 0.77 and 0.65, with
        /// the same padding, border and wrapping, so it reads fainter than a CellButton drawn next
        /// to it.
        /// </summary>
        public static GUIStyle CellButtonNoValue
        {
            get
            {
    
                return Get(ref cellButtonNoValue,() => new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 8, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {background = BGBinaryResources.BGCellButtonNoValue.Texture, textColor = new Color(0.61f, 0.61f, 0.61f)},
                    active = {background = BGBinaryResources.BGCellButtonNoValuePressed.Texture, textColor = new Color(0.55f, 0.55f, 0.55f)}
                }
                );

            }
        }
        private static GUIStyle cellButtonNoValueLB;

        /// <summary>
        /// The LB texture pair with the same dimmed colors as CellButtonNoValue.
        /// </summary>
        public static GUIStyle CellButtonNoValueLB
        {
            get
            {
    
                return Get(ref cellButtonNoValueLB, ()=>new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 8, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {background = BGBinaryResources.BGCellButtonNoValueLB.Texture, textColor = new Color(0.61f, 0.61f, 0.61f)},
                    active = {background = BGBinaryResources.BGCellButtonNoValuePressedLB.Texture, textColor = new Color(0.55f, 0.55f, 0.55f)}
                }
                );

            }
        }
        private static GUIStyle tableName;
        /// <summary>
        /// fixedHeight 18 makes the layout always give this label 18 pixels of height regardless of
        /// font; with 2 pixels of top and bottom padding, 14 pixels remain for the bold text, which
        /// sits between 14 pixels of left and 20 of right padding.
        /// </summary>
        public static GUIStyle TableName
        {
            get
            {
    
                return Get(ref tableName,()=>new GUIStyle
        {
                        padding = new RectOffset(14, 20, 2, 2),
            border = new RectOffset(8, 8, 8, 8),
            fixedHeight = 18, fontStyle = FontStyle.Bold, richText = false,
            normal = {background = BGBinaryResources.BGTableName.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        }
                );

            }
        }
        private static GUIStyle splitterPaneLeft;
        /// <summary>
        /// The left pane has no right margin and the right pane has no left margin, so placed side
        /// by side in a horizontal layout the two meet without a gap while the other sides keep 2
        /// pixels.
        /// </summary>
        public static GUIStyle SplitterPaneLeft
        {
            get
            {
    
                return Get(ref splitterPaneLeft,()=> new GUIStyle
        {padding = new RectOffset(4, 4, 4, 4), margin = new RectOffset(2, 0, 2, 2), border = new RectOffset(4, 4, 4, 4), richText = false,
         normal = {background = BGBinaryResources.BGSplitPaneL.Texture}}
                );

            }
        }
        private static GUIStyle splitterPaneRight;
        public static GUIStyle SplitterPaneRight
        {
            get
            {
    
                // Mirror of SplitterPaneLeft: margin 0 on the left, 2 elsewhere, with the same
                // 4-pixel border and padding and its own BGSplitPaneR texture.
                return Get(ref splitterPaneRight, ()=> new GUIStyle
        {padding = new RectOffset(4, 4, 4, 4), margin = new RectOffset(0, 2, 2, 2), border = new RectOffset(4, 4, 4, 4), richText = false,
         normal = {background = BGBinaryResources.BGSplitPaneR.Texture}}
                );

            }
        }
        private static GUIStyle buttonAdd;
        /// <summary>
        /// 22x22 icon button. fixedWidth and fixedHeight override layout sizing, so GUILayout gives
        /// it exactly 22 pixels each way regardless of content; active swaps to the pressed texture
        /// while the mouse is held. Many icon styles further down reuse these numbers.
        /// </summary>
        public static GUIStyle ButtonAdd
        {
            get
            {
    
                return Get(ref buttonAdd,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGButtonAdd.Texture},
            active = {background = BGBinaryResources.BGButtonAddPressed.Texture}
        }
                );

            }
        }
        private static GUIStyle buttonDelete;

        /// <summary>
        /// No fixed size, so it takes whatever rect or layout space it is given. Border top 16 and
        /// bottom 4 keep those rows unstretched: drawn 30 pixels high, 30 - 16 - 4 = 10 middle rows
        /// stretch.
        /// </summary>
        public static GUIStyle ButtonDelete
        {
            get
            {
    
                return Get(ref buttonDelete, ()=>new GUIStyle
        {
            border = new RectOffset(2, 2, 16, 4), richText = false,
            normal = {background = BGBinaryResources.BGButtonDelete.Texture},
            active = {background = BGBinaryResources.BGButtonDeletePressed.Texture}
        }
                );

            }
        }
        private static GUIStyle buttonDeleteNB;
        /// <summary>
        /// Same border as ButtonDelete; only the normal and pressed textures differ.
        /// </summary>
        public static GUIStyle ButtonDeleteNB
        {
            get
            {
    
                return Get(ref buttonDeleteNB, ()=>new GUIStyle
        {
            border = new RectOffset(2, 2, 16, 4), richText = false,
            normal = {background = BGBinaryResources.BGButtonDeleteNB.Texture},
            active = {background = BGBinaryResources.BGButtonDeleteNBPressed.Texture}
        }
                );

            }
        }
        private static GUIStyle pane;
        /// <summary>
        /// Generic padded box with a 2-pixel unstretched frame and 4 pixels of margin and padding
        /// on every side; its text color is the common 0.77 grey.
        /// </summary>
        public static GUIStyle Pane
        {
            get
            {
    
                return Get(ref pane,()=> new GUIStyle{border = new RectOffset(2, 2, 2, 2), padding = new RectOffset(4, 4, 4, 4), margin = new RectOffset(4,4,4,4), richText = false,
         normal = {textColor = new Color(0.77f, 0.77f, 0.77f), background = BGBinaryResources.BGSplitPane.Texture}}
                );

            }
        }
        private static GUIStyle labelMultiline;
        /// <summary>
        /// The only style in this class with richText on, so tags in its text render as formatting.
        /// It has no background texture and therefore passes noTexture: without it Get would find
        /// normal.background null on every call and build a new style each time.
        /// </summary>
        public static GUIStyle LabelMultiline
        {
            get
            {
    
                // LowerCenter with wordWrap centres each wrapped line and pushes the block to the
                // bottom of the rect when the rect is taller than the text.
                return Get(ref labelMultiline, ()=> new GUIStyle
                {
                    border = new RectOffset(4, 4, 4, 4), wordWrap = true, richText = true,
                    alignment = TextAnchor.LowerCenter
                },noTexture:true);

            }            
        }

        #region Editor GUIStyles
        private static GUIStyle editor_label;

        /// <summary>
        /// Label style whose normal text uses LabelColor while every other state, including all the
        /// on states, uses opaque black; it sets zero border and overflow and 4/4/2/2 margins.
        /// </summary>
        public static GUIStyle Editor_label
        {
            get
            {
                // The font is taken from the active skin's built-in style named "label" through
                // GUIStyle's string conversion, so the result depends on the skin that is active
                // when this lambda runs.
                return Get(ref editor_label, () => new GUIStyle
                {
                    border = new RectOffset(0, 0, 0, 0),
                    padding = new RectOffset(2, 2, 1, 2),
                    margin = new RectOffset(4, 4, 2, 2),
                    overflow = new RectOffset(0, 0, 0, 0),
                    font = new GUIStyle("label").font,
                    clipping = TextClipping.Clip,
                    richText = false,
                    active = {textColor = new Color(0f, 0f, 0f, 1f)},
                    focused = {textColor = new Color(0f, 0f, 0f, 1f)},
                    hover = {textColor = new Color(0f, 0f, 0f, 1f)},
                    normal = {textColor = LabelColor},
                    onActive = {textColor = new Color(0f, 0f, 0f, 1f)},
                    onFocused = {textColor = new Color(0f, 0f, 0f, 1f)},
                    onHover = {textColor = new Color(0f, 0f, 0f, 1f)},
                    onNormal = {textColor = new Color(0f, 0f, 0f, 1f)}
                });
            }
        }

        private static GUIStyle editor_textField;

        /// <summary>
        /// LabelColor | BGBinaryResources.EditorTextFieldNormal.Texture | BGBinaryResources.EditorTextFieldFocused.Texture
        /// </summary>
        public static GUIStyle Editor_textField
        {
            get
            {
                return Get(ref editor_textField, () => new GUIStyle
                {
                    border = new RectOffset(3, 3, 3, 3),
                    padding = new RectOffset(3, 3, 1, 2),
                    margin = new RectOffset(4, 4, 2, 2),
                    overflow = new RectOffset(0, 0, 0, 0),
                    clipping = TextClipping.Clip,
                    imagePosition = ImagePosition.TextOnly,
                    richText = false,
                    active = {textColor = LabelColor},
                    focused = {textColor = LabelColor, background = BGBinaryResources.EditorTextFieldFocused.Texture},
                    hover = {textColor = LabelColor},
                    normal = {textColor = LabelColor, background = BGBinaryResources.EditorTextFieldNormal.Texture},
                    onActive = {textColor = LabelColor},
                    onFocused = {textColor = LabelColor},
                    onHover = {textColor = LabelColor},
                    onNormal = {textColor = LabelColor}
                });
            }
        }

        private static GUIStyle editor_toggle;

        /// <summary>
        /// LabelColor | BGBinaryResources.EditorToggleActive.Texture 
        /// LabelColor | BGBinaryResources.EditorToggleFocused.Texture 
        /// LabelColor |  BGBinaryResources.EditorToggleNormal.Texture 
        /// LabelColor | BGBinaryResources.EditorToggleOnActive.Texture 
        /// LabelColor | BGBinaryResources.EditorToggleOnFocused.Texture 
        /// LabelColor | BGBinaryResources.EditorToggleOnNormal.Texture 
        /// </summary>
        public static GUIStyle Editor_toggle
        {
            get
            {
                return Get(ref editor_toggle, () => new GUIStyle
                {
                    border = new RectOffset(16, 0, 15, 0),
                    padding = new RectOffset(15, 3, 1, 2),
                    margin = new RectOffset(4, 4, 2, 2),
                    overflow = new RectOffset(0, 0, -3, 1),
                    clipping = TextClipping.Clip,
                    richText = false,
                    active = {textColor = LabelColor, background = BGBinaryResources.EditorToggleActive.Texture},
                    focused = {textColor = LabelColor, background = BGBinaryResources.EditorToggleFocused.Texture},
                    hover = {textColor = LabelColor},
                    normal = {textColor = LabelColor, background = BGBinaryResources.EditorToggleNormal.Texture},
                    onActive = {textColor = LabelColor, background = BGBinaryResources.EditorToggleOnActive.Texture},
                    onFocused = {textColor = LabelColor, background = BGBinaryResources.EditorToggleOnFocused.Texture},
                    onHover = {textColor = LabelColor},
                    onNormal = {textColor = LabelColor, background = BGBinaryResources.EditorToggleOnNormal.Texture}
                });
            }
        }
        private static GUIStyle editor_textArea;

        /// <summary>
        /// LabelColor | BGBinaryResources.EditorTextAreaFocused.Texture | BGBinaryResources.EditorTextAreaNormal.Texture
        /// </summary>
        public static GUIStyle Editor_textArea
        {
            get
            {
                return Get(ref editor_textArea, () => new GUIStyle
                {
                    border = new RectOffset(2, 2, 2, 2),
                    padding = new RectOffset(3, 3, 1, 2),
                    margin = new RectOffset(4, 4, 2, 2),
                    overflow = new RectOffset(0, 0, 0, 0),
                    clipping = TextClipping.Clip,
                    wordWrap = true,
                    richText = false,
                    active = {textColor = LabelColor},
                    focused = {textColor = LabelColor, background = BGBinaryResources.EditorTextAreaFocused.Texture},
                    hover = {textColor = LabelColor},
                    normal = {textColor = LabelColor, background = BGBinaryResources.EditorTextAreaNormal.Texture},
                    onActive = {textColor = LabelColor},
                    onFocused = {textColor = LabelColor},
                    onHover = {textColor = LabelColor},
                    onNormal = {textColor = LabelColor}
                });
            }
        }
        private static GUIStyle editor_HelpBox;

        /// <summary>
        /// Help box style with 4-pixel border and margin, wrapped clipped text, and textures for
        /// normal and onNormal only; the font is copied from the active skin's "HelpBox" style when
        /// the lambda runs.
        /// </summary>
        public static GUIStyle Editor_HelpBox
        {
            get
            {
                // The lambda has a block body so one local grey can be reused across six states.
                return Get(ref editor_HelpBox, () =>
                {
                    // 0.705 per channel is close to LabelColor's 180/255, about 0.706, but is a
                    // separate value, so changing LabelColor does not affect this style. The
                    // normal state repeats the same RGB with an alpha below 1, so resting text is
                    // partly transparent while the other states are opaque.
                    var color = new Color(0.705f, 0.705f, 0.705f);
                    return new GUIStyle
                    {
                        border = new RectOffset(4, 4, 4, 4),
                        padding = new RectOffset(4, 4, 3, 3),
                        margin = new RectOffset(4, 4, 4, 4),
                        overflow = new RectOffset(0, 0, 0, 0),
                        font = new GUIStyle("HelpBox").font,
                        clipping = TextClipping.Clip,
                        wordWrap = true,
                        richText = false,
                        active = {textColor = color},
                        focused = {textColor = color},
                        hover = {textColor = color},
                        normal = {textColor = new Color(0.705f, 0.705f, 0.705f, 0.8193277f), background = BGBinaryResources.EditorHelpBoxNormal.Texture},
                        onActive = {textColor = color},
                        onFocused = {textColor = color},
                        onHover = {textColor = color},
                        onNormal = {textColor = color, background = BGBinaryResources.EditorHelpBoxOnNormal.Texture}
                    };
                });
            }
        }

        private static GUIStyle editor_Toggle;

        /// <summary>
        /// label color + 
        /// BGBinaryResources.EditorToggleActive.Texture 
        /// BGBinaryResources.EditorToggleFocused.Texture 
        /// BGBinaryResources.EditorToggleNormal.Texture 
        /// BGBinaryResources.EditorToggleOnActive.Texture 
        /// BGBinaryResources.EditorToggleOnFocused.Texture 
        /// BGBinaryResources.EditorToggleOnNormal.Texture 
        /// </summary>
        public static GUIStyle Editor_Toggle
        {
            get
            {
                return Get(ref editor_Toggle, () => new GUIStyle
                {
                    border = new RectOffset(16, 0, 15, 0),
                    padding = new RectOffset(15, 3, 1, 2),
                    margin = new RectOffset(4, 4, 2, 2),
                    overflow = new RectOffset(0, 0, -3, 1),
                    clipping = TextClipping.Clip,
                    richText = false,
                    active = {textColor = LabelColor, background = BGBinaryResources.EditorToggleActive.Texture},
                    focused = {textColor = LabelColor, background = BGBinaryResources.EditorToggleFocused.Texture},
                    hover = {textColor = LabelColor},
                    normal = {textColor = LabelColor, background = BGBinaryResources.EditorToggleNormal.Texture},
                    onActive = {textColor = LabelColor, background = BGBinaryResources.EditorToggleOnActive.Texture},
                    onFocused = {textColor = LabelColor, background = BGBinaryResources.EditorToggleOnFocused.Texture},
                    onHover = {textColor = LabelColor},
                    onNormal = {textColor = LabelColor, background = BGBinaryResources.EditorToggleOnNormal.Texture},
                });
            }
        }
        private static GUIStyle editor_MiniPopup;

        /// <summary>
        /// Mini popup pinned to 15 pixels high. The right border of 14 keeps the right end of the
        /// popup texture unstretched and the right padding of 12 keeps left-aligned text off it.
        /// Hover turns text white; onActive, onFocused and onNormal use 0.878 grey, about 224/255,
        /// and onHover black.
        /// </summary>
        public static GUIStyle Editor_MiniPopup
        {
            get
            {
                return Get(ref editor_MiniPopup, () => new GUIStyle
                {
                    border = new RectOffset(6, 14, 12, 4),
                    padding = new RectOffset(6, 12, 2, 2),
                    margin = new RectOffset(4, 4, 2, 2),
                    overflow = new RectOffset(0, 0, -1, 2),
                    font = new GUIStyle("MiniPopup").font,
                    clipping = TextClipping.Clip,
                    alignment = TextAnchor.MiddleLeft,
                    richText = false,
                    fixedHeight = 15,
                    active = {textColor = LabelColor, background = BGBinaryResources.EditorMiniPopupActive.Texture},
                    focused = {textColor = LabelColor, background = BGBinaryResources.EditorMiniPopupFocused.Texture},
                    hover = {textColor = new Color(1f, 1f, 1f, 1f)},
                    normal = {textColor = LabelColor, background = BGBinaryResources.EditorMiniPopupNormal.Texture},
                    onActive = {textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f)},
                    onFocused = {textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f)},
                    onHover = {textColor = new Color(0f, 0f, 0f, 1f)},
                    onNormal = {textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f)}
                });
            }
        }
        private static GUIStyle editor_miniButtonLeft;

        /// <summary>
        /// Left piece of a segmented mini button row. It has no right margin, Editor_miniButtonMid
        /// has none on either side and Editor_miniButtonRight none on the left, so laid out left,
        /// middle, right in a horizontal group they touch, while the outer ends keep 4 pixels.
        /// </summary>
        public static GUIStyle Editor_miniButtonLeft
        {
            get
            {
                // Each state, including the three on states, has its own texture; the on states
                // are drawn when the control is in its on state, for example when used as a
                // toggle, and lighten the text to the same 0.878 grey as the mini popup.
                return Get(ref editor_miniButtonLeft, () => new GUIStyle
                {
                    border = new RectOffset(4, 2, 12, 4),
                    padding = new RectOffset(6, 6, 2, 2),
                    margin = new RectOffset(4, 0, 2, 2),
                    overflow = new RectOffset(0, 0, -1, 2),
                    font = new GUIStyle("miniButtonLeft").font,
                    clipping = TextClipping.Clip,
                    alignment = TextAnchor.MiddleCenter,
                    richText = false,
                    active = {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonLeftActive.Texture},
                    focused =
                        {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonLeftFocused.Texture},
                    hover = {textColor = new Color(1f, 1f, 1f, 1f)},
                    normal = {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonLeftNormal.Texture},
                    onActive = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonLeftOnActive.Texture
                    },
                    onFocused = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonLeftOnFocused.Texture
                    },
                    onHover = {textColor = new Color(0f, 0f, 0f, 1f)},
                    onNormal = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonLeftOnNormal.Texture
                    }
                });
            }
        }
        private static GUIStyle editor_miniButton;

        /// <summary>
        /// Standalone mini button with 6-pixel left and right borders and 4-pixel margins on both
        /// sides, unlike the segmented left, middle and right pieces; states and colors follow the
        /// same pattern as Editor_miniButtonLeft.
        /// </summary>
        public static GUIStyle Editor_miniButton
        {
            get
            {
                return Get(ref editor_miniButton, () => new GUIStyle
                {
                    border = new RectOffset(6, 6, 12, 4),
                    padding = new RectOffset(6, 6, 2, 2),
                    margin = new RectOffset(4, 4, 2, 2),
                    overflow = new RectOffset(0, 0, -1, 2),
                    font = new GUIStyle("miniButton").font,
                    clipping = TextClipping.Clip,
                    alignment = TextAnchor.MiddleCenter,
                    richText = false,
                    active = {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonActive.Texture},
                    focused = {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonFocused.Texture},
                    hover = {textColor = new Color(1f, 1f, 1f, 1f)},
                    normal = {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonNormal.Texture},
                    onActive = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonOnActive.Texture
                    },
                    onFocused = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonOnFocused.Texture
                    },
                    onHover = {textColor = new Color(0f, 0f, 0f, 1f)},
                    onNormal = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonOnNormal.Texture
                    }
                });
            }
        }
        private static GUIStyle editor_miniButtonMid;

        /// <summary>
        /// Middle segment: borders of 3 on each side against 6 for Editor_miniButton, and zero left
        /// and right margins so it sits flush between a left and a right piece.
        /// </summary>
        public static GUIStyle Editor_miniButtonMid
        {
            get
            {
                return Get(ref editor_miniButtonMid, () => new GUIStyle
                {
                    border = new RectOffset(3, 3, 12, 4),
                    padding = new RectOffset(6, 6, 2, 2),
                    margin = new RectOffset(0, 0, 2, 2),
                    overflow = new RectOffset(0, 0, -1, 2),
                    font = new GUIStyle("miniButtonMid").font,
                    clipping = TextClipping.Clip,
                    alignment = TextAnchor.MiddleCenter,
                    richText = false,
                    active = {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonMidActive.Texture},
                    focused = {
                        textColor = LabelColor,
                        background = BGBinaryResources.EditorMiniButtonMidFocused.Texture
                    },
                    hover = {textColor = new Color(1f, 1f, 1f, 1f)},
                    normal = {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonMidNormal.Texture},
                    onActive = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonMidOnActive.Texture
                    },
                    onFocused = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonMidOnFocused.Texture
                    },
                    onHover = {textColor = new Color(0f, 0f, 0f, 1f)},
                    onNormal = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonMidOnNormal.Texture
                    }
                });
            }
        }
        private static GUIStyle editor_miniButtonRight;

        /// <summary>
        /// Right segment: border 2 on the left and 4 on the right, and margin 0 on the left with 4
        /// on the right, mirroring Editor_miniButtonLeft.
        /// </summary>
        public static GUIStyle Editor_miniButtonRight
        {
            get
            {
                return Get(ref editor_miniButtonRight, () => new GUIStyle
                {
                    border = new RectOffset(2, 4, 12, 4),
                    padding = new RectOffset(6, 6, 2, 2),
                    margin = new RectOffset(0, 4, 2, 2),
                    overflow = new RectOffset(0, 0, -1, 2),
                    font = new GUIStyle("miniButtonRight").font,
                    clipping = TextClipping.Clip,
                    alignment = TextAnchor.MiddleCenter,
                    richText = false,
                    active = {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonRightActive.Texture},
                    focused =
                        {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonRightFocused.Texture},
                    hover = {textColor = new Color(1f, 1f, 1f, 1f)},
                    normal = {textColor = LabelColor, background = BGBinaryResources.EditorMiniButtonRightNormal.Texture},
                    onActive = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonRightOnActive.Texture
                    },
                    onFocused = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonRightOnFocused.Texture
                    },
                    onHover = {textColor = new Color(0f, 0f, 0f, 1f)},
                    onNormal = {
                        textColor = new Color(0.8784314f, 0.8784314f, 0.8784314f, 1f),
                        background = BGBinaryResources.EditorMiniButtonRightOnNormal.Texture
                    }
                });
            }
        }
        #endregion
        private static GUIStyle logo;
        /// <summary>
        /// Padded box showing BGLogo as its normal background; no border is set, so the whole
        /// texture scales with the rect.
        /// </summary>
        public static GUIStyle Logo
        {
            get
            {
    
                return Get(ref logo,()=>new GUIStyle
        {margin = new RectOffset(4, 4, 4, 4), padding = new RectOffset(4, 4, 4, 4), richText = false,
         normal = {background = BGBinaryResources.BGLogo.Texture}}
                );

            }
        }
        private static GUIStyle tableBack;
        /// <summary>
        /// Text color here is a fixed opaque Color32 instead of the 0.77 grey used elsewhere;
        /// Color32 converts its 0-255 channels to 0-1 floats when assigned to textColor. Text is
        /// left-aligned and vertically centred.
        /// </summary>
        public static GUIStyle TableBack
        {
            get
            {
    
                return Get(ref tableBack,()=>new GUIStyle
        {border = new RectOffset(2, 2, 2, 2), padding = new RectOffset(4, 4, 4, 4), alignment = TextAnchor.MiddleLeft, richText = false,
         normal = {background = BGBinaryResources.BGTableBack.Texture, textColor = new Color32(122, 159, 178, 255)}}
                );

            }
        }
        private static GUIStyle settings;
        /// <summary>
        /// Same 22x22 icon layout as ButtonAdd with its own normal and pressed textures;
        /// SettingsRed further down differs only in texture.
        /// </summary>
        public static GUIStyle Settings
        {
            get
            {
    
                return Get(ref settings, ()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGButtonSettings.Texture},
            active = {background = BGBinaryResources.BGButtonSettingsPressed.Texture}
        }
                );

            }
        }
        private static GUIStyle cellIncluded;
        /// <summary>
        /// Border 12 on all sides keeps a wider unstretched frame than Cell's 8: a 60-pixel-wide
        /// cell stretches only its middle 36 pixels, so narrower rects leave little or no middle to
        /// stretch.
        /// </summary>
        public static GUIStyle CellIncluded
        {
            get
            {
    
                return Get(ref cellIncluded,()=>new GUIStyle
        {border = new RectOffset(12, 12, 12, 12), padding = new RectOffset(4, 4, 4, 4), alignment = TextAnchor.MiddleLeft,
         clipping = TextClipping.Clip, richText = false,
         normal = {background = BGBinaryResources.BGCellIncluded.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}}
                );

            }
        }
        private static GUIStyle button;
        /// <summary>
        /// General text button: 6 pixels of side padding, 2 on top and 3 at the bottom, a 1-pixel
        /// margin, centred clipped text, and the same 0.77 grey in the normal and pressed states.
        /// </summary>
        public static GUIStyle Button
        {
            get
            {
    
                return Get(ref button, ()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), padding = new RectOffset(6, 6, 2, 3), margin = new RectOffset(1, 1, 1, 1),
            alignment = TextAnchor.MiddleCenter, clipping = TextClipping.Clip, richText = false,
            normal = {background = BGBinaryResources.BGButton.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            active = {background = BGBinaryResources.BGButtonPressed.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        }
                );

            }
        }
        public static GUIStyle ButtonNoValue
        {
            get
            {
    
                return Get(ref button, () => new GUIStyle
                {
                    border = new RectOffset(4, 4, 4, 4), padding = new RectOffset(6, 6, 2, 3), margin = new RectOffset(1, 1, 1, 1),
                    alignment = TextAnchor.MiddleCenter, clipping = TextClipping.Clip, richText = false,
                    normal = {background = BGBinaryResources.BGButton.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
                    active = {background = BGBinaryResources.BGButtonPressed.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
                }
                );

            }
        }
        private static GUIStyle tab;
        /// <summary>
        /// fixedHeight 19 fixes the tab height. onNormal gives the BGTabFocus look when the tab is
        /// drawn in its on state, as GUI toolbars do for the selected entry, while active shows the
        /// pressed texture during a click.
        /// </summary>
        public static GUIStyle Tab
        {
            get
            {
    
                return Get(ref tab,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), padding = new RectOffset(5, 5, 0, 0), alignment = TextAnchor.MiddleCenter,
            fixedHeight = 19, richText = false,
            normal = {background = BGBinaryResources.BGTab.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            active = {background = BGBinaryResources.BGTabPressed.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            onNormal = {background = BGBinaryResources.BGTabFocus.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        }
                );

            }
        }
        private static GUIStyle attention;
        /// <summary>
        /// 1 pixel of padding keeps centred text close to the edges of the BGAttention box.
        /// </summary>
        public static GUIStyle Attention
        {
            get
            {
    
                return Get(ref attention,()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), padding = new RectOffset(1, 1, 1, 1), alignment = TextAnchor.MiddleCenter, richText = false,
         normal = {background = BGBinaryResources.BGAttention.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}}
                );

            }
        }
        private static GUIStyle copy;

        /// <summary>
        /// Only a background texture and a 4-pixel border; no size, padding or text color is set.
        /// </summary>
        public static GUIStyle Copy
        {
            get
            {
    
                return Get(ref copy, ()=>new GUIStyle{border = new RectOffset(4, 4, 4, 4), richText = false, normal = {background = BGBinaryResources.BGCopy.Texture}}
                );

            }
        }
        private static GUIStyle menu;
        /// <summary>
        /// Border top 17 and bottom 4 keep the top 17 and bottom 4 rows of the texture unstretched
        /// when the rect is taller than the image; active shows BGMenuPressed.
        /// </summary>
        public static GUIStyle Menu
        {
            get
            {
    
                return Get(ref menu, ()=>new GUIStyle
        {
            border = new RectOffset(2, 2, 17, 4), richText = false,
            normal = {background = BGBinaryResources.BGMenu.Texture},
            active = {background = BGBinaryResources.BGMenuPressed.Texture}
        }
                );

            }
        }
        private static GUIStyle removeNullable;

        /// <summary>
        /// Background-only box with an 8-pixel border and 4-pixel padding; RemoveNullableLB differs
        /// only in texture.
        /// </summary>
        public static GUIStyle RemoveNullable
        {
            get
            {
    
                return Get(ref removeNullable,()=>new GUIStyle{border = new RectOffset(8, 8, 8, 8), padding = new RectOffset(4, 4, 4, 4), richText = false,
         normal = {background = BGBinaryResources.BGRemoveNullable.Texture}}
                );

            }
        }
        private static GUIStyle removeNullableLB;
        public static GUIStyle RemoveNullableLB
        {
            get
            {
    
                return Get(ref removeNullableLB,()=>new GUIStyle
        {border = new RectOffset(8, 8, 8, 8), padding = new RectOffset(4, 4, 4, 4), richText = false,
         normal = {background = BGBinaryResources.BGRemoveNullableLB.Texture}}
                );

            }
        }
        private static GUIStyle notValidOnly;
        /// <summary>
        /// NotValidOnly and NotValidOnlyOn have no pressed state and differ only in texture, so the
        /// on or off look comes from which property the caller uses, not from GUIStyle's on states.
        /// </summary>
        public static GUIStyle NotValidOnly
        {
            get
            {
    
                return Get(ref notValidOnly,()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGNotValidOnly.Texture}}
                );

            }
        }

        private static GUIStyle notValidOnlyon;

        public static GUIStyle NotValidOnlyOn
        {
            get
            {
    
                return Get(ref notValidOnlyon, ()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGNotValidOnlyOn.Texture}}
                );

            }
        }
        private static GUIStyle filter;

        /// <summary>
        /// Filter and FilterOn follow the same pattern: 22x22, normal texture only, with the two
        /// looks held in separate styles.
        /// </summary>
        public static GUIStyle Filter
        {
            get
            {
    
                return Get(ref filter, ()=>new GUIStyle{border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGFilter.Texture}}
                );

            }
        }
        private static GUIStyle filterOn;

        public static GUIStyle FilterOn
        {
            get
            {
    
                return Get(ref filterOn,()=>new GUIStyle{border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGFilterOn.Texture}}
                );

            }
        }
        private static GUIStyle settingsRed;

        /// <summary>
        /// Same as Settings except for the red-named normal and pressed textures, with 22x22 fixed
        /// size.
        /// </summary>
        public static GUIStyle SettingsRed
        {
            get
            {
    
                return Get(ref settingsRed,()=> new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGButtonSettingsRed.Texture},
            active = {background = BGBinaryResources.BGButtonSettingsRedPressed.Texture}
        }
                );

            }
        }
        private static GUIStyle down;

        /// <summary>
        /// 22x22 icon button with a pressed texture.
        /// </summary>
        public static GUIStyle Down
        {
            get
            {
    
                return Get(ref down, ()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGDown.Texture},
         active = {background = BGBinaryResources.BGDownPressed.Texture}}
                );

            }
        }
        private static GUIStyle downLB;
        private static GUIStyle up;

        /// <summary>
        /// Unlike Down, Up has no fixed size and uses the same 16/4 top and bottom border slicing
        /// as ButtonDelete.
        /// </summary>
        public static GUIStyle Up
        {
            get
            {
    
                return Get(ref up,()=> new GUIStyle
        {
            border = new RectOffset(2, 2, 16, 4), richText = false,
            normal = {background = BGBinaryResources.BGUp.Texture},
            active = {background = BGBinaryResources.BGUpPressed.Texture}
        }
                );

            }
        }
        private static GUIStyle upLB;

        private static GUIStyle tools;

        /// <summary>
        /// 22x22 icon button with normal and pressed textures.
        /// </summary>
        public static GUIStyle Tools
        {
            get
            {
    
                return Get(ref tools,()=> new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGTools.Texture},
         active = {background = BGBinaryResources.BGToolsPressed.Texture}}
                );

            }
        }

        private static GUIStyle windowTitle;
        /// <summary>
        /// 8-pixel unstretched frame and 2-pixel margin, with no padding or text color set.
        /// </summary>
        public static GUIStyle WindowTitle
        {
            get
            {
    
                return Get(ref windowTitle,()=>new GUIStyle
        {border = new RectOffset(8, 8, 8, 8), margin = new RectOffset(2, 2, 2, 2), richText = false,
         normal = {background = BGBinaryResources.BGWindowTitle.Texture}}
                );

            }
        }
        private static GUIStyle redText;

        /// <summary>
        /// Text-only style with Color.red normal text and no background; it passes noTexture, since
        /// without it Get would rebuild it on every access.
        /// </summary>
        public static GUIStyle RedText
        {
            get
            {
    
                return Get(ref redText,()=> new GUIStyle{richText = false, normal= {textColor = UnityEngine.Color.red}},noTexture:true);

            }
        }
        private static GUIStyle buttonError;
        /// <summary>
        /// Same border, padding, margin, alignment and clipping as Button, but no text color is set
        /// for either state, and it has its own error textures.
        /// </summary>
        public static GUIStyle ButtonError
        {
            get
            {
    
                return Get(ref buttonError, ()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), padding = new RectOffset(6, 6, 2, 3), margin = new RectOffset(1, 1, 1, 1),
            alignment = TextAnchor.MiddleCenter, clipping = TextClipping.Clip, richText = false,
            normal = {background = BGBinaryResources.BGButtonError.Texture},
            active = {background = BGBinaryResources.BGButtonErrorPressed.Texture}
        }
                );

            }
        }
        private static GUIStyle background;

        /// <summary>
        /// stretchWidth and stretchHeight let GUILayout expand it to fill the available space in
        /// both directions; the normal text color is black.
        /// </summary>
        public static GUIStyle Background
        {
            get
            {
                
                return Get(ref background,()=>new GUIStyle{stretchWidth = true, stretchHeight = true, richText = false, normal = {background = BGBinaryResources.BGBackground.Texture, textColor = Color.black}});
            }
        }

        private static GUIStyle buttonMoveUp;
        /// <summary>
        /// 22x22 icon button; ButtonMoveDown uses the same numbers with the move-down textures.
        /// </summary>
        public static GUIStyle ButtonMoveUp
        {
            get
            {
                
                return Get(ref buttonMoveUp, ()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGMoveUp.Texture},
         active = {background = BGBinaryResources.BGMoveUpPressed.Texture}}
                );
            }
        }
        private static GUIStyle buttonMoveDown;
        public static GUIStyle ButtonMoveDown
        {
            get
            {
                
                return Get(ref buttonMoveDown, ()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGMoveDown.Texture},
         active = {background = BGBinaryResources.BGMoveDownPressed.Texture}
        });
            }
        }

        private static GUIStyle buttonDeselect;

        /// <summary>
        /// 22x22 icon button with normal and pressed textures; ButtonCopy below follows the same
        /// layout.
        /// </summary>
        public static GUIStyle ButtonDeselect
        {
            get
            {
                
                return Get(ref buttonDeselect,()=>new GUIStyle{border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGDeselect.Texture},
            active = {background = BGBinaryResources.BGDeselectPressed.Texture}});
            }
        }
        private static GUIStyle buttonCopy;
        public static GUIStyle ButtonCopy
        {
            get
            {
                return Get(ref buttonCopy,()=>new GUIStyle{border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGCopyButton.Texture},
            active = {background = BGBinaryResources.BGCopyButtonPressed.Texture}});
            }
        }
        private static GUIStyle buttonReload;

        /// <summary>
        /// Unlike the neighbouring icon buttons it has no fixed size, so it takes the size of the
        /// rect it is drawn in.
        /// </summary>
        public static GUIStyle ButtonReload
        {
            get
            {
                
                return Get(ref buttonReload,()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), richText = false,
            normal = {background = BGBinaryResources.BGButtonReload.Texture},
            active = {background = BGBinaryResources.BGButtonReloadPressed.Texture}
        });
            }
        }

        private static GUIStyle buttonClearFilter;
        /// <summary>
        /// ButtonClearFilter and ButtonClearFilterActive share the 22x22 layout and each carry
        /// their own normal and pressed textures, so switching between the two properties changes
        /// both looks.
        /// </summary>
        public static GUIStyle ButtonClearFilter
        {
            get
            {
                return Get(ref buttonClearFilter, ()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGButtonClearFilter.Texture},
         active = {background = BGBinaryResources.BGButtonClearFilterPressed.Texture}});
            }
        }
        private static GUIStyle buttonClearFilterActive;
        public static GUIStyle ButtonClearFilterActive
        {
            get
            {
                
                return Get(ref buttonClearFilterActive, ()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGButtonClearFilterActive.Texture},
            active = {background = BGBinaryResources.BGButtonClearFilterActivePressed.Texture}
        }
                );

            }
        }

        private static GUIStyle cellMergeEqual;

        /// <summary>
        /// 22x22 marker with clipping on and only a normal texture, so it has no pressed look.
        /// </summary>
        public static GUIStyle CellMergeEqual
        {
            get
            {
                
                return Get(ref cellMergeEqual, ()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, clipping = TextClipping.Clip, richText = false,
            normal = {background = BGBinaryResources.BGMergeEqual.Texture}
        });
            }
        }
        private static GUIStyle buttonMergeApply;
        /// <summary>
        /// 22x22 button with normal and pressed textures.
        /// </summary>
        public static GUIStyle ButtonMergeApply
        {
            get
            {
                
                return Get(ref buttonMergeApply, ()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGMergeApply.Texture},
            active = {background = BGBinaryResources.BGMergeApplyPressed.Texture}
        });
            }
        }
        private static GUIStyle pin;

        /// <summary>
        /// Pin and PinPressed have only normal textures; the pinned look comes from using
        /// PinPressed, not from the pressed state of Pin.
        /// </summary>
        public static GUIStyle Pin
        {
            get
            {
                
                return Get(ref pin,()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGPin.Texture}});
            }
        }
        private static GUIStyle pinPressed;

        public static GUIStyle PinPressed
        {
            get
            {
                
                return Get(ref pinPressed,()=>new GUIStyle{border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGPinPressed.Texture}});
            }
        }

        private static GUIStyle deltaMode;

        /// <summary>
        /// Centred text on BGDeltaMode with a fixed opaque Color32 text color and 4-pixel padding
        /// and border.
        /// </summary>
        public static GUIStyle DeltaMode
        {
            get
            {
                
                return Get(ref deltaMode,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), padding = new RectOffset(4, 4, 4, 4), alignment = TextAnchor.MiddleCenter, richText = false,
            normal = {background = BGBinaryResources.BGDeltaMode.Texture, textColor = new Color32(127, 97, 23, 255)}
        });
            }
        }
        private static GUIStyle buttonRevert;

        /// <summary>
        /// 22x22 button with normal and pressed textures.
        /// </summary>
        public static GUIStyle ButtonRevert
        {
            get
            {
                
                return Get(ref buttonRevert,()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGButtonRevert.Texture},
         active = {background = BGBinaryResources.BGButtonRevertPressed.Texture}});
            }
        }
        private static GUIStyle cellButtonInvalid;

        /// <summary>
        /// Same layout as CellButton, but the normal and pressed states share one Color32 text
        /// color, so unlike CellButton the text does not darken while pressed.
        /// </summary>
        public static GUIStyle CellButtonInvalid
        {
            get
            {
                return Get(ref cellButtonInvalid, ()=>new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 8, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {
                        background = BGBinaryResources.BGCellButtonInvalid.Texture,
                        textColor = new Color32(255, 199, 202, 255)
                    },
                    active = {
                        background = BGBinaryResources.BGCellButtonInvalidPressed.Texture,
                        textColor = new Color32(255, 199, 202, 255)
                    }
                }
                );

            }
        }
        private static GUIStyle cellButtonInvalidLB ;
        /// <summary>
        /// LB texture pair with the same shared text color as CellButtonInvalid.
        /// </summary>
        public static GUIStyle CellButtonInvalidLB
        {
            get
            {
    
                return Get(ref cellButtonInvalidLB, ()=>new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 8, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {
                        background = BGBinaryResources.BGCellButtonInvalidLB.Texture,
                        textColor = new Color32(255, 199, 202, 255)
                    },
                    active = {
                        background = BGBinaryResources.BGCellButtonInvalidPressedLB.Texture,
                        textColor = new Color32(255, 199, 202, 255)
                    }
                }
                );

            }
        }

        private static GUIStyle batchWrite;
        /// <summary>
        /// 22x22 button with normal and pressed textures.
        /// </summary>
        public static GUIStyle BatchWrite
        {
            get
            {
                
                return Get(ref batchWrite, ()=>new GUIStyle
        {border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
         normal = {background = BGBinaryResources.BGBatchWrite.Texture},
         active = {background = BGBinaryResources.BGBatchWritePressed.Texture}});
            }
        }
        private static GUIStyle buttonBackground;
        /// <summary>
        /// Background-only box with an 8-pixel border and 4-pixel padding; ButtonBackgroundLB
        /// differs only in texture.
        /// </summary>
        public static GUIStyle ButtonBackground
        {
            get
            {
                
                return Get(ref buttonBackground,()=>new GUIStyle
        {border = new RectOffset(8, 8, 8, 8), padding = new RectOffset(4, 4, 4, 4), richText = false,
         normal = {background = BGBinaryResources.BGButtonBackground.Texture}});
            }
        }
        private static GUIStyle buttonBackgroundLB;

        public static GUIStyle ButtonBackgroundLB
        {
            get
            {
                
                return Get(ref buttonBackgroundLB,()=>new GUIStyle
        {border = new RectOffset(8, 8, 8, 8), padding = new RectOffset(4, 4, 4, 4), richText = false,
         normal = {background = BGBinaryResources.BGButtonBackgroundLB.Texture}});
            }
        }
        private static GUIStyle underscore;
        /// <summary>
        /// Zero margin and padding with only a 4-pixel bottom border, so only the bottom 4 rows of
        /// the texture keep their height: drawn 20 pixels tall, 16 rows stretch.
        /// </summary>
        public static GUIStyle Underscore
        {
            get
            {
                
                return Get(ref underscore,()=>new GUIStyle
        {margin = new RectOffset(0, 0, 0, 0), padding = new RectOffset(0, 0, 0, 0), border = new RectOffset(0, 0, 0, 4), richText = false,
         normal = {background = BGBinaryResources.BGUnderscore.Texture}}
                );
            }
        }
        private static GUIStyle border;
        /// <summary>
        /// Zero margin and padding so it adds no spacing in layout; a 2-pixel unstretched frame is
        /// kept on every side.
        /// </summary>
        public static GUIStyle Border
        {
            get
            {
                
            
                return Get(ref border,()=>new GUIStyle{margin = new RectOffset(0, 0, 0, 0), padding = new RectOffset(0, 0, 0, 0), border = new RectOffset(2, 2, 2, 2), richText = false,   normal = {background = BGBinaryResources.BGBorder.Texture}}
                );

            }
        }
        private static GUIStyle cellNoValue;

        /// <summary>
        /// Cell layout and pressed or focused background, but no text color is set in any state,
        /// unlike Cell.
        /// </summary>
        public static GUIStyle CellNoValue
        {
            get
            {
                
                return Get(ref cellNoValue,()=>new GUIStyle
                {
                                        padding = new RectOffset(4, 4, 4, 4),
                    border = new RectOffset(8, 8, 8, 8), clipping = TextClipping.Clip, richText = false,
                    normal = {background = BGBinaryResources.BGCellNoValue.Texture},
                    active = {background = BGBinaryResources.BGCellActive.Texture},
                    focused = {background = BGBinaryResources.BGCellActive.Texture}
                }
                );

            }
        }
        private static GUIStyle cellNoValueLB;

        /// <summary>
        /// LB texture for the normal state with the same active and focused look as CellNoValue.
        /// </summary>
        public static GUIStyle CellNoValueLB
        {
            get
            {
                
                return Get(ref cellNoValueLB,()=>new GUIStyle
                {
                                        padding = new RectOffset(4, 4, 4, 4),
                    border = new RectOffset(8, 8, 8, 8), clipping = TextClipping.Clip, richText = false,
                    normal = {background = BGBinaryResources.BGCellNoValueLB.Texture},
                    active = {background = BGBinaryResources.BGCellActive.Texture},
                    focused = {background = BGBinaryResources.BGCellActive.Texture}
                }
                );

            }
        }

        private static GUIStyle copyEnabled;
        /// <summary>
        /// CopyEnabled and CopyDisabled are 22x22 with only a normal texture, so they differ only
        /// in image and have no pressed look.
        /// </summary>
        public static GUIStyle CopyEnabled
        {
            get
            {
                
                return Get(ref copyEnabled,()=>new GUIStyle
                {
                    border = new RectOffset(4, 4, 4, 4),
                    fixedWidth = 22, fixedHeight = 22, richText = false,
                    normal = {background = BGBinaryResources.BGCopyEnabled.Texture}
                }
            );
            }
        }
        private static GUIStyle copyDisabled;

        public static GUIStyle CopyDisabled
        {
            get
            {
                
                return Get(ref copyDisabled,()=>new GUIStyle
                {
                    border = new RectOffset(4, 4, 4, 4),
                    fixedWidth = 22, fixedHeight = 22, richText = false,
                    normal = {background = BGBinaryResources.BGCopyDisabled.Texture}
                }
            );
            }
        }


        private static GUIStyle copyIndicator;

        /// <summary>
        /// 18-pixel left and top borders with 2 on the right and bottom keep the top-left 18x18 of
        /// the texture unstretched: drawn at 50x40, the stretched middle is 30x20. PasteIndicator
        /// and CutIndicator use the same slicing.
        /// </summary>
        public static GUIStyle CopyIndicator
        {
            get
            {
                
                return Get(ref copyIndicator,()=>new GUIStyle
 {border = new RectOffset(18, 2, 18, 2), richText = false, normal = {background = BGBinaryResources.BGCopyIndicator.Texture}}
            );
            }
        }

        private static GUIStyle pasteIndicator ;
        public static GUIStyle PasteIndicator
        {
            get
            {
                
                return Get(ref pasteIndicator,()=>new GUIStyle
 {border = new RectOffset(18, 2, 18, 2), richText = false, normal = {background = BGBinaryResources.BGPasteIndicator.Texture}}
            );
            }
        }
        private static GUIStyle cutIndicator;

        public static GUIStyle CutIndicator
        {
            get
            {
                
                return Get(ref cutIndicator,()=>new GUIStyle
 {border = new RectOffset(18, 2, 18, 2), richText = false, normal = {background = BGBinaryResources.BGCutIndicator.Texture}}
            );
            }
        }
        
        private static GUIStyle copyIndicator2;
        /// <summary>
        /// 4 pixels of border on all sides instead of the 18/2 corner slicing of CopyIndicator;
        /// PasteIndicator2 uses the same numbers.
        /// </summary>
        public static GUIStyle CopyIndicator2
        {
            get
            {
                
                return Get(ref copyIndicator2,()=>new GUIStyle
 {border = new RectOffset(4, 4, 4, 4), richText = false, normal = {background = BGBinaryResources.BGCopyIndicator2.Texture}}
            );
            }
        }
        private static GUIStyle pasteIndicator2;

        public static GUIStyle PasteIndicator2
        {
            get
            {
                
                return Get(ref pasteIndicator2,()=>new GUIStyle
 {border = new RectOffset(4, 4, 4, 4), richText = false, normal = {background = BGBinaryResources.BGPasteIndicator2.Texture}}
            );
            }
        }

        private static GUIStyle transparentBox;
        /// <summary>
        /// Padded box with a 4-pixel border and a fixed opaque Color32 text color.
        /// </summary>
        public static GUIStyle TransparentBox
        {
            get
            {
                
                return Get(ref transparentBox,()=>new GUIStyle
                {
                    padding = new RectOffset(4, 4, 4, 4),
                    border = new RectOffset(4, 4, 4, 4),
                    richText = false,
                    normal = {textColor = new Color32(16, 61, 72, 255), background = BGBinaryResources.BGTransparentBox.Texture}
                });
            }
        }

        private static GUIStyle buttonProtectionOn;
        /// <summary>
        /// The active state shows the Off texture, so while pressed the button shows the opposite
        /// of its resting image; ButtonProtectionOff swaps the pair back. The Add, Remove and Clear
        /// pairs below follow the same pattern.
        /// </summary>
        public static GUIStyle ButtonProtectionOn
        {
            get
            {
                
                return Get(ref buttonProtectionOn,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGProtectionOn.Texture},
            active = {background = BGBinaryResources.BGProtectionOff.Texture}
        });
            }
        }
        private static GUIStyle buttonProtectionOff;

        public static GUIStyle ButtonProtectionOff
        {
            get
            {
                
                return Get(ref buttonProtectionOff,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGProtectionOff.Texture},
            active = {background = BGBinaryResources.BGProtectionOn.Texture}
        });
            }
        }
        private static GUIStyle buttonProtectionAddOn;

        public static GUIStyle ButtonProtectionAddOn
        {
            get
            {
                
                return Get(ref buttonProtectionAddOn,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGProtectionAddOn.Texture},
            active = {background = BGBinaryResources.BGProtectionAddOff.Texture}});
            }
        }
        private static GUIStyle buttonProtectionAddOff;

        public static GUIStyle ButtonProtectionAddOff
        {
            get
            {
                
                return Get(ref buttonProtectionAddOff,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGProtectionAddOff.Texture},
            active = {background = BGBinaryResources.BGProtectionAddOn.Texture}});
            }
        }
        private static GUIStyle buttonProtectionRemoveOn;

        public static GUIStyle ButtonProtectionRemoveOn
        {
            get
            {
                
                return Get(ref buttonProtectionRemoveOn,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false, normal = {background = BGBinaryResources.BGProtectionRemoveOn.Texture},
            active = {background = BGBinaryResources.BGProtectionRemoveOff.Texture}});
            }
        }
        private static GUIStyle buttonProtectionRemoveOff;

        public static GUIStyle ButtonProtectionRemoveOff
        {
            get
            {
                
                return Get(ref buttonProtectionRemoveOff,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGProtectionRemoveOff.Texture},
            active = {background = BGBinaryResources.BGProtectionRemoveOn.Texture}
        });
            }
        }

        private static GUIStyle buttonProtectionClearOn;
        public static GUIStyle ButtonProtectionClearOn
        {
            get
            {
                
                return Get(ref buttonProtectionClearOn,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGProtectionClearOn.Texture},
            active = {background = BGBinaryResources.BGProtectionClearOff.Texture}});
            }
        }
        private static GUIStyle buttonProtectionClearOff;
        public static GUIStyle ButtonProtectionClearOff
        {
            get
            {
                
                return Get(ref buttonProtectionClearOff,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 22, fixedHeight = 22, richText = false,
            normal = {background = BGBinaryResources.BGProtectionClearOff.Texture},
            active = {background = BGBinaryResources.BGProtectionClearOn.Texture}
        });
            }
        }
        private static GUIStyle cellButtonWithArrow;
        /// <summary>
        /// CellButton layout with a right border of 10 instead of 8, keeping two more columns at
        /// the right of the texture unstretched; the right text padding stays at 4.
        /// </summary>
        public static GUIStyle CellButtonWithArrow
        {
            get
            {
    
                return Get(ref cellButtonWithArrow, ()=>new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 10, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {
                        background = BGBinaryResources.BGCellButtonWithArrow.Texture,
                        textColor = new Color(0.77f, 0.77f, 0.77f)
                    },
                    active = {
                        background = BGBinaryResources.BGCellButtonWithArrowPressed.Texture,
                        textColor = new Color(0.65f, 0.65f, 0.65f)
                    }
                }
                );

            }
        }

        private static GUIStyle cellButtonWithArrowLB;
        /// <summary>
        /// LB textures with the same border, padding and pressed darkening as CellButtonWithArrow.
        /// </summary>
        public static GUIStyle CellButtonWithArrowLB
        {
            get
            {
    
                return Get(ref cellButtonWithArrowLB, ()=>new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 10, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {
                        background = BGBinaryResources.BGCellButtonWithArrowLB.Texture,
                        textColor = new Color(0.77f, 0.77f, 0.77f)
                    },
                    active = {
                        background = BGBinaryResources.BGCellButtonWithArrowPressedLB.Texture,
                        textColor = new Color(0.65f, 0.65f, 0.65f)
                    }
                }
                );

            }
        }
        private static GUIStyle cellButtonWithArrowInvalid;
        /// <summary>
        /// Arrow layout with the shared Color32 text color of CellButtonInvalid, so text does not
        /// darken when pressed.
        /// </summary>
        public static GUIStyle CellButtonWithArrowInvalid
        {
            get
            {
                
                return Get(ref cellButtonWithArrowInvalid,()=>new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 10, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {
                        background = BGBinaryResources.BGCellButtonWithArrowInvalid.Texture,
                        textColor = new Color32(255, 199, 202, 255)
                    },
                    active = {
                        background = BGBinaryResources.BGCellButtonWithArrowInvalidPressed.Texture,
                        textColor = new Color32(255, 199, 202, 255)
                    }
                }
                );
            }
        }
        private static GUIStyle cellButtonWithArrowInvalidLB;

        /// <summary>
        /// LB texture pair for CellButtonWithArrowInvalid with identical metrics and colors.
        /// </summary>
        public static GUIStyle CellButtonWithArrowInvalidLB
        {
            get
            {
    
                return Get(ref cellButtonWithArrowInvalidLB, ()=>new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 10, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {
                        background = BGBinaryResources.BGCellButtonWithArrowInvalidLB.Texture,
                        textColor = new Color32(255, 199, 202, 255)
                    },
                    active = {
                        background = BGBinaryResources.BGCellButtonWithArrowInvalidPressedLB.Texture,
                        textColor = new Color32(255, 199, 202, 255)
                    }
                }
                );

            }
        }
        private static GUIStyle buttonBack;
        /// <summary>
        /// Uses Button's BGButton textures with wider 16-pixel side padding and an 11-point font;
        /// it is cached in its own field, so it returns a separate object from Button.
        /// </summary>
        public static GUIStyle ButtonBack
        {
            get
            {
                return Get(ref buttonBack,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), padding = new RectOffset(16, 16, 2, 3),
            alignment = TextAnchor.MiddleCenter, clipping = TextClipping.Clip, fontSize = 11, richText = false,
            normal = {background = BGBinaryResources.BGButton.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)},
            active = {background = BGBinaryResources.BGButtonPressed.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
        });

            }
        }
        private static GUIStyle buttonFoldIn;
        /// <summary>
        /// Only a normal background texture with no border, so the whole image scales to the rect;
        /// ButtonFoldOut follows the same pattern.
        /// </summary>
        public static GUIStyle ButtonFoldIn
        {
            get
            {
                return Get(ref buttonFoldIn,()=>new GUIStyle
        {
            richText = false,
            normal = {background = BGBinaryResources.BGFoldIn.Texture}
        });
            }
        }
        private static GUIStyle buttonFoldOut;
        public static GUIStyle ButtonFoldOut
        {
            get
            {
                return Get(ref buttonFoldOut,()=>new GUIStyle
        {
            richText = false,
            normal = {background = BGBinaryResources.BGFoldOut.Texture}
        });
            }
        }
        private static GUIStyle cellEntityId;
        /// <summary>
        /// CellButton layout and colors with BGCellEntityId textures for the normal and pressed
        /// states.
        /// </summary>
        public static GUIStyle CellEntityId
        {
            get
            {
    
                return Get(ref cellEntityId, ()=>new GUIStyle
                {
                                        padding = new RectOffset(8, 4, 4, 4),
                    border = new RectOffset(8, 8, 8, 8), clipping = TextClipping.Clip, wordWrap = true, richText = false,
                    normal = {
                        background = BGBinaryResources.BGCellEntityId.Texture,
                        textColor = new Color(0.77f, 0.77f, 0.77f)
                    },
                    active = {
                        background = BGBinaryResources.BGCellEntityIdPressed.Texture,
                        textColor = new Color(0.65f, 0.65f, 0.65f)
                    }
                }
                );

            }
        }

        private static GUIStyle buttonGraphExpand;
        /// <summary>
        /// 18x18 rather than the 22x22 of the other icon buttons; ButtonGraphCollapse uses the same
        /// size and border with its own textures.
        /// </summary>
        public static GUIStyle ButtonGraphExpand
        {
            get
            {
                return Get(ref buttonGraphExpand, ()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 18, fixedHeight = 18, richText = false,
            normal = {background = BGBinaryResources.BGGraphExpand.Texture},
            active = {background = BGBinaryResources.BGGraphExpandPressed.Texture}
        });
            }
        }
        private static GUIStyle buttonGraphCollapse;

        public static GUIStyle ButtonGraphCollapse
        {
            get
            {
                
                return Get(ref buttonGraphCollapse,()=>new GUIStyle
        {
            border = new RectOffset(4, 4, 4, 4), fixedWidth = 18, fixedHeight = 18, richText = false,
            normal = {background = BGBinaryResources.BGGraphCollapse.Texture},
            active = {background = BGBinaryResources.BGGraphCollapsePressed.Texture}
        });
            }
        }

        private static GUIStyle tabCompact;

        /// <summary>
        /// Bold tab text with 8 pixels of left and 12 of right padding; TabCompact and
        /// TabCompactActive differ only in texture and, unlike Tab, set no on states.
        /// </summary>
        public static GUIStyle TabCompact
        {
            get
            {
                return Get(ref tabCompact,()=>new GUIStyle
                {
                    padding = new RectOffset(8, 12, 2, 2),
                    border = new RectOffset(4, 4, 4, 4), fontStyle = FontStyle.Bold, richText = false,
                    normal = {background = BGBinaryResources.BGTabCompact.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
                });
            }
        }
        private static GUIStyle tabCompactActive;

        public static GUIStyle TabCompactActive
        {
            get
            {
                return Get(ref tabCompactActive, ()=>new GUIStyle
                {
                    padding = new RectOffset(8, 12, 2, 2),
                    border = new RectOffset(4, 4, 4, 4), fontStyle = FontStyle.Bold, richText = false,
                    normal = {background = BGBinaryResources.BGTabCompactActive.Texture, textColor = new Color(0.77f, 0.77f, 0.77f)}
                });
            }
        }

        private static GUIStyle tabCompactBack;

        /// <summary>
        /// No top border, so only the left, right and bottom 2-pixel edges stay unstretched.
        /// </summary>
        public static GUIStyle TabCompactBack
        {
            get
            {
                return Get(ref tabCompactBack, ()=>new GUIStyle
        {
            border = new RectOffset(2, 2, 0, 2), padding = new RectOffset(3, 3, 3, 3), richText = false,
            normal = {background = BGBinaryResources.BGTabCompactBack.Texture}
        }
                );
            }
        }
        private static GUIStyle navBack;
        /// <summary>
        /// Left border 18 keeps the left end of the texture unstretched. NavForward mirrors it with
        /// an 18-pixel right border, and NavMore keeps an 8-pixel bottom; all three are pinned to
        /// 18 pixels high.
        /// </summary>
        public static GUIStyle NavBack
        {
            get
            {
                return Get(ref navBack,()=>new GUIStyle
        {
            border = new RectOffset(18, 4, 4, 4), fixedHeight = 18, richText = false,
            normal = {background = BGBinaryResources.BGNavBack.Texture},
            active = {background = BGBinaryResources.BGNavBackPressed.Texture}
        });
            }
        }
        private static GUIStyle navForward;

        public static GUIStyle NavForward
        {
            get
            {
                return Get(ref navForward, ()=>new GUIStyle
                {
                    border = new RectOffset(4, 18, 4, 4), fixedHeight = 18, richText = false,
                    normal = {background = BGBinaryResources.BGNavForward.Texture},
                    active = {background = BGBinaryResources.BGNavForwardPressed.Texture}
                });
            }
        }

        private static GUIStyle navMore;
        public static GUIStyle NavMore
        {
            get
            {
                return Get(ref navMore, ()=>new GUIStyle
        {
            border = new RectOffset(1, 1, 1, 8), fixedHeight = 18, richText = false,
            normal = {background = BGBinaryResources.BGNavMore.Texture},
            active = {background = BGBinaryResources.BGNavMorePressed.Texture}
        });
            }
        }
        /// <summary>
        /// Checks if GUI style is generated
        /// </summary>
        /// <param name="style">GUI style</param>
        /// <param name="getter">creates styles</param>
        /// <param name="noTexture">need texture ?</param>
        public static GUIStyle Get(ref GUIStyle style, System.Func<GUIStyle> getter, bool noTexture=false)
        {
            //for some reason, in editor right after unity start, styles are still kind of alive - ok, then we will just regenerate them
            if(style == null || !noTexture && style.normal.background==null)
            {
                // Reached when the field is null, or when the style expects a texture and its
                // normal background compares equal to null (&& binds tighter than ||). Unity's ==
                // treats a destroyed texture as null, so a style whose texture was destroyed is
                // rebuilt. Only normal.background is checked, so losing an active or focused
                // texture alone does not trigger a rebuild. The new instance is written through
                // ref into the caller's static field.
                style = getter();
            } 

            // Returns the same instance on every call until a rebuild replaces it; references a
            // caller kept from before a rebuild still point at the old object.
            return style;
        }
    }
}
