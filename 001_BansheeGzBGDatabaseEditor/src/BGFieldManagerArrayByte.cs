/*
 * Edits a byte-array field as base64 text in a popup. The cell button shows "[Empty]" or a byte
 * count, and the popup turns the bytes into base64 for a scrollable text area and parses edited
 * text back into bytes.
 */
using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.Assertions;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerArrayByte : BGFieldManagerWithButtonA
    {
        private BGScrollView.DefaultScrollView scrollView;
        private Vector2 scrollPos;

        protected override Vector2 PopupSize => new Vector2(500, 500);

        protected override string GetButtonText(BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var value = (byte[]) field.GetValue(entity.Index);
            // Null and zero-length arrays both count as empty, as in HasValue; a 3-byte value
            // shows "[3] bytes".
            if (value == null || value.Length == 0) return "[Empty]";
            return "[" + value.Length + "] bytes";
        }

        protected override bool HasValue(BGField field, BGEntity entity)
        {
            var value = (byte[]) field.GetValue(entity.Index);
            return value != null && value.Length != 0;
        }

        protected override void PopupGui(BGEntity entity, BGField field)
        {
            EditorGUILayout.LabelField(entity.Name + "." + field.Name + " (base64 encoded string)",
                BGStyle.CellHeader);
            
            var value = (byte[]) field.GetValue(entity.Index);
            var strValue = value == null || value.Length == 0 ? "" : Convert.ToBase64String(value);
            
            scrollPos = GUILayout.BeginScrollView(scrollPos);
            var newVal = EditorGUILayout.TextArea(strValue, new GUIStyle(BGStyle.Editor_textArea)
                    {stretchHeight = true, stretchWidth = true}
            );
            GUILayout.EndScrollView();

            // Unchanged text skips parsing, so the field is written only after an edit; clearing
            // the text parses to a zero-length array.
            if (String.Equals(strValue, newVal)) return;

            try
            {
                // Text that is not valid base64 throws here before anything is written, so the
                // field keeps its old bytes and the last-updated field id is not set.
                var bytes = Convert.FromBase64String(newVal);
                entityContext.SetLastUpdatedFieldId(field.Id);
                field.SetValue(entity.Index, bytes);
            }
            catch (Exception)
            {
            }
        }
    }
}
