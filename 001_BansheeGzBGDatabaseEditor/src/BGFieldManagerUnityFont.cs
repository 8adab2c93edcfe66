/*
 * Field manager for Font assets, reporting font file extensions as its supported formats.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor {
    // =========== UnityEngine.Font
    //https://docs.unity3d.com/Manual/class-Font.html
    //https://stackoverflow.com/questions/31671956/cant-load-font-using-resource-load-in-unity3d
    public class BGFieldManagerUnityFont : BGFieldManagerUnityAssetA<UnityEngine.Font> {
        public override string SupportedFileFormats => "ttf,dfont,otf";
        /// <summary>
        /// Draws the font with its mini thumbnail rather than an asset preview.
        /// </summary>
        protected override void ShowValue(Rect rect, Font value) {
            GUI.DrawTexture(rect, AssetPreview.GetMiniThumbnail(value));
        }
    }
}
