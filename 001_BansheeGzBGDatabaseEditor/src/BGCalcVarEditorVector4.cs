/*
 * Edits a Vector4 variable by reusing the Vector4 field manager's drawing with the cell's view
 * context and storing its result.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorVector4 : BGCalcVarEditorA
    {
        public override int TypeCode => 23;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = BGFieldManagerVector4.Show((Vector4) variable.Value, ctx);
        }
    }
}
