/*
 * Editor-side extension methods that turn a Unity asset into the string an asset field stores for
 * one entity. SetAsset first resolves the asset's path or address through a loader manager chosen
 * from the field's loader. It then checks the value against the kind of field: sprite, generic
 * object or any other asset field. Depending on the case it stores either the plain path or a
 * location string that also carries a sprite or sub-asset name. Sprite fields also check their
 * location constraint, and every rejected value stops the call with an exception.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using UnityEngine.U2D;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGEditorAssemblyExtensions
    {
        /// <summary>
        /// Sets a value by the path to the asset
        /// 
        /// </summary>
        /// <param name="field">Field to assign value to</param>
        /// <param name="entityIndex">Entity index</param>
        /// <param name="value">Asset instance</param>
        public static void SetAsset<T>(this BGFieldUnityAssetA<T> field, int entityIndex, T value) where T : Object
        {
            // A null asset clears the stored value, so no loader or path resolution is attempted.
            if (value == null)
            {
                field.SetStoredValue(entityIndex, null);
                return;
            }

            // The path is resolved before any type check, so an asset the loader cannot place
            // throws here even when a later check would also reject it.
            var path = ResolvePath(field.AssetLoader, value);
            
            if (field is BGFieldUnitySprite)
            {
                //sprite field would not accept anything else then sprites
                if (!(value is Sprite))
                    throw new BGException(
                        "Can not assign field $ value: only sprite is supported! The actual value type is $",
                        field.FullName, value.GetType().FullName);

                var sprite = (Sprite)(object)value;
                var spritePath = AssetDatabase.GetAssetPath(sprite);

                //exit if the sprite has no asset path
                if (string.IsNullOrEmpty(spritePath))
                    throw new BGException("Can not find asset path for sprite $", value);


                //if this sprite is not a member of multiple sprite asset - set old-fashioned, 'single-sprite' way
                var textureImporter = AssetImporter.GetAtPath(spritePath) as TextureImporter;
                // A sprite without a TextureImporter, or imported in any mode other than Multiple,
                // is the only sprite in its file, so the bare path is enough; the field must allow
                // the File location.
                if (textureImporter == null || textureImporter.spriteImportMode != SpriteImportMode.Multiple)
                {
                    ExitIfConstraintIsInvalid((BGFieldUnitySprite)(object)field,
                        BGFieldUnitySprite.LocationConstraintEnum.File);
                    field.SetStoredValue(entityIndex, path);
                    return;
                }

                // In Multiple mode one file holds several sprites, so the Folder flag is checked
                // and the sprite name is stored next to the path to pick the right one.
                ExitIfConstraintIsInvalid((BGFieldUnitySprite)(object)field,
                    BGFieldUnitySprite.LocationConstraintEnum.Folder);
                //sprite is part of the sprites set - add extra information to the string
                var location =
                    new BGFieldUnitySprite.SpriteLocation(BGFieldUnitySprite.LocationEnum.FileAndName, path, sprite.name);
                var fullPath = location.FullPath;
                field.SetStoredValue(entityIndex, fullPath);
            }
            else
            {
                if (field is BGFieldUnityObject)
                {
                    //only assets of AssetType is acceptable if it's defined and subclasses are not allowed
                    var objectField = (BGFieldUnityObject)(object)field;
                    var assetType = objectField.AssetType;
                    // An exact type match passes. Any other type is accepted only when
                    // AllowSubclasses is set and the value's type really derives from AssetType.
                    if (assetType != null && value.GetType() != assetType)
                    {
                        if (!objectField.AllowSubclasses)
                            throw new BGException(
                                "Assets of type $ can not be assigned to field $. This field accepts type $ only",
                                value.GetType().FullName, field.FullName, assetType.FullName);
                        if (!value.GetType().IsSubclassOf(assetType))
                            throw new BGException(
                                "Assets of type $ can not be assigned to field $. This field accepts type $  and all it's subclasses only",
                                value.GetType().FullName, field.FullName, assetType.FullName);
                    }

                    //if the asset is not the main asset at its path - keep its name, too
                    var assetPath = AssetDatabase.GetAssetPath(value);
                    var loadedValue = AssetDatabase.LoadAssetAtPath<Object>(assetPath);
                    // LoadAssetAtPath returns the main asset at that path; if it is a different
                    // object, the value is a sub-asset, and its name must be kept so it can be
                    // found again.
                    if (!Equals(loadedValue, value))
                    {
                        var location = new BGFieldUnityObject.AssetLocation(
                            BGFieldUnityObject.AssetLocationEnum.PathAndName, path, value.name);
                        field.SetStoredValue(entityIndex, location.FullPath);
                    }
                    else
                    {
                        field.SetStoredValue(entityIndex, path);
                    }
                }
                else
                {
                    // IsInstanceOfType also accepts subclasses, so fields other than sprite and
                    // object fields have no exact-type mode.
                    if (!field.AssetType.IsInstanceOfType(value))
                        throw new BGException(
                            "Assets of type $ can not be assigned to field $. This field accepts type $ only",
                            value.GetType().FullName, field.FullName, field.AssetType.FullName);

                    field.SetAssetPath(entityIndex, path);
                }
            }
        }
        
        /// <summary>
        /// Stores a sprite taken from a sprite atlas as the atlas path plus the sprite name; a null
        /// atlas or an empty name clears the value.
        /// </summary>
        public static void SetAsset(this BGFieldUnitySprite field, int entityIndex, SpriteAtlas atlas,
            string spriteName)
        {

            if (atlas == null || string.IsNullOrEmpty(spriteName))
            {
                field.SetStoredValue(entityIndex, null);
                return;
            }

            var path = ResolvePath(field.AssetLoader, atlas);
            var sprite = atlas.GetSprite(spriteName);
            // The atlas is queried only to make sure the name exists; the stored string holds the
            // name, not the sprite object.
            if (sprite == null)
                throw new BGException("There is no sprite with name " + spriteName + " in provided sprite atlas");

            var location =
                new BGFieldUnitySprite.SpriteLocation(BGFieldUnitySprite.LocationEnum.AtlasAndName, path, spriteName);
            field.SetAssetPath(entityIndex, location.FullPath);
        }

       
        public static string ResolvePath<T>(BGAssetLoaderA loader, T value) where T : Object
        {
            // Resources and Addressables loaders get their managers built directly; any other
            // loader type is looked up with GetManager, which can return null.
            BGAssetLoaderManagerA loaderManager = loader is BGAssetLoaderResources
                ? new BGAssetLoaderManagerResources()
                : loader is BGAssetLoaderAddressables ? (BGAssetLoaderManagerA)new BGAssetLoaderManagerAddressables() : BGAssetLoaderManagerA.GetManager(loader.GetType());

            if (loaderManager == null) throw new BGException("Can not assign field value: can not create asset loader manager");

            var path = loaderManager.ResolvePath(loader, value);
            // Both null and empty results are treated as failure, so a field never stores an empty
            // path.
            if (string.IsNullOrEmpty(path)) 
                throw new BGException("Can not resolve path/address for asset $ using loader $ - path is null", value, loaderManager.GetType().Name);

            return path;
        }

        private static void ExitIfConstraintIsInvalid(BGFieldUnitySprite spriteField,
            BGFieldUnitySprite.LocationConstraintEnum constraint)
        {
            //no constraint - ok
            if (spriteField.LocationConstraint == BGFieldUnitySprite.LocationConstraintEnum.None) return;

            // The constraint is used as a bit mask: the call is rejected when the field's
            // constraint shares no bit with the requested location.
            var exit = (spriteField.LocationConstraint & constraint) == 0;

            BGEditorUtility.ExitIf(exit,
                "This field has location constraint, which does not allow following sprite location: " +
                constraint + ". You can change constraints at Configuration -> [YouTableName] -> [YouFieldName]-> Settings(gear) icon");
        }
    }
}
