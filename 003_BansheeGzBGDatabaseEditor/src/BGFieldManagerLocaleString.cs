/*
 * Edits localized string fields as a text field. It also provides IsActionValid, which the other
 * locale field managers use to run a value-reading action and, if that throws, draw the exception
 * message in red in place of the editor.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerLocaleString : BGFieldManagerA
    {

        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var target = (BGFieldLocaleString) field;

            string value = null;
            var isActionValid = IsActionValid(() =>
            {
                // The read happens inside the action so that a failing read is shown as a message
                // instead of propagating.
                value = target[entity.Index];
            }, fieldContext.Options, fieldContext.Last);

            if (!isActionValid) return;

            var newValue = EditorGUILayout.TextField(value, BGFieldManagerString.GetStyle(fieldContext, value), fieldContext.Options);
            // The value is written back only when the text actually changed.
            if (!string.Equals(value, newValue))
            {
                target[entity.Index] = newValue;
            }

        }

        /// <summary>
        /// Returns true when the action completes. On any exception it draws the message as both
        /// label and tooltip, using a style chosen by last, and returns false.
        /// </summary>
        public static bool IsActionValid(Action action, GUILayoutOption[] options, bool last)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception e)
            {
                var style = new GUIStyle(last ? BGStyle.CellNoValue : BGStyle.CellNoValueLB)
                {
                    normal = {textColor = new Color(1f, 0f, 0f, .79f)}
                };
                GUILayout.Label(new GUIContent(e.Message, e.Message), style, options);
                return false;
            }
        }
    }
}
