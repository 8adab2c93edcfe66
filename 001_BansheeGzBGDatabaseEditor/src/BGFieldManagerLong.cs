/*
 * Inline cell editor for long values, drawn as the engine's long field.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerLong : BGFieldManagerInlinedA<long>
    {
        protected override long ShowEditor(long value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        /// <summary>
        /// It is static so the nullable long manager can draw this same field without an instance.
        /// </summary>
        public static long Show(long value, BGFieldViewContext fieldContext)
        {
            return EditorGUILayout.LongField(value, GetStyle(fieldContext), fieldContext.Options);
        }
    }
}
