/*
 * Edits an sbyte variable through an int field; the entered int is narrowed by the cast, so in an
 * unchecked context 200 is stored as -56.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorSByte : BGCalcVarEditorA
    {
        public override int TypeCode => 19;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = (sbyte) EditorGUILayout.IntField((sbyte) variable.Value, BGStyle.Cell, ctx.Options);
        }
    }
}
