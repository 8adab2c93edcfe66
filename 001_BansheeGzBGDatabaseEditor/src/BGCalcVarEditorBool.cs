/*
 * Edits a boolean calc variable with an IMGUI toggle; the stored value must be a boxed bool, or
 * the cast throws.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorBool : BGCalcVarEditorA
    {
        public override int TypeCode => 2;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = GUILayout.Toggle((bool) variable.Value, "", BGStyle.CellToggle, ctx.Options);
        }
    }
}
