/*
 * Draws an IMGUI panel over a calc graph view, either as one collapsed row (label, Refresh, expand
 * button) or as an expanded variables table whose header holds Refresh, a Tools menu and a
 * collapse button. Deleting a variable from the table first removes every node in the view that
 * reads that variable, together with its edges. Refresh and JSON import both rebuild the graph
 * model from serialized data and then call graphView.Build, so the view follows the model. The
 * expanded flag is the panel's only own state, and every toggle of it ends the current IMGUI pass
 * with GUIUtility.ExitGUI.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEditor.Experimental.GraphView;
using UnityEngine;
using UnityEngine.UIElements;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcGraphOverlay : IMGUIContainer
    {
        private readonly BGCalcGraph graph;
        private readonly BGCalcVariablesTable table;
        private readonly BGCalcGraphView graphView;
        /// <summary>
        /// Starts false, so the panel opens collapsed; only the expand and collapse buttons change
        /// it.
        /// </summary>
        private bool expanded;

        public BGCalcGraphOverlay(BGCalcGraph graph, BGCalcGraphView graphView)
        {
            this.graph = graph;
            this.graphView = graphView;

            table = new BGCalcVariablesGraphTable(graph)
            {
                name = "Variables & tools",
                OnBeforeVarDelete = delegate(BGCalcVar variable)
                {
                    // Nodes and edges are gathered during the scan and deleted in a single
                    // DeleteElements call afterwards, so graphView.nodes is not changed while it
                    // is being walked.
                    var toRemove = new System.Collections.Generic.List<GraphElement>();
                    graphView.nodes.ForEach(delegate(Node node)
                    {
                        // The cast assumes every node in this view is a BGCalcNodeView; any other
                        // Node type would throw InvalidCastException here.
                        var nodeView = (BGCalcNodeView) node;
                        
                        // Only variable-access units whose GraphVar is the very variable being
                        // deleted are collected; other nodes return early.
                        var unitVarA = nodeView.Unit as BGCalcUnitVarA;
                        if (unitVarA == null) return;
                        if (unitVarA.GraphVar != variable) return;
                        
                        //remove var node
                        toRemove.Add(nodeView);
                        //remove var connections
                        var ports = nodeView.FindPorts(null);
                        foreach (var port in ports)
                        {
                            var connections = port.connections;
                            foreach (var edge in connections)
                            {
                                toRemove.Add(edge);
                            }
                            // Runs after the edge loop, so port.connections is not changed while
                            // it is enumerated.
                            port.DisconnectAll();
                        }
                    });
                    
                    graphView.DeleteElements(toRemove);
                }
            };

            // IMGUIContainer calls this handler for every IMGUI event it processes.
            onGUIHandler = OnGUIHandler;

            table.OnHeaderDrawDelegate = delegate
            {
                RefreshButton();

                if (GUILayout.Button("Tools >>", BGStyle.Button, GUILayout.Height(18)))
                {
                    var menu = new GenericMenu();
                    menu.AddItem(new GUIContent("Graph to JSON file"), false, delegate
                    {
                        // An ExitGUIException raised by the file dialog call is swallowed, so it
                        // does not escape the menu callback.
                        try
                        {
                            BGEditorUtility.SaveFile("Graph to JSON file", Application.dataPath, "graph.json",
                                "json",
                                delegate(string file)
                                {
                                    BGEditorUtility.CatchException(delegate
                                    {
                                        // The JSON text is written with File.WriteAllText, which
                                        // replaces any existing file at that path.
                                        var bytes = graph.ToJsonString();
                                        System.IO.File.WriteAllText(file, bytes);
                                    });
                                }
                            );
                        }
                        catch (ExitGUIException)
                        {
                        }
                    });
                    menu.AddItem(new GUIContent("Graph from JSON file"), false, delegate
                    {
                        try
                        {
                            BGEditorUtility.OpenFile("Graph from JSON file", Application.dataPath, "json",
                                delegate(string file)
                                {
                                    BGEditorUtility.CatchException(delegate
                                    {
                                        var bytes = System.IO.File.ReadAllText(file);
                                        // A binary snapshot is taken before the graph is cleared,
                                        // so a failed JSON parse can bring back the previous
                                        // graph.
                                        var backup = graph.ToBytes();
                                        graph.Clear();
                                        try
                                        {
                                            graph.FromJsonString(bytes);
                                        }
                                        catch
                                        {
                                            // Clears whatever the failed parse left, reloads the
                                            // snapshot, rebuilds the view, then rethrows so
                                            // CatchException still receives the original error.
                                            graph.Clear();
                                            graph.FromBytes(new ArraySegment<byte>(backup));
                                            graphView.Build();
                                            throw;
                                        }

                                        // The view only reflects the newly loaded graph after
                                        // Build.
                                        graphView.Build();
                                    });
                                }
                            );
                        }
                        catch (ExitGUIException)
                        {
                        }
                    });
                    // The menu opens at the mouse position; its items run later, outside this
                    // header draw.
                    menu.ShowAsContext();
                }
                if (GUILayout.Button("", BGStyle.ButtonGraphCollapse, GUILayout.Width(18)))
                {
                    expanded = false;
                    // Ends this IMGUI pass right away, so the rest of the header is not drawn for
                    // a layout that no longer matches the collapsed state.
                    GUIUtility.ExitGUI();
                }
            };

            // Repaint requests from the table are forwarded to this container.
            table.MarkDirtyRepaint = MarkDirtyRepaint;
        }

        /// <summary>
        /// Shared by the collapsed row and the expanded header. The graph is round-tripped through
        /// its binary form (serialize, clear, deserialize), then the view is rebuilt from the
        /// re-created model and repainted.
        /// </summary>
        private void RefreshButton()
        {
            if (GUILayout.Button(new GUIContent("Refresh",
                "Refresh graph view. This can be required if database structure is changed and the changes won't show up"),
                BGStyle.Button, GUILayout.Height(18f)))
            {
                var bytes = graph.ToBytes();
                graph.Clear();
                graph.FromBytes(new ArraySegment<byte>(bytes));

                graphView.Build();
                graphView.MarkDirtyRepaint();
            }
        }

        //needed to catch mouse events and prevent them from occur at the graph view
        public override bool canGrabFocus { get { return true; } }

        private void OnGUIHandler()
        {
            if (expanded)
            {
                try
                {
                    // The variables table draws its own header through OnHeaderDrawDelegate, which
                    // supplies Refresh, Tools and collapse.
                    table.Gui();
                }
                catch (ExitGUIException e)
                {
                    throw e;
                }
            }
            else
            {
                BGEditorUtility.Horizontal(delegate
                {
                        GUILayout.Label("Variables & tools", BGStyle.TableName, GUILayout.Width(120));
                        RefreshButton();
                        if (GUILayout.Button("", BGStyle.ButtonGraphExpand, GUILayout.Width(18)))
                        {
                            expanded = true;
                            // Stops this pass so the collapsed row is not finished after the state
                            // has switched to expanded.
                            GUIUtility.ExitGUI();
                        }
                    GUILayout.FlexibleSpace();
                }
                );
            }
        }
    }
}
