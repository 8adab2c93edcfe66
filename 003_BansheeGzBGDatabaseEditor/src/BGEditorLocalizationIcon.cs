/*
 * Supplies the unzipped icon bytes that every localization icon reads its slice from. On first
 * access it picks the light or dark asset by the editor skin preference, resolves its GUID to a
 * path, then reads and unzips the file into one static buffer that all instances share. Reset
 * clears that buffer so the next access loads it again.
 */
using System.IO;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEditorLocalizationIcon : BGBinaryResourceTexture
    {
        //icons are in here
        public const string LightThemeGuid = "a2f115c08cce77c47a8a46892e4adc29";
        public const string DarkThemeGuid = "84c806cd00fe2fa4caffe81d56fc7542";

        private static byte[] data;
        private static bool loadTried;

        public BGEditorLocalizationIcon(int offset, int length, int width, int height) : base(offset, length, width,
            height)
        {
        }

        protected override byte[] Data
        {
            get
            {
                // After one attempt the stored result is returned even when it is null, so a GUID
                // that failed to resolve throws once and later reads return null until Reset.
                if (data != null || loadTried)
                    return data;

                loadTried = true;

                var guid = (BGGuiSkin) BGEditorPrefs.GuiSkin == BGGuiSkin.Light ? LightThemeGuid : DarkThemeGuid;
                var assetPath = AssetDatabase.GUIDToAssetPath(guid);
                if (string.IsNullOrEmpty(assetPath))
                    throw new System.Exception("Can not resolve " + "BGLocalization" + " resource asset with GUID: " +
                                               guid);

                data = BGEditorIcon.Unzip(File.ReadAllBytes(assetPath));
                return data;
            }
        }

        public static void Reset()
        {
            data = null;
            loadTried = false;
        }
    }
}
