using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerShort : BGFieldManagerInlinedA<short>
    {
        protected override short ShowEditor(short value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        /// <summary>
        /// There is no short field in the editor, so an int field is used and its result is clamped
        /// to the short range.
        /// </summary>
        public static short Show(short value, BGFieldViewContext fieldContext)
        {
            var result = EditorGUILayout.IntField(value, GetStyle(fieldContext), fieldContext.Options);
            if (result < short.MinValue) return short.MinValue;
            if (result > short.MaxValue) return short.MaxValue;
            return (short) result;
        }
    }
}
