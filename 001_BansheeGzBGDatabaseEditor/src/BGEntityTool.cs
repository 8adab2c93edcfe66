using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	/// <summary>
	/// Extra row tool found by reflection; needs a public parameterless constructor or it is
	/// silently left out of the tools menu.
	/// </summary>
	public abstract class BGEntityTool
	{
		/*
		 * api
		 */

		public abstract string Title { get; }
		public abstract string Description { get; }


		/**
		 * meta the tool is applied to
		 */
		protected BGMetaEntity Meta { get; private set; }

		/**
		 * 'owner' of the table, when tool is triggered for nested meta table
		 */
		protected BGEntity Owner { get; private set; }

		/**
		 * selection : you can get list of selected entities
		 */
		protected BGEntitySelection Selection { get; private set; }

		/**
		 * fired when 'Run' button is clicked. Make tempered stuff here
		 */
		public abstract void DoIt();

		/*
		 *
		 * by default the tool is not a window, so popup dialog with the size of Size is shown
		 * You can build your custom dialog showing it's own window. Then you can override RequireWindow and set it to true. Size will be ignored in this case
		 */
		protected virtual bool RequireWindow => false;

		/**
		 * if you can call it right now. Default : true
		 */
		public virtual bool IsEnabled(BGMetaEntity meta) => true;

		/*
		 * ui
		 */
		/**
		 * desired initial window or popup size
		 */
		protected abstract Vector2 Size { get; }

		/**
		 * draws the tool's form above the 'Run' button
		 */
		public abstract void Ui();

		/**
		 * show not valid messages here
		 */
		protected void ShowError(string message)
		{
			BGEditorUtility.HelpBox(message);
		}

		/**
		 * Show button to select field. Fires onFieldSelect.Invoke(field) after selection
		 */
		protected static void ShowField(BGMetaEntity meta, BGField field, Action<BGField> onFieldSelect,
			Predicate<BGField> filter, string fieldName = "Field", int labelWidth = 120)
		{
			BGEditorUtility.Horizontal(() =>
			{
				if (!string.IsNullOrEmpty(fieldName))
				{
					BGEditorUtility.Label(fieldName, GUILayout.Width(labelWidth));
				}

				if (GUILayout.Button(field == null
					? "None"
					: field.Name, field == null ? BGStyle.ButtonError : BGStyle.Button))
				{
					var listView = new BGFBFieldsList(meta, field == null? null: new BGDBField.FieldPath(field), filter);
					listView.OnSelect = f =>
					{
						onFieldSelect(f == null ? null : (BGField) f.TargetField);
						listView.Close();
					};

					BGPopup.Popup("Choose a field", 400, 500, popup => listView.Gui(popup));
				}
			});
		}


		/// <summary>
		/// Shared body for popup and window; the window may outlive its meta, so a missing or
		/// deleted meta shows a notice instead of the form.
		/// </summary>
		private static void Body(BGEntityTool tool, Action afterProcess)
		{
			if (tool?.Meta == null || tool.Meta.IsDeleted)
			{
				BGEditorUtility.HelpBox("Please reopen this window, cause the context was lost");
				return;
			}

			BGEditorUtility.HelpBox(tool.Description, MessageType.Info);

			tool.Ui();

			GUILayout.Space(8);

			BGEditorUtility.Horizontal(() =>
			{
				GUILayout.FlexibleSpace();

				if (BGEditorUtility.Button("Run", 120))
				{
					// Exceptions from DoIt are caught and reported, and afterProcess still runs,
					// so the popup closes even on failure.
					BGEditorUtility.CatchException(tool.DoIt);
					afterProcess?.Invoke();
				}
			});
			GUILayout.FlexibleSpace();
		}

		protected void Repaint()
		{
			// Null until Open shows the tool in a window or popup.
			if (window != null)
			{
				window.Repaint();
			}
		}

		private EditorWindow window;

		public class ToolsWindow : EditorWindow
		{
			private BGEntityTool tool;

			internal BGEntityTool Tool
			{
				get => tool;
				set
				{
					tool = value;

					if (tool != null)
					{
						titleContent = new GUIContent(tool.Title);
					}
				}
			}

			private void OnGUI()
			{
				BGEditorUtility.UniformStyle(() => Body(tool, null));
			}
		}


		/*
		 * entry point
		 */

		/**
		 * tool will be triggered
		 */
		public void Open(BGEntitySelection selection, BGMetaEntity meta, BGEntity owner, Vector2 mousePos)
		{
			// A fresh instance per run keeps state such as chosen fields apart from the cached
			// menu instance and from other open windows.
			var tool = (BGEntityTool) Activator.CreateInstance(GetType());
			tool.Selection = selection;
			tool.Meta = meta;
			tool.Owner = owner;
			if (tool.RequireWindow)
			{
				var window = ScriptableObject.CreateInstance<ToolsWindow>();
				tool.window = window;
				window.Tool = tool;
				window.Show();
			}
			else
			{
				BGPopup.Popup(tool.Title, tool.Size.x, tool.Size.y, popup =>
				{
					// Set on every repaint of the popup so Repaint targets this popup.
					tool.window = popup;
					Body(tool, (popup.Close));
				}, null, () => mousePos);
			}
		}
	}
}
