/*
 * Shows a Vector4 as four float boxes and returns the edited vector. The result starts from zero,
 * but every component is overwritten by its box. Show is public and static, so it can be called
 * without an instance.
 */
using UnityEngine;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerVector4 : BGFieldManagerInlinedA<Vector4>
    {
        protected override Vector4 ShowEditor(Vector4 value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        public static Vector4 Show(Vector4 value, BGFieldViewContext fieldContext)
        {
            Vector4 vector = Vector4.zero;

            // Each box gets a quarter of the cell width, so 200 gives 50. Only the w box uses
            // GetStyle's context-dependent style.
            var width = fieldContext.Width / 4;
            var options = BGEditorUtility.GetOptions(width, fieldContext.Height);

            vector.x = EditorGUILayout.FloatField(value.x, BGStyle.CellLB, options);
            vector.y = EditorGUILayout.FloatField(value.y, BGStyle.CellLB, options);
            vector.z = EditorGUILayout.FloatField(value.z, BGStyle.CellLB, options);
            vector.w = EditorGUILayout.FloatField(value.w, GetStyle(fieldContext), options);

            return vector;
        }
    }
}
