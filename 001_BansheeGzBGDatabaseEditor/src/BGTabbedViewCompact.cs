/*
 * Draws the tab strip as a row of compact buttons, each followed by a 1-point underline segment,
 * then a final underline over the flexible space and a colored line spanning the whole row below.
 * All texture drawing happens only on repaint events. Tab switching follows the base behavior:
 * focus is cleared, the new view is reset and OnChange fires. OnAfterToolbarDraw lets a caller add
 * controls at the right end of the row.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGTabbedViewCompact : BGTabbedView
	{
		private static Texture2D lineTextureLight;
		private static Texture2D lineTextureDark;

		public Action OnAfterToolbarDraw;

		/// <summary>
		/// The static field is passed by ref so the helper can store the 1x1 line texture there and
		/// reuse it.
		/// </summary>
		private static Texture2D LineTextureLight =>
			BGEditorUtility.Texture1X1(ref lineTextureLight, () => new Color32(89, 186, 209, 255));

		private static Texture2D LineTextureDark => BGEditorUtility.Texture1X1(ref lineTextureDark, () => new Color32(53, 53, 53, 255));


		/// <summary>
		/// When true the content area expands to fill the height; otherwise it is only given a
		/// minimum height of 40.
		/// </summary>
		public bool ExpandHeight { get; set; }

		public BGTabbedViewCompact(string[] options, params BGView[] views) : base(options, views)
		{
		}

		public override void Toolbar()
		{
			int old = SelectedTab;

			float xMin = 0;
			float xMax = 0;

			BGEditorUtility.Horizontal(() =>
			{
				// Tabs are made clickable even when the surrounding GUI is disabled, and the
				// enabled state is restored at the end of the row.
				var wasntEnabled = !GUI.enabled;
				if (wasntEnabled) GUI.enabled = true;

				float height = 0;
				for (var i = 0; i < Options.Length; i++)
				{
					GUIContent opt = Options[i];
					// Styles are chosen by the selection at the start of this pass, so a click
					// shows as active from the next pass onward.
					if (GUILayout.Button(opt, old == i ? BGStyle.TabCompactActive : BGStyle.TabCompact, GUILayout.Height(19))) 
						SelectedTab = i;
					Rect lastRect = GUILayoutUtility.GetLastRect();
					height = lastRect.height;
					// The first button's left edge becomes the start of the bottom line.
					if (i == 0) xMin = lastRect.x;

					//Space
					GUILayout.Space(1);
					Rect lineRect = GUILayoutUtility.GetLastRect();
					if (BGEditorUtility.EventIsRepaint)
					{
						// The 1-point gap after each button is drawn as an underline as tall as
						// the button.
						lineRect.height = height;
						GUI.DrawTextureWithTexCoords(lineRect, BGBinaryResources.BGTabCompactUnderline.Texture, new Rect(0, 0, 1, 1));
					}
				}

				GUILayout.FlexibleSpace();

				if (BGEditorUtility.EventIsRepaint)
				{
					Rect rect = GUILayoutUtility.GetLastRect();
					// The right edge of the flexible space sets where the bottom line ends; it is
					// only read on repaint, the same event on which that line is drawn.
					xMax = rect.xMax;
					rect.height = height;
					GUI.DrawTextureWithTexCoords(rect, BGBinaryResources.BGTabCompactUnderline.Texture, new Rect(0, 0, 1, 1));
				}

				OnAfterToolbarDraw?.Invoke();

				if (wasntEnabled) GUI.enabled = false;
			});

			if (old != SelectedTab)
			{
				GUIUtility.hotControl = 0;
				GUIUtility.keyboardControl = 0;
				Views[SelectedTab].Reset();
				 
				FireSelectedChanged();
			}
		
			//bottom line
			GUILayout.Space(3);
			// The line fills the 3-point space below the row, stretched horizontally from xMin to
			// xMax.
			if (BGEditorUtility.EventIsRepaint)
			{
				Rect lastRectLine = GUILayoutUtility.GetLastRect();
				lastRectLine.x = xMin;
				lastRectLine.width = xMax - xMin;
				GUI.DrawTextureWithTexCoords(lastRectLine, BGStyle.GuiSkin == BGGuiSkin.Light ? LineTextureLight : LineTextureDark, new Rect(0, 0, 1, 1));	
			}

		}

		public override void View()
		{
			BGEditorUtility.Vertical(BGStyle.TabCompactBack,
				() => { Views[SelectedTab].Gui(); }, ExpandHeight
					? GUILayout.ExpandHeight(true)
					: GUILayout.MinHeight(40));
		}
	}
}
