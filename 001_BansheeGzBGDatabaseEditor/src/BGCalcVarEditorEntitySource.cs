/*
 * Edits a calc-graph variable holding a unit source value: the value is cast to
 * BGCalcUnitSourceEnum, shown in an enum popup, and the selection written back.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGCalcVarEditorEntitySource : BGCalcVarEditorA
	{
		public override int TypeCode => 9;

		public override void Edit(BGCalcVar variable, BGFieldViewContext ctx)
		{
			variable.Value =EditorGUILayout.EnumPopup((BGCalcUnitSourceEnum) variable.Value, BGStyle.CellPopup, ctx.Options);

		}

	
	}
}
