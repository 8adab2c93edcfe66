/*
 * Shows a Vector2 as two float boxes, each half the cell width, and returns the edited vector. The
 * x box always uses BGStyle.CellLB, while the y box takes the style GetStyle picks for the
 * context.
 */
using UnityEngine;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerVector2 : BGFieldManagerInlinedA<Vector2>
    {
        protected override Vector2 ShowEditor(Vector2 value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        public static Vector2 Show(Vector2 value, BGFieldViewContext fieldContext)
        {
            Vector2 vector2 = Vector2.zero;

            // For example, a 120-wide cell gives two 60-wide boxes.
            var width = fieldContext.Width / 2;
            var options = BGEditorUtility.GetOptions(width, fieldContext.Height);

            vector2.x = EditorGUILayout.FloatField(value.x, BGStyle.CellLB, options);
            vector2.y = EditorGUILayout.FloatField(value.y, GetStyle(fieldContext), options);

            return vector2;
        }
    }
}
