/*
 * Edits a field value inline in its table cell. Edit casts the untyped field to BGField<T>, reads
 * the row's value, lets the subclass's ShowEditor draw it and return a possibly changed value, and
 * writes that back only when it differs by Equals. A failed cast is logged with the field and type
 * names and then rethrown.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	/// <summary>
	/// Field manager capable of displaying cell directly in the cell, not using popus and overlays.   
	/// </summary>
	/// <typeparam name="T">Data type. Use boxed version or types.</typeparam>
	public abstract class BGFieldManagerInlinedA<T>:BGFieldManagerA, BGFieldManagerInlinedI
	{

		public override void Edit(
			BGEntityViewContext context,
			BGField field, 
			BGEntity entity,
			BGFieldViewContext fieldContext
			)
		{

			BGField<T> typed;
			try
			{
				typed = (BGField<T>) field;
			}
			catch (InvalidCastException e)
			{
				Debug.LogError(
					BGUtil.Format("Can not cast field ($) of type ($) to typed field with value of type ($)", field.FullName, field.GetType().FullName, typeof(T).FullName));
				Debug.LogException(e);
				throw;
			}

			var old = typed[entity.Index];
			var val = ShowEditor(old, fieldContext);
			// Equals(object, object) handles null and boxed T values. Skipping the write when the
			// value is unchanged leaves the stored value untouched on passes where the user edited
			// nothing.
			if(!Equals(old, val)) typed[entity.Index] = val;
		}

		[Obsolete("This method is super slow - Use  ShowEditor/Set methods instead ")]
		protected void Editor(Func<T> getter, Action<T> setter, Func<T, T> editor)
		{
			var old =getter();
			var val = editor(old);
			if(!Equals(old, val))setter(val);
		}


		protected static GUIStyle GetStyle(BGFieldViewContext fieldContext) => fieldContext.Last ? BGStyle.Cell : BGStyle.CellLB;

		protected abstract T ShowEditor(T value, BGFieldViewContext fieldContext);

	}
}
