/*
 * Shows an enum cell as a popup, styled by whether the cell is last, and unboxes the picked Enum
 * back to T through object.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerEnumA<T>:BGFieldManagerInlinedA<T> where T:struct,IComparable, IFormattable, IConvertible
	{
		protected override T ShowEditor(T value, BGFieldViewContext fieldContext) =>
			(T) (object) EditorGUILayout.EnumPopup(value as Enum, fieldContext.Last? BGStyle.CellPopup : BGStyle.CellPopupLB, fieldContext.Options);
	}
}
