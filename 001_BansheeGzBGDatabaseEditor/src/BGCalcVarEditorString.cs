/*
 * Edits a string variable with a single-line text field, writing the returned text back on every
 * draw pass.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorString : BGCalcVarEditorA
    {
        public override int TypeCode => 3;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = EditorGUILayout.TextField((string) variable.Value, BGStyle.Cell, ctx.Options);
        }
    }
}
