// Stands in for the engine's UIElements panel of an editor window: walks the element tree once a frame, records it and performs the queued steps on it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEditor.Experimental.GraphView;
using UnityEngine;
using UnityEngine.UIElements;

namespace UnityStub
{
    /// <summary>
    /// Draws a window's rootVisualElement for the host: first a pending `search` (node search window) and `connect`
    /// (edge drag between two ports), then one line a visible element ("[Kind] label: value", children indented), where
    /// a Button takes a pending `click`, a field a pending `set` and an IMGUIContainer runs its IMGUI handler.
    /// </summary>
    public static class UIHost
    {
        /// <summary>the group depth of the element being recorded (the host starts each tree at depth 0)</summary>
        private static int depth;

        /// <summary>clicks taken while walking: run when the walk is over, as the engine runs them on the next event</summary>
        private static readonly List<Action> clicks = new List<Action>();

        /// <summary>how many node searches the host opened: each new node goes a bit further right and down</summary>
        private static int searchesOpened;

        public static void Draw(VisualElement root)
        {
            if (root == null) return;
            depth = 0;
            clicks.Clear();
            Search(root);
            Connect(root);
            Walk(root);
            var taken = clicks.ToList();
            clicks.Clear();
            foreach (var click in taken) click();
        }

        //================================= the tree
        private static void Walk(VisualElement element)
        {
            if (element.style.display.value == DisplayStyle.None) return;
            switch (element)
            {
                case GraphView _:
                    Record(element, "", "");
                    Children(element, true);
                    return;
                case Node node:
                    Record(element, node.title, "");
                    Children(element, true);
                    return;
                case Port port:
                    Record(element, PortLabel(port), string.Join(", ", port.connections.Select(edge => PortLabel(edge.input == port ? edge.output : edge.input))));
                    Children(element, true);
                    return;
                case Edge edge:
                    Record(element, PortLabel(edge.output), PortLabel(edge.input));
                    return;
                case MiniMap _:
                    Record(element, "", "");
                    return;
                case IMGUIContainer container:
                    Record(element, container.name ?? "", "");
                    BeginGroup();
                    try
                    {
                        RunImgui(container);
                    }
                    finally
                    {
                        EndGroup();
                    }

                    Children(element, true);
                    return;
                case Button button:
                    var buttonLabel = string.IsNullOrEmpty(button.text) ? button.tooltip ?? "" : button.text;
                    Record(element, buttonLabel, "");
                    if (HostState.TakeClick(buttonLabel))
                    {
                        GUI.changed = true;
                        clicks.Add(() => button.clickable?.Click());
                    }

                    Children(element, true);
                    return;
                case TextElement text:
                    Record(element, text.text, "");
                    Children(element, true);
                    return;
                case IHostField field:
                    var fieldLabel = string.IsNullOrEmpty(field.Label) ? Kind(element) : field.Label;
                    if (HostState.TakeSet(fieldLabel, out var value))
                    {
                        GUI.changed = true;
                        try
                        {
                            field.SetFromText(value);
                        }
                        catch (Exception e) when (e is FormatException || e is OverflowException)
                        {
                            HostState.Fail("set '" + fieldLabel + "': '" + value + "' is not a valid " + Kind(element) + " value");
                        }
                    }

                    Record(element, fieldLabel, field.ValueText);
                    Children(element, true);
                    return;
                default:
                    // plain containers are not shown: their children are shown in their place
                    Children(element, false);
                    return;
            }
        }

        private static void Children(VisualElement element, bool indented)
        {
            if (element.HierarchyChildren.Count == 0) return;
            if (indented) BeginGroup();
            try
            {
                // a copy: steps taken on the way may change the tree
                foreach (var child in element.HierarchyChildren.ToArray()) Walk(child);
            }
            finally
            {
                if (indented) EndGroup();
            }
        }

        private static void Record(VisualElement element, string label, string value)
        {
            HostState.Record(Kind(element), label, value);
        }

        /// <summary>the engine type the element is (or derives from), e.g. "Node" for a node view of the editor</summary>
        private static string Kind(VisualElement element)
        {
            var type = element.GetType();
            while (type.Assembly != typeof(VisualElement).Assembly) type = type.BaseType;
            var name = type.Name;
            var tick = name.IndexOf('`');
            return tick < 0 ? name : name.Substring(0, tick);
        }

