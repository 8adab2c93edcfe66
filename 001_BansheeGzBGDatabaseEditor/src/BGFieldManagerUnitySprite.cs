/*
 * Edits sprite fields whose stored value is a path string that also encodes where the sprite sits:
 * as a direct asset, as a child of a texture, or inside a sprite atlas. SpriteLocation parses that
 * path, and its Location picks one editor from spriteEditors; that editor loads the sprite with
 * its attributes and draws it. Edit, drag-and-drop and file choice all delegate to this same
 * editor set. GetTargetAsset maps a location to the asset that owns the sprite, which both pinging
 * and asset-path lookup depend on. OnConfigEdit edits a bit-flag constraint over the allowed
 * locations.
 */
using System;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerUnitySprite : BGFieldManagerUnityAssetA<Sprite>
    {
        public override string SupportedFileFormats => "psd,tiff,jpg,tga,png,gif,bmp,iff,pict,spriteatlas,psb";

        /// <summary>
        /// One editor set per manager instance, shared by Edit, dragging, file choice and loading.
        /// </summary>
        private readonly BGSpriteEditors spriteEditors = new BGSpriteEditors();


        /// <summary>
        /// BeforeEdit prepares the loader, and the stored path is loaded with its attributes. Then
        /// either the no-value view or the value's own editor draws the cell, reporting whether it
        /// was clicked and giving back the button rect used as the drop target. The edit is
        /// recorded and a chooser opened only after a click.
        /// </summary>
        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var assetField = (BGFieldUnitySprite) field;
            var loaderManager = BGAssetLoaderManagerA.GetShared(assetField.AssetLoader);

            loaderManager.BeforeEdit(assetField.AssetLoader);

            //try to load value
            var path = assetField.GetStoredValue(entity.Index);
            // A null or empty path skips loading, so value is null and the no-value view is drawn.
            var value = string.IsNullOrEmpty(path) ? null : LoadWithAttributes(loaderManager, assetField.AssetLoader, path);
            var changed = value == null
                ? spriteEditors.ShowNoValue(context, fieldContext, assetField, loaderManager, entity, out var buttonRect)
                : value.editor.ShowValue(context, fieldContext, assetField, loaderManager, entity, value, out buttonRect);

            //pull drag data here
            BGEditorUtility.DragArea(buttonRect, obj => OnDragValue(context, assetField, entity, obj, loaderManager));

            //if no changes - just leave
            if (!changed) return;

            context.SetLastEditRequestEntityId(entity.Id, field.Id);

            Open(field, entity);

            var transferFocus = new BGTableFocusController.TransferFocus(true);
            // The generic popup is used when there is no value, when the value's editor does not
            // handle clicks itself, or when the value has no parent object. Otherwise choosing is
            // handed to ChoseSpriteByParent with the parent object and asset path, and PopupGui is
            // passed as the callback that draws the popup.
            if (value == null || !value.editor.ManageButtonClick || value.parentObject == null)
                Popup(context, entity, assetField, value?.sprite, path, loaderManager);
            else

                //try to get asset path
                value.editor.ChoseSpriteByParent(value.parentObject, value.sprite, context, assetField, entity, loaderManager, value.location.AssetPath,
                    popup => PopupGui(context, assetField, entity, value.sprite, path, loaderManager, popup, transferFocus));
        }

        protected override void ShowValue(Rect rect, Sprite value)
        {
            BGSpriteEditor.ShowValueWithAspectRatio(rect, value, false, (int) rect.height, false, true, FilterMode.Bilinear);
        }

        /// <summary>
        /// Direct and Child locations ping the sprite itself. An Atlas location pings the loaded
        /// SpriteAtlas instead, and nothing happens if the atlas cannot be loaded or the path is
        /// empty.
        /// </summary>
        protected override void SelectObjectInEditor(Sprite value, string path, BGAssetLoaderManagerA loaderManager, BGAssetLoaderA assetFieldAssetLoader)
        {
            if (string.IsNullOrEmpty(path)) return;

            var location = new BGFieldUnitySprite.SpriteLocation(path);
            switch (location.Location)
            {
                case BGFieldUnitySprite.LocationEnum.Direct:
                case BGFieldUnitySprite.LocationEnum.Child:
                    EditorGUIUtility.PingObject(value);
                    return;
                case BGFieldUnitySprite.LocationEnum.Atlas:
                    var targetAsset = GetTargetAsset(value, path, loaderManager, assetFieldAssetLoader);
                    if (targetAsset == null) return;
                    EditorGUIUtility.PingObject(targetAsset);
                    return;

                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override string GetAssetPath(Sprite value, string path, BGAssetLoaderManagerA loaderManager, BGAssetLoaderA assetFieldAssetLoader)
        {
            var targetAsset = GetTargetAsset(value, path, loaderManager, assetFieldAssetLoader);
            return targetAsset == null ? null : AssetDatabase.GetAssetPath(targetAsset);
        }

        /// <summary>
        /// Direct returns the sprite and Child returns its texture. Atlas loads the SpriteAtlas
        /// named in the path through the field's loader, so it can return null.
        /// </summary>
        private static Object GetTargetAsset(Sprite value, string path, BGAssetLoaderManagerA loaderManager, BGAssetLoaderA assetFieldAssetLoader)
        {
            var location = new BGFieldUnitySprite.SpriteLocation(path);
            switch (location.Location)
            {
                case BGFieldUnitySprite.LocationEnum.Direct:
                    return value;
                case BGFieldUnitySprite.LocationEnum.Child:
                    return value.texture;
                case BGFieldUnitySprite.LocationEnum.Atlas:
                    return loaderManager.TryToLoad<UnityEngine.U2D.SpriteAtlas>(location.AssetPath, assetFieldAssetLoader);
                default:
                    throw new ArgumentOutOfRangeException("location.Location");
            }
        }

        /// <summary>
        /// This class's Edit draws through the sprite editors rather than this hook, which throws
        /// if reached.
        /// </summary>
        protected override bool ShowValue(BGEntityViewContext context, BGFieldViewContext fieldContext, Sprite value, BGAssetLoaderManagerA loaderManager,
            string path, BGFieldUnityAssetA<Sprite> assetField, BGEntity entity, out Rect buttonRect)
        {
            throw new Exception("This method is Not supposed to be called");
        }

        protected override void OnDragValue(BGEntityViewContext context, BGFieldUnityAssetA<Sprite> field, BGEntity entity, Object obj, BGAssetLoaderManagerA loaderManager)
        {
            spriteEditors.OnDragValue(context, field, entity, obj, loaderManager);
        }


        /// <summary>
        /// The popup is closed only after the sprite editors have stored the new path.
        /// </summary>
        protected override void OnFileChosen(EditorWindow popup, BGEntityViewContext context, BGFieldUnityAssetA<Sprite> assetField, BGEntity entity, BGAssetLoaderManagerA loaderManager, string newPath)
        {
            spriteEditors.OnFileChosen(context, assetField as BGFieldUnitySprite, entity, loaderManager, newPath);
            if (popup != null) popup.Close();
        }

        public override Sprite Load(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string path)
        {
            var load = LoadWithAttributes(loaderManager, loader, path);
            return load == null ? null : load.sprite;
        }

        /// <summary>
        /// Used by both Load and Edit. The location enum value, cast to int, serves as the editor
        /// index in spriteEditors.
        /// </summary>
        public BGSpriteEditor.BGSpriteWithAttributes LoadWithAttributes(BGAssetLoaderManagerA loaderManager, BGAssetLoaderA loader, string path)
        {
            var location = new BGFieldUnitySprite.SpriteLocation(path);
            var editor = GetEditorByLocation(location);
            return editor.Load(loaderManager, loader, location);
        }

        private BGSpriteEditor GetEditorByLocation(BGFieldUnitySprite.SpriteLocation location)
        {
            return spriteEditors.GetEditor((int) location.Location);
        }

        protected override void OnConfigEdit(BGFieldUnityAssetA<Sprite> typed)
        {
            var spriteField = typed as BGFieldUnitySprite;

            //location
            var values = Enum.GetValues(typeof(BGFieldUnitySprite.LocationConstraintEnum));
            var options = new System.Collections.Generic.List<string>();
            foreach (var value in values) options.Add(value.ToString());
            BGEditorUtility.Horizontal(
                () =>
                {
                    BGEditorUtility.Label("Location constraint", 140);

                    // Bit i-1 of the constraint belongs to option i, and option 0 stands for no
                    // flags. Example: constraint 5 (binary 101) has bits 0 and 2 set, so options 1
                    // and 3 make up the label; a constraint of 0 gives None.
                    var constraint = (int) spriteField.LocationConstraint;
                    var label = "";
                    for (var i = 1; i < options.Count; i++)
                    {
                        var option = options[i];
                        if ((constraint & 1 << i - 1) > 0) label += " " + option;
                    }

                    if (label.Length == 0) label = "None";

                    if (BGEditorUtility.Button(label))
                    {
                        var menu = new GenericMenu();
                        for (var i = 0; i < options.Count; i++)
                        {
                            var option = options[i];
                            // Option 0 is checked only when no bit is set; every other option
                            // shows its own bit.
                            var flag = i == 0 ? constraint == 0 : (constraint & 1 << i - 1) != 0;
                            menu.AddItem(new GUIContent(option), i == 0 ? constraint == 0 : flag, data =>
                            {
                                var index = (int) data;
                                if (index == 0)
                                    spriteField.LocationConstraint = 0;
                                else
                                {
                                    // XOR toggles the chosen bit on the constraint value read
                                    // during this GUI pass, so clicking a checked option clears
                                    // it. Picking option 0 clears all bits.
                                    constraint ^= 1 << index - 1;
                                    spriteField.LocationConstraint = (BGFieldUnitySprite.LocationConstraintEnum) constraint;
                                }
                            }, i);
                        }

                        menu.ShowAsContext();
                    }
                }
            );
        }
    }
}
