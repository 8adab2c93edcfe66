/*
 * Edits a ushort variable through an int field; the entered int is narrowed by the cast, so in an
 * unchecked context -1 is stored as 65535.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorUShort : BGCalcVarEditorA
    {
        public override int TypeCode => 20;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = (ushort) EditorGUILayout.IntField((ushort) variable.Value, BGStyle.Cell, ctx.Options);
        }
    }
}
