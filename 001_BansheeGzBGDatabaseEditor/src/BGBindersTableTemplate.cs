/*
 * Provides the inspector table for template binders, with one full-width column. Clicking a row's
 * template text opens a popup text editor, and the result column shows the binder's value as a
 * string.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBindersTableTemplate : BGBindersTable<BGDBTemplate>
    {
        /// <summary>
        /// The empty-list fallback is not stored; Add creates the real list through
        /// EnsureTemplateBinders.
        /// </summary>
        public BGBindersTableTemplate(BGDataBinderBatchGo binder) : base("Template binders", binder,
            () => binder.TemplateBinders ?? new List<BGDBTemplate>(), 0.4f)
        {
        }

        protected override Type GetValueType(BGDBTemplate binder)
        {
            return typeof(string);
        }

        protected override void ShowResult(BGDBTemplate item, float totalWidth)
        {
            // The value is cast to string, and null is shown as an empty text area.
            string value = (string) item.ValueToBind;
            string result = value ?? "";

            GUILayout.TextArea(result, BGStyle.Editor_textArea, GUILayout.Width(totalWidth));
        }

        protected override void AddColumnsInternal(float availableSpace)
        {
            //==========================   template
            columns.Add(new Column(availableSpace, "Template", "Template text. Combine static text with fields values",
                (i, binder, options) =>
                {
                    BGDBTemplate myBinder = (BGDBTemplate) binder;
                    if (GUILayout.Button(myBinder.Template, BGStyle.CellButtonLB, options))
                    {
                        BGPopup.Popup("Edit template", 500, 300, popup =>
                        {
                            // The popup body runs on every GUI event, so the text is compared with
                            // the current template before anything is recorded.
                            string value = EditorGUILayout.TextArea(myBinder.Template, new GUIStyle(BGStyle.Editor_textArea)
                            {
                                stretchHeight = true,
                                stretchWidth = true
                            });

                            // Returning early on equal text means undo is recorded only for real
                            // edits.
                            if (string.Equals(value, myBinder.Template)) return;

                            Undo.RecordObject(Batch, "template change");
                            myBinder.Template = value;

                            // Edits are applied to the target immediately only in play mode and
                            // only for live-update binders.
                            if (binder.LiveUpdate && EditorApplication.isPlaying) binder.Bind();
                        });
                    }
                }));
        }

        protected override void ClearAll(BGDBTemplate binder)
        {
            base.ClearAll(binder);
            binder.Template = null;
        }

        protected override BGDBTemplate Add()
        {
            BGDBTemplate item = new BGDBTemplate();
            Batch.EnsureTemplateBinders().Add(item);
            return item;
        }

        protected override void Delete(BGDBTemplate binder)
        {
            Batch.TemplateBinders.Remove(binder);
        }
    }
}
