/*
 * Node view for a calculated-call unit that rebuilds its value ports whenever the unit raises
 * OnCellChange. Every value input and output port view is disconnected and deleted from the graph,
 * then the unit's current InValues and OutValues are appended. Release detaches the handler.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGCalcNodeViewCallCalculated : BGCalcNodeView
	{
		protected override string Title => Unit.Title;

		public BGCalcUnitCallCalculated UnitCall => (BGCalcUnitCallCalculated) Unit;

		public BGCalcNodeViewCallCalculated(BGCalcGraphView graph, BGCalcUnitCallCalculated unit) : base(graph, unit)
		{
			unit.OnCellChange += CheckPorts;
		}

		public override void Release()
		{
			UnitCall.OnCellChange -= CheckPorts;
		}

		private void CheckPorts()
		{
			//if calculated value has been changed- remove previous connections
			List<BGCalcPortView> ports = FindPorts(portView => (portView.Port is BGCalcValueInputI) || (portView.Port is BGCalcValueOutputI));
			if (ports.Count > 0)
			{
				foreach (BGCalcPortView port in ports)
				{
					port.DisconnectThePort();
				}
				Graph.DeleteElements(ports);
			}
			// Control ports are left in place, so the new value ports are appended after them.
			AddPorts(true, Unit.InValues);
			AddPorts(false, Unit.OutValues);
		}
	}
}
