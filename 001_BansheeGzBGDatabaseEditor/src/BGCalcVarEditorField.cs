/*
 * Edits a calc-graph variable holding a database field: a cell button shows the field's full name
 * or [None], and clicking it opens a tree popup of metas and their fields. SelectField passes the
 * picked field, or null from Clear value, to the setter and closes the popup.
 */
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorField : BGCalcVarEditorA
    {
        public override int TypeCode => 14;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            var field = (BGField) variable.Value;
            var buttonName = field == null ? "[None]" : field.FullName;


            if (!GUILayout.Button(buttonName, BGStyle.CellButton, ctx.Options)) return;
            //popup for fields
            SelectField(f => { variable.Value = f; });
        }

        public static void SelectField(System.Action<BGField> setter)
        {
            // Declared outside the draw lambda, so the tree is built once on the first draw pass
            // and keeps its state across repaints.
            BGTreeViewMeta tree = null;
            BGPopup.Popup("Choose a field", 400, 400, popup =>
            {
                if (tree == null)
                {
                    var config = new BGTreeViewMeta.TreeConfig {IncludeFields = true};
                    tree = new BGTreeViewMeta(config)
                    {
                        OnSelect = m =>
                        {
                            // Meta rows also appear in the tree; clicking one is ignored and the
                            // popup stays open, so only field rows reach the setter.
                            if (m is BGMetaEntity) return;
                            setter((BGField) m);
                            popup.Close();
                        },
                        UseScrollView = true
                    };
                }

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
