/*
 * Texture2D field editor: it lists the accepted image formats and previews a value by drawing it
 * directly into the rectangle.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerUnityTexture2d : BGFieldManagerUnityAssetA<Texture2D>
    {
        public override string SupportedFileFormats => "psd,tiff,jpg,tga,png,gif,bmp,iff,pict";

        protected override void ShowValue(Rect rect, Texture2D value)
        {
            GUI.DrawTexture(rect, value);
        }
    }
}
