/*
 * Edits a Vector2 variable by reusing the Vector2 field manager's drawing with the cell's view
 * context and storing its result.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorVector2 : BGCalcVarEditorA
    {
        public override int TypeCode => 21;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = BGFieldManagerVector2.Show((Vector2) variable.Value, ctx);
        }
    }
}
