/*
 * Draws a color picker inside a table cell and writes the picked color back to the entity's row.
 * Edit reads the current color by entity index and passes ShowEditor a setter. The setter stores
 * the new value and records the field id as last updated.
 */
using UnityEngine;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerColor : BGFieldManagerA
    {
        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var typedField = (BGFieldColor)field;
            var value = typedField[entity.Index];

            ShowEditor(fieldContext, value, color => { typedField[entity.Index] = color; context.SetLastUpdatedFieldId(field.Id); });
        }

        public static void ShowEditor(BGFieldViewContext fieldContext, Color value, System.Action<Color> setter)
        {
            GUILayout.Label("", fieldContext.Last ? BGStyle.Cell : BGStyle.CellLB, fieldContext.Options);
            var lastRect = GUILayoutUtility.GetLastRect();
            // The picker is inset 2 pixels on each side of the empty label's rect. For example, a
            // 100x20 cell gives a 96x16 field.
            var position = new Rect(lastRect.x + 2, lastRect.y + 2, lastRect.width - 4, lastRect.height - 4);

            // The setter runs only when the user changed the color during this GUI pass.
            EditorGUI.BeginChangeCheck();
            var setValue = EditorGUI.ColorField(position, value);
            if (EditorGUI.EndChangeCheck())
                setter(setValue);
        }
    }
}
