/*
 * Edits an entity calc variable with a button labelled by the entity's full name or "[None]". A
 * click opens the shared entity chooser, whose callback stores the pick.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorEntity : BGCalcVarEditorA
    {
        public override int TypeCode => 15;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            var v = (BGEntity) variable.Value;
            var buttonText = v == null ? "[None]" : v.FullName;

            if (!GUILayout.Button(buttonText, BGStyle.CellButton,
                ctx.Options)) return;

            BGMetaManagerA.SelectEntity(e => variable.Value = e);
        }
    }
}
