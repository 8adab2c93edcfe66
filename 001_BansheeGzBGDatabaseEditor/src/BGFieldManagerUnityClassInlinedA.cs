/*
 * Base class for inline editors of Unity class values that may be null, such as Gradient. A null
 * cell shows a Create button that stores a new instance. Otherwise the cell is split into two
 * parts. One is an editor area drawn by the subclass's Edit(Rect, T). The other is a remove button
 * one row height wide that sets the value back to null.
 */
using UnityEngine;
using UnityEditor;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGFieldManagerUnityClassInlinedA<T> : BGFieldManagerA where T : class, new()
    {
        protected abstract T Edit(Rect position, T value);

        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity,
            BGFieldViewContext fieldContext)
        {
            var typedField = (BGField<T>)field;
            var v = typedField[entity.Index];

            if (v == null)
            {
                if (GUILayout.Button("Create", fieldContext.Last ? BGStyle.CellButton : BGStyle.CellButtonLB,
                    fieldContext.Options))
                    typedField[entity.Index] = new T();
            }
            else
            {
                // The editor area gets the cell width minus one row height, which leaves room for
                // the remove button. For example, with a row height of 20, a 200-wide cell gives
                // 180 and 20.
                fieldContext.WithWidthHeight(fieldContext.Width - BGEditorUtility.MinRowHeight, fieldContext.Height, () =>
                {
                    GUILayout.Label("", fieldContext.Last ? BGStyle.Cell : BGStyle.CellLB, fieldContext.Options);
                    var lastRect = GUILayoutUtility.GetLastRect();
                    var position = new Rect(lastRect.x + 2, lastRect.y + 2, lastRect.width - 4, lastRect.height - 4);

                    EditorGUI.BeginChangeCheck();
                    var setValue = Edit(position, v);
                    // The value is stored only when the subclass's control reported a change
                    // during this pass.
                    if (EditorGUI.EndChangeCheck())
                        typedField[entity.Index] = setValue;
                });
                fieldContext.WithWidthHeight(BGEditorUtility.MinRowHeight, fieldContext.Height, () =>
                {
                    if (BGEditorUtility.RemoveButton(fieldContext))
                        typedField[entity.Index] = default(T);
                });
            }
        }
    }
}
