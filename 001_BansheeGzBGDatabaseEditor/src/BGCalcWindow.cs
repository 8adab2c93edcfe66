/*
 * Hosts the calc graph view in an editor window for one BGCalcGraphViewContext. OpenWindow checks
 * the context, then reuses or creates the window and calls Init, which swaps in a new graph view,
 * positions it on the start node, adds a grid and subscribes an optional onChange to the graph's
 * OnAnyChange. The static OnChange and LastGraph hold that single subscription so it can be
 * removed on the next Init or on OnDisable. OnEnable starts every instance in the obsolete state
 * until Init clears it, and OnGUI rebuilds the view when the context's graph instance changes or
 * marks the window obsolete when the graph becomes null.
 */
using System;
using BansheeGz.BGDatabase;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEditor.Experimental.GraphView;
using UnityEngine;
using UnityEngine.UIElements;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGCalcWindow : EditorWindow
    {
        /// <summary>
        /// Set when a window gains focus and cleared on disable only if it still points at that
        /// window.
        /// </summary>
        public static BGCalcWindow LastWindow;
        private static Action OnChange;
        private static BGCalcGraph LastGraph;

        private BGCalcGraphView graphView;
        private BGCalcGraphViewContext context;
        private bool invalidContent;


        public static void OpenWindow(BGCalcGraphViewContext context, Action onChange = null)
        {
            if (context?.Graph == null)
            {
                BGEditorUtility.ShowInfo("Can not open a graph, cause the graph is null. Try to reload BGDatabase window", true);
                return;
            }

            // GetWindow returns the open window of this type if there is one, so a second
            // OpenWindow re-initializes the same window.
            var window = GetWindow<BGCalcWindow>();
            window.Init(context, onChange);
            window.Show();
        }

        private void OnEnable()
        {
            MarkWindowObsolete();
        }

        private void OnFocus()
        {
            LastWindow = this;
        }

        private void OnDisable()
        {
            Release();
            CleanListener();
            
            if (LastWindow == this) LastWindow = null;
        }

        private void Init(BGCalcGraphViewContext ctx, Action onChange = null)
        {
            // Unsubscribes the previous listener before the static fields are overwritten;
            // otherwise it would stay attached to the old graph.
            CleanListener();
            invalidContent = false;

            context = ctx;
            LastGraph = ctx.Graph;
            OnChange = onChange;
            if (onChange != null) LastGraph.OnAnyChange += OnChange;

            titleContent = new GUIContent("BGDatabase:Graph");
            //remove old content..
            rootVisualElement.Clear();
            Release();

            graphView = new BGCalcGraphView(context);
            rootVisualElement.Add(graphView);
            
            graphView.StretchToParentSize();

            
            // Offsets the view so, at scale 1, the start node sits a fifth of the window in from
            // its top-left corner: a start node at (500, 300) in a 1000x600 window gives
            // (-500+200, -300+120) = (-300, -180).
            var pos = new Vector3(-graphView.StartNode.Unit.Position.x + position.width/5, -graphView.StartNode.Unit.Position.y + position.height/5,
                0);
            graphView.viewTransform.position = pos;

            
            var grid = new BGGraphBackground(new Color(1, 1, 1, .1f), new Color(1, 1, 1, .1f), new Color32(32, 32, 32, 255), 100);
            graphView.Add(grid);
            // Moves the grid behind the graph's nodes and edges.
            grid.SendToBack();
            
            rootVisualElement.MarkDirtyRepaint();

            
        }

        private static void CleanListener()
        {
            if (OnChange != null && LastGraph != null) LastGraph.OnAnyChange -= OnChange;
        }
        
        
        //try to catch context invalidation
        private void OnGUI()
        {
            // Once obsolete, the window stays inert until OpenWindow calls Init again.
            if (invalidContent) return;
            
            if (graphView?.Graph != null && context!=null)
            {
                //if database has been re-loaded
                var graph = context.Graph;
                if (graph == null)
                {
                    MarkWindowObsolete();
                    return;
                }

                // This rebuild passes no onChange, so the listener set up by OpenWindow is removed
                // by CleanListener and not subscribed again.
                if (graphView.Graph != graph) Init(context);
            }
        }

        private void Release()
        {
            graphView?.Release();
        }

        private void MarkWindowObsolete()
        {
            invalidContent = true;
            rootVisualElement.Clear();
            var label = new Label("Please, re-open this window, cause the context was lost!")
            {
                style =
                {
                    color = new StyleColor(Color.red),
                    fontSize = new StyleLength(22),
                },
            };
            rootVisualElement.Add(label);
            rootVisualElement.MarkDirtyRepaint();
        }
    }
}
