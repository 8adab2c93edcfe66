using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerByte : BGFieldManagerInlinedA<byte>
    {
        protected override byte ShowEditor(byte value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        /// <summary>
        /// There is no byte field in the editor, so an int field is used and its result is clamped
        /// to 0..255.
        /// </summary>
        public static byte Show(byte value, BGFieldViewContext fieldContext)
        {
            var result = EditorGUILayout.IntField(value, GetStyle(fieldContext), fieldContext.Options);
            if (result < byte.MinValue) return byte.MinValue;
            if (result > byte.MaxValue) return byte.MaxValue;
            return (byte) result;
        }
    }
}
