/*
 * Texture field editor for the listed image formats; it previews a value by drawing it straight
 * into the given rectangle.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerUnityTexture : BGFieldManagerUnityAssetA<Texture>
    {
        public override string SupportedFileFormats => "psd,tiff,jpg,tga,png,gif,bmp,iff,pict";

        protected override void ShowValue(Rect rect, Texture value)
        {
            GUI.DrawTexture(rect, value);
        }
    }
}
