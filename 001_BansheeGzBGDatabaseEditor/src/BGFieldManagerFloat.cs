/*
 * Inline cell editor for float values: ShowEditor passes the value to the static Show, which draws
 * a float field styled by GetStyle for the cell.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerFloat : BGFieldManagerInlinedA<float>
    {
        protected override float ShowEditor(float value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        public static float Show(float value, BGFieldViewContext fieldContext)
        {
            return EditorGUILayout.FloatField(value, GetStyle(fieldContext), fieldContext.Options);
        }
    }
}
