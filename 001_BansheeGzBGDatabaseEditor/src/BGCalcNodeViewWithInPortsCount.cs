/*
 * Node view for units with a variable number of numbered inputs. When the unit raises
 * OnCountChange, it counts the In port views whose id parses as an invariant integer. It then
 * trims views from the end, or appends GetInput(i) views, until that count matches the unit's
 * Count.
 */
using System.Globalization;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGCalcNodeViewWithInPortsCount : BGCalcNodeView
	{
		protected override string Title => Unit.Title;

		private BGCalcUnitWithInPortsCount UnitWithInPortCount => (BGCalcUnitWithInPortsCount) Unit;

		
		/// <summary>
		/// Only the variable with id 1 gets a delayed control; all others keep the default of
		/// false.
		/// </summary>
		protected override bool IsDelayed(BGCalcVarLite variable)
		{
			//only node that has constructor var
			return variable.Id == 1;
		}

		public BGCalcNodeViewWithInPortsCount(BGCalcGraphView graph, BGCalcUnitWithInPortsCount unit) : base(graph, unit)
		{
			unit.OnCountChange += CheckPorts;
		}

		public override void Release()
		{
			UnitWithInPortCount.OnCountChange -= CheckPorts;
		}

		private void CheckPorts()
		{
			int unitCount = UnitWithInPortCount.Count;
			//check ports
			var ports = FindPorts(port => port.Port.PortType == BGCalcPortTypeEnum.In && int.TryParse(port.Port.Id, NumberStyles.Integer, CultureInfo.InvariantCulture, out _));
		
			int currentCount = ports.Count;
		
			if (unitCount != currentCount)
			{
				//remove ports
				if (unitCount < currentCount)
				{
					// Example: if the count drops from 5 to 3, ports[4] and then ports[3] are
					// disconnected and removed from the input container, last first.
					for (int i = currentCount - 1; i >= unitCount; i--)
					{
						BGCalcPortView portView = ports[i];
						portView.DisconnectThePort();
						inputContainer.Remove(portView);
					}
				}
				else //extend ports
				{
					// Example: if the count rises from 2 to 4, views for GetInput(2) and
					// GetInput(3) are appended.
					for (int i = currentCount; i < unitCount; i++)
					{
						inputContainer.Add(new BGCalcPortView(this, UnitWithInPortCount.GetInput(i)));
					}
				}
			}

			MarkDirtyRepaint();
		}
	}
}
