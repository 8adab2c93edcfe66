/*
 * Draws a string field as a labelled, scrollable text area and writes the edited text back to the
 * entity. The shorter overloads fill in a missing focus controller with null or a missing scroll
 * position with the shared one. All of them reach the five-argument Gui, which draws through the
 * general TextArea helper.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGTextAreaFieldEditor
    {
        /// <summary>
        /// One scroll position shared by every caller of the overloads that take no scroll
        /// reference.
        /// </summary>
        private static Vector2 pos;

        public static void Gui(BGEntityViewContext entityContext, BGEntity entity, BGField<string> field)
        {
            Gui((BGTableFocusController.TransferFocus) null, entityContext, entity, field, ref pos);
        }

        public static void Gui(BGTableFocusController.TransferFocus focus, BGEntityViewContext entityContext,
            BGEntity entity, BGField<string> field)
        {
             Gui(focus, entityContext, entity, field, ref pos);
        }
        

        public static void Gui(BGEntityViewContext entityContext, BGEntity entity, BGField<string> field,
            ref Vector2 scrollPos)
        {
            Gui(null, entityContext, entity, field, ref scrollPos);
        }

        public static void Gui(BGTableFocusController.TransferFocus focus, BGEntityViewContext entityContext,
            BGEntity entity, BGField<string> field,
            ref Vector2 scrollPos)
        {
            EditorGUILayout.LabelField(entity.Name + "." + field.Name, BGStyle.CellHeader);
            var orig = field[entity.Index];
            var newValue = TextArea(focus, orig,
                new GUIStyle(BGStyle.Editor_textArea) {stretchHeight = true, stretchWidth = true},
                ref scrollPos, GUILayout.ExpandHeight(true));
            // Nothing is written unless the text changed; string.Equals also counts two nulls as
            // equal.
            if (string.Equals(orig, newValue)) return;
            entityContext.SetLastUpdatedFieldId(field.Id);
            // The field is marked as last updated before the new value is set through the entity.
            entity.Set(field, newValue);
        }


        public static string TextArea(string value, GUIStyle style, ref Vector2 scrollPos, int height)
        {
            // The pixel height becomes a GUILayout.Height option.
            return TextArea(null, value, style, ref scrollPos, GUILayout.Height(height));
        }


        public static string TextArea(string value, GUIStyle style, ref Vector2 scrollPos, params GUILayoutOption[] options)
        {
            return TextArea(null, value, style, ref scrollPos, options);
        }

        public static string TextArea(BGTableFocusController.TransferFocus focus, string value, GUIStyle style, ref Vector2 scrollPos, params GUILayoutOption[] options)
        {
            BGScrollView.BeginScroll(false, false, ref scrollPos, null, options);

            // When a focus controller is given, only the text area itself is drawn between its
            // Start and End calls, inside the scroll view.
            focus?.Start();
            var newValue = EditorGUILayout.TextArea(value, style, GUILayout.ExpandHeight(true));
            focus?.End();
            
            BGScrollView.EndScroll();
            return newValue;
        }
    }
}
