/*
 * Node view for an enum literal unit. When the enum type changes, it drops the value variable row
 * and the output port, then re-adds both from the unit's current state. Release detaches the
 * handler.
 */
namespace BansheeGz.BGDatabase.Editor
{
	public class BGCalcNodeViewEnumLiteral : BGCalcNodeView
	{
		protected override string Title => Unit.Title;

		public BGCalcUnitEnumLiteral UnitLiteral => (BGCalcUnitEnumLiteral) Unit;

		public BGCalcNodeViewEnumLiteral(BGCalcGraphView graph, BGCalcUnitEnumLiteral unit) : base(graph, unit)
		{
			unit.OnEnumTypeChange += CheckPorts;
		}

		public override void Release()
		{
			UnitLiteral.OnEnumTypeChange -= CheckPorts;
		}

		private void CheckPorts()
		{
			//remove value var
			RemovePublicVar(BGCalcUnitEnumLiteral.ValueVarId);
			
			//remove the out port
			BGCalcPortView outPort;
			if ((outPort = FindPort(portView => portView.Port is BGCalcValueOutputI)) != null)
			{
				outPort.DisconnectThePort();
				Graph.DeleteElements(new[] { outPort });
			}
			
			// add value var
			BGCalcVarLite variable;
			BGCalcValueOutputI port;
			// Both are re-added together: if either the value variable or ResultPort is null, the
			// node shows neither the row nor the port.
			if ((variable = UnitLiteral.GetVar(BGCalcUnitEnumLiteral.ValueVarId)) != null)
			{
				if ((port = UnitLiteral.ResultPort) != null)
				{
					AddPublicVar(UnitLiteral.GetPublicVarLabel(BGCalcUnitEnumLiteral.ValueVarId), variable);
					AddOutputPort(port);
				}
			}
		}
	}
}
