/*
 * Provides the inspector table for graph binders, where each row has a result-type menu and an
 * Edit button that opens the calculation graph window. The row supplier and ShowResult both set
 * each graph's context to the batch's GameObject before the graph is used or evaluated. OpenGraph
 * stores the graph, binder, row index and batch in static fields, because the static Save callback
 * has no other way to reach them. Save writes the graph back as base64 text into the serialized
 * "graphContent" of the matching element in "graphBinders".
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBindersTableGraph : BGBindersTable<BGDBGraph>
    {
        private BGDataBinderBatchGo batchBinder;

        /// <summary>
        /// Before returning the list, the supplier sets each graph's context to the binder's
        /// GameObject, so every row shown has a context.
        /// </summary>
        public BGBindersTableGraph(BGDataBinderBatchGo binder) : base("Graph binders", binder,
            () =>
            {
                if (binder.GraphBinders != null)
                    foreach (BGDBGraph graph in binder.GraphBinders)
                        graph.SetContext(binder.gameObject, false);

                return binder.GraphBinders ?? new List<BGDBGraph>();
            }, 0.4f)
        {
            batchBinder = binder;
        }

        protected override Type GetValueType(BGDBGraph binder)
        {
            return typeof(string);
        }

        /// <summary>
        /// Evaluation errors are caught and shown as "ERROR: " plus the message, so a broken graph
        /// does not stop the inspector from drawing.
        /// </summary>
        protected override void ShowResult(BGDBGraph item, float totalWidth)
        {
            string result;
            try
            {
                item.SetContext(batchBinder.gameObject);
                object value = item.ValueToBind;
                result = value == null ? "null" : value.ToString();
            }
            catch (Exception e)
            {
                result = "ERROR: " + e.Message;
            }


            GUILayout.TextArea(result, BGStyle.Editor_textArea, GUILayout.Width(totalWidth));
        }

        protected override void AddColumnsInternal(float availableSpace)
        {
            //==========================   type
            columns.Add(new Column(availableSpace / 2, "Type", "Result type",
                (i, binder, options) =>
                {
                    BGDBGraph myBinder = (BGDBGraph) binder;
                    BGCalcTypeCode curType = BGCalcTypeCodeRegistry.Get(myBinder.TypeCode);
                    if (GUILayout.Button(curType.Name, BGStyle.CellButtonLB, options))
                    {
                        BGCalcTypeCode[] types = BGEditorDataBinderGraphGo.TypeOptions;

                        GenericMenu menu = new GenericMenu();

                        foreach (BGCalcTypeCode code in types)
                            menu.AddItem(new GUIContent(code.Name), Equals(curType, code), newTypeCode =>
                            {
                                BGCalcTypeCode typeCode = (BGCalcTypeCode) newTypeCode;

                                // Re-selecting the current type does nothing.
                                if (myBinder.TypeCode == typeCode.TypeCode) return;

                                // The graph is created before the confirmation check. If the user
                                // declines, the type code stays unchanged.
                                myBinder.EnsureGraph();

                                if (!BGEditorDataBinderGraphGo.ConfirmSetResultRemoval(myBinder.Graph, batchBinder)) return;

                                myBinder.TypeCode = typeCode.TypeCode;
                            }, code);

                        menu.ShowAsContext();
                    }
                }));

            //==========================   graph
            columns.Add(new Column(availableSpace / 2, "Graph", "Calculation graph",
                (i, binder, options) =>
                {
                    BGDBGraph myBinder = (BGDBGraph) binder;
                    if (GUILayout.Button("Edit", BGStyle.CellButtonLB, options))
                    {
                        // EnsureGraph gives OpenGraph a graph even for a row that has never been
                        // edited.
                        myBinder.EnsureGraph();
                        OpenGraph(i, batchBinder, myBinder, BGCalcTypeCodeRegistry.Get(myBinder.TypeCode));
                    }
                }));
        }

        /// <summary>
        /// These statics describe the single graph open for editing; opening another row overwrites
        /// them.
        /// </summary>
        private static BGCalcGraph CurrentGraph;
        private static BGDataBinderBatchGo CurrentBatchBinder;
        private static BGDBGraph CurrentBinder;
        private static int CurrentBinderIndex;

        private static void OpenGraph(int index, BGDataBinderBatchGo batchGo, BGDBGraph binder, BGCalcTypeCode typeCode)
        {
            CurrentBatchBinder = batchGo;
            CurrentBinder = binder;
            CurrentBinderIndex = index;
            CurrentGraph = binder.EnsureGraph();

            BGCalcWindow.OpenWindow(new BGCalcGraphViewContext(() =>
            {
                // Returns null once the binder's Graph has been replaced by another instance, so
                // the window stops editing a graph that is no longer the binder's.
                if (!ReferenceEquals(CurrentGraph, binder.Graph)) return null;

                return CurrentGraph;
            }, typeCode, BGCalcGraphTypeEnum.Binder), Save);
        }


        private static void Save()
        {
            // Does nothing until OpenGraph has set the graph, binder and batch.
            if (CurrentGraph == null || CurrentBinder == null || CurrentBatchBinder == null) return;

            SerializedObject so = new SerializedObject(CurrentBatchBinder);

            SerializedProperty arr = so.FindProperty("graphBinders");
            // The stored row index selects which serialized element receives the content.
            SerializedProperty el = arr.GetArrayElementAtIndex(CurrentBinderIndex);
            SerializedProperty stringValue = el.FindPropertyRelative("graphContent");

            byte[] content = CurrentGraph.ToBytes();

            // The bytes are stored as base64 because the serialized property is a string.
            stringValue.stringValue = Convert.ToBase64String(content);


            // Writes the change through Unity's serialization instead of setting GraphContent
            // directly.
            so.ApplyModifiedProperties();
        }

        protected override void ClearAll(BGDBGraph binder)
        {
            base.ClearAll(binder);
            // Dropping GraphContent removes the graph along with the base clearing.
            binder.GraphContent = null;
        }

        protected override BGDBGraph Add()
        {
            BGDBGraph item = new BGDBGraph();
            batchBinder.EnsureGraphBinders().Add(item);
            return item;
        }

        protected override void Delete(BGDBGraph binder)
        {
            batchBinder.GraphBinders.Remove(binder);
        }
    }
}
