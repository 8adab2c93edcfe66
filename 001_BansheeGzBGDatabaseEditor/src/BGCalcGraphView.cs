/*
 * Graph editor view for a BGCalcGraph. It creates node and edge views from the model and pushes
 * user deletions and moves back into the model. It also adds nodes from a search window and wires
 * copy and paste to BGCalcCopyPaste. Build raises noModelPropagation while it deletes and
 * recreates views, so GraphViewChanged passes those changes through without editing the model. A
 * mouse-down handler stores the click point in content coordinates, and paste uses that point as
 * its anchor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEditor.Experimental.GraphView;
using UnityEngine;
using UnityEngine.UIElements;

using Node = UnityEditor.Experimental.GraphView.Node;

namespace BansheeGz.BGDatabase.Editor{
    
    public class BGCalcGraphView : GraphView{
        /// <summary>
        /// Created on first use of NodeSearchProvider, and reused after that.
        /// </summary>
        private BGCalcSearchTreeProvider nodeSearchProvider;
        private readonly BGCalcGraphViewContext context;

        //graph
        private readonly BGCalcGraph graph;
        private readonly BGCalcTypeCode resultCode;

        private BGCalcNodeViewStart startNode;
        /// <summary>
        /// Last mouse-down point in content coordinates; stays (0,0) until the first click.
        /// </summary>
        private Vector2 localMousePosition;
        /// <summary>
        /// True only while Build runs, guarded by try/finally.
        /// </summary>
        private bool noModelPropagation;


        public Vector2 LocalMousePosition => localMousePosition;

        //Properties
        public BGCalcGraph Graph => graph;
        public BGCalcNodeViewStart StartNode => startNode;
        public BGCalcTypeCode ResultCode => resultCode;
        public BGCalcGraphViewContext Context => context;

        public bool NoModelPropagation => noModelPropagation;

        public BGCalcSearchTreeProvider NodeSearchProvider{
            get{
                if(nodeSearchProvider!=null)
                    return nodeSearchProvider;
                nodeSearchProvider = BGCalcSearchTreeProvider.Get(context);
                nodeSearchProvider.OnSelect = (entry, ctx) => {
                    // The 255-unit cap matches the limit checked when pasting.
                    if(BGEditorUtility.ShowInfo(graph.UnitsCount >= 255, $"Max number of units={255} was already added")) return true;
                    // Allocate the new node inside the graph model
                    BGCalcUnitI unit = ((BGCalcUnitDefinition) entry.userData).Create();
                    // The unit is added to the model first; its view is then made and placed by
                    // hand instead of by calling Build.
                    graph.AddUnit(unit);
                    // Instantiate and configure the GUI object for the node
                    BGCalcNodeView nodeView = BGCalcNodeViewFactory.Create(this, unit);

                    //------ Calculate position of the element relative to the mouse
                    EditorWindow window = BGCalcWindow.LastWindow;
                    VisualElement rootVisualElement = window.rootVisualElement;
                    // The screen mouse position minus the window's screen position gives a
                    // window-relative point, which is moved into the root's parent space and then
                    // into graph content coordinates. GetGraphMousePosition also subtracts 22
                    // vertical pixels; this handler does not.
                    Vector2 windowRelativeMousePosition = rootVisualElement.ChangeCoordinatesTo(rootVisualElement.parent, ctx.screenMousePosition - window.position.position);

                    Vector2 graphCoordinates = nodeView.Graph.ToGraphCoordinates(windowRelativeMousePosition);

                    // Model and view get the same graph coordinates, so later moves reported by
                    // GraphViewChanged stay consistent.
                    unit.Position = graphCoordinates;

                    nodeView.SetPosition(new Rect(graphCoordinates, Vector2.one));

                    // Add the element
                    AddElement(nodeView);

                    return true;
                };
                return nodeSearchProvider;
            }
        }


        public BGCalcGraphView(BGCalcGraphViewContext context){
            this.context = context;
            graph = context.Graph;
            resultCode = context.ResultCode;
                                    
            // User deletions and moves reach the model only through this callback.
            graphViewChanged = GraphViewChanged; 
            SetupZoom(0.05f, ContentZoomer.DefaultMaxScale);
            this.AddManipulator(new ContentDragger());
            this.AddManipulator(new SelectionDragger());
            this.AddManipulator(new RectangleSelector());
            this.AddManipulator(new ClickSelector());

            // The provider is made lazily on the first node-creation request, not in the
            // constructor.
            nodeCreationRequest = c => {SearchWindow.Open(new SearchWindowContext(c.screenMousePosition), NodeSearchProvider);};         
            
            
            //build components on the graph based on graph data model
            Build();

            // The overlay is added after Build, so ClearNodes, which queries only node and edge
            // views, leaves it in place on rebuilds.
            BGCalcGraphOverlay overlay = new BGCalcGraphOverlay(graph, this);
            overlay.BringToFront();
            Add(overlay);


            //copy paste
            BGCalcCopyPaste copyPaste = new BGCalcCopyPaste(this);
            serializeGraphElements = copyPaste.Serialize;
            // Unity's GraphView calls these two delegates for copy and paste. The MouseDown
            // callback below removes the view translation and divides by the zoom scale: a click
            // at (500,300) with offset (100,100) and scale 2 gives (200,100).
            unserializeAndPaste = copyPaste.UnserializeAndPaste;

            //to get mouse position
            RegisterCallback<MouseDownEvent>(evt => { localMousePosition = (evt.localMousePosition - new Vector2(viewTransform.position.x, viewTransform.position.y))/scale; });
        }

        //------- Initializations

        public void Build(){
            //need this to avoid passing changes during establishing connections in graph model
            noModelPropagation = true;
            // The finally block resets the flag even if building throws; left set,
            // GraphViewChanged would stop syncing user edits to the model.
            try{
                //remove all nodes
                ClearNodes();

                //build and add all nodes
                List<BGCalcNodeView> nodeViews = new List<BGCalcNodeView>();
                // The start unit gets a view here too, and AddNode records it in startNode.
                graph.ForEachUnit(unit => {
                    //create node
                    BGCalcNodeView node = AddNode(unit);
                    nodeViews.Add(node);
                }, null);

                // Links are drawn only after every node view exists, so both ends of each link can
                // be found.
                ConnectNodes(nodeViews);
            } finally{
                noModelPropagation = false;
            }
        }

        public void ClearNodes(){
            //nodes
            List<BGCalcNodeView> nodes = this.Query<BGCalcNodeView>().ToList();
            // DeleteElements reports the removal through graphViewChanged, so calling ClearNodes
            // outside Build would also remove the units from the model.
            DeleteElements(nodes);
            //edges
            List<BGCalcEdgeView> edgeViews = this.Query<BGCalcEdgeView>().ToList();
            DeleteElements(edgeViews);
        }

        /// <summary>connect nodes, that were built frmo the graph model; return newly created edges</summary>
        public List<BGCalcEdgeView> ConnectNodes(List<BGCalcNodeView> nodeViews){
            List<BGCalcEdgeView> result = new List<BGCalcEdgeView>();
            foreach(BGCalcNodeView view in nodeViews){
                //unit ports that are single (like IO ports)
                List<BGCalcPortView> portViews = view.FindPorts(portView => portView.Port.IsSingle);
                foreach(BGCalcPortView portView in portViews){
                    if(!portView.Port.IsConnected) continue;
                    BGCalcPortI connectedPort = portView.Port.ConnectedPorts[0];
                    if(connectedPort==null)
                        continue;
                    //find connected node view
                    BGCalcNodeView connectedView = FindNode(nodeV => nodeV.Unit==connectedPort.Unit);
                    if(connectedView==null) continue;
                    //find this port
                    BGCalcPortView connectedPortView = connectedView.FindPort(pView => pView.Port==connectedPort);
                    if(connectedPortView==null) continue;
                    //connect
                    BGCalcEdgeView edgeView = portView.ConnectGuiOnly(connectedPortView);
                    result.Add(edgeView);
                    // The edge is added to the view here and also returned to the caller.
                    AddElement(edgeView);
                }
            }
            return result;
        }

        /// <summary>Add node to the graph</summary>
        public BGCalcNodeView AddNode(BGCalcUnitI unit){
            BGCalcNodeView nodeView = BGCalcNodeViewFactory.Create(this, unit);
            //check if this is a Start unit
            if(nodeView.Unit==graph.StartUnit) startNode = (BGCalcNodeViewStart) nodeView;

            nodeView.SetPosition(new Rect(unit.Position, Vector2.one));
            AddElement(nodeView);
            return nodeView;
        }

        //------- Filters
        public BGCalcNodeView FindNode(Predicate<BGCalcNodeView> filter){
            // Returns the first BGCalcNodeView that passes the filter, or the first node view when
            // the filter is null; returns null when none matches.
            List<Node> list = nodes.ToList();
            foreach(Node node in list){
                BGCalcNodeView view = node as BGCalcNodeView;
                if(view==null) continue;
                if(filter==null || filter(view)) return view;
            }
            return null;
        }


        //------ Callbacks
        private GraphViewChange GraphViewChanged(GraphViewChange graphViewChange){
            // Changes made during Build are returned unchanged, without touching the model.
            if(noModelPropagation) return graphViewChange;
            if(graphViewChange.elementsToRemove!=null && graphViewChange.elementsToRemove.Count > 0){
                // Only removed node views change the model here, by removing their units; removed
                // edges are not handled in this callback.
                Graph.Batch(() => {
                    foreach(GraphElement graphElement in graphViewChange.elementsToRemove){
                        BGCalcNodeView nodeView = graphElement as BGCalcNodeView;
                        if(nodeView!=null)
                            Graph.RemoveUnit(nodeView.Unit);
                    }
                }, true);
            }

            if(graphViewChange.movedElements!=null && graphViewChange.movedElements.Count > 0){
                Graph.Batch(() => {
                    foreach(GraphElement other in graphViewChange.movedElements){
                        BGCalcNodeView nodeView = other as BGCalcNodeView;
                        if(nodeView!=null){
                            Rect position = nodeView.GetPosition();
                            // After a drag, each moved node's unit takes the top-left of the
                            // view's rect.
                            nodeView.Unit.Position = position.position;
                        }
                    }
                }, true);
            }

            return graphViewChange;
        }


        //------- Ports compatibility
        public override List<Port> GetCompatiblePorts(Port startPort, NodeAdapter nodeAdapter){
            BGCalcPortView startPortView = startPort as BGCalcPortView;
            // Each BGCalcPortView is offered only if it agrees to connect to the dragged port; if
            // the dragged port is not a BGCalcPortView, null is passed to CanConnectTo.
            List<Port> result = ports.ToList().Where(p => {
                BGCalcPortView pView = p as BGCalcPortView;
                return pView!=null && pView.CanConnectTo(startPortView);
            }).ToList();
            return result;
        }


        //------- Coordinates
        public Vector2 ToGraphCoordinates(Vector2 position){
            // The content container carries the pan and zoom, so these conversions account for
            // both.
            return this.contentViewContainer.WorldToLocal(position);
        }

        public Vector2 ToWorldCoordinates(Vector2 position){
            return this.contentViewContainer.LocalToWorld(position);
        }

        public void Release(){
            // Release is called on each BGCalcNodeView; other node types are skipped.
            List<Node> list = nodes.ToList();
            foreach(Node node in list){
                BGCalcNodeView view = node as BGCalcNodeView;
                view?.Release();
            }
        }

        public Vector2 GetGraphMousePosition(Vector2 pos){
            EditorWindow window = BGCalcWindow.LastWindow;
            VisualElement rootVisualElement = window.rootVisualElement;
            // Same conversion as the node-search handler, but with 22 pixels also removed from the
            // vertical coordinate.
            Vector2 windowRelativeMousePosition = rootVisualElement.ChangeCoordinatesTo(rootVisualElement.parent, pos - window.position.position - new Vector2(0, 22));
            Vector2 graphCoordinates = ToGraphCoordinates(windowRelativeMousePosition);
            return graphCoordinates;
        }
    }
}
