/*
 * Edits a cell calc variable, meaning a field paired with an entity. A button shows the current
 * cell or "[None]", and a click opens a two-step chooser. The chooser's result is written straight
 * into the variable.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcVarEditorCell : BGCalcVarEditorA
    {
        public override int TypeCode => 16;

        public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
        {
            var v = variable.Value as BGCalcCell;
            var buttonText = v == null ? "[None]" : v.ToString();

            if (!GUILayout.Button(buttonText, BGStyle.CellButton,
                ctx.Options)) return;

            SelectCell((e) => variable.Value = e);
        }

        /// <summary>
        /// The popup first shows a meta tree that includes fields, until a field is picked. It then
        /// shows the entity chooser for that field's meta. Picking an entity builds a BGCalcCell
        /// and closes the popup. The Create factory reuses this method.
        /// </summary>
        public static void SelectCell(Action<BGCalcCell> setter)
        {
            // These locals are captured by the popup callback, which runs on every redraw, so the
            // tree and the chooser are built only once each.
            BGTreeViewMeta tree = null;
            BGField field = null;
            BGMetaManagerA.EntityChoser entityChooser = null;

            BGPopup.Popup("Choose a cell (field -> entity)", 400, 400, popup =>
            {
                if (tree == null)
                {
                    tree = new BGTreeViewMeta(new BGTreeViewMeta.TreeConfig {IncludeFields = true})
                    {
                        OnSelect = m =>
                        {
                            var bgField = m as BGField;
                            if (bgField == null)
                            {
                                return;
                            }

                            field = bgField;
                            // ExitGUI ends the current GUI pass, so the next redraw shows the
                            // entity step.
                            GUIUtility.ExitGUI();
                        },
                        UseScrollView = true
                    };
                }

                if (field == null)
                {
                    if (GUILayout.Button("Clear value", BGStyle.Button))
                    {
                        setter(null);
                        popup.Close();
                    }

                    tree.Gui();
                    return;
                }

                if (entityChooser == null)
                {
                    entityChooser = BGMetaManagerA.GetManager(field.Meta.GetType()).GetEntityChoser(field.Meta);
                    entityChooser.OnSelect = e =>
                    {
                        // A null entity clears the value rather than building a cell.
                        setter(e == null ? null : new BGCalcCell(field, e));
                        popup.Close();
                    };
                }

                entityChooser.Gui();
            });
        }
    }
}
