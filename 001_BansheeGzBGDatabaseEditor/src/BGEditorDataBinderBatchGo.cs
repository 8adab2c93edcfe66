/*
 * Defines the custom inspector for BGDataBinderBatchGo. It draws a show-results toggle and the
 * source selector, then the field, template and graph tables in that order, followed by navigation
 * effects, the error list and the bind buttons. OnEnableInternal builds the three tables for the
 * inspected target. Before binding, undo is recorded on the target component of every binder
 * without an error. Before reverse binding, undo is recorded only on the batch component.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomEditor(typeof(BGDataBinderBatchGo))]
    public class BGEditorDataBinderBatchGo : BGEditorDataBinderGoA
    {
        private BGDataBinderBatchGo dataBinderBatchGo;
        private BGBindersTableField tableFields;
        private BGBindersTableTemplate tableTemplates;
        private BGBindersTableGraph tableGraph;

        protected override void OnEnableInternal()
        {
            dataBinderBatchGo = (BGDataBinderBatchGo) target;
            tableFields = new BGBindersTableField(dataBinderBatchGo);
            tableTemplates = new BGBindersTableTemplate(dataBinderBatchGo);
            tableGraph = new BGBindersTableGraph(dataBinderBatchGo);
        }

        public override void OnInspectorGUI()
        {
            base.OnInspectorGUI();

            BGEditorUtility.UniformStyle(() =>
            {
                BGEditorUtility.Horizontal(() =>
                {
                    bool oldShowResults = dataBinderBatchGo.ShowResults;
                    // The new toggle value is not assigned directly. A difference from the old
                    // value is written through the "showResults" serialized property, and the GUI
                    // pass then ends.
                    if (oldShowResults != GUILayout.Toggle(oldShowResults, "Show results", BGStyle.Editor_toggle,
                        GUILayout.Width(100)))
                    {
                        SerializedProperty sp = serializedObject.FindProperty("showResults");
                        Change(sp, () => sp.boolValue = !oldShowResults);
                        GUIUtility.ExitGUI();
                    }

                    GUILayout.Space(8);

                    SourceMethod();
                });

                ShowSourceManualWarning();

                tableFields.Gui();
                GUILayout.Space(8);
                tableTemplates.Gui();
                GUILayout.Space(8);
                tableGraph.Gui();

                //process effect
                BGEntityNavigation.ProcessEffect(BGEntityNavigation.EffectOrigin.Inspector);

                IgnoreErrors();

                string error = dataBinderBatchGo.Error;
                if (error != null)
                    BGEditorUtility.HelpBox("Errors list:" + Environment.NewLine + error, MessageType.Error);

                BindButtons();
            });
        }

        protected override void BeforeBind()
        {
            List<Object> undo = new List<Object>();

            Gather(dataBinderBatchGo.FieldBinders, undo);
            Gather(dataBinderBatchGo.TemplateBinders, undo);
            Gather(dataBinderBatchGo.GraphBinders, undo);

            // Recording is skipped when no binder contributed an object.
            if (undo.Count == 0) return;

            Undo.RecordObjects(undo.ToArray(), "before binding");
        }

        private static void Gather<T>(List<T> binders, List<Object> result) where T : BGDBA
        {
            // Null or empty lists contribute nothing.
            if (binders == null || binders.Count == 0) return;

            foreach (T binder in binders)
                if (binder.Error == null)
                    result.Add(binder.TargetComponent);
        }

        protected override void BeforeReverseBind()
        {
            Undo.RecordObject(dataBinderBatchGo, "before reverse binding");
        }
    }
}
