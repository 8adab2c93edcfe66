/*
 * Shows a calc unit's port (BGCalcPortI) as a GraphView port and keeps the edges on screen in step
 * with the connections in the model. The constructor takes direction, capacity and value type from
 * the model port. It also attaches an edge connector that reports back to this view, and can add
 * an inline editor for a default value. Dropping an edge on empty space opens a filtered search
 * window; the chosen unit is added to the model and the view and is wired to this port
 * automatically. The Connect and Disconnect overrides push changes into the model, except while
 * NoModelPropagation is set; ConnectGuiOnly sets it so that edges for connections the model
 * already has are not applied twice.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEditor.Experimental.GraphView;
using UnityEngine;
using UnityEngine.UIElements;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>View+Port</summary>
    public class BGCalcPortView : Port, IEdgeConnectorListener
    {
        /// <summary>
        /// Model port this view stands for. Connections made on the model side always go through
        /// this object.
        /// </summary>
        private readonly BGCalcPortI port;
        private readonly BGCalcNodeView nodeView;
        /// <summary>
        /// Null unless the port is a value input that supports a default value; CheckDefaultControl
        /// tests for null before touching it.
        /// </summary>
        private readonly VisualElement defaultValueControl;

        /// <summary>
        /// Set only for the duration of ConnectGuiOnly, so that a GUI-only edge does not write back
        /// into the model.
        /// </summary>
        private bool noModelPropagation;
        /// <summary>GUI events(input connected/disconnected) do not modify graph model</summary>
        public bool NoModelPropagation => noModelPropagation || nodeView.Graph.NoModelPropagation;
        public BGCalcPortI Port => port;
         

        /// <summary>
        /// In and InValue ports become Input ports and every other port type becomes Output.
        /// IsSingle maps to Capacity.Single.
        /// </summary>
        public BGCalcPortView(BGCalcNodeView nodeView, BGCalcPortI port) :
            base(Orientation.Horizontal, port.PortType == BGCalcPortTypeEnum.In || port.PortType == BGCalcPortTypeEnum.InValue ? Direction.Input : Direction.Output, port.IsSingle ? Capacity.Single : Capacity.Multi, port.Type)
        {
            this.nodeView = nodeView;
            this.port = port;

            var name = port.Name;
            //control has 'params' type, skip it
            if (port.TypeCode != null && !Equals(port.TypeCode, BGCalcTypeCodeRegistry.Control))
            {
                // Shows the type code next to the name, for example a port "a" with type code Int
                // is labelled "a[Int]". The tooltip also adds the full .NET type name.
                name = name + "[" + port.TypeCode.Name + "]";
            }
            tooltip = name + "[" + port.Type.FullName + "]";
            portName = name;

            // This view is its own IEdgeConnectorListener, so OnDrop and OnDropOutsidePort below
            // handle the drags that start here.
            m_EdgeConnector = new EdgeConnector<BGCalcEdgeView>(this);
            this.AddManipulator(m_EdgeConnector);

            //default value control?
            if (port is BGCalcValueInputI inputI && inputI.SupportDefaultValue)
            {
                // The callback writes edits straight to the model's DefaultValue; the control only
                // stays visible while the port has no connection.
                defaultValueControl = BGCalcTypeCodeControlFactory.Create(inputI.TypeCode, inputI.DefaultValue, newValue =>
                {
                    inputI.DefaultValue = newValue;
                }, false);
                Add(defaultValueControl);
            }
        }

        /// <summary>edge was dropped outside of any port</summary>
        public void OnDropOutsidePort(Edge edge, Vector2 position)
        {
            // If the edge is already attached at both ends, dropping it in empty space detaches it
            // from both ports.
            if (edge.input != null && edge.output != null)
            {
                //edge still has both ends, disconnect it
                edge.input.Disconnect(edge);
                edge.output.Disconnect(edge);
            }
            else
            {
                //show context menu
                var searchTreeProvider = BGCalcSearchTreeProvider.Get(nodeView.Graph.Context);
                // The selection goes to OnSelect, which creates the unit and wires it to this
                // port.
                searchTreeProvider.OnSelect = OnSelect;
                // A throwaway graph used only to initialise candidate units, so the filter can
                // inspect their ports without touching the real graph.
                var calcGraph = BGCalcGraph.NewGraph(BGCalcTypeCodeRegistry.Int);
                searchTreeProvider.Filter = definition =>
                {
                    var unit = definition.Create();
                    calcGraph.Init(unit);
                    // A unit appears in the menu only if it has at least one port this port can
                    // connect to.
                    return GetAutoConnectionPort(unit) != null;
                };
                // The drop position is relative to the window, so the focused window's screen
                // position is added to get screen coordinates for the search window.
                SearchWindow.Open(new SearchWindowContext(position + EditorWindow.focusedWindow.position.position), searchTreeProvider);
            }
        }
        
        /// select new model element from the context menu
        private bool OnSelect(SearchTreeEntry entry, SearchWindowContext context)
        {
            // Works on the real graph that owns this port's unit, not on the filter's throwaway
            // graph.
            var calcGraph = port.Unit.Graph;
            // Caps the graph at 255 units; once the cap is reached, the selection is consumed
            // without adding a unit.
            if (BGEditorUtility.ShowInfo(calcGraph.UnitsCount >= 255, $"Max number of units={255} was already added"))
            {
                return true;
            }
            var gp = nodeView.Graph.GetGraphMousePosition(context.screenMousePosition);
            var newUnit = ((BGCalcUnitDefinition) entry.userData).Create();

            //calc model
            calcGraph.Batch(() =>
            {
                calcGraph.AddUnit(newUnit);
                newUnit.Position = gp;
            }, true);

            //gui
            var unitView = BGCalcNodeViewFactory.Create(nodeView.Graph, newUnit);
            // The node's rectangle starts at the converted mouse position and takes its size from
            // the node's style width and height.
            var rect = new Rect(gp, new Vector2(unitView.style.width.value.value, unitView.style.height.value.value));
            unitView.SetPosition(rect);
            nodeView.Graph.AddElement(unitView);
            // Looked up again on the real unit, since the filter's check ran on a different
            // instance.
            var portToConnect = GetAutoConnectionPort(newUnit);

            //model
            if (portToConnect != null)
            {
                // A single-capacity port may hold only one link, so its existing edges are removed
                // before the new connection is made.
                if(port.IsSingle) DisconnectThePort();
                port.Connect(portToConnect, true);

                var toView = unitView.FindPort(portView => portView.port == portToConnect);
                // Edges run from output to input, so the call is made from whichever side is the
                // output. ConnectGuiOnly adds only the edge, because the model link was already
                // made above.
                var edgeView = Port.IsInput ? toView.ConnectGuiOnly(this) : ConnectGuiOnly(toView);
                nodeView.Graph.AddElement(edgeView);
            }

            nodeView.Graph.MarkDirtyRepaint();
            return true;
        }

        //disconnects port and deletes anything left (ex. edges)
        public void DisconnectThePort()
        {
            // Collects the edges first so the GraphView elements can still be deleted after
            // DisconnectAll has cleared the port's connection list.
            if (!connected) return;
            var toRemove = new List<GraphElement>();
            foreach (var edge in connections) toRemove.Add(edge);
            DisconnectAll();
            if(toRemove.Count>0) nodeView.Graph.DeleteElements(toRemove);
        }

        //Connect port to another port. Add edge to ui.
        public BGCalcEdgeView ConnectGuiOnly(BGCalcPortView to)
        {
            // The try/finally makes sure the flag is cleared even if ConnectTo throws.
            noModelPropagation = true;
            try
            {
                return ConnectTo<BGCalcEdgeView>(to);
            }
            finally
            {
                noModelPropagation = false;
            }
        }

        //return first suitable port on a given unit
        private BGCalcPortI GetAutoConnectionPort(BGCalcUnitI unit)
        {
            IEnumerable<BGCalcPortI> ports;
            // Picks the opposite kind on the new unit: control input pairs with control outputs,
            // value output with value inputs, and so on.
            switch (Port.PortType)
            {
                case BGCalcPortTypeEnum.In:
                    ports = unit.OutControls;
                    break;
                case BGCalcPortTypeEnum.Out:
                    ports = unit.InControls;
                    break;
                case BGCalcPortTypeEnum.InValue:
                    ports = unit.OutValues;
                    break;
                case BGCalcPortTypeEnum.OutValue:
                    ports = unit.InValues;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
            foreach (var p in ports)
            {
                // Returns the first compatible port in the unit's declared order, or null if there
                // is none.
                if (port.CanConnectTo(p)) return p;
            }
            return null;
        }

        /// <summary>fires when user connects one port to another</summary>
        public void OnDrop(GraphView graphView, Edge edge)
        {
            var toRemove = new List<Edge>();
            // Only one end is checked: if the input is single, older edges are removed from the
            // input; only otherwise is a single output cleared.
            if (edge.input.capacity == Capacity.Single)
            {
                toRemove.AddRange(edge.input.connections.Where(connection => connection != edge));
            }
            else if (edge.output.capacity == Capacity.Single)
            {
                toRemove.AddRange(edge.output.connections.Where(connection => connection != edge));
            }

            if (toRemove.Count > 0)
            {
                foreach (var existingEdge in toRemove)
                {
                    existingEdge.input.Disconnect(existingEdge);
                    existingEdge.output.Disconnect(existingEdge);
                }
                // Existing edges are detached from both ports before their elements are deleted,
                // so each port's Disconnect override can update the model.
                graphView.DeleteElements(toRemove);
            }

            graphView.AddElement(edge);
            // Connecting both ends runs Connect on each port view, and each view decides on its
            // own whether to update the model.
            edge.input.Connect(edge);
            edge.output.Connect(edge);
        }


        /// <summary>port is connected to a port (either via gui or model)</summary>
        public override void Connect(Edge edge)
        {
            base.Connect(edge);
            // Only single-capacity ports write to the model. For example, on an edge from a multi
            // output to a single input, only the input side calls port.Connect.
            if (!NoModelPropagation && port.IsSingle)
            {
                var input = edge.input as BGCalcPortView;
                var output = edge.output as BGCalcPortView;
                // The other end of the edge is whichever of input or output is not this view.
                port.Connect(input == this ? output.port : input.port, true);
            }
            CheckDefaultControl();
        }

        /// <summary>edge is deleted</summary>
        public override void Disconnect(Edge edge)
        {
            // The model is updated before base.Disconnect, while the edge's ends can still be
            // read.
            if (!NoModelPropagation && port.IsSingle)
            {
                var input = edge.input as BGCalcPortView;
                var output = edge.output as BGCalcPortView;
                port.Disconnect(input == this ? output.port : input.port, true);
            }
            base.Disconnect(edge);
            CheckDefaultControl();
        }

        public override void DisconnectAll()
        {
            base.DisconnectAll();
            CheckDefaultControl();
        }

        //ex. for un input port, we keep a control to edit its value. If connected then no point to keep control visible.
        private void CheckDefaultControl()
        {
            if (defaultValueControl == null) return;
            // Example: a value input with a default shows its editor while free and hides it as
            // soon as any edge is attached.
            defaultValueControl.style.display = connected ? DisplayStyle.None : DisplayStyle.Flex;
        }

        public override string ToString()
        {
            return port.Unit.Title + "." + port.Name + " " + base.ToString();
        }

        public bool CanConnectTo(BGCalcPortView port)
        {
            // Compatibility is decided only by the model ports.
            return Port.CanConnectTo(port.Port);
        }
    }
}
