/*
 * Edits a short variable through an int field; the entered int is narrowed by the cast, so in an
 * unchecked context 40000 becomes -25536.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorShort : BGCalcVarEditorA
    {
        public override int TypeCode => 18;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = (short) EditorGUILayout.IntField((short) variable.Value, BGStyle.Cell, ctx.Options);
        }
    }
}
