using System;

namespace BansheeGz.BGDatabase.Editor {
	
	/// <summary>
	/// Supplies the row-based view for localized-value nodes; the cast assumes every such unit
	/// derives from the row-based unit base.
	/// </summary>
	public class BGCalcNodeViewProviderLocalization : BGCalcNodeViewFactory.BGCalcNodeViewProvider	{

		//we are providing view for this type of unit
		public Type Type{get{return typeof(BGCalcUnitGetLocalizedValue);} }

		//creating unit view 
		public BGCalcNodeView Create(BGCalcGraphView graph,BGCalcUnitI unit){
			return new BGCalcNodeViewRowBased(graph,(BGCalcUnitDbRowBasedA)(BGCalcUnitGetLocalizedValue)unit, -1);
		}
	}

}
