/*
 * Hosts a caller-supplied GUI callback in a small editor window shown as a drop-down at the mouse
 * or at a supplied screen point. Popup calls GetPopup to obtain and configure the window, then
 * positions and shows it. OnGUI runs the callback every GUI pass and closes the window once no
 * callback is set. OnDestroy reports closing through onClose, and CloseIf lets the callback abort
 * with an error dialog.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGPopup : EditorWindow
	{
		public Action<BGPopup> Action;

		public static BGPopup Popup(string titleName, float width, float height,
			Action<BGPopup> guiAction, Action<BGPopup> initAction = null,
			Func<Vector2> mousePositionProvider = null, Action<EditorWindow> onClose = null)
		{
			// GetWindow returns the open BGPopup if one exists, so a second call reuses that
			// window and replaces its callback.
			var popup = GetPopup(titleName, guiAction, initAction, onClose);

			// Without a provider this reads Event.current, so Popup must then be called from
			// inside GUI code; the GUI-space point is converted to screen space because
			// ShowAsDropDown expects screen coordinates.
			var mousePos = mousePositionProvider != null
				? mousePositionProvider()
				: GUIUtility.GUIToScreenPoint(Event.current.mousePosition);
			// The 2x2 rect is only an anchor at the mouse; the requested width and height set the
			// window's size.
			popup.ShowAsDropDown(new Rect(mousePos.x, mousePos.y, 2, 2), new Vector2(width, height));

			return popup;
		}

		public static BGPopup GetPopup(string titleName, Action<BGPopup> guiAction, Action<BGPopup> initAction,
			Action<EditorWindow> onClose)
		{
			var popup = GetWindow(typeof(BGPopup), true, titleName) as BGPopup;
			popup.Action = guiAction;
			popup.onClose = onClose;
			initAction?.Invoke(popup);
			return popup;
		}

		private bool closeRequested;
		private Action<EditorWindow> onClose;

		private void OnGUI()
		{
			if (Action == null)
			{
				Close();
				return;
			}

			try
			{
				// The ExitGUIException raised by GUIUtility.ExitGUI, including the one from
				// CloseIf, is not an error: it aborts the pass, so a repaint is queued and the
				// exception is rethrown for Unity to handle.
				BGEditorUtility.UniformStyle(() => Action(this));
			}
			catch (ExitGUIException)
			{
				Repaint();
				throw;
			}
		}

		private void OnDestroy()
		{
			onClose?.Invoke(this);
		}

		/// <summary>
		/// Shows the formatted message in a modal dialog, closes the window and ends the current
		/// GUI pass, so no callback code after the call runs.
		/// </summary>
		public void CloseIf(bool condition, string message, params object[] parameters)
		{
			if (!condition) return;
			_ = EditorUtility.DisplayDialog("Error", BGUtil.Format(message, parameters), "ok");
			Close();
			GUIUtility.ExitGUI();
		}
	}
}
