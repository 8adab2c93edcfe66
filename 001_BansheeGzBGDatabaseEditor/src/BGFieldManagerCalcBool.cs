/*
 * Calculated bool field editor showing the result as a toggle whose new value is discarded.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerCalcBool : BGFieldManagerCalcA<bool>
    {
        protected override void ShowValue(bool value)
        {
            EditorGUILayout.Toggle(value, BGStyle.Editor_toggle);
        }
    }
}
