/*
 * Node view for database get and set units whose row source can be switched. On OnSourceChange it
 * disconnects and deletes every port whose id is "a", "b", "c" or "d". It then inserts the one
 * input port that matches the new Source at the index given at construction, so the source port
 * keeps its place among the inputs.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGCalcNodeViewRowBased : BGCalcNodeView
	{
		private readonly int sourcePortIndex;

		private BGCalcUnitDbRowBasedA RowBased => (BGCalcUnitDbRowBasedA)Unit;

		public BGCalcNodeViewRowBased(BGCalcGraphView graph, BGCalcUnitDbRowBasedA unit, int sourcePortIndex) : base(graph,
			unit)
		{
			this.sourcePortIndex = sourcePortIndex;
			unit.OnSourceChange += Rebuild;
		}

		private void Rebuild()
		{
			//remove old port
			List<BGCalcPortView> allNodeSourcePorts = FindPorts(view => view.Port.Id == "a" || view.Port.Id == "b" || view.Port.Id == "d" || view.Port.Id == "c");
			foreach (BGCalcPortView port in allNodeSourcePorts)
			{
				port.DisconnectThePort();
			}
			Graph.DeleteElements(allNodeSourcePorts);
			
			//add new one
			switch (RowBased.Source)
			{
				case BGCalcUnitSourceEnum.Entity:
					AddInputPort(RowBased.EntityInput, sourcePortIndex);
					break;
				case BGCalcUnitSourceEnum.Index:
					AddInputPort(RowBased.IndexInput, sourcePortIndex);
					break;
				case BGCalcUnitSourceEnum.Id:
					AddInputPort(RowBased.IdInput, sourcePortIndex);
					break;
				case BGCalcUnitSourceEnum.Name:
					AddInputPort(RowBased.NameInput, sourcePortIndex);
					break;
				default:
					// Any other Source value throws, and by then the old source ports have already
					// been removed.
					throw new ArgumentOutOfRangeException("RowBased.Source");
			}
			MarkDirtyRepaint();
		}

		public override void Release()
		{
			// Only detaches the handler; the base Release does nothing, so it is not called.
			RowBased.OnSourceChange -= Rebuild;
		}
	}
}
