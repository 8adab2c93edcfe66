/*
 * Shows a Vector3 as three float boxes and returns the edited vector. Show is public and static,
 * so it can be called without a field manager instance.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerVector3 : BGFieldManagerInlinedA<Vector3>
    {
        protected override Vector3 ShowEditor(Vector3 value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        public static Vector3 Show(Vector3 value, BGFieldViewContext fieldContext)
        {
            Vector3 vector = Vector3.zero;

            // Each box gets a third of the cell width, so 150 gives 50. Only z takes the
            // context-dependent style from GetStyle.
            var width = fieldContext.Width / 3;
            var options = BGEditorUtility.GetOptions(width, fieldContext.Height);

            vector.x = EditorGUILayout.FloatField(value.x, BGStyle.CellLB, options);
            vector.y = EditorGUILayout.FloatField(value.y, BGStyle.CellLB, options);
            vector.z = EditorGUILayout.FloatField(value.z, GetStyle(fieldContext), options);

            return vector;
        }
    }
}
