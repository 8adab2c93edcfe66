/*
 * Splits a list of rows into pages and draws the page controls for it. Filter must run before Gui:
 * it records the row count, pulls the page back into range and returns the rows of the current
 * page, and Gui derives the page count from that recorded count. Page size comes from SizeGetter
 * and SizeSetter when given, otherwise it stays at 30. Navigation, page-size edits, Sync and the
 * Go popup change the page and raise StateChanged so the owner can refilter and redraw.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	/// <summary>Helper to add paginator to a table</summary>
	public class BGPager<T> : BGView
	{
		/// <summary>Fires on any state change (page changed, page size changed)</summary>
		public event Action StateChanged;

		/// <summary>Page size getter</summary>
		public Func<int> SizeGetter;

		/// <summary>Page size setter</summary>
		public Action<int> SizeSetter;

		private const int DefaultPageSize = 30;

		/// <summary>Pagination page size (30 by default)</summary>
		public int PageSize
		{
			get
			{
				if (SizeGetter == null) return DefaultPageSize;
				var result = SizeGetter();
				// Zero or negative sizes from the getter fall back to 30, so the page math never
				// divides by zero.
				return result <= 0 ? DefaultPageSize : result;
			}
			// Without a SizeSetter the assignment is ignored, and the page-size field in Gui is
			// disabled as well.
			set => SizeSetter?.Invoke(value);
		}

		private int count;
		private int lastCount;
		/// <summary>
		/// Zero-based; Gui and Filter also write this field directly, so only the paths that call
		/// FireEvent raise StateChanged.
		/// </summary>
		private int page;
		private readonly GUIContent pageContent;
		private System.Func<int> totalProvider;
		public bool DisableGoButton;


		/// <summary>Current page (starting from 0)</summary>
		public int Page
		{
			get => page;
			set
			{
				page = value;
				FireEvent();
			}
		}

		/// <summary>Pager</summary>
		/// <param name="totalProvider">(optional) if not provided - pager will be unaware of enteties total.</param>
		/// <param name="source">(optional) if not provided - page size is set to 30</param>
		public BGPager(Func<int> totalProvider = null, BGPager<T> source = null)
		{
			// The old page is kept only when the total exceeds its first row index; with size 30
			// and source page 2 the total must be above 60.
			this.totalProvider = totalProvider;
			pageContent = new GUIContent("Page:", "Pagination widget. Current page/Total pages, [Filtered rows (if any)/Total rows], rows per page.");

			// try to apply old state
			if (source != null && totalProvider != null && totalProvider() > PageSize * source.page)
				page = source.page;
		}

		public override void Gui()
		{
			// count comes from the last Filter call and is capped at the current total.
			if (totalProvider != null && count > totalProvider())
				count = totalProvider();
			// widgets
			var pages = (int) Mathf.Ceil(count / (float) PageSize);

			// With 65 rows and size 30 there are 3 pages, so a stored page 5 becomes 2; with no
			// rows pages is 0 and the page is left alone.
			if (Page + 1 > pages && pages > 0)
				Page = pages - 1;

			// show pager
			BGEditorUtility.Horizontal(() =>
			{
				BGEditorUtility.Label(pageContent);

				BGEditorUtility.IntFieldDelayed(page + 1, BGStyle.Editor_textField, i =>
				{
					// The field shows the page one-based; entries outside 1..pages are ignored.
					if (i <= 0 || i > pages) return;

					page = i - 1;
					FireEvent();
				}, BGEditorUtility.GetOptions(30, 18));

				// n pages label
				var labelPages = new GUIContent("/ " + (pages == 0 ? 1 : pages), "Number of pages");
				var pagesStyle = BGStyle.Editor_label;
				var width = pagesStyle.CalcSize(labelPages).x;
				GUILayout.Label(labelPages, pagesStyle, GUILayout.Width(width));

				// total label
				var differ = totalProvider != null && totalProvider() != count;
				var totalStyle = differ ? new GUIStyle(BGStyle.Editor_label) {normal = {textColor = Color.red}} : BGStyle.Editor_label;
				var labelTotal = new GUIContent("[" + (differ ? count + "/" + totalProvider() : "" + count) + "]", "Total number of rows");
				var totalWidth = totalStyle.CalcSize(labelTotal).x;
				GUILayout.Label(labelTotal, totalStyle, GUILayout.Width(totalWidth));

				// page size
				using (BGUsingEditor.DisableGUI(SizeSetter == null))
				{
					BGEditorUtility.IntFieldDelayed(PageSize, BGStyle.Editor_textField, i =>
					{
						if (i <= 0) return;
						PageSize = i;
						FireEvent();
					}, BGEditorUtility.GetOptions(30, 18));
				}

				// first
				using (BGUsingEditor.DisableGUI(page == 0))
				{
					if (GUILayout.Button(BGBinaryResources.BGFirst.Texture, BGStyle.Button, BGEditorUtility.GetOptions(28, 22)))
					{
						page = 0;
						Refresh();
					}
				}

				// prev
				using (BGUsingEditor.DisableGUI(page == 0))
				{
					if (GUILayout.Button(BGBinaryResources.BGPrevious.Texture, BGStyle.Button, BGEditorUtility.GetOptions(28, 22)))
					{
						page--;
						Refresh();
					}
				}

				//next
				using (BGUsingEditor.DisableGUI(page + 1 >= pages))
				{
					if (GUILayout.Button(BGBinaryResources.BGNext.Texture, BGStyle.Button, BGEditorUtility.GetOptions(28, 22)))
					{
						page++;
						Refresh();
					}
				}

				//last
				using (BGUsingEditor.DisableGUI(page + 1 >= pages))
				{
					if (GUILayout.Button(BGBinaryResources.BGLast.Texture, BGStyle.Button, BGEditorUtility.GetOptions(28, 22)))
					{
						page = pages - 1;
						Refresh();
					}
				}

				if (!DisableGoButton && GUILayout.Button("Go", BGStyle.Button, BGEditorUtility.GetOptions(28, 22)))
				{
					int rowsNumber = 0;
					BGPopup.Popup("Go to record #", 300, 100, popup =>
					{
						rowsNumber = EditorGUILayout.IntField("Record # (0-" + (count - 1) + ")", rowsNumber, BGStyle.Editor_textField);
						BGEditorUtility.Horizontal(() =>
						{
							GUILayout.FlexibleSpace();
							if (BGEditorUtility.Button("Go", 88))
							{
								BGEditorUtility.ExitIf(rowsNumber < 0, "Invalid row number $. It should be more than 0", rowsNumber);
								BGEditorUtility.ExitIf(rowsNumber >= count, "Invalid row number $. It should be less than $", rowsNumber, count);

								// Row 75 with page size 30 lands on page 2.
								page = Mathf.FloorToInt(rowsNumber / (float) PageSize);
								popup.Close();
								BGEditorUtility.ResetHotControl();
								FireEvent();
							}
						});
					});
				}
			});
		}

		/// <summary>
		/// Clears the hot and keyboard controls so no field keeps stale focus, raises StateChanged,
		/// then ExitGUI aborts the rest of this GUI pass.
		/// </summary>
		private void Refresh()
		{
			GUIUtility.hotControl = 0;
			GUIUtility.keyboardControl = 0;
			FireEvent();
			GUIUtility.ExitGUI();
		}

		/// <summary>filter entities based on pager state - return only entities that are on a current page. In fact this method changes state based on entities count+current page</summary>
		/// <param name="entities">entities to filter</param>
		public virtual List<T> Filter(List<T> entities)
		{
			count = entities == null ? 0 : entities.Count;
			var size = PageSize;
			// Example: 45 rows, size 30 and page 3 give 90 >= 45, so the page becomes 1 and rows
			// 30..44 are returned.
			if (size * page >= count)
				// change current page if it is to big
				page = Mathf.FloorToInt(count / (float) size);

			// The same result list is cleared and refilled on every call, so a caller must not
			// hold the returned list across calls.
			result.Clear();
			var start = page * size;
			var end = start + size > count ? count : (start + size);
			for (int i = start; i < end; i++)
				result.Add(entities[i]);
			return result;
		}

		public void Sync(T current, List<T> list)
		{
			if (list == null) return;
			// An item not in the list leaves the page unchanged; index 31 with size 30 moves to
			// page 1.
			var indexOf = list.IndexOf(current);
			if (indexOf < 0) return;

			page = Mathf.FloorToInt(indexOf / (float) PageSize);
			FireEvent();
		}

		private void FireEvent()
		{
			StateChanged?.Invoke();
		}

		private readonly List<T> result = new List<T>();
	}
}
