/*
 * Renders a selection column cell per table row and turns mouse input on those cells into add or
 * remove operations. A press on a cell picks the mode from that cell's state, removing if it was
 * selected and adding otherwise, and each later drag over a cell applies the same mode, so one
 * drag can select or deselect a run of rows. BGTableSelectionByIndex stores selection as bits by
 * row position and relies on the caller setting CurrentRow and InsideTableGui before each cell is
 * handled.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public abstract class BGTableSelectionA<T>
	{
		protected enum StateEnum
		{
			None,
			Adding,
			Removing
		}

		/// <summary>
		/// The drag mode lives across GUI passes and is reset by a mouse-up over a cell.
		/// </summary>
		protected StateEnum state = StateEnum.None;

		public abstract int Count { get; }

		public abstract bool Add(T obj);

		public abstract bool Remove(T obj);

		public abstract bool IsSelected(T obj);

		public abstract void Clear();


		public void ColumnGui(T entity, BGFieldViewContext context, bool last)
		{
			var select = false;

			// An empty label reserves the cell so its rect can be read and hit-tested; the final
			// cell uses a different style.
			GUILayout.Label("", last ? BGStyle.Cell : BGStyle.CellLB, context.Options);
			var rect = GUILayoutUtility.GetLastRect();
			// The selected marker is a square MinRowHeight wide and high at the cell's top-left
			// corner.
			if (IsSelected(entity))
				GUI.DrawTexture(new Rect(rect)
				{
					height = BGEditorUtility.MinRowHeight,
					width = BGEditorUtility.MinRowHeight
				}, BGBinaryResources.BGSelected.Texture);

			Event ev = Event.current;
			if (ev.isMouse && rect.Contains(ev.mousePosition))
				switch (ev.type)
				{
					case EventType.MouseDown:
						state = IsSelected(entity) ? StateEnum.Removing : StateEnum.Adding;
						select = true;
						break;
					case EventType.MouseUp:
						state = StateEnum.None;
						break;
					case EventType.MouseDrag:
						select = true;
						break;
				}

			if (select) CheckState(entity);
		}

		/// <summary>
		/// When the set changes, listeners are notified and the GUI pass is aborted so the table
		/// redraws with the new selection.
		/// </summary>
		private void CheckState(T entity)
		{
			switch (state)
			{
				case StateEnum.Adding:
					if (Add(entity))
					{
						FireSelectionChangedEvent();
						GUIUtility.ExitGUI();
					}

					break;
				case StateEnum.Removing:
					if (Remove(entity))
					{
						FireSelectionChangedEvent();
						GUIUtility.ExitGUI();
					}

					break;
			}
		}

		public event System.Action SelectionChanged;

		protected void FireSelectionChangedEvent()
		{
			SelectionChanged?.Invoke();
		}
	}

	/// <summary>
	/// Selection by row position: the object argument is ignored and CurrentRow names the row, so
	/// the caller must set CurrentRow and InsideTableGui before the base class calls Add, Remove or
	/// IsSelected.
	/// </summary>
	internal class BGTableSelectionByIndex : BGTableSelectionA<object>
	{
		private readonly System.Func<int> countProvider;
		private readonly System.Collections.BitArray selected;

		public bool InsideTableGui;
		public int CurrentRow;

		public BGTableSelectionByIndex(System.Func<int> countProvider)
		{
			this.countProvider = countProvider;
			// The bit array is sized from the row count at construction; Comply grows it later.
			selected = new System.Collections.BitArray(countProvider());
		}

		public override int Count
		{
			// Counts set bits one by one, so the cost is linear in the number of rows.
			get
			{
				var res = 0;
				for (var i = 0; i < selected.Count; i++)
					if (selected.Get(i))
						res++;
				return res;
			}
		}

		public override void Clear()
		{
			selected.Length = 0;
		}

		public override bool Add(object obj)
		{
			CheckInsideTableGui();
			selected.Set(CurrentRow, true);
			return true;
		}

		public override bool Remove(object obj)
		{
			CheckInsideTableGui();
			selected.Set(CurrentRow, false);
			return true;
		}

		public override bool IsSelected(object obj)
		{
			CheckInsideTableGui();
			return selected.Get(CurrentRow);
		}

		private void CheckInsideTableGui()
		{
			if (!InsideTableGui) throw new System.Exception("incorrect BGTableSelectionByIndex usage- not inside table gui");
		}

		/// <summary>
		/// Only grows the array to the current row count; new bits are false, and a smaller count
		/// leaves it unchanged.
		/// </summary>
		public void Comply()
		{
			var newLength = countProvider();
			if (newLength <= selected.Count) return;
			selected.Length = newLength;
		}

		/// <summary>
		/// Example: bits [1,0,1] with RemoveAt(0) become [0,1] after the left shift and the trim.
		/// </summary>
		public void RemoveAt(int currentRow)
		{
			//from that row, shift everyone on the left
			for (var i = currentRow; i < selected.Count - 1; i++)
				selected[i] = selected[i + 1];
			//remove last element
			selected.Length -= 1;
		}

		public void Swap(int i1, int i2)
		{
			bool swap = selected[i2], swap1 = selected[i1];
			selected[i1] = swap;
			selected[i2] = swap1;
		}

		/// <summary>
		/// Out-of-range rows read as not selected instead of throwing.
		/// </summary>
		public bool Get(int i)
		{
			if (i < 0 || i >= selected.Count) return false;
			return selected[i];
		}

		public void DeselectAll()
		{
			for (var i = 0; i < selected.Count; i++)
				selected[i] = false;
		}
	}
}
