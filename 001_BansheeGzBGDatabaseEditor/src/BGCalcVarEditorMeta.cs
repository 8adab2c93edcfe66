/*
 * Edits a calc-graph variable holding a meta. Edit shows the meta's name or [None] on a button
 * and, on click, opens a context menu of every meta in the repository with the current one
 * checked. SelectMeta offers the same choice through a tree popup with a Clear value button,
 * passing the result to a setter.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorMeta : BGCalcVarEditorA
    {
        public override int TypeCode => 12;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            var meta = (BGMetaEntity) variable.Value;
            var buttonName = meta == null ? "[None]" : meta.Name;


            if (!GUILayout.Button(buttonName, BGStyle.CellButton, ctx.Options)) return;

            var menu = new GenericMenu();

            // Static object.Equals also handles a null current meta, in which case no item is
            // checked.
            BGRepo.I.ForEachMeta(m => { menu.AddItem(new GUIContent(m.Name), Equals(meta, m), () => { variable.Value = m; }); });

            menu.ShowAsContext();
        }


        public static void SelectMeta(Action<BGMetaEntity> setter)
        {
            // Kept outside the draw lambda so the tree is created once and reused on later draw
            // passes.
            BGTreeViewMeta tree = null;
            BGPopup.Popup("Select meta", 450, 400, popup =>
            {
                if (tree == null)
                    tree = new BGTreeViewMeta(new BGTreeViewMeta.TreeConfig())
                    {
                        UseScrollView = true,
                        OnSelect = m =>
                        {
                            var meta = (BGMetaEntity) m;
                            setter(meta);
                            popup.Close();
                        }
                    };
                if (GUILayout.Button("Clear value", BGStyle.Button))
                {
                    setter(null);
                    popup.Close();
                }

                tree.Gui();
            });
        }
    }
}
