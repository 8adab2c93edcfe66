/*
 * Edits fields that hold several sprites from one image asset, and accepts only assets whose
 * importer reports the Sprite texture type. Objects whose asset path or importer cannot be found
 * are rejected with a message.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerUnitySpriteMultiple : BGFieldManagerUnityAssetArrayA<Sprite>
    {
        public override string SupportedFileFormats => "psd,tiff,jpg,tga,png,gif,bmp,iff,pict,psb";

        /// <summary>
        /// Returns null when the object is accepted, else the reason. A TextureImporter must have
        /// the Sprite type, and a PSB importer is checked through its settings. Any other importer
        /// is rejected.
        /// </summary>
        protected override string CanBeResolved(Object o)
        {
            var assetPath = AssetDatabase.GetAssetPath(o);
            if (assetPath == null) return "Asset path can not be resolved using AssetDatabase.GetAssetPath method";

            var assetImporter = AssetImporter.GetAtPath(assetPath);
            if (assetImporter == null) return "Asset importer can not be found using AssetImporter.GetAtPath method";

            if (assetImporter is TextureImporter importer)
                return importer.textureType == TextureImporterType.Sprite ? null : "Texture type should be equal to sprite";
            if (BGSpriteEditors.IsPsb(assetImporter))
            {
                var assetSettings = BGSpriteEditors.GetPsbSettings(assetImporter);
                if (assetSettings == null) return "Can not load asset settings from PSD importer";
                return assetSettings.textureType == TextureImporterType.Sprite ? null : "Texture type should be equal to sprite";
            }

            return "The asset of type " + o.GetType().FullName + " is not supported";
        }

        protected override void ShowValue(Rect rect, Sprite value)
        {
            if (value == null) return;
            // Draws the whole source texture, not the sprite's own rectangle.
            GUI.DrawTexture(rect, value.texture);
        }
    }
}
