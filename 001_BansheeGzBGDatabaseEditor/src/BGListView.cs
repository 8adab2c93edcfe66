using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	// T - list item type
	public class BGListView<T> : BGView
	{
		public interface BGListViewItemSelectable
		{
			bool CanBeSelected(T t);
		}

		/// <summary>Provides list data</summary>
		public Func<List<T>> Provider;

		/// <summary>called on + button clicked</summary>
		public Action OnAdd;

		/// <summary>called on - button clicked</summary>
		public Action<T> OnDelete;

		/// <summary>Whenever selection is changed</summary>
		public Action<T> OnSelect;

		/// <summary>Whenever selection is changed - "advanced" version - T param contain current item and second int contain's current item's position in a list (so you can use data[param + 1] to get the next item)</summary>
		public Action<T, int> OnSelectAdvanced;

		/// <summary>Provides list item's name (uses ((BGObjectWithNameI)Item).Name by default)</summary>
		protected Func<T, string> customNameProvider;

		public Func<int> HeightProvider;

		private string name;

		/// <summary>GUI name for a table</summary>
		public string Name
		{
			get => name;
			set => name = value;
		}


		/// <summary>Current selection (null if no selection)</summary>
		protected T selected;

		public Func<T, string> CustomNameProvider
		{
			get => customNameProvider;
			set => customNameProvider = value;
		}

		/// <summary>current selected item in a list</summary>
		public T Selected
		{
			get => selected;
			set
			{
				bool changed = !Equals(selected, value);
				selected = value;
				if (!changed) return;
				SelectionChanged?.Invoke();
				OnSelect?.Invoke(selected);
				if (ExitGuiOnSelect) GUIUtility.ExitGUI();
			}
		}

		/// <summary>Whenever selection is changed</summary>
		public event Action SelectionChanged;

		/// <summary>When an item is selected the gui is exited immediately</summary>
		public bool ExitGuiOnSelect = true;

		private readonly BGView view;
		protected readonly BGScrollView scrollView = new BGScrollView();

		/// <summary>how wide is the list</summary>
		public int MaxWidth { get; set; }

		/// <summary>
		/// Computed once per closed type; when true, every item is cast to
		/// BGListViewItemSelectable, so items must implement it.
		/// </summary>
		private readonly bool itemTypeIsSelectable = typeof(BGListViewItemSelectable).IsAssignableFrom(typeof(T));
		protected float LabelHeight;
		protected Vector2 scrollViewPosition;

		public BGListView(string name, Func<List<T>> provider = null)
		{
			this.name = name;
			Provider = provider;

			view = new DefaultView(() =>
			{
				var data = Provider();
				var @event = Event.current;

				if (BGUtil.IsEmpty(data))
					BGEditorUtility.Label("No data");
				else
				{
					// Selection is decided on MouseDown, despite the variable and parameter names.
					var processingMouseUp = @event.type == EventType.MouseDown;
					ShowData(data, processingMouseUp, @event, out var newSelected, out var mouseUpFetched);
					OnDataEnd();
					// A default value (null for reference types) means nothing was clicked, so the
					// current selection is kept.
					if (!Equals(newSelected, default(T))) Selected = newSelected;
				}

				// Arrow keys act only when no control has keyboard focus, so typing in a text
				// field is not hijacked; with one row there is nothing to move to.
				if (selected != null && @event.type == EventType.KeyDown && GUIUtility.keyboardControl == 0 && data.Count > 1)
				{
					int i;
					switch (@event.keyCode)
					{
						case KeyCode.UpArrow:
							i = data.FindIndex(entity => AreEqual(entity, Selected));
							// Wraps around: Up from the first row goes to the last. If Selected is
							// not in data, i is -1 and Up selects the last row.
							if (!itemTypeIsSelectable) Selected = i > 0 ? data[i - 1] : data[data.Count - 1];
							else
							{
								int typedNewPosition;
								typedNewPosition = (i > 0 ? i - 1 : data.Count - 1);
								// Walks backwards with wrap-around, skipping rows that refuse
								// selection; stops on reaching the start row again (or, if i is -1,
								// after row 0), leaving selection unchanged. Example: 5 rows, i=0,
								// rows 4 and 3 not selectable -> selects row 2.
								while (typedNewPosition != i)
								{
									if (((BGListViewItemSelectable) data[typedNewPosition]).CanBeSelected(data[typedNewPosition])) break;
									typedNewPosition--;

									if (typedNewPosition == -1 && i != -1) typedNewPosition = data.Count - 1;
								}

								if (typedNewPosition != i) Selected = data[typedNewPosition];
							}

							return;

						case KeyCode.DownArrow:
							i = data.FindIndex(entity => AreEqual(entity, Selected));
							// Wraps around: Down from the last row goes to row 0. If Selected is
							// not in data, i is -1 and Down selects row 0.
							if (!itemTypeIsSelectable) Selected = i < data.Count - 1 ? data[i + 1] : data[0];
							else
							{
								int typedNewPosition;
								// If i is -1 the walk ends after the last row instead of wrapping,
								// so a list with no selectable rows leaves selection unchanged.
								typedNewPosition = (i < data.Count - 1 ? i + 1 : 0);
								while (typedNewPosition != i)
								{
									if (((BGListViewItemSelectable) data[typedNewPosition]).CanBeSelected(data[typedNewPosition])) break;
									typedNewPosition++;
									if (typedNewPosition == data.Count) typedNewPosition = i == -1 ? -1 : 0;
								}

								if (typedNewPosition != i) Selected = data[typedNewPosition];
							}

							return;
					}
				}
			});
		}

		private void ShowData(List<T> data, bool processingMouseUp, Event @event, out T newSelected, out bool mouseUpFetched)
		{
			mouseUpFetched = false;
			newSelected = default;
			if (HeightProvider == null)
			{
				// no optimization
				for (int i = 0; i < data.Count; i++)
				{
					var item = data[i];
					ShowItem(processingMouseUp, @event, ref newSelected, ref mouseUpFetched, item, i);
				}
			}
			else
			{
				// use heightProvider: only visible rows are drawn, the rest is replaced with empty space
				if (BGEditorUtility.EventIsLayout) scrollViewPosition = scrollView.Position;
				// Assumes every row is exactly MinRowHeight high. Example: with row height 20 and
				// scroll y 105, startRow is 5 and 100 pixels of space are put above it.
				int startRow = scrollViewPosition.y < BGEditorUtility.MinRowHeight ? 0 : (int) Mathf.Floor(scrollViewPosition.y / BGEditorUtility.MinRowHeight);
				// Rounded up so a partly visible row at the bottom is still drawn.
				int displayRows = (int) Mathf.Ceil(HeightProvider() / (float) BGEditorUtility.MinRowHeight);

				var length = startRow + displayRows;
				if (startRow > 0) GUILayout.Space(startRow * BGEditorUtility.MinRowHeight);
				for (int i = startRow; i < length && i < data.Count; i++)
				{
					var item = data[i];
					ShowItem(processingMouseUp, @event, ref newSelected, ref mouseUpFetched, item, i);
				}

				// Space for undrawn rows below keeps the scroll content height equal to the full
				// list.
				if (length < data.Count) GUILayout.Space((data.Count - length) * BGEditorUtility.MinRowHeight);
			}
		}

		private void ShowItem(bool processingMouseUp, Event @event, ref T newSelected, ref bool mouseUpFetched, T item, int index)
		{
			// Selected row uses its own style; other rows alternate styles by even/odd index.
			var current = selected != null && AreEqual(selected, item);
			var guiStyle = current
				? BGStyle.CellSelected
				: (index & 1) == 0
					? BGStyle.Cell
					: BGStyle.Cell2;

			ItemUi(item, guiStyle, current);

			if (processingMouseUp)
			{
				// {-- exact row was selected
				if (!itemTypeIsSelectable || ((BGListViewItemSelectable) item).CanBeSelected(item)) // Item is selectable
					if (GUILayoutUtility.GetLastRect().Contains(@event.mousePosition))
					{
						mouseUpFetched = true;
						newSelected = item;
					}
			}
		}

		private bool AreEqual(T selected, T item)
		{
			return Equals(selected, item);
		}

		protected virtual void OnDataEnd()
		{
		}

		/// <summary>provides GUI for a single item</summary>
		protected virtual void ItemUi(T item, GUIStyle guiStyle, bool isCurrent)
		{
			// Without a custom name provider, items must implement BGObjectWithNameI or the cast
			// throws.
			string name = customNameProvider == null ? ((BGObjectWithNameI) (object) item).Name : customNameProvider(item);
			if (MaxWidth > 0)
				GUILayout.Label(name, guiStyle, GUILayout.Width(MaxWidth));
			else
				GUILayout.Label(name, guiStyle);
		}

		/// <summary>Create new BGListView with a name and provider</summary>
		public BGListView(string name, Func<List<T>> provider, T selected)
			: this(name, provider)
		{
			this.selected = selected;
		}

		public override void Gui()
		{
			BGEditorUtility.Horizontal(() =>
			{
				if (OnAdd != null && GUILayout.Button("", BGStyle.ButtonAdd, BGEditorUtility.OptionsMinRect))
				{
					OnAdd();
					GUIUtility.keyboardControl = 0; // FIX: need to unlock list from table selection on button click (otherwise gui.keydown processed in list and not processed by entity edit field)
					// The list was just changed by OnAdd, so the rest of this GUI pass is
					// abandoned to avoid drawing stale layout.
					GUIUtility.ExitGUI();
				}

				GUILayout.Label(name, BGStyle.CellHeader, GUILayout.Height(BGEditorUtility.MinRowHeight));
				if (OnDelete != null && GUILayout.Button("", BGStyle.ButtonDelete, BGEditorUtility.OptionsMinRect))
				{
					// Aborts the GUI pass with a message when nothing is selected, so OnDelete
					// never receives null from here.
					BGEditorUtility.ExitIf(selected == null, "Please, select a row to remove");
					OnDelete(selected);
				}

				CustomHeader();
			});

			AdditionalHeader();

			scrollView.Gui(view, false, false);
		}

		protected virtual void AdditionalHeader()
		{
		}

		protected virtual void CustomHeader()
		{
		}

		/// <summary>
		/// Sets the selection without raising SelectionChanged or OnSelect, unlike the Selected
		/// setter.
		/// </summary>
		public void ClearSelected()
		{
			selected = default;
		}

		public void InitSelected(T value)
		{
			selected = value;
		}
	}
}
