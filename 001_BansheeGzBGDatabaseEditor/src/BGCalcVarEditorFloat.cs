/*
 * Edits a float variable with a float field; the stored value must be a boxed float for the cast
 * to succeed.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorFloat : BGCalcVarEditorA
    {
        public override int TypeCode => 5;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = EditorGUILayout.FloatField((float) variable.Value, BGStyle.Cell, ctx.Options);
        }
    }
}
