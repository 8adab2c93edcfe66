/*
 * Draws a row of tabs and, under it, the view paired with the selected tab. Labels, views and the
 * unmodified labels are kept in three parallel arrays that Add and Remove rebuild together, so the
 * same index refers to one tab in all three. DecorateTab can swap a tab's displayed label for one
 * carrying an image, and ResetToOriginal swaps it back. Changing the tab resets the new view and
 * raises OnChange.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGTabbedView : BGView
	{
		/// <summary>
		/// Labels actually drawn; an entry can be a decoration set by DecorateTab.
		/// </summary>
		private GUIContent[] options;
		/// <summary>
		/// Undecorated labels. At construction and in Add each entry is the same GUIContent
		/// instance as in options, so reference equality shows that a tab has no decoration.
		/// </summary>
		private GUIContent[] originalOptions;

		private BGView[] views;
		private int selectedTab;

		public event Action OnChange;

		public GUIContent[] Options => options;

		private GUIContent[] OriginalOptions => originalOptions;

		public int SelectedTab { get => selectedTab; set => selectedTab = value; }

		public BGView[] Views => views;


		public BGTabbedView(string[] options, BGView[] views)
		{
			// Tabs and views are matched by index, so the two arrays must have the same length.
			if (views.Length != options.Length)
				throw new BGException("View-option count mismatch");

			this.options = new GUIContent[options.Length];
			originalOptions = new GUIContent[options.Length];
			for (var i = 0; i < options.Length; i++)
			{
				GUIContent content = new GUIContent(options[i]);
				this.options[i] = content;
				originalOptions[i] = content;
			}

			this.views = views;
		}

		public int Count => options?.Length ?? 0;

		public override void Gui()
		{
			Toolbar();
			View();
		}

		public virtual void Toolbar()
		{
			var old = selectedTab;
			selectedTab = GUILayout.Toolbar(selectedTab, options, BGStyle.Tab);
			if (old != selectedTab)
			{
				// Drops mouse capture and keyboard focus so a control active on the old tab does
				// not keep them in the new tab.
				GUIUtility.hotControl = 0;
				GUIUtility.keyboardControl = 0;
				try
				{
					// The finally block raises OnChange even if the new view's Reset throws.
					views[selectedTab].Reset();
				}
				finally
				{
					FireSelectedChanged();
				}
			}
		}

		protected void FireSelectedChanged()
		{
			OnChange?.Invoke();
		}

		public virtual void View()
		{
			views[selectedTab].Gui();
		}

		public override void Dispose()
		{
			base.Dispose();
			if (views != null)
				foreach (var view in views)
					view.Dispose();
		}

		/// <summary>
		/// Compares by reference: the label is restored only when a decoration has replaced it.
		/// </summary>
		private void ResetToOriginal(int index)
		{
			if (options[index] == originalOptions[index]) return;
			options[index] = originalOptions[index];
		}

		/// <summary>
		/// The caller owns the decorated content through the ref parameter: the first call, or a
		/// call whose cached content has no image, builds it from the original text plus image and
		/// stores it back, and later calls reuse that instance. A false condition restores the
		/// original label.
		/// </summary>
		public void DecorateTab(bool condition, int index,
			ref GUIContent decorationContent, Texture image)
		{
			if (!condition)
			{
				ResetToOriginal(index);
				return;
			}

			if (decorationContent == null || decorationContent.image == null)
			{
				decorationContent = new GUIContent(originalOptions[index].text, image);
				options[index] = decorationContent;
				return;
			}

			// Already showing this decoration, so the array is left as it is.
			if (options[index] == decorationContent)
				return; //nothing to do

			options[index] = decorationContent;
		}

		public void ClearDecorations()
		{
			for (var i = 0; i < options.Length; i++)
				ResetToOriginal(i);
		}

		/// <summary>
		/// Grows all three parallel arrays by one and appends the new tab at the end, using one
		/// GUIContent for both the current and the original label.
		/// </summary>
		public void Add(string option, BGView view)
		{
			GUIContent[] optionsNew = new GUIContent[options.Length + 1];
			GUIContent[] originalOptionsNew = new GUIContent[originalOptions.Length + 1];
			BGView[] viewsNew = new BGView[views.Length + 1];

			Array.Copy(options, optionsNew, options.Length);
			Array.Copy(originalOptions, originalOptionsNew, originalOptions.Length);
			Array.Copy(views, viewsNew, views.Length);

			GUIContent content = new GUIContent(option);

			optionsNew[optionsNew.Length - 1] = content;
			originalOptionsNew[originalOptionsNew.Length - 1] = content;
			viewsNew[viewsNew.Length - 1] = view;

			options = optionsNew;
			originalOptions = originalOptionsNew;
			views = viewsNew;
		}

		/// <summary>
		/// Rebuilds the three arrays without the given index: with 3 tabs and index 1, the first
		/// copy moves element 0, and the second copies 3 - 1 - 1 = 1 element from position 2 to
		/// position 1.
		/// </summary>
		public void Remove(int index)
		{
			if (index < 0 || index >= options.Length)
				throw new Exception(string.Format("invalid index {0}, valid range is 0-{1}", index, options.Length - 1));

			GUIContent[] optionsNew = new GUIContent[options.Length - 1];
			GUIContent[] originalOptionsNew = new GUIContent[originalOptions.Length - 1];
			BGView[] viewsNew = new BGView[views.Length - 1];

			// When index is 0 there is no part before it to copy.
			if (index != 0)
			{
				Array.Copy(options, optionsNew, index);
				Array.Copy(originalOptions, originalOptionsNew, index);
				Array.Copy(views, viewsNew, index);
			}

			// Removing the last tab leaves nothing after it to shift.
			if (index < options.Length - 1)
			{
				int lengthToCopy = options.Length - 1 - index;
				Array.Copy(options, index + 1, optionsNew, index, lengthToCopy);
				Array.Copy(originalOptions, index + 1, originalOptionsNew, index, lengthToCopy);
				Array.Copy(views, index + 1, viewsNew, index, lengthToCopy);
			}

			options = optionsNew;
			originalOptions = originalOptionsNew;
			views = viewsNew;
		}
	}
}
