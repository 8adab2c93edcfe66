/*
 * Edits an id variable as text: the id is shown as its string, and only changed text that
 * BGId.TryParse accepts replaces the value, while other text leaves it unchanged.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorId : BGCalcVarEditorA
    {
        public override int TypeCode => 6;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            var oldValue = ((BGId) variable.Value).ToString();
            var newValue = EditorGUILayout.TextField(oldValue, BGStyle.Cell, ctx.Options);
            if (oldValue == newValue) return;
            if (BGId.TryParse(newValue, out var value)) variable.Value = value;
        }
    }
}
