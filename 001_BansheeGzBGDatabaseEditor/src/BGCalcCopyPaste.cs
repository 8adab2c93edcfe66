/*
 * Copies selected calculation-graph nodes to a string and pastes such a string back into the
 * view's graph. Serialize clones every selected node's unit into a fresh temporary graph. It then
 * rewires the clones using only links whose two ends were both selected, and saves that graph as
 * text. UnserializeAndPaste loads the text into a separate graph and clones each non-start unit
 * into the view's graph inside one batch. It moves the clones so their top-left corner sits at the
 * last mouse-down point, relinks them, rebuilds the view and selects the new nodes. Both halves
 * keep a list of (source unit, clone) tuples, which FindSecondUnit searches to map each link
 * target to its clone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;

using UnityEditor.Experimental.GraphView;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor{
    
    public class BGCalcCopyPaste{
        /// <summary>
        /// Supplies the target graph, the last mouse-down position, selection and Build when
        /// pasting.
        /// </summary>
        private readonly BGCalcGraphView graphView;

        public BGCalcCopyPaste(BGCalcGraphView graphView){
            this.graphView = graphView;
        }

        #region Serialize

        /// <summary>
        /// Returns null for a null or empty selection; otherwise returns the saved temporary graph,
        /// even when no selected element was a copyable node.
        /// </summary>
        public string Serialize(IEnumerable<GraphElement> elements){
            if(elements==null) return null;
            List<GraphElement> elements1 = elements.ToList();
            if(elements1.Count==0) return null;
            BGCalcGraph tmpGraph = BGCalcGraph.NewGraph();
            List<Tuple<BGCalcUnitI, BGCalcUnitI>> my2Other = new List<Tuple<BGCalcUnitI, BGCalcUnitI>>();
            foreach(GraphElement element in elements1){
                //interested in nodes only
                BGCalcNodeView nodeView = element as BGCalcNodeView;
                // Edges, other elements and the start node view are skipped, so the start unit is
                // never copied.
                if(nodeView==null || nodeView is BGCalcNodeViewStart) continue;
                my2Other.Add(Tuple.Create(nodeView.Unit, CloneNode(tmpGraph, nodeView.Unit)));
            }
            //im my2Other we have mapping from nodes of existing graph to nodes of the tmp graph
            //now we go throw all my2Other units and connect their cloned counterparts to each other
            foreach(Tuple<BGCalcUnitI, BGCalcUnitI> tuple in my2Other){
                //this and other my/other units
                BGCalcUnitI thisUnit = tuple.Item1;
                BGCalcUnitI otherUnit = tuple.Item2;
                List<BGCalcPortI> ports = thisUnit.Ports;
                // Each link is rebuilt from one end only: the two direct port kinds are skipped,
                // and the two remaining kinds supply the connected port.
                foreach(BGCalcPortI port in ports){
                    //clone of the existing port
                    BGCalcPortI portOther = otherUnit.FindPort(port.Id);
                    if(portOther==null) continue;
                    BGCalcPortI connectionTarget;
                    switch(port.PortType){
                        case BGCalcPortTypeEnum.FromDirectOutput:continue;
                        case BGCalcPortTypeEnum.ToDirectInput:continue;
                        case BGCalcPortTypeEnum.ToControlInput:
                            connectionTarget = ((BGCalcControlOutputI) port).ConnectedPort;
                            break;
                        case BGCalcPortTypeEnum.ToValueInput:
                            BGCalcValueInputI valueInput = (BGCalcValueInputI) port;
                            connectionTarget = valueInput.ConnectedPort;
                            // The default value is copied before the null-target check, so it
                            // survives even on an input that has no connection.
                            if(valueInput.HasDefaultValue){
                                ((BGCalcValueInputI) portOther).DefaultValue = valueInput.DefaultValue;
                            }
                            break;
                        // Any other port type throws, which aborts the whole copy.
                        default:throw new ArgumentOutOfRangeException();
                    }
                    if(connectionTarget==null) continue;
                    // A link to a unit outside the selection finds no clone and is dropped; e.g.
                    // selecting A and B where B also links to unselected C keeps only A–B.
                    BGCalcUnitI connectionUnit = FindSecondUnit(my2Other, connectionTarget.Unit);
                    BGCalcPortI connectionTargetOther = connectionUnit?.FindPort(connectionTarget.Id);
                    if(connectionTargetOther==null)
                        continue;
                    portOther.Connect(connectionTargetOther, true);
                }
            }
            // UnserializeAndPaste reads this text with BGCalcLoaderString.
            string data = new BGCalcSaverString(tmpGraph).Save();
            return data;
        }

        /// <summary>helper method</summary>
        private static BGCalcUnitI FindSecondUnit(List<Tuple<BGCalcUnitI, BGCalcUnitI>> first2Second, BGCalcUnitI firstUnit){
            BGCalcUnitI result = null;
            foreach(Tuple<BGCalcUnitI, BGCalcUnitI> tuple in first2Second){
                if(tuple.Item1!=firstUnit) continue;
                result = tuple.Item2;
                break;
            }
            return result;
        }

        private static BGCalcUnitI CloneNode(BGCalcGraph toGraph, BGCalcUnitI unit){
            // The clone is created from the unit's runtime type, so every unit type needs a
            // parameterless constructor or this throws. Only position and vars are copied here;
            // links and default values are set by the callers.
            BGCalcUnitI otherUnit = (BGCalcUnitI) Activator.CreateInstance(unit.GetType());
            otherUnit.Position = unit.Position;
            BGCalcVarLiteContainer vars = unit.GetVars(false);
            // Vars are copied only when the container exists and is not empty.
            if(vars!=null && vars.Count > 0)
                vars.CloneTo(otherUnit);
            toGraph.AddUnit(otherUnit);
            return otherUnit;
        }

        #endregion

        #region Paste

        public void UnserializeAndPaste(string operationName, string data){
            if(string.IsNullOrEmpty(data)) return;

            BGCalcGraph myGraph = graphView.Graph;

            // Loading into a separate graph leaves the view's graph untouched until the units are
            // cloned into it below.
            BGCalcGraph otherGraph = BGCalcGraph.ExistingGraph();
            new BGCalcLoaderString().Load(otherGraph, data);
            // Per the inline note, a count of 1 means only the start unit was loaded, so there is
            // nothing to paste.
            if(otherGraph.UnitsCount <= 1) return; // 1 is for the start unit

            //check size of the graph (255)
            if(BGEditorUtility.ShowInfo(myGraph.UnitsCount + otherGraph.UnitsCount > 255, $"Can not paste nodes: maximum number of nodes {255} is exceeded")) return;

            //unselect all
            graphView.ClearSelection();

            //for each other unit - create my unit; remember returned values - create list of tuples to be used during my2Other connections
            List<Tuple<BGCalcUnitI, BGCalcUnitI>> other2My = new List<Tuple<BGCalcUnitI, BGCalcUnitI>>();
            // All unit additions, moves and links are done inside one Batch call on the view's
            // graph.
            graphView.Graph.Batch(() => {
                // Starting at float.MaxValue lets the first unit set both coordinates; units at
                // (100,50) and (40,80) give a corner of (40,50).
                Vector2 topLeftPos = new Vector2(float.MaxValue, float.MaxValue);
                otherGraph.ForEachUnit(unit => {
                    //clone nodes with traversing all but start units
                    other2My.Add(Tuple.Create(unit, CloneNode(myGraph, unit)));
                    //find min corner
                    Vector2 otherUnitPosition = unit.Position;
                    if(topLeftPos.x > otherUnitPosition.x) topLeftPos.x = otherUnitPosition.x;
                    if(topLeftPos.y > otherUnitPosition.y) topLeftPos.y = otherUnitPosition.y;

                }, unit => !(unit is BGCalcUnitGraphStart));

                //position to the cursor
                Vector2 localMousePosition = graphView.LocalMousePosition;
                // The clones keep their layout and shift as a block: with corner (40,50) and mouse
                // (300,200) the delta is (260,150), so (100,50) lands at (360,200).
                Vector2 mouseDelta = localMousePosition - topLeftPos;
                foreach(Tuple<BGCalcUnitI, BGCalcUnitI> tuple in other2My){
                    tuple.Item2.Position += mouseDelta;
                }

                //connect all nodes
                foreach(Tuple<BGCalcUnitI, BGCalcUnitI> tuple in other2My){
                    //this and other my/other units
                    BGCalcUnitI otherUnit = tuple.Item1;
                    BGCalcUnitI thisUnit = tuple.Item2;
                    List<BGCalcPortI> ports = otherUnit.Ports;
                    foreach(BGCalcPortI port in ports){
                        //my port
                        BGCalcPortI thisPort = thisUnit.FindPort(port.Id);
                        if(thisPort==null) continue;
                        BGCalcPortI connectionTarget;
                        switch(port.PortType){
                            case BGCalcPortTypeEnum.FromDirectOutput: continue;
                            case BGCalcPortTypeEnum.ToDirectInput: continue;
                            case BGCalcPortTypeEnum.ToControlInput:
                                connectionTarget = ((BGCalcControlOutputI) port).ConnectedPort;
                                break;
                            case BGCalcPortTypeEnum.ToValueInput:
                                BGCalcValueInputI valueInput = (BGCalcValueInputI) port;
                                connectionTarget = valueInput.ConnectedPort;
                                if(valueInput.HasDefaultValue){
                                    ((BGCalcValueInputI) thisPort).DefaultValue = valueInput.DefaultValue;
                                }
                                break;
                            default:
                                throw new ArgumentOutOfRangeException();
                        }
                        if(connectionTarget==null) continue;

                        // Only non-start units were cloned, so links to the loaded start unit find
                        // no clone and are skipped.
                        BGCalcUnitI connectionUnit = FindSecondUnit(other2My, connectionTarget.Unit);
                        BGCalcPortI connectionTargetOther = connectionUnit?.FindPort(connectionTarget.Id);
                        if(connectionTargetOther==null) continue;
                        
                        thisPort.Connect(connectionTargetOther, true);
                    }
                }
            }, true);
                                    
            //now we can build
            graphView.Build();

            //need to select new elements
            foreach(Tuple<BGCalcUnitI, BGCalcUnitI> tuple in other2My){
                // Build recreated every node view, so the new views are found by matching each
                // clone unit; a clone without a view is simply not selected.
                BGCalcNodeView view = graphView.FindNode(view1 => view1.Unit==tuple.Item2);
                if(view!=null)
                    graphView.AddToSelection(view);
            }
        }

        #endregion
    }
    
}
