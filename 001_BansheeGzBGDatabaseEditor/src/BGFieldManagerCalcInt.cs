/*
 * Calculated int field editor showing the result in an int field whose edits are discarded.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerCalcInt : BGFieldManagerCalcA<int>
    {
        protected override void ShowValue(int value)
        {
            EditorGUILayout.IntField(value, BGStyle.Editor_textField);
        }
    }
}