        private static void BeginGroup()
        {
            depth++;
            HostState.BeginGroup();
        }

        private static void EndGroup()
        {
            depth--;
            HostState.EndGroup();
        }

        /// <summary>sets the recorder's group depth back to the depth of the walk</summary>
        private static void RestoreDepth()
        {
            HostState.ResetDepth();
            for (var i = 0; i < depth; i++) HostState.BeginGroup();
        }

        //================================= IMGUI inside the tree
        /// <summary>a layout pass, then a repaint pass whose controls are the ones recorded, each a pass of its own as in the engine</summary>
        private static void RunImgui(IMGUIContainer container)
        {
            if (container.onGUIHandler == null) return;
            var savedEvent = Event.current;
            try
            {
                var start = HostState.Frame.Count;
                ImguiPass(container, EventType.Layout);
                HostState.Frame.RemoveRange(start, HostState.Frame.Count - start);
                ImguiPass(container, EventType.Repaint);
            }
            finally
            {
                Event.current = savedEvent;
            }
        }

        private static void ImguiPass(IMGUIContainer container, EventType type)
        {
            Imgui.BeginPass(Imgui.WindowRect);
            RestoreDepth();
            Event.current = new Event(type);
            try
            {
                container.onGUIHandler();
            }
            catch (ExitGUIException)
            {
                // the handler ended its pass early, as GUIUtility.ExitGUI asks
            }
            finally
            {
                RestoreDepth();
            }
        }

        //================================= graphs
        /// <summary>"node title.port name", as a port is shown and named in a `connect` step</summary>
        private static string PortLabel(Port port)
        {
            if (port == null) return "";
            var node = port.node;
            return (node == null ? "" : node.title) + "." + port.portName;
        }

        /// <summary>
        /// A pending `search` picks an entry, by name or by "Group/Entry" path, from the open search window; if none is open,
        /// the first graph that takes node creation requests asks for one first (a mouse down and a node creation request
        /// at a third of the window). The step stays pending while this tree has no such graph.
        /// </summary>
        private static void Search(VisualElement root)
        {
            if (!HostState.Accepting || HostState.Searches.Count == 0) return;
            var wanted = HostState.Searches.Peek().Trim();

            if (SearchWindow.OpenProvider == null)
            {
                var graph = root.Query<GraphView>().ToList().FirstOrDefault(view => view.nodeCreationRequest != null);
                if (graph == null) return;
                var offset = searchesOpened++ % 10 * 30;
                var windowPoint = new Vector2(Imgui.WindowRect.width / 3 + offset, Imgui.WindowRect.height / 3 + offset);
                graph.SendEvent(MouseDownEvent.GetPooled(root.LocalToWorld(windowPoint)));
                graph.nodeCreationRequest(new NodeCreationContext
                {
                    screenMousePosition = Imgui.WindowRect.position + windowPoint,
                    target = graph,
                    index = -1
                });
                if (SearchWindow.OpenProvider == null) return;
            }

            var provider = SearchWindow.OpenProvider;
            var context = SearchWindow.OpenContext;
            var entry = FindEntry(provider.CreateSearchTree(context), wanted);
            HostState.TakeSearch(out _);
            if (entry == null)
            {
                HostState.Fail("search '" + wanted + "': the node search has no such entry");
                return;
            }

            GUI.changed = true;
            if (provider.OnSelectEntry(entry, context) && SearchWindow.OpenProvider == provider) SearchWindow.Close();
        }

        /// <summary>an entry (not a group) whose path below the root group is wanted, else the first whose name is</summary>
        private static SearchTreeEntry FindEntry(List<SearchTreeEntry> tree, string wanted)
        {
            if (tree == null) return null;
            var folders = new List<string>();
            SearchTreeEntry byName = null;
            foreach (var entry in tree)
            {
                var level = Math.Max(entry.level, 0);
                while (folders.Count > level) folders.RemoveAt(folders.Count - 1);
                while (folders.Count < level) folders.Add("");
                if (entry is SearchTreeGroupEntry)
                {
                    folders.Add(entry.name);
                    continue;
                }

                var path = string.Join("/", folders.Skip(1).Concat(new[] {entry.name}));
                if (path == wanted) return entry;
                if (byName == null && entry.name == wanted) byName = entry;
            }

            return byName;
        }

