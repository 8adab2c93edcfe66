/*
 * Draws a sprite field cell in the database editor and provides static helpers that render a
 * sprite preview inside a rectangle. ShowValue picks a button label and style from the
 * BGSpriteWithAttributes value. For a loaded sprite it also reserves a square next to the button,
 * draws the sprite there through ShowValueWithAspectRatio and ShowValue, and attaches drag and
 * click handling to that square. Subclasses supply loading and drop/choose reactions through the
 * abstract members, while GetSprite reads a stored path and loads it through a shared static
 * BGFieldManagerUnitySprite. Background styles for the light and dark skins are cached in static
 * fields until ResetAssetBackgound clears them.
 */
using System;
using BansheeGz.BGDatabase;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    ///     Sprite editor
    /// </summary>
    public abstract class BGSpriteEditor
    {
        /// <summary>
        /// One static loader shared by every GetSprite call; it turns a stored asset path into a
        /// BGSpriteWithAttributes.
        /// </summary>
        private static readonly BGFieldManagerUnitySprite spriteManager = new BGFieldManagerUnitySprite();

        protected BGSpriteEditor()
        {
        }

        public abstract void OnDrag(BGEntityViewContext context,
            BGFieldUnityAssetA<Sprite> field, BGEntity entity,
            BGAssetLoaderManagerA loaderManager, Object obj, string assetPath);

        public abstract void OnFileChosen(BGEntityViewContext context,
            BGFieldUnityAssetA<Sprite> field, BGEntity entity,
            BGAssetLoaderManagerA loaderManager, Object obj, string assetPath);

        /// <summary>
        /// CheckIfAvailable calls this to test a freshly set path, so a null result, or one without
        /// a sprite, counts as not loadable.
        /// </summary>
        public abstract BGSpriteWithAttributes Load(
            BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, BGFieldUnitySprite.SpriteLocation location);

        public virtual bool ManageButtonClick => false;

        /// <summary>
        /// Empty in the base class, so choosing a sprite from a parent object does nothing unless a
        /// subclass overrides it.
        /// </summary>
        public virtual void ChoseSpriteByParent(Object parent, Sprite current,
            BGEntityViewContext context, BGFieldUnityAssetA<Sprite> assetField, BGEntity entity,
            BGAssetLoaderManagerA loaderManager, string locationAssetPath, Action<BGPopup> additionalGui)
        {
        }

        /// <summary>
        ///     Show value, return true if clicked
        /// </summary>
        public bool ShowValue(BGEntityViewContext context, BGFieldViewContext fieldContext,
            BGFieldUnityAssetA<Sprite> assetField,
            BGAssetLoaderManagerA loaderManager,
            BGEntity entity,
            BGSpriteWithAttributes value, out Rect buttonRect)
        {
            // The last field in the row gets the plain styles; every other field gets the LB
            // variants.
            var right = fieldContext.Last;

            bool click;

            // Three cases: no value at all, a value whose sprite did not load (arrow style when a
            // parent object exists), and a loaded sprite, which is the only case that gets a
            // preview.
            if (value == null)
            {
                click = GUILayout.Button("None", right ? BGStyle.CellButtonNoValue : BGStyle.CellButtonNoValueLB,
                    fieldContext.Options);
                // buttonRect is an out parameter, so every branch assigns it from the button just
                // laid out.
                buttonRect = GUILayoutUtility.GetLastRect();
            }
            else if (value.sprite == null)
            {
                if (value.parentObject == null)
                {
                    //cant load, parent object=null
                    click = GUILayout.Button("None[not loaded]",
                        right ? BGStyle.CellButtonInvalid : BGStyle.CellButtonInvalidLB,
                        fieldContext.Options);
                }
                else
                {
                    //can load, parent object defined
                    click = GUILayout.Button("None[not loaded]",
                        right ? BGStyle.CellButtonWithArrowInvalid : BGStyle.CellButtonWithArrowInvalidLB,
                        fieldContext.Options);
                }

                buttonRect = GUILayoutUtility.GetLastRect();
            }
            else
            {
                var style = value.parentObject == null
                    ? right ? BGStyle.CellButton : BGStyle.CellButtonLB
                    : right
                        ? BGStyle.CellButtonWithArrow
                        : BGStyle.CellButtonWithArrowLB;

                // The label comes from the loader manager using the full path; when the location
                // is not the main asset and the SubAssets preference is 1, the sub-asset path
                // replaces it.
                var name =
                    loaderManager.GetButtonValue(value.location.FullPath, value.sprite, assetField.AssetLoader);

                //if not main asset
                if (value.location.Location != BGFieldUnitySprite.LocationEnum.MainAsset &&
                    BGEditorPrefs.SubAssets == 1) //1: subasset name only
                    name = value.location.SubAssetPath;

                float valueWidth;
                // The preview side is the smaller of Height and Width-16, so the button always
                // keeps at least 16 pixels. Example: Width 100 and Height 40 give a 40 preview and
                // a 60 button; Width 40 and Height 40 give a 24 preview and a 16 button.
                if (fieldContext.Height > fieldContext.Width - 16)
                    valueWidth = fieldContext.Width - 16;
                else valueWidth = fieldContext.Height;

                click = GUILayout.Button(name, style,
                    BGEditorUtility.GetOptions(fieldContext.Width - valueWidth, fieldContext.Height));
                buttonRect = GUILayoutUtility.GetLastRect();

                // Reserved after the button call, so in layout order the square comes right after
                // the button.
                var position = GUILayoutUtility.GetRect(valueWidth, valueWidth,
                    BGEditorUtility.GetOptions(valueWidth, valueWidth));

                // The filter mode comes from the sprite's own importer, and the preview is drawn
                // over the asset background style without a border.
                ShowValueWithAspectRatio(position, value.sprite, true, (int) fieldContext.Height, true, false,
                    GetFilterMode(value.sprite));

                // Both dragging and click detection use the preview square, not the button; a
                // click there runs SelectObjectInEditor.
                DragStart(position, value);

                BGAssetMouseClickDetector.Process(position, entity, assetField, () =>
                    SelectObjectInEditor(value, value.location.FullPath, loaderManager,
                        assetField.AssetLoader));
            }

            return click;
        }

        protected virtual void SelectObjectInEditor(
            BGSpriteWithAttributes value,
            string path,
            BGAssetLoaderManagerA loaderManager, BGAssetLoaderA assetFieldAssetLoader)
        {
            // Does nothing without a loaded sprite or a path; otherwise it pings the sprite in the
            // editor.
            if (value == null || value.sprite == null || string.IsNullOrEmpty(path)) return;
            EditorGUIUtility.PingObject(value.sprite);
        }

        protected virtual void DragStart(Rect rect, BGSpriteWithAttributes value)
        {
            BGEditorUtility.DragStart(rect, value.sprite);
        }

        public static void ShowValueWithAspectRatio(Rect rect, Sprite value, bool addPadding,
            int fullHeight, bool whiteBackground, bool border = false, FilterMode filterMode = FilterMode.Bilinear
        )
        {
            // Paints only on repaint events; on layout and input events it returns without drawing
            // anything.
            if (!BGEditorUtility.EventIsRepaint) return;

            var newRect = addPadding ? BGEditorUtility.AddPadding(rect, 1) : rect;

            var trimmedWidth = value.rect.width;
            var trimmedHeight = value.rect.height;

            var r = newRect;
            // A sprite whose trimmed width and height differ by more than 0.1 is fitted inside the
            // rectangle, keeping its aspect ratio and centred on the shorter axis. Example: a
            // 200x100 sprite in a 30x30 area gives a scale of 0.5, so r becomes 30x15, shifted
            // down by 7.5.
            var stretch = Math.Abs(trimmedWidth - trimmedHeight) > 0.1f;

            if (stretch)
            {
                if (trimmedWidth > trimmedHeight)
                {
                    var scale = trimmedHeight / trimmedWidth;
                    r.height = r.height * scale;
                    r.y += (newRect.height - r.height) / 2;
                }
                else
                {
                    var scale = trimmedWidth / trimmedHeight;
                    r.width = r.width * scale;
                    r.x += (newRect.width - r.width) / 2;
                }
            }

            //back
            if (whiteBackground)
            {
                // The background covers the unpadded rectangle with its height set to fullHeight,
                // not the fitted rectangle.
                var backRect = new Rect(rect);
                backRect.height = fullHeight;
                GUI.Label(backRect, "", GetBackStyle());
            }

            //border
            if (stretch & border) GUI.Label(r, "", BGStyle.Border);

            //texture
            ShowValue(r, value, filterMode);

            
        }
        
        public virtual FilterMode GetFilterMode(Sprite sprite, Object parentObject = null)
        {
            // Bilinear is kept when the asset has no path or its importer is not a
            // TextureImporter. Otherwise the importer's filter mode is mapped through
            // ProperFilterMode. When parentObject is given, that asset's importer is read instead
            // of the sprite's.
            var filterMode = FilterMode.Bilinear;
            var assetPath = parentObject == null
                ? AssetDatabase.GetAssetPath(sprite)
                : AssetDatabase.GetAssetPath(parentObject);
            if (!string.IsNullOrEmpty(assetPath))
            {
                var spriteImporter = AssetImporter.GetAtPath(assetPath) as TextureImporter;

                if (spriteImporter != null)
                    filterMode = BGEditorUtility.ProperFilterMode((int) spriteImporter.filterMode);
            }

            return filterMode;
        }

        /// <summary>
        ///     Show asset value
        /// </summary>
        public static void ShowValue(Rect rect, Sprite value, FilterMode filterMode = FilterMode.Bilinear)
        {
            if (value == null) return;

            // Tightly packed sprites are drawn from the asset preview over the full rectangle,
            // falling back to the whole source texture when no preview exists. All other sprites
            // draw only their own sub-rectangle of the texture.
            if (value.packed && value.packingMode == SpritePackingMode.Tight)
            {
                var texture = AssetPreview.GetAssetPreview(value);
                if (texture != null)
                {
                    // This changes the filter mode on the preview texture object itself, so later
                    // draws of that preview keep it.
                    if (texture.filterMode != filterMode)
                    {
                        texture.filterMode = filterMode;
                    }
                    
                    GUI.DrawTextureWithTexCoords(rect, texture, new Rect(0, 0, 1, 1));
                }
                else
                {
                    if (value.texture != null)
                        GUI.DrawTexture(rect, value.texture);
                }
            }
            else
            {
                if (value.texture == null) return;

                try
                {
                    // Example: textureRect (64, 0, 32, 32) on a 256x128 texture becomes the UV
                    // rect (0.25, 0, 0.125, 0.25).
                    var valueRect = value.textureRect;
                    var textCoord = Normalize(valueRect, value.texture.width, value.texture.height);
                    GUI.DrawTextureWithTexCoords(rect, value.texture, textCoord);
                }
                catch
                {
                    //может быть недоступно, тогда берем preview
                    var texture = AssetPreview.GetMiniThumbnail(value);
                    if (texture != null)
                        GUI.DrawTexture(rect, texture);
                }
            }
        }

        /// <summary>
        /// Converts a pixel rectangle into 0..1 texture coordinates by dividing x and width by the
        /// texture width, and y and height by the texture height.
        /// </summary>
        private static Rect Normalize(Rect valueRect, int textureWidth, int textureHeight)
        {
            return new Rect(valueRect.x / textureWidth, valueRect.y / textureHeight, valueRect.width / textureWidth,
                valueRect.height / textureHeight);
        }

        protected virtual string GetSpriteName(Sprite sprite)
        {
            return sprite.name;
        }

        protected void CheckIfAvailable(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string newPath)
        {
            // Loads the new path through the subclass Load and hands the failure condition (null
            // result or no sprite) to ExitOkIf, with a message naming Sprite and the loader's type
            // name.
            var spriteWithAttributes = Load(loaderManager, loader, new BGFieldUnitySprite.SpriteLocation(newPath));
            BGEditorUtility.ExitOkIf(spriteWithAttributes == null || spriteWithAttributes.sprite == null,
                "Value was set, however this asset can not be loaded as [$] asset with field loader [$]",
                typeof(Sprite), loader.GetType().Name);
        }

        /// <summary>
        ///     Search entity for a sprite field
        /// </summary>
        public static BGFieldUnitySprite GetSpriteField(BGMetaEntity meta)
        {
            // Returns whatever FindField matches as a BGFieldUnitySprite, or null when nothing
            // matches.
            return meta.FindField(field => field is BGFieldUnitySprite) as BGFieldUnitySprite;
        }

        /// <summary>
        ///     Returns value
        /// </summary>
        public static BGSpriteWithAttributes GetSprite(BGFieldUnitySprite spriteField, BGEntity related,
            BGAssetLoaderManagerA spriteLoaderManager
        )
        {
            try
            {
                // Returns null for a missing field or entity, an empty stored path, or any
                // exception while reading or loading, so callers only need a null check.
                if (spriteField == null || related == null) return null;

                // The stored path is read by the entity's Index.
                string assetPath = spriteField.GetStoredValue(related.Index);

                if (string.IsNullOrEmpty(assetPath)) return null;

                var values = spriteManager.LoadWithAttributes(spriteLoaderManager, spriteField.AssetLoader, assetPath);

                return values;
            }
            catch
            {
                return null;
            }
        }

        #region style

        private static GUIStyle assetBack;
        private static GUIStyle assetBackDS;

        /// <summary>
        /// Cached per skin: the style for the current BGStyle.GuiSkin is reused while its
        /// background texture is still alive. Any skin other than Light or Dark throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public static GUIStyle GetBackStyle()
        {
            GUIStyle currentStyle;
            switch (BGStyle.GuiSkin)
            {
                case BGGuiSkin.Light:
                    currentStyle = assetBack;
                    break;
                case BGGuiSkin.Dark:
                    currentStyle = assetBackDS;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            if (currentStyle != null && currentStyle.normal.background != null) return currentStyle;

            // The rebuilt style copies Underscore and is stored in that skin's cache field before
            // its texture is made.
            currentStyle = new GUIStyle(BGStyle.Underscore);
            Color color;
            switch (BGStyle.GuiSkin)
            {
                case BGGuiSkin.Light:
                    color = BGEditorPrefs.AssetBackColor;
                    assetBack = currentStyle;
                    break;
                case BGGuiSkin.Dark:
                    color = BGEditorPrefs.AssetBackColorDS;
                    assetBackDS = currentStyle;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            var style = currentStyle.normal.background;
            // The new texture matches the Underscore background's size. Every exactly white pixel
            // becomes the preference colour, and other pixels are copied unchanged.
            var texture = new Texture2D(style.width, style.height, TextureFormat.RGBA32, false);
            // Kept across scene loads (in play mode) and unused-asset unloads, so the cached style
            // keeps a live background.
            if (Application.isPlaying) UnityEngine.Object.DontDestroyOnLoad(texture);
            texture.hideFlags = HideFlags.DontUnloadUnusedAsset;

            var pixels = style.GetPixels();
            var newPixels = new Color[pixels.Length];
            Array.Copy(pixels, newPixels, pixels.Length);

            for (var i = 0; i < newPixels.Length; i++)
            {
                var pixel = newPixels[i];
                if (pixel == Color.white)
                    newPixels[i] = color;
            }

            texture.SetPixels(newPixels);
            // Apply uploads the edited pixels; without it the recoloured background would not
            // appear.
            texture.Apply();

            currentStyle.normal.background = texture;

            return currentStyle;
        }

        #endregion

        #region other stuff

        /// <summary>
        /// Clearing both caches makes the next GetBackStyle call rebuild its style, so changed
        /// background colour preferences take effect.
        /// </summary>
        public static void ResetAssetBackgound()
        {
            assetBackDS = null;
            assetBack = null;
        }

        /// <summary>
        ///     Holds values and attributes
        /// </summary>
        public class BGSpriteWithAttributes
        {
            public readonly BGSpriteEditor editor;

            public readonly BGFieldUnitySprite.SpriteLocation location;

            /// <summary>
            /// ShowValue uses whether parentObject is null to choose between the plain and arrow
            /// styles, and a null sprite to show the "not loaded" label.
            /// </summary>
            public readonly Object parentObject;
            public readonly Sprite sprite;

            public BGSpriteWithAttributes(Sprite sprite, BGSpriteEditor editor, Object parentObject,
                BGFieldUnitySprite.SpriteLocation location)
            {
                this.sprite = sprite;
                this.editor = editor;
                this.parentObject = parentObject;
                this.location = location;
            }
        }

        #endregion
    }
}
