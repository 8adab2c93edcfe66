/*
 * Defines the base for editor views: Gui draws, Reset and Dispose are optional hooks, and nested
 * or composite views forward these calls. DefaultView wraps a plain callback, BGViewWithDelegate
 * forwards to a replaceable inner view, and the two layout panes draw their children in order
 * inside a horizontal or vertical group, the vertical one optionally inside a scroll view.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public abstract class BGView : IDisposable
	{
		public abstract void Gui();

		/// <summary>
		/// Called by tabbed views when a tab becomes selected; does nothing unless overridden.
		/// </summary>
		public virtual void Reset()
		{
		}

		public class DefaultView : BGView
		{
			private readonly Action action;

			public DefaultView(Action action)
			{
				this.action = action;
			}

			public override void Gui()
			{
				action();
			}
		}

		public virtual void Dispose()
		{
		}

		public virtual int ChildrenCount { get; } = 0;
	}

	/// <summary>
	/// Forwards drawing and disposal to Delegate, which can be replaced at any time; a null
	/// Delegate draws nothing.
	/// </summary>
	public class BGViewWithDelegate : BGView
	{
		public BGView Delegate;

		public override void Gui()
		{
			Delegate?.Gui();
		}

		public override void Dispose()
		{
			base.Dispose();
			Delegate?.Dispose();
		}
	}

	public class BGHorizontalPane : BGLayoutPane
	{
		public override void Gui()
		{
			BGEditorUtility.Horizontal(() => { Children.ForEach(view => { view.Gui(); }); });
		}
	}

	public class BGVerticalPane : BGLayoutPane
	{
		public BGVerticalPane()
		{ }

		public BGVerticalPane(BGView view)
		{
			Add(view);
		}

		/// <summary>
		/// Options passed here are applied to the vertical group; with the other constructors the
		/// field stays null.
		/// </summary>
		public BGVerticalPane(params GUILayoutOption[] options)
		{
			this.options = options;
		}

		private readonly GUILayoutOption[] options;
		public bool UseScrollView;
		private readonly BGScrollView scrollView = new BGScrollView();

		public override void Gui()
		{
			BGEditorUtility.Vertical(() =>
			{
				// With UseScrollView set, the children are drawn inside the pane's own scroll
				// view, whose state persists across passes because it is kept in a field.
				if (UseScrollView)
					scrollView.Gui(ShowData, false);
				else
					ShowData();
			}, options);
		}

		private void ShowData()
		{
			Children.ForEach(view => { view.Gui(); });
		}
	}
}
