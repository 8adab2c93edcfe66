/*
 * Shows a quaternion as four raw float boxes, x, y, z and w, rather than as angles, and returns
 * the edited value to the inlined base class.
 */
using UnityEngine;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerQuaternion : BGFieldManagerInlinedA<Quaternion>
    {
        protected override Quaternion ShowEditor(Quaternion value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        public static Quaternion Show(Quaternion value, BGFieldViewContext fieldContext)
        {
            Quaternion quaternion = Quaternion.identity;

            // Each box gets a quarter of the cell width, so a 200-wide cell gives four 50-wide
            // boxes. Only the w box uses the style GetStyle picks for this context.
            var width = fieldContext.Width / 4;
            var options = BGEditorUtility.GetOptions(width, fieldContext.Height);

            quaternion.x = EditorGUILayout.FloatField(value.x, BGStyle.CellLB, options);
            quaternion.y = EditorGUILayout.FloatField(value.y, BGStyle.CellLB, options);
            quaternion.z = EditorGUILayout.FloatField(value.z, BGStyle.CellLB, options);
            quaternion.w = EditorGUILayout.FloatField(value.w, GetStyle(fieldContext), options);

            return quaternion;
        }
    }
}
