/*
 * Calculated object field editor showing the result's text in the Value tab, or "[None]" for null;
 * edits are discarded.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerCalcObject : BGFieldManagerCalcA<object>
    {
        protected override void ShowValue(object value)
        {
            EditorGUILayout.TextField(value == null ? "[None]" : "" + value, BGStyle.Editor_textField);
        }
    }
}
