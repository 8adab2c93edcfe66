/*
 * Calculated action field editor: the graph window opens in action mode, and the Value tab only
 * reports whether the result holds an action.
 */
using BansheeGz.BGDatabase;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerCalcAction : BGFieldManagerCalcA<BGFieldCalcActionValue>
    {
        protected override BGCalcGraphTypeEnum ContextType => BGCalcGraphTypeEnum.ACTION;

        protected override void ShowValue(BGFieldCalcActionValue value)
        {
            EditorGUILayout.TextField(value.Action == null ? "[None]" : "some action", BGStyle.Editor_textField);

        }
    }
}
