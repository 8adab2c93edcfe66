/*
 * Lays out two child views side by side with a draggable splitter between them. The left pane has
 * a stored width, while the right pane takes the remaining space and may be null. Dragging the
 * splitter recomputes the left width from the width at drag start plus the drag offset and then
 * restarts the GUI pass. Dispose cascades to both child views.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGSplitPane<L, R> : BGView where L : BGView where R : BGView
	{
		private const float WidthMin = 80;
		private const float SplitterWidth = 8;

		public L LeftView;
		public R RightView;

		/// <summary>
		/// Width of the left pane in GUI points, changed only by splitter drags of at least
		/// WidthMin.
		/// </summary>
		private float leftWidth = 300;

		private GUIStyle leftViewStyle;
		private GUIStyle rightViewStyle;
		private readonly BGResizer resizer;
		private float startWidth;
		public EditorWindow Window;
		public Func<float> HeightGetter;


		internal BGSplitPane(L leftView, R rightView)
		{
			LeftView = leftView;
			RightView = rightView;

			//Resizers
			resizer = new BGResizer(false);
		}

		public override void Gui()
		{
			// Pane height comes from HeightGetter when one is set; otherwise it is the window
			// height minus the bottom of the last laid-out control and a further 42 points.
			var height = HeightGetter?.Invoke() ??
			            ((Window ?? BGRepoWindow.Instance).position.height - GUILayoutUtility.GetLastRect().yMax - 42);
			BGEditorUtility.Horizontal(() =>
			{
				//Left
				BGEditorUtility.Vertical(leftViewStyle, () => { LeftView.Gui(); }, 
					GUILayout.Width(GetLeftWidth()),
					GUILayout.Height(height));

				//Resizers
				BGEditorUtility.Vertical(new GUILayoutOption[] {GUILayout.Width(SplitterWidth)});
				// The splitter is an empty vertical group SplitterWidth wide, and its layout rect
				// becomes the drag area.
				Rect resizerRect = GUILayoutUtility.GetLastRect();
				// The top 21 points are left out of the drag area.
				resizerRect.y += 21;
				resizerRect.height -= 21;

				// The start callback records the width at the start of the drag so each delta is
				// applied to a fixed base, not to the width already changed earlier in the same
				// drag.
				resizer.Process(resizerRect, delegate (float startPos) { startWidth = GetLeftWidth(); }, delegate (float delta)
				{
					var newWidth = startWidth + delta;
					// Example: startWidth 300 and delta -250 give 50, which is below 80, so the
					// width stays unchanged for that event.
					if (newWidth < WidthMin) return;

					SetLeftWidth(newWidth);
					if (leftViewStyle != null) leftViewStyle.fixedWidth = GetLeftWidth(); //reload styles with new value
					// The layout for this pass was measured with the old width, so the pass is
					// aborted and redrawn at the new width.
					GUIUtility.ExitGUI();
				});
	

				//right (empty until a pane is assigned: the filter split pane sets it on selection)
				BGEditorUtility.Vertical(rightViewStyle, () => { RightView?.Gui(); },
					GUILayout.ExpandHeight(true) );
			});
		}

		/// <summary>
		/// Virtual, so a subclass can keep the width somewhere other than the leftWidth field.
		/// </summary>
		public virtual float GetLeftWidth()
		{
			return leftWidth;
		}

		public virtual void SetLeftWidth(float width)
		{
			leftWidth = width;
		}

		public override void Dispose()
		{
			base.Dispose();
			LeftView?.Dispose();
			RightView?.Dispose();
		}
	}

	/// <summary>
	/// Split pane whose two sides are delegate slots, so the views shown can be swapped at runtime
	/// without rebuilding the pane.
	/// </summary>
	public class BGSplitPaneWithDelegates : BGSplitPane<BGViewWithDelegate, BGViewWithDelegate>
	{
		protected BGSplitPaneWithDelegates() : base(new BGViewWithDelegate(), new BGViewWithDelegate())
		{
		}
	}
}