        /// <summary>
        /// A pending `connect a.b c.d` drags an edge from output port b of node a onto input port d of node c (either
        /// order of the two ports): the drop goes to the start port's edge connector listener, or, for a port without one,
        /// to the graph as the engine's default listener does (graphViewChanged with edgesToCreate). A port that
        /// GetCompatiblePorts does not offer refuses the drop (the step fails). The step stays pending while this tree has
        /// no graph with both ports.
        /// </summary>
        private static void Connect(VisualElement root)
        {
            if (!HostState.Accepting || HostState.Connects.Count == 0) return;
            var pair = HostState.Connects.Peek();
            foreach (var graph in root.Query<GraphView>().ToList())
            {
                var from = FindPort(graph, pair.Key, Direction.Output);
                var to = FindPort(graph, pair.Value, Direction.Input);
                if (from == null || to == null)
                {
                    from = FindPort(graph, pair.Key, Direction.Input);
                    to = FindPort(graph, pair.Value, Direction.Output);
                }

                if (from == null || to == null) continue;

                HostState.TakeConnect(out _, out _);
                GUI.changed = true;
                if (!graph.GetCompatiblePorts(from, new NodeAdapter()).Contains(to))
                {
                    HostState.Fail("connect: " + PortLabel(from) + " can not be connected to " + PortLabel(to));
                    return;
                }

                var connector = from.edgeConnector;
                var edge = connector == null ? new Edge() : connector.CreateEdgeCandidate();
                edge.output = from.direction == Direction.Output ? from : to;
                edge.input = from.direction == Direction.Input ? from : to;
                if (connector?.Listener != null) connector.Listener.OnDrop(graph, edge);
                else DropOnGraph(graph, edge);
                return;
            }
        }

        /// <summary>
        /// A `drag <node title> <x>,<y>` step to a graph window: the node is moved there as the engine's SelectionDragger
        /// does (SetPosition, then graphViewChanged with movedElements when the drag ends); returns why not, or null.
        /// </summary>
        public static string Move(GraphView graph, string title, string position)
        {
            var node = graph.nodes.ToList().FirstOrDefault(n => n.title == title);
            if (node == null || (node.capabilities & Capabilities.Movable) == 0) return "drag: no movable node '" + title + "' (nodes: " + string.Join(", ", graph.nodes.ToList().Select(n => n.title)) + ")";
            var xy = position.Split(',');
            if (xy.Length != 2 || !float.TryParse(xy[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var x) || !float.TryParse(xy[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var y))
            {
                return "drag <node title> <x>,<y>: '" + position + "' is no position";
            }

            node.SetPosition(new Rect(new Vector2(x, y), node.GetPosition().size));
            graph.graphViewChanged?.Invoke(new GraphViewChange {movedElements = new List<GraphElement> {node}});
            return null;
        }

        private static Port FindPort(GraphView graph, string name, Direction direction)
        {
            name = name.Trim();
            foreach (var node in graph.nodes.ToList())
            {
                foreach (var port in node.Query<Port>().ToList())
                {
                    if (port.direction == direction && port.node == node && PortLabel(port) == name) return port;
                }
            }

            return null;
        }

        /// <summary>the engine's default drop: single-capacity ends lose their other edges, then graphViewChanged decides the edges to create</summary>
        private static void DropOnGraph(GraphView graph, Edge edge)
        {
            var toDelete = new List<GraphElement>();
            if (edge.input.capacity == Port.Capacity.Single) toDelete.AddRange(edge.input.connections.Where(other => other != edge));
            if (edge.output.capacity == Port.Capacity.Single) toDelete.AddRange(edge.output.connections.Where(other => other != edge && !toDelete.Contains(other)));
            if (toDelete.Count > 0) graph.DeleteElements(toDelete);

            var toCreate = new List<Edge> {edge};
            if (graph.graphViewChanged != null) toCreate = graph.graphViewChanged(new GraphViewChange {edgesToCreate = toCreate}).edgesToCreate ?? new List<Edge>();
            foreach (var created in toCreate)
            {
                graph.AddElement(created);
                created.input.Connect(created);
                created.output.Connect(created);
            }
        }
    }
}
