/*
 * Edits a Vector3 variable by reusing the Vector3 field manager's drawing with the cell's view
 * context and storing its result.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorVector3 : BGCalcVarEditorA
    {
        public override int TypeCode => 22;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = BGFieldManagerVector3.Show((Vector3) variable.Value, ctx);
        }
    }
}
