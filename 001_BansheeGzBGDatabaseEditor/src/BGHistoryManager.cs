using System;
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
	/// <summary>How to switch between views</summary>
	[Obsolete]
	public class BGHistoryManager
	{
		/// <summary>When BGViewHistoryManager is a part of complex view (or when you want to access it's stack) use this property to build your own switcher logic</summary>
		public Stack<BGView> Stack => stack;

		/// <summary>UI helper to build more sophisticated switcher</summary>
		[Obsolete]
		public interface CustomHistoryManagerView
		{
			Action OnGoBack { set; }
		}

		private readonly Stack<BGView> stack = new Stack<BGView>();
		private readonly BGViewWithDelegate parentView;

		public BGHistoryManager(BGViewWithDelegate parentView)
		{
			this.parentView = parentView;
		}

		/// <summary>
		/// Saves the current delegate so GoBack can restore it; each Push must be matched by at
		/// most one GoBack, since Pop on an empty stack throws.
		/// </summary>
		public void Push(string backToMessage, BGView view)
		{
			stack.Push(parentView.Delegate);

			(view as BGEntityViewContext.ViewSource)?.AssignToContext();

			// Views implementing CustomHistoryManagerView draw their own back control and receive
			// GoBack; others get a default "Back to ..." button above them.
			if (view is CustomHistoryManagerView custom)
			{
				custom.OnGoBack = GoBack;
				parentView.Delegate = view;
			}
			else
			{
				parentView.Delegate = new BGView.DefaultView(() =>
				{
					BGEditorUtility.Horizontal(() =>
					{
						if (BGEditorUtility.Button("Back to " + backToMessage))
							GoBack();
					});

					view.Gui();
				});
			}
		}

		private void GoBack()
		{
			BGEntity tempCurrentEntity = null;
			// Remembered before the delegate is replaced so the restored entity table can scroll
			// back to the entity that owned the nested table.
			if (parentView.Delegate is BGTableNested tableNested) tempCurrentEntity = tableNested.Owner;

			parentView.Delegate = stack.Pop();
			(parentView.Delegate as BGEntityViewContext.ViewSource)?.AssignToContext();

			if (tempCurrentEntity != null)
			{
				if (parentView.Delegate is BGTableEntities tableEntities) tableEntities.LastEditRequestEntityId = tempCurrentEntity.Id;
			}

			// Ends the current GUI pass because the view hierarchy changed mid-frame.
			BGEditorUtility.ExitGui();
		}
	}
}
