/*
 * Draws a thin checkerboard handle and turns mouse drags on it into resize offsets. Process
 * reserves or takes the handle rect, draws it unless skipUi is set, then runs Input. A press
 * inside the input rect records the start coordinate, calls resizeStarted and consumes the event;
 * each later drag passes the offset from that start, and mouse up or leaving the window resets
 * startPos to -1, the idle value.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGResizer
	{
		private Texture2D cursor;
		private readonly bool skipUi;
		private readonly bool useVertical;
		private Vector2 imageSize = new Vector2(4, 4);
		private float startPos = -1f;

		public BGResizer(bool skipUi = false, bool useVertical = false)
		{
			this.skipUi = skipUi;

			this.useVertical = useVertical;
		}

		public bool Active => startPos >= 0;

		public void Process(int width, float height, Action<float> resizeStarted, Action<float> dragging)
		{
			Process(width, width, height, resizeStarted, dragging);
		}

		public void Process(int guiWidth, int inputWidth, float height, Action<float> resizeStarted, Action<float> dragging)
		{
			var guiRect = GUILayoutUtility.GetRect(GUIContent.none, GUIStyle.none, GUILayout.Width(guiWidth), GUILayout.Height(height));
			Rect inputRect;

			if (inputWidth == guiWidth) inputRect = guiRect;
			else
			{
				// The input rect is widened evenly around the drawn one: guiWidth 4 and inputWidth
				// 10 give diff 6, so it starts 3 px further left and is 10 px wide.
				int diff = inputWidth - guiWidth;
				inputRect = new Rect(guiRect.x - diff * .5f, guiRect.y, guiRect.width + diff, guiRect.height);
			}

			Process(guiRect, inputRect, resizeStarted, dragging);
		}

		public void Process(Rect rect, Action<float> resizeStarted, Action<float> dragging, bool forceMouseDown = false)
		{
			Process(rect, rect, resizeStarted, dragging, forceMouseDown);
		}

		public void Process(Rect guiRect, Rect inputRect, Action<float> resizeStarted, Action<float> dragging, bool forceMouseDown = false)
		{
			Gui(guiRect);
			Input(inputRect, resizeStarted, dragging, forceMouseDown);
		}

		public void Input(Rect rect, Action<float> resizeStarted, Action<float> dragging, bool forceMouseDown = false)
		{
			var mousePosition = Event.current.mousePosition;
			// Cancellation runs first, so the mouse-up that ends a drag returns before any drag
			// handling.
			if (CheckCancellation()) return;

			EditorGUIUtility.AddCursorRect(rect, useVertical ? MouseCursor.ResizeVertical : MouseCursor.ResizeHorizontal);
			//if the mouse went down
			if (Event.current.type == EventType.MouseDown | forceMouseDown)
				//if it was in correct place
				if (rect.Contains(mousePosition))
				{
					// useVertical picks the y coordinate and a vertical cursor, otherwise x and a
					// horizontal one.
					startPos = useVertical ? mousePosition.y : mousePosition.x;
					resizeStarted?.Invoke(startPos);
					Event.current.Use();
				}
				else startPos = -1;

			//if we're dragging & started dragging in correct place
			if (startPos > 0 && Event.current.type == EventType.MouseDrag)
			{
				// The offset is measured from the press point, not from the previous event: a
				// press at x 100 with the mouse now at 130 gives 30.
				if (useVertical)
					dragging(mousePosition.y - startPos);
				else
					dragging(mousePosition.x - startPos);
			}
		}

		public bool CheckCancellation()
		{
			var type = Event.current.type;
			if (startPos > 0)
			{
				if (type == EventType.MouseUp || type == EventType.MouseLeaveWindow)
				{
					startPos = -1;
					return true;
				}
			}

			return false;
		}

		public void Gui(Rect rect)
		{
			if (!skipUi)
				//Texture, rect,textureCoords
				GUI.DrawTextureWithTexCoords(new Rect(rect) {y = rect.y + 2}, BGBinaryResources.BGCheckerbox.Texture, new Rect(0, 0, 1, 1));
		}
	}
}
