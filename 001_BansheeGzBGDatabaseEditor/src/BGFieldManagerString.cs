using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Inline cell editor for string fields. With rich text on (Settings), a cell shows its
    /// formatted text and turns into a text field only after it is clicked.
    /// </summary>
    public class BGFieldManagerString : BGFieldManagerInlinedA<string>
    {
        /// <summary>
        /// Key of the one cell being edited in rich-text mode; null when no cell is edited.
        /// </summary>
        private string editedKey;

        /// <summary>
        /// Read from the editor preferences, so a change in Settings applies at once.
        /// </summary>
        public bool RichText => BGEditorPrefs.RichText;

        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            if (!RichText)
            {
                base.Edit(context, field, entity, fieldContext);
                return;
            }

            var typed = (BGField<string>) field;
            var old = typed[entity.Index];
            // The key joins field and row, so each cell keeps its own edit state.
            var value = EditWithRichText(fieldContext, field.Id + "_" + entity.Index, old);
            if (!string.Equals(old, value)) typed[entity.Index] = value;
        }

        protected override string ShowEditor(string value, BGFieldViewContext fieldContext)
        {
            return Show(value, fieldContext);
        }

        /// <summary>
        /// A plain text field. A null value that is left empty stays null, so drawing a cell does
        /// not change it to an empty string.
        /// </summary>
        public string Show(string value, BGFieldViewContext fieldContext)
        {
            var result = EditorGUILayout.TextField(value ?? "", GetStyle(fieldContext, value), fieldContext.Options);
            if (value == null && string.IsNullOrEmpty(result)) return null;
            return result;
        }

        /// <summary>
        /// Rich-text cell: a button showing the formatted text until clicked; the clicked cell (by
        /// key) is a text field until Enter or Escape is pressed or another cell is clicked.
        /// </summary>
        public string EditWithRichText(BGFieldViewContext context, string key, string value)
        {
            if (string.Equals(editedKey, key))
            {
                var current = Event.current;
                if (current != null && current.type == EventType.KeyDown && (current.keyCode == KeyCode.Return || current.keyCode == KeyCode.Escape))
                {
                    editedKey = null;
                    BGEditorUtility.ResetKeyboardControl();
                }

                return Show(value, context);
            }

            var style = new GUIStyle(GetStyle(context, value)) {richText = true};
            if (!GUILayout.Button(new GUIContent(value ?? "", value), style, context.Options)) return value;

            editedKey = key;
            BGEditorUtility.ResetKeyboardControl();
            return value;
        }

        /// <summary>
        /// Cell style for a string value: the "no value" style when it is null or empty; the last
        /// column uses the closing cell style.
        /// </summary>
        public static GUIStyle GetStyle(BGFieldViewContext fieldContext, string value)
        {
            if (string.IsNullOrEmpty(value)) return fieldContext.Last ? BGStyle.CellNoValue : BGStyle.CellNoValueLB;
            return fieldContext.Last ? BGStyle.Cell : BGStyle.CellLB;
        }
    }
}
