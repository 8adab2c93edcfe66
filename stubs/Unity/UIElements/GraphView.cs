// Stands in for UnityEditor.Experimental.GraphView: graph elements, nodes, ports, edges, edge connectors and the GraphView canvas; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UIElements;

namespace UnityEditor.Experimental.GraphView
{
    [Flags]
    public enum Capabilities
    {
        Selectable = 1,
        Collapsible = 2,
        Resizable = 4,
        Movable = 8,
        Deletable = 16,
        Droppable = 32,
        Ascendable = 64,
        Renamable = 128,
        Copiable = 256,
        Snappable = 512,
        Groupable = 1024,
        Stackable = 2048
    }

    public enum Orientation
    {
        Horizontal,
        Vertical
    }

    public enum Direction
    {
        Input,
        Output
    }

    public abstract class GraphElement : VisualElement
    {
        public Capabilities capabilities { get; set; }

        public bool selected { get; set; }

        public virtual Rect GetPosition() => layout;

        /// <summary>There is no layout engine: the rect given is the element's layout.</summary>
        public virtual void SetPosition(Rect newPos)
        {
            style.left = newPos.x;
            style.top = newPos.y;
            style.width = newPos.width;
            style.height = newPos.height;
            layout = newPos;
        }
    }

    /// <summary>A node: a title over a column of input ports (left) and one of output ports (right).</summary>
    public class Node : GraphElement
    {
        public VisualElement inputContainer { get; }
        public VisualElement outputContainer { get; }

        public string title { get; set; } = "";

        public Node()
        {
            capabilities = Capabilities.Selectable | Capabilities.Movable | Capabilities.Deletable | Capabilities.Ascendable | Capabilities.Copiable |
                           Capabilities.Snappable | Capabilities.Groupable;
            inputContainer = new VisualElement {name = "input"};
            outputContainer = new VisualElement {name = "output"};
            Add(inputContainer);
            Add(outputContainer);
        }

        /// <summary>Loads the engine's node style sheet: nothing is drawn here, so there is none to load.</summary>
        public void UseDefaultStyling()
        {
        }

        /// <summary>A node is placed absolutely at the rect's position.</summary>
        public override void SetPosition(Rect newPos)
        {
            style.position = Position.Absolute;
            style.left = newPos.x;
            style.top = newPos.y;
            layout = newPos;
        }

        /// <summary>The context menu of a node; no host step opens it, and the editor's overrides add nothing.</summary>
        public virtual void BuildContextualMenu(ContextualMenuPopulateEvent evt)
        {
        }
    }

    public class Edge : GraphElement
    {
        public Port input { get; set; }
        public Port output { get; set; }

        public Edge()
        {
            capabilities = Capabilities.Selectable | Capabilities.Deletable | Capabilities.Copiable;
        }
    }

    public interface IEdgeConnectorListener
    {
        /// <summary>an edge dragged from a port was dropped on empty space</summary>
        void OnDropOutsidePort(Edge edge, Vector2 position);

        /// <summary>an edge dragged from a port was dropped on a compatible port</summary>
        void OnDrop(GraphView graphView, Edge edge);
    }

    /// <summary>Lets a port start edge drags; the host performs the drag of a `connect` step through it.</summary>
    public abstract class EdgeConnector : MouseManipulator
    {
        /// <summary>the edge a drag from this connector creates</summary>
        internal abstract Edge CreateEdgeCandidate();

        internal abstract IEdgeConnectorListener Listener { get; }
    }

    public class EdgeConnector<TEdge> : EdgeConnector where TEdge : Edge, new()
    {
        private readonly IEdgeConnectorListener listener;

        public EdgeConnector(IEdgeConnectorListener listener)
        {
            this.listener = listener;
        }

        internal override Edge CreateEdgeCandidate() => new TEdge();

        internal override IEdgeConnectorListener Listener => listener;
    }

    public class Port : GraphElement
    {
        public enum Capacity
        {
            Single,
            Multi
        }

        private readonly List<Edge> connectionList = new List<Edge>();

        protected EdgeConnector m_EdgeConnector;

        protected Port(Orientation portOrientation, Direction portDirection, Capacity portCapacity, Type type)
        {
            direction = portDirection;
            capacity = portCapacity;
            capabilities = Capabilities.Selectable;
        }

        public EdgeConnector edgeConnector => m_EdgeConnector;

        public string portName { get; set; } = "";
        public Direction direction { get; }
        public Capacity capacity { get; }

        /// <summary>the node holding this port</summary>
        public Node node => GetFirstAncestorOfType<Node>();

        public bool connected => connectionList.Count > 0;

        public IEnumerable<Edge> connections => connectionList;

        /// <summary>Makes an edge between this port and the other (which must have the other direction) and connects both ends.</summary>
        public T ConnectTo<T>(Port other) where T : Edge, new()
        {
            if (other == null) throw new ArgumentNullException(nameof(other));
            if (other.direction == direction) throw new ArgumentException("Cannot connect two ports with the same direction");
            var edge = new T
            {
                output = direction == Direction.Output ? this : other,
                input = direction == Direction.Input ? this : other
            };
            Connect(edge);
            other.Connect(edge);
            return edge;
        }

        public virtual void Connect(Edge edge)
        {
            if (edge == null) throw new ArgumentNullException(nameof(edge));
            if (!connectionList.Contains(edge)) connectionList.Add(edge);
        }

        public virtual void Disconnect(Edge edge)
        {
            if (edge == null) throw new ArgumentNullException(nameof(edge));
            connectionList.Remove(edge);
        }

        /// <summary>Forgets all edges of this port (the edges and their other ends are left as they are).</summary>
        public virtual void DisconnectAll()
        {
            connectionList.Clear();
        }
    }

