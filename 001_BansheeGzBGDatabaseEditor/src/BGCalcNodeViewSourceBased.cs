/*
 * Node view for units that read a meta, field or entity from a selectable source. On
 * OnSourceChange it disconnects and deletes the ports with ids "a", "b", "c" or "d", then appends
 * the one input matching the new Source. Unlike the row-based view it appends rather than inserts,
 * so after a change the source port sits after the other inputs.
 */
using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGCalcNodeViewSourceBased : BGCalcNodeView
	{
		private BGCalcUnitWithSource SourceBased => (BGCalcUnitWithSource) Unit;

		public BGCalcNodeViewSourceBased(BGCalcGraphView graph, BGCalcUnitWithSource unit) : base(graph, unit)
		{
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
			switch (SourceBased.Source)
			{
				case BGCalcUnitSourceEnum.Entity:
					// The Entity source is served by DbObjectInput.
					AddPorts(true, new List<BGCalcValueInputI>(){SourceBased.DbObjectInput});
					break;
				case BGCalcUnitSourceEnum.Index:
					AddPorts(true, new List<BGCalcValueInputI>(){SourceBased.IndexInput});
					break;
				case BGCalcUnitSourceEnum.Id:
					AddPorts(true, new List<BGCalcValueInputI>(){SourceBased.IdInput});
					break;
				case BGCalcUnitSourceEnum.Name:
					AddPorts(true, new List<BGCalcValueInputI>(){SourceBased.NameInput});
					break;
				default:
					// Any other Source value throws after the old source ports have already been
					// deleted.
					throw new ArgumentOutOfRangeException("SourceBased.Source");
			}
			MarkDirtyRepaint();
		}

		public override void Release()
		{
			SourceBased.OnSourceChange -= Rebuild;
		}
	}
}
