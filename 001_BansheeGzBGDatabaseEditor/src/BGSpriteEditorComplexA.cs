/*
 * Lets the Unity editor pick a sprite out of a container asset and store where it lives in a
 * database sprite field. The base class opens a popup that shows a parent's sprites as a grid of
 * preview buttons. The grid can be filtered, sorted and scaled. Its sprites come from an abstract
 * getter, and clicking one passes that sprite to an abstract setter and closes the popup. The
 * sheet subclass fills the grid from the Sprite sub-assets at the parent's path and writes the
 * asset path plus the sprite name into the field. It turns stored locations back into sprites
 * through a static cache that is emptied about every 1.5 seconds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using UnityEngine.U2D;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Subclasses decide how sprites are listed and how a choice is stored. This base class owns
    /// the popup, the filtering and the previews.
    /// </summary>
    public abstract class BGSpriteEditorComplexA:BGSpriteEditor
    {
        #region classes

        //very simple cache
        protected class SpritesCache
        {
            /// <summary>
            /// Pairs a looked-up sprite with the asset it was loaded from, so a cache hit can
            /// return both without loading again.
            /// </summary>
            internal class SpriteWithParent
            {
                public Object parent;
                public Sprite sprite;
            }

            #region Variables

            /// <summary>
            /// Editor time of the last Clear. It starts at zero, so the first Get after Period
            /// seconds of editor uptime clears the cache and starts the clock.
            /// </summary>
            private double lastUpdated;
            /// <summary>
            /// Lifetime in seconds shared by all cached entries. Unless the constructor supplies
            /// one, it is a random value between 1.4 and 1.6.
            /// </summary>
            private double Period = UnityEngine.Random.Range(1.4f, 1.6f);

            /// <summary>
            /// Entries are split by loader kind, so the same full path is cached separately for
            /// Resources, Addressables and any other loader.
            /// </summary>
            private Dictionary<string, SpriteWithParent> path2SpriteResources = new Dictionary<string, SpriteWithParent>();
            private Dictionary<string, SpriteWithParent> path2SpriteAddressables = new Dictionary<string, SpriteWithParent>();
            private Dictionary<string, SpriteWithParent> path2SpriteOther = new Dictionary<string, SpriteWithParent>();

            #endregion

            #region api

            internal SpritesCache()
            {
            }

            internal SpritesCache(double Period)
            {
                this.Period = Period;
            }

            //false means was not loaded
            internal bool Get(string fullPath, BGAssetLoaderA loader, out SpriteWithParent result)
            {
                // Expiry covers the whole cache at once. With lastUpdated 10 and Period 1.5, the
                // first Get after editor time 11.5 empties all three dictionaries and restarts the
                // clock.
                if (EditorApplication.timeSinceStartup > lastUpdated + Period)
                    Clear();

                var dict = GetDict(loader);

                // A hit needs both a stored entry and a live sprite. An entry cached with a null
                // sprite reports false, so the caller loads again.
                return (dict.TryGetValue(fullPath, out result)) && result?.sprite != null;
            }

            private Dictionary<string, SpriteWithParent> GetDict(BGAssetLoaderA loader)
            {
                // Any loader that is neither the Resources nor the Addressables type falls into
                // the shared "other" dictionary.
                return loader is BGAssetLoaderResources ? path2SpriteResources :
                    loader is BGAssetLoaderAddressables ? path2SpriteAddressables : path2SpriteOther;
            }

            //remove all
            public void Clear()
            {
                // Resetting the timestamp here starts the next expiry period.
                lastUpdated = EditorApplication.timeSinceStartup;
                path2SpriteResources.Clear();
                path2SpriteAddressables.Clear();
                path2SpriteOther.Clear();
            }

            public void Add(BGAssetLoaderA loader, string fullPath, Object parent, Sprite sprite)
            {
                var dict = GetDict(loader);
                // Overwrites any existing entry for the same path, and a null sprite may be
                // stored.
                dict[fullPath] = new SpriteWithParent {parent = parent, sprite = sprite};
            }

            #endregion
        }

        #endregion

        #region Static properties

        /// <summary>
        /// Backing field for the lazily created 1x1 red highlight texture, filled through the ref
        /// parameter on first access.
        /// </summary>
        private static Texture2D currentTexture;

        //texture for 1 pixel to highlight current value
        public static Texture2D CurrentTexture => BGEditorUtility.Texture1X1(ref currentTexture,
            () => (Color) new Color32(255, 0, 0, 255));

        #endregion

        #region Variables

        /// <summary>
        /// Current name filter text, where null or empty means no filtering. It is kept on the
        /// editor instance, not on the popup, so it carries over to the next popup this editor
        /// opens.
        /// </summary>
        private string filter;

        #endregion

        #region Properties

        /// <summary>
        /// Reports true, so callers treat this editor as handling the button click itself.
        /// </summary>
        public override bool ManageButtonClick => true;

        #endregion

        #region abstract

        //get sprites (all). It will also be used when "Clear" filter
        protected abstract Sprite[] SpritesGetter(Object parent);

        //mark asset as sprite
        protected abstract void SpriteSetter(Sprite sprite, string atlasPath, BGFieldUnityAssetA<Sprite> assetField,
            BGEntity entity, BGEntityViewContext context, BGAssetLoaderManagerA loaderManager);

        #endregion

        #region virtual

        /// <summary>
        /// Hook drawn inside the scroll area when the list is empty and no filter is set. It does
        /// nothing by default.
        /// </summary>
        protected virtual void NoSprites()
        {
        }

        #endregion

        #region api

        /// <summary>
        /// Builds the sprite list once, then opens a popup whose GUI callback runs on every
        /// repaint. The callback closes over the local sprites array and reassigns it when sort,
        /// filter or the AdditionalHeader hook changes. Later repaints then show the refiltered set
        /// without calling SpritesGetter again.
        /// </summary>
        public override void ChoseSpriteByParent(Object parent, Sprite current, BGEntityViewContext context,
            BGFieldUnityAssetA<Sprite> assetField, BGEntity entity, BGAssetLoaderManagerA loaderManager, string parentPath, Action<BGPopup> additionalGui)
        {
            // Popup width in pixels, also used to work out how many preview columns fit in a row.
            const int width = 800;

            //getting asset sprites           
            var allSprites = SpritesGetter(parent);
            //current sprites, filtered if there is a filter
            var sprites = Filter(allSprites);

            //Sprite preview size and space between 
            var size = BGEditorPrefs.SpritePreviewSize;

            var scrollView = new BGScrollView();

            // Only sprite atlases, textures and GameObjects (labelled PSB) get a title suffix with
            // their asset path; any other parent leaves the suffix empty.
            var title = "";
            switch (parent)
            {
                case SpriteAtlas _:
                    title = "(SpriteAtlas: " + AssetDatabase.GetAssetPath(parent) + ")";
                    break;
                case Texture2D _:
                    title = "(SpriteSheet: " + AssetDatabase.GetAssetPath(parent) + ")";
                    break;
                case GameObject _:
                    title = "(PSB: " + AssetDatabase.GetAssetPath(parent) + ")";
                    break;
            }

            BGPopup popupWindow = BGPopup.GetPopup("Choose a sprite " + title,
                popup =>
                {
                    //Header with facilities
                    //filter
                    //sizes
                    //stretch
                    //clear filter
                    //number of displayed vs total sprites
                    BGEditorUtility.Horizontal(BGStyle.Editor_HelpBox, () =>
                    {
                        //sort
                        BGEditorUtility.Toggle(
                            new GUIContent("Sort alphabetical", "Sort sprites alphabetical"),
                            BGEditorPrefs.SortSpritesAlphabetical,
                            b =>
                            {
                                // The preference is saved before refiltering because Filter reads
                                // it to decide whether to sort.
                                BGEditorPrefs.SortSpritesAlphabetical = b;
                                sprites = Filter(allSprites);
                            });

                        GUILayout.Space(4);
                        //scale
                        BGEditorUtility.Label("Scale", 50);
                        // The slider runs from 64 to 148. Its float value is truncated to int and
                        // written to preferences only when it changes.
                        var scale = (int) GUILayout.HorizontalSlider(size, 64, 148, GUILayout.Width(80));
                        if (scale != size)
                        {
                            size = scale;
                            BGEditorPrefs.SpritePreviewSize = size;
                        }

                        GUILayout.Space(4);
                        //stretch or not
                        var newStretch = GUILayout.Toggle(BGEditorPrefs.SpritePreviewStretch, "Stretch",
                            BGStyle.Editor_toggle);
                        if (BGEditorPrefs.SpritePreviewStretch != newStretch)
                        {
                            BGEditorPrefs.SpritePreviewStretch = newStretch;
                        }

                        GUILayout.Space(4);
                        //filter
                        BGEditorUtility.Label("Filter");
                        // A null filter is shown as empty text. Because string.Equals treats null
                        // and "" as different, the first draw stores "" and refilters; after that,
                        // any edit stores the new text and refilters.
                        var newFilter = GUILayout.TextField(filter ?? "", BGStyle.Editor_textField,
                            GUILayout.Width(80));
                        if (!string.Equals(newFilter, filter))
                        {
                            filter = newFilter;
                            sprites = Filter(allSprites);
                        }

                        //clear filter
                        var clearEnabled = !string.IsNullOrEmpty(filter);
                        // While there is no filter, the clear button is disabled and drawn in its
                        // inactive style. Clicking it resets the filter to null and refilters.
                        using (BGUsingEditor.DisableGUI(!clearEnabled))
                        {
                            var style = clearEnabled ? BGStyle.ButtonClearFilterActive : BGStyle.ButtonClearFilter;
                            const int height = 19;
                            style = new GUIStyle(style) {fixedHeight = height, fixedWidth = height};
                            if (GUILayout.Button("", style, BGEditorUtility.GetOptions(height, height)))
                            {
                                filter = null;
                                sprites = Filter(allSprites);
                            }
                        }

                        //number of displayed
                        var shown = sprites?.Length ?? 0;
                        // The shown/total counter turns red when filtering hides any sprite. A
                        // copied style is used so the shared label style is not recolored.
                        var total = allSprites.Length;
                        var style1 = shown != total ? new GUIStyle(BGStyle.Editor_label) : BGStyle.Editor_label;
                        if (shown != total) style1.normal.textColor = Color.red;
                        GUILayout.Label(new GUIContent(shown + "/" + total, "Number of shown sprites/total sprites amount"),
                            style1);
                        // When a subclass header hook returns true, the list is refiltered.
                        if (AdditionalHeader())
                            sprites = Filter(allSprites);

                        GUILayout.FlexibleSpace();
                    });


                    scrollView.Gui(() =>
                    {
                        // An empty result with a filter gets a warning naming the filter. With no
                        // filter, the NoSprites hook decides what to show.
                        if (sprites == null || sprites.Length == 0)
                        {
                            if (!string.IsNullOrEmpty(filter))
                                BGEditorUtility.HelpBox("No sprites were found with name filter=[" + filter + "]", MessageType.Warning);
                            else NoSprites();
                        }
                        else
                        {
                            const int space = 4; //space between images
                            // Columns per row: with size 64, floor(774 / 68) = 11, minus 1 gives
                            // 10. Since endIndex is inclusive, each row holds 11 previews.
                            var rowColumnsCount = Mathf.Floor((width - 26f) / (size + space)) - 1; //fitting columns 
                            for (var i = 0; i < sprites.Length; i++)
                            {
                                // The last row is clamped to the final sprite. For example, 25
                                // sprites with 10 extra columns give rows 0-10, 11-21 and 22-24.
                                var endIndex = i + ((int) rowColumnsCount);
                                if (endIndex >= sprites.Length) endIndex = sprites.Length - 1;
                                // Copies the loop index so the row closure reads a fixed start,
                                // not the loop variable that is advanced afterwards.
                                var capturedIndex = i;
                                BGEditorUtility.Horizontal(() =>
                                {
                                    for (var j = capturedIndex; j <= endIndex; j++)
                                    {
                                        var sprite = sprites[j];
                                        var spriteName = GetSpriteName(sprite);

                                        //make button
                                        var options = BGEditorUtility.GetOptions(size, size + 64);
                                        // An empty button is laid out first. Its rect, read back
                                        // with GetLastRect, is then used to paint the icon, the
                                        // highlight and the name over it.
                                        var click = GUILayout.Button("", BGStyle.Button, options);

                                        //draw sprite
                                        var lastRect = GUILayoutUtility.GetLastRect();
                                        var iconRect = new Rect(lastRect)
                                        {
                                            x = lastRect.x + 2,
                                            y = lastRect.y + 2,
                                            width = size - 4,
                                            height = size - 4
                                        };

                                        // If the cropped preview throws, the sprite's entire
                                        // texture is drawn into the icon area instead.
                                        try
                                        {
                                            DrawTexturePreview(iconRect, sprite, BGEditorPrefs.SpritePreviewStretch);
                                        }
                                        catch
                                        {
                                            GUI.DrawTexture(iconRect, sprite.texture);
                                        }

                                        //draw overlay highlighter for current value
                                        if (IsCurrent(current, sprite.name))
                                        {
                                            // The red border is drawn around the whole button
                                            // rect, not just the icon.
                                            DrawCurrentIndicator(lastRect);
                                        }

                                        //draw sprite name with text wrap
                                        var nameRect = new Rect(lastRect)
                                        {
                                            height = size,
                                            y = lastRect.y + size
                                        };
                                        // The name label starts one preview size below the
                                        // button's top and wraps within the button's width.
                                        GUI.Label(nameRect, spriteName, new GUIStyle(BGStyle.Editor_label)
                                            {wordWrap = true});

                                        //padding right
                                        GUILayout.Space(space);


                                        //click
                                        if (click)
                                        {
                                            // The chosen sprite and the parent's path go to the
                                            // subclass setter, then the popup closes.
                                            SpriteSetter(sprite, parentPath, assetField, entity, context,
                                                loaderManager);
                                            popup.Close();
                                        }
                                    }
                                });
                                GUILayout.Space(4);
                                // Moves the outer index to the row's last sprite; the loop's
                                // increment then starts the next row right after it.
                                i = endIndex;
                            }
                        }
                    }, false, false);


                    // The caller's optional GUI goes in a "Current value" panel below the grid.
                    // When it is present, the window is 700 pixels tall instead of 600.
                    if (additionalGui != null)
                    {
                        BGEditorUtility.TabPanel("Current value", () => { additionalGui(popup); });
                    }
                }, null, delegate(EditorWindow w) { BGEditorUtility.SaveWindowPosition(w, "BGZ.D.WPASC"); });

            // The window position is restored, and saved through the window callback passed above,
            // under the same key, so the popup reopens where it was left.
            BGEditorUtility.ShowWindowWithPosition(popupWindow, "BGZ.D.WPASC", width,
                additionalGui == null ? 600 : 700);
        }

        #endregion

        #region internals

        protected virtual bool IsCurrent(Sprite current, string spriteName)
        {
            // Matching is by name only, so every listed sprite with the current sprite's name is
            // highlighted.
            return current != null && current.name == spriteName;
        }

        /// <summary>
        /// Override to draw extra header controls, and return true when they changed something that
        /// needs refiltering.
        /// </summary>
        protected virtual bool AdditionalHeader()
        {
            return false;
        }

        /// <summary>
        /// Override to remove more entries, in place, from the list already filtered by name.
        /// allSprites is the unfiltered source.
        /// </summary>
        protected virtual void AdditionalFilter(Sprite[] allSprites, List<Sprite> list)
        {
        }

        /// <summary>
        /// Always returns a new array and leaves the source unchanged. Name matching is a
        /// case-insensitive substring search, so filter "ICO" keeps "icon_sword". Sprites with
        /// empty names are dropped only when a filter is set. Sorting runs after the hook, and only
        /// when the preference is on.
        /// </summary>
        private Sprite[] Filter(Sprite[] allSprites)
        {
            var list = new List<Sprite>(allSprites);
            if (!string.IsNullOrEmpty(filter))
            {
                list.RemoveAll(sprite =>
                {
                    var spriteName = GetSpriteName(sprite);
                    //if sprite.name is null -tipa folder - remove
                    if (string.IsNullOrEmpty(spriteName)) return true;
                    //filter out sprites not contained var
                    return spriteName.IndexOf(filter, StringComparison.OrdinalIgnoreCase) < 0;
                });
            }

            AdditionalFilter(allSprites, list);

            if (BGEditorPrefs.SortSpritesAlphabetical && list.Count > 1)
                Sort(list);

            return list.ToArray();
        }

        protected static void Sort(List<Sprite> list)
        {
            // Ordinal comparison of raw names: uppercase sorts before lowercase, and digits
            // compare by character code, so "item10" comes before "item2".
            list.Sort((s1, s2) => string.CompareOrdinal(s1.name, s2.name));
        }


        private void DrawCurrentIndicator(Rect iconRect)
        {
            // Draws four 2-pixel strips of the red texture along the left, right, top and bottom
            // edges of the rect.
            const int indicatorSize = 2;
            var texture = CurrentTexture;
            GUI.DrawTextureWithTexCoords(new Rect(iconRect) {width = indicatorSize}, texture, new Rect(0, 0, 1, 1));
            GUI.DrawTextureWithTexCoords(new Rect(iconRect) {x = iconRect.xMax - indicatorSize, width = indicatorSize},
                texture, new Rect(0, 0, 1, 1));
            GUI.DrawTextureWithTexCoords(new Rect(iconRect) {height = indicatorSize}, texture, new Rect(0, 0, 1, 1));
            GUI.DrawTextureWithTexCoords(
                new Rect(iconRect) {y = iconRect.yMax - indicatorSize, height = indicatorSize}, texture, new Rect(0, 0, 1, 1));
        }

        /// <summary>
        /// Render to given position properly scaled and cropped texture of a sprite
        /// </summary>
        private void DrawTexturePreview(Rect position, Sprite sprite, bool stretch)
        {
            // Texture size in pixels and the sprite's packed rect size; the second one drives
            // aspect-ratio fitting.
            var fullSize = new Vector2(sprite.texture.width, sprite.texture.height);
            var size = new Vector2(sprite.textureRect.width, sprite.textureRect.height);

            // Converts the pixel rect into normalized texture coordinates. A rect of (64, 0, 32,
            // 64) on a 256x256 texture becomes (0.25, 0, 0.125, 0.25).
            var coords = sprite.textureRect;
            coords.x /= fullSize.x;
            coords.width /= fullSize.x;
            coords.y /= fullSize.y;
            coords.height /= fullSize.y;

            // Without stretching, the rect shrinks to the sprite's aspect ratio around its center.
            // A 60x60 slot and a 32x64 sprite give ratios 1.875 and 0.9375, so the sprite is drawn
            // at 30x60.
            if (!stretch)
            {
                Vector2 ratio;
                ratio.x = position.width / size.x;
                ratio.y = position.height / size.y;
                var minRatio = Mathf.Min(ratio.x, ratio.y);

                var center = position.center;
                position.width = size.x * minRatio;
                position.height = size.y * minRatio;
                position.center = center;
            }

            GUI.DrawTextureWithTexCoords(position, sprite.texture, coords);
        }

        #endregion
    }
  
    #region BGSpriteEditorMultipleSprites
    /// <summary>
    /// Sprite editors work with sprites in spritesheets
    /// </summary>
    public class BGSpriteEditorMultiple:BGSpriteEditorComplexA
    {
        #region Static properties

        /// <summary>
        /// Static, so every instance of this editor shares one cache of loaded sprites.
        /// </summary>
        private static readonly SpritesCache cache=new SpritesCache();

        #endregion

        #region api

        /// <summary>
        /// Dropping a sprite stores its location directly. Dropping any other object opens the
        /// picker over that object with no current sprite.
        /// </summary>
        public override void OnDrag(BGEntityViewContext context, BGFieldUnityAssetA<Sprite> assetField, BGEntity entity, BGAssetLoaderManagerA loaderManager, Object obj, string assetPath)
        {
            var sprite = obj as Sprite;
            if (sprite == null)
            {
                ChoseSpriteByParent(obj, null, context, assetField, entity, loaderManager, assetPath, null);
                return;
            }

            // The stored value is the FullPath of a location built from the asset path and the
            // sprite's name.
            var location = new BGFieldUnitySprite.SpriteLocation(BGFieldUnitySprite.LocationEnum.Asset, assetPath, GetSpriteName(sprite));
            var strValue = location.FullPath;
            assetField.SetStoredValue(entity.Index, strValue);
            CheckIfAvailable(loaderManager, assetField.AssetLoader,strValue);
        }

        public override void OnFileChosen(BGEntityViewContext context, BGFieldUnityAssetA<Sprite> assetField, BGEntity entity, BGAssetLoaderManagerA loaderManager, Object obj,
            string assetPath)
        {
            // Guards against a null asset before opening the picker over the chosen object.
            BGEditorUtility.ExitIf(obj == null, "Asset is null");
            ChoseSpriteByParent(obj, null, context, assetField, entity, loaderManager, assetPath, null);
        }

        /// <summary>
        /// Resolves only Asset locations that have both an asset path and a sub-asset name. Any
        /// other location returns attributes with a null sprite and a null parent.
        /// </summary>
        public override BGSpriteWithAttributes Load(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, BGFieldUnitySprite.SpriteLocation location)
        {
            Sprite sprite = null;
            Object parent = null;

            if (location.Location == BGFieldUnitySprite.LocationEnum.Asset &&
                !string.IsNullOrEmpty(location.AssetPath) && !string.IsNullOrEmpty(location.SubAssetPath))
            {
                // On a miss, the parent and all its sprites are loaded, and the first sprite whose
                // name equals the sub-asset path is picked. The result is cached even when nothing
                // matched.
                if (!cache.Get(location.FullPath, loader, out var result))
                {
                    parent = loaderManager.TryToLoad<Object>(location.AssetPath, loader);

                    var sprites = loaderManager.TryToLoadAll<Sprite>(location.AssetPath, loader);
                    if (sprites != null && sprites.Length > 0)
                    {
                        foreach (var s in sprites)
                        {
                            if (s.name != location.SubAssetPath) continue;
                            sprite = s;
                            break;
                        }
                    }

                    cache.Add(loader, location.FullPath, parent, sprite);
                }
                else
                {
                    sprite = result.sprite;
                    parent = result.parent;
                } 
            }

            return new BGSpriteWithAttributes(sprite, this, parent, location);
        }


        #endregion

        #region overrides

        /// <summary>
        /// Lists every Sprite stored as a sub-asset at the parent's asset path.
        /// </summary>
        protected override Sprite[] SpritesGetter(Object parent)
        {
            var assetPath = AssetDatabase.GetAssetPath(parent);
            var objects = AssetDatabase.LoadAllAssetsAtPath(assetPath);
            return objects.OfType<Sprite>().ToArray();
        }

        protected override void SpriteSetter(Sprite sprite, string texturePath, BGFieldUnityAssetA<Sprite> assetField, BGEntity entity, BGEntityViewContext context, BGAssetLoaderManagerA loaderManager)
        {
            // Stores the value the same way as OnDrag, and also marks the field as the last one
            // updated in the view context.
            var location = new BGFieldUnitySprite.SpriteLocation(BGFieldUnitySprite.LocationEnum.Asset, texturePath, GetSpriteName(sprite));
            var strValue = location.FullPath;
            assetField.SetStoredValue(entity.Index, strValue);
            context.SetLastUpdatedFieldId(assetField.Id);
            CheckIfAvailable(loaderManager, assetField.AssetLoader,strValue);
        }

        #endregion
    }
    #endregion

    #region BGSpriteEditorNoProtocol

    public class BGSpriteEditorNoProtocol : BGSpriteEditor
    {
        #region api

        public override void OnDrag(BGEntityViewContext context, BGFieldUnityAssetA<Sprite> field, BGEntity entity, BGAssetLoaderManagerA loaderManager, Object obj, string assetPath)
        {
            throw new NotImplementedException();
        }

        public override BGSpriteWithAttributes Load(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, BGFieldUnitySprite.SpriteLocation location)
        {
            throw new NotImplementedException();
        }

        public override void OnFileChosen(BGEntityViewContext context, BGFieldUnityAssetA<Sprite> field, BGEntity entity, BGAssetLoaderManagerA loaderManager, Object obj,
            string assetPath)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
    #endregion
}