    /// <summary>What a user edit changes, passed to GraphView.graphViewChanged before it is applied.</summary>
    public struct GraphViewChange
    {
        public List<GraphElement> elementsToRemove;
        public List<Edge> edgesToCreate;
        public List<GraphElement> movedElements;
    }

    public struct NodeCreationContext
    {
        public Vector2 screenMousePosition;
        public VisualElement target;
        public int index;
    }

    /// <summary>Decides which node types can be connected; the compatibility here comes from GetCompatiblePorts alone.</summary>
    public class NodeAdapter
    {
    }

    public class MiniMap : GraphElement
    {
        /// <summary>true: stays at its place in the view; false: can be dragged around</summary>
        public bool anchored { get; set; }
    }

    //================================= manipulators of the canvas (the host performs no mouse gestures)
    public class ContentDragger : MouseManipulator
    {
    }

    public class SelectionDragger : MouseManipulator
    {
    }

    public class RectangleSelector : MouseManipulator
    {
    }

    public class ClickSelector : MouseManipulator
    {
    }

    public class ContentZoomer : Manipulator
    {
        public const float DefaultMaxScale = 3f;

        public float minScale { get; set; } = 0.1f;
        public float maxScale { get; set; } = DefaultMaxScale;
    }

    /// <summary>The canvas: graph elements live in contentViewContainer, whose transform is the view's pan and zoom.</summary>
    public abstract class GraphView : VisualElement
    {
        public delegate GraphViewChange GraphViewChanged(GraphViewChange graphViewChange);

        public delegate string SerializeGraphElementsDelegate(IEnumerable<GraphElement> elements);

        public delegate void UnserializeAndPasteDelegate(string operationName, string data);

        private readonly List<GraphElement> selectedElements = new List<GraphElement>();
        private ContentZoomer zoomer;

        protected GraphView()
        {
            contentViewContainer = new VisualElement {name = "contentViewContainer"};
            Add(contentViewContainer);
        }

        public VisualElement contentViewContainer { get; }

        public ITransform viewTransform => contentViewContainer.transform;

        public float scale => viewTransform.scale.x;

        /// <summary>Called with deletions and created edges before they are applied; the change it returns is applied.</summary>
        public GraphViewChanged graphViewChanged { get; set; }

        /// <summary>Called when the user asks to create a node (the host does so for a `search` step when no search window is open).</summary>
        public Action<NodeCreationContext> nodeCreationRequest { get; set; }

        public SerializeGraphElementsDelegate serializeGraphElements { get; set; }
        public UnserializeAndPasteDelegate unserializeAndPaste { get; set; }

        public UQueryState<Node> nodes => contentViewContainer.Query<Node>().Build();
        public UQueryState<Edge> edges => contentViewContainer.Query<Edge>().Build();
        public UQueryState<Port> ports => contentViewContainer.Query<Port>().Build();

        public void SetupZoom(float minScaleSetup, float maxScaleSetup)
        {
            if (zoomer == null)
            {
                zoomer = new ContentZoomer();
                this.AddManipulator(zoomer);
            }

            zoomer.minScale = minScaleSetup;
            zoomer.maxScale = maxScaleSetup;
            var current = scale;
            var clamped = Mathf.Clamp(current, minScaleSetup, maxScaleSetup);
            if (clamped != current) viewTransform.scale = new Vector3(clamped, clamped, 1);
        }

        public void AddElement(GraphElement graphElement)
        {
            contentViewContainer.Add(graphElement);
        }

        public void RemoveElement(GraphElement graphElement)
        {
            graphElement.RemoveFromHierarchy();
            if (selectedElements.Remove(graphElement)) graphElement.selected = false;
        }

        /// <summary>
        /// Passes the elements through graphViewChanged, then disconnects the edges among those it returns from both
        /// their ports and removes every returned element.
        /// </summary>
        public void DeleteElements(IEnumerable<GraphElement> elementsToRemove)
        {
            var toRemove = elementsToRemove.ToList();
            if (graphViewChanged != null)
            {
                toRemove = graphViewChanged(new GraphViewChange {elementsToRemove = toRemove}).elementsToRemove ?? new List<GraphElement>();
            }

            foreach (var edge in toRemove.OfType<Edge>())
            {
                edge.output?.Disconnect(edge);
                edge.input?.Disconnect(edge);
                edge.output = null;
                edge.input = null;
            }

            foreach (var element in toRemove) RemoveElement(element);
        }

        public void AddToSelection(GraphElement selectable)
        {
            if (selectedElements.Contains(selectable)) return;
            selectable.selected = true;
            selectedElements.Add(selectable);
        }

        public void ClearSelection()
        {
            foreach (var element in selectedElements) element.selected = false;
            selectedElements.Clear();
        }

        /// <summary>The ports an edge dragged from startPort may be dropped on: by default those of the other direction on other nodes.</summary>
        public virtual List<Port> GetCompatiblePorts(Port startPort, NodeAdapter nodeAdapter)
        {
            return ports.ToList().Where(port => port.direction != startPort.direction && port.node != startPort.node).ToList();
        }

        /// <summary>The canvas context menu; no host step opens it, and the editor's override adds nothing.</summary>
        public virtual void BuildContextualMenu(ContextualMenuPopulateEvent evt)
        {
        }

        //================================= what the copy/cut/paste/duplicate/delete commands may do now
        protected virtual bool canCopySelection => selectedElements.Any(element => element is Node);
        protected virtual bool canCutSelection => selectedElements.Any(element => element is Node);
        protected virtual bool canPaste => unserializeAndPaste != null;
        protected virtual bool canDuplicateSelection => canCopySelection;
        protected virtual bool canDeleteSelection => selectedElements.Any(element => (element.capabilities & Capabilities.Deletable) != 0);
    }
}
