/*
 * Edits an int variable with an int field; the stored value must be a boxed int for the unboxing
 * cast.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorInt : BGCalcVarEditorA
    {
        public override int TypeCode => 4;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = EditorGUILayout.IntField((int) variable.Value, BGStyle.Cell, ctx.Options);
        }
    }
}
