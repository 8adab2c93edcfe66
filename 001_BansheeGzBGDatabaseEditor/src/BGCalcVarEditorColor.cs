/*
 * Edits a color calc variable: a cell-styled label reserves the space, and a color field is drawn
 * inset by 2 pixels on each side, so a 100x20 area gives a 96x16 field.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorColor : BGCalcVarEditorA
    {
        public override int TypeCode => 27;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            GUILayout.Label("", BGStyle.Cell, ctx.Options);
            var rect = GUILayoutUtility.GetLastRect();
            var rect2 = new Rect(rect.x + 2, rect.y + 2, rect.width - 4, rect.height - 4);
            variable.Value = EditorGUI.ColorField(rect2, (Color) variable.Value);
        }
    }
}
