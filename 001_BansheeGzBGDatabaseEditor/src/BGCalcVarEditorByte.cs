/*
 * Edits a byte calc variable through an int field and narrows the typed number back to byte on
 * each GUI pass.
 */
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorByte : BGCalcVarEditorA
    {
        public override int TypeCode => 17;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            variable.Value = (byte)EditorGUILayout.IntField((byte)variable.Value, BGStyle.Cell, ctx.Options);
        }
    }
}
