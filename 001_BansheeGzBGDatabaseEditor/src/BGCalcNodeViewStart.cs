/*
 * Node view for the start unit, titled START and with the Deletable capability cleared so users
 * cannot delete it.
 */
using UnityEditor.Experimental.GraphView;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGCalcNodeViewStart : BGCalcNodeView
	{
		protected override string Title => "START";

		public BGCalcNodeViewStart(BGCalcGraphView graph, BGCalcUnitGraphStart unit) : base(graph, unit)
		{
			capabilities &= ~Capabilities.Deletable;
		}
	}
}
