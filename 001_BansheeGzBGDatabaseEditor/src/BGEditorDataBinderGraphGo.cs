/*
 * Inspector for a graph data binder on a GameObject. When enabled, it loads the default repo if
 * needed, takes the target binder and subscribes Save to the graph's OnAnyChange, so each graph
 * edit is written back into the binder's GraphContent bytes with an undo record. OnDisable removes
 * that subscription again. The source section edits the live-update flag and the result type and
 * opens the graph window. The result section runs the graph on every inspector draw and shows its
 * value, its run time or its error.
 */
using System.Diagnostics;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    [CustomEditor(typeof(BGDataBinderGraphGo))]
    public class BGEditorDataBinderGraphGo : BGEditorDataBinderSingleGoA<BGDBGraph>
    {
        /// <summary>
        /// Popup entries for the result type. Their order must match the TypeCode-to-index switch
        /// in InspectorSource, because the chosen index is read back from this array to get the new
        /// TypeCode.
        /// </summary>
        public static readonly BGCalcTypeCode[] TypeOptions = 
        {
                BGCalcTypeCodeRegistry.String, BGCalcTypeCodeRegistry.Bool, BGCalcTypeCodeRegistry.Int,
                BGCalcTypeCodeRegistry.Float, BGCalcTypeCodeRegistry.Object
        };

        private int targetTypeIndex = 0;

        private BGDataBinderGraphGo dataBinderGraphGo;
        protected override System.Type TargetType => dataBinderGraphGo.TargetType;
        
        /// <summary>
        /// Serializes the in-memory graph into GraphContent. The undo record is taken before the
        /// bytes change so the edit can be undone, and nothing happens while no binder is set.
        /// </summary>
        private void Save()
        {
            if (dataBinderGraphGo == null) return;
            Undo.RecordObject(dataBinderGraphGo, "Before changing graph");
            dataBinderGraphGo.GraphContent = dataBinderGraphGo.Graph.ToBytes();
        }
        
        protected override void OnEnableInternal()
        {
            // The repo is loaded before the base setup runs and before the graph is subscribed to.
            if (!BGRepo.DefaultRepoLoaded) BGRepo.Load();
            base.OnEnableInternal();
            dataBinderGraphGo = (BGDataBinderGraphGo) target;
            dataBinderGraphGo.Graph.OnAnyChange += Save;

        }

        protected override void OnDisable()
        {
            base.OnDisable();
            // Both checks keep the unsubscribe from failing when the target is gone or has no
            // graph as the inspector closes.
            if (dataBinderGraphGo != null && dataBinderGraphGo.Graph!=null) dataBinderGraphGo.Graph.OnAnyChange -= Save;
        }

        protected override void InspectorResult()
        {
            var graph = dataBinderGraphGo.Graph;
            if (graph == null)
            {
                BGEditorUtility.HelpBox("No graph", MessageType.Error);
                return;
            }
            
            var result = GetResult(out var error, out var benchmark);
            EditorGUILayout.LabelField("Result", result == null ? "null" : result.ToString());
            
            if (error != null) BGEditorUtility.HelpBox(error, MessageType.Error);
            else BGEditorUtility.HelpBox($"Executed ok in [{benchmark}] ms.", MessageType.Info);

        }
        
        /// <summary>
        /// Runs the graph once with a pooled flow context bound to the binder's GameObject and
        /// times it. The inner finally returns the context to the pool even when Execute throws.
        /// The outer catch turns the exception into a message and names the unit when the
        /// exception's Data holds a string under "u". Example: unit "Add" and message "bad" give
        /// "Graph throws exception at [Add] unit: bad", and with no unit the text is "Graph throws
        /// exception:bad". On failure the result is null and benchmark stays 0.
        /// </summary>
        private object GetResult(out string error, out long benchmark)
        {
            error = null;
            benchmark = 0;
            try
            {
                var stopwatch = Stopwatch.StartNew();
                object result;
                var context = BGCalcFlowContext.Get();
                try
                {
                    context.CurrentGameObject = dataBinderGraphGo.gameObject;
                    context.GraphType = BGCalcGraphTypeEnum.BINDER_GO;
                    result = dataBinderGraphGo.Graph.Execute(context);
                }
                finally
                {
                    BGCalcFlowContext.Return(context);
                }
                
                stopwatch.Stop();
                benchmark = (long) stopwatch.ElapsedMilliseconds;

                return result;
            }
            catch (System.Exception e)
            {
                var unit = e.Data["u"] as string;
                error = "Graph throws exception" + (unit == null ? ":" : " at [" + unit + "] unit: ") + e.Message;
                return null;
            }
        }

        protected override void InspectorSource()
        {
            BGEditorUtility.EditorToggle("Live Update", dataBinderGraphGo.LiveUpdate, value =>
            {
                Undo.RecordObject(dataBinderGraphGo, "liveUpdate change");
                dataBinderGraphGo.LiveUpdate = value;
            });

            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.Label("Graph result type", BGStyle.Editor_label, GUILayout.Width(EditorGUIUtility.labelWidth));

                // TypeCode 3, 2, 4 and 5 select entries 0 to 3 (String, Bool, Int, Float). Any
                // other code falls back to entry 4, Object.
                var index = 4;

                switch (dataBinderGraphGo.TypeCode)
                {
                    case 3:
                        index = 0;
                        break;
                    case 2:
                        index = 1;
                        break;
                    case 4:
                        index = 2;
                        break;
                    case 5:
                        index = 3;
                        break;
                }

                var index1 = EditorGUILayout.Popup(index, TypeOptions.Select(t => t.Name).ToArray(), BGStyle.Editor_MiniPopup);
                // A change is applied only when a graph exists. Otherwise the pick is dropped and
                // the popup shows the stored type again on the next draw.
                if (index != index1)
                {
                    var graph = dataBinderGraphGo.Graph;
                    if (graph != null)
                    {

                        if (!ConfirmSetResultRemoval(graph, dataBinderGraphGo))
                        {
                            // Returning from the lambda cancels the change, so TypeCode keeps its
                            // old value.
                            return;
                        }
                        
                        Undo.RecordObject(dataBinderGraphGo, "type change");
                        dataBinderGraphGo.TypeCode = TypeOptions[index1].TypeCode;
                        ClearTarget();
                    }
                }
            });

            BGEditorUtility.Horizontal(() =>
            {
                GUILayout.Label("Graph", BGStyle.Editor_label, GUILayout.Width(EditorGUIUtility.labelWidth));
                if (GUILayout.Button("Edit", BGStyle.Button))
                {
                    // The graph is read through a delegate, so the window always sees the binder's
                    // current graph and gets null once the binder is gone.
                    BGCalcWindow.OpenWindow(new BGCalcGraphViewContext(() => dataBinderGraphGo ==null? null: dataBinderGraphGo.Graph, BGCalcTypeCodeRegistry.Get(dataBinderGraphGo.TypeCode), BGCalcGraphTypeEnum.BINDER_GO));
                }
            });
        }

        /// <summary>
        /// Finds all SetResult units in the graph. If there are any and the user declines the
        /// confirmation, nothing changes and false is returned. Otherwise an undo record is taken
        /// on the given object, the found units (possibly none) are removed, and true is returned.
        /// </summary>
        public static bool ConfirmSetResultRemoval(BGCalcGraph graph, Object binderToSave)
        {
            var unitsToRemove = graph.FindUnits(u => u is BGCalcUnitSetResult);
            if (unitsToRemove.Count > 0 && !BGEditorUtility.Confirm("If you change graph type, all 'SetResult' units will be removed. You will need to add 'SetResult' unit manually. Do you confirm the action?")) return false;
            
            Undo.RecordObject(binderToSave, "Change graph type");
            
            graph.RemoveUnits(unitsToRemove);
            return true;
        }

        /// <summary>
        /// This binder draws nothing in the target section.
        /// </summary>
        protected override void InspectorTarget()
            {
            }
        }
    }
