/*
 * Wraps GUILayout scroll views so their scrollbars use a shared custom skin and scrolling can be
 * observed. Each Gui call begins the scroll area with the stored position, draws the view or
 * action inside it and ends it; scrolling that moves the position, or assigning Position, raises
 * OnChange. The static BeginScroll and EndScroll let callers keep their own position but must be
 * called in pairs. DefaultScrollView wraps a draw action into a view with its own scroll state.
 */
using System;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGScrollView
	{
		public event Action OnChange;

		public Vector2 Position
		{
			get => position;
			set
			{
				position = value;
				OnChange?.Invoke();
			}
		}

		public void Gui(BGView view, bool alwaysShowHorizontal = true, bool alwaysShowVertical = true)
		{
			BeginScroll(alwaysShowHorizontal, alwaysShowVertical);
			view.Gui();
			GUILayout.EndScrollView();
		}

		public void Gui(Action action, bool alwaysShowHorizontal = true, bool alwaysShowVertical = true, params GUILayoutOption[] options)
		{
			BeginScroll(alwaysShowHorizontal, alwaysShowVertical, options);
			action();
			GUILayout.EndScrollView();
		}

		private void BeginScroll(bool alwaysShowHorizontal, bool alwaysShowVertical, params GUILayoutOption[] options)
		{
			BeginScroll(alwaysShowHorizontal, alwaysShowVertical, ref position, () => OnChange?.Invoke(), options );
		}

		public static void BeginScroll(bool alwaysShowHorizontal, bool alwaysShowVertical, ref Vector2 position, Action OnChange, params GUILayoutOption[] options)
		{
			// The custom skin is active only while BeginScrollView reads its scrollbar styles;
			// content drawn inside keeps the caller's skin, and finally restores it even if
			// beginning throws.
			var oldSkin = GUI.skin;
			try
			{
				GUI.skin = Skin;
				var newPosition = GUILayout.BeginScrollView(position, alwaysShowHorizontal, alwaysShowVertical, options);
				// OnChange fires only when scrolling actually moved the position; the stored value
				// is updated in both branches.
				if (OnChange != null && newPosition != position)
				{
					position = newPosition;
					OnChange();
				}
				else position = newPosition;
			}
			finally
			{
				GUI.skin = oldSkin;
			}
		}

		public static void EndScroll()
		{
			GUILayout.EndScrollView();
		}

		private static GUISkin skin;

		private static GUISkin Skin
		{
			get
			{
				// The cached skin is reused while its scrollbar texture still exists; a destroyed
				// Unity texture compares equal to null, so the styles are rebuilt on the next
				// access.
				if (skin != null && skin.horizontalScrollbar.normal.background != null) return skin;

				// One skin instance is created and kept in a static field; later rebuilds replace
				// its scrollbar styles on that same instance.
				if (skin == null) skin = ScriptableObject.CreateInstance<GUISkin>();

				//override existing
				skin.horizontalScrollbar = new GUIStyle
				{
					fixedHeight = 15,
					border = new RectOffset(4, 4, 4, 4),
					margin = new RectOffset(4, 4, 1, 4),
					normal = {background = BGBinaryResources.BGHScrollBack.Texture}
				};

				skin.horizontalScrollbarThumb = new GUIStyle
				{
					fixedHeight = 13,
					border = new RectOffset(6, 6, 6, 6),
					padding = new RectOffset(6, 6, 0, 0),
					overflow = new RectOffset(0, 0, -1, 1),
					normal = {background = BGBinaryResources.BGHScrollThumb.Texture}
				};

				skin.horizontalScrollbarLeftButton = new GUIStyle
				{
					fixedWidth = 15,
					normal = {background = BGBinaryResources.BGHScrollLeft.Texture}
				};

				skin.horizontalScrollbarRightButton = new GUIStyle
				{
					fixedWidth = 15,
					normal = {background = BGBinaryResources.BGHScrollRight.Texture}
				};

				skin.verticalScrollbar = new GUIStyle
				{
					fixedWidth = 15,
					border = new RectOffset(0, 0, 9, 9),
					margin = new RectOffset(1, 4, 4, 4),
					padding = new RectOffset(0, 0, 1, 1),
					normal = {background = BGBinaryResources.BGVScrollBack.Texture}
				};

				skin.verticalScrollbarThumb = new GUIStyle
				{
					fixedWidth = 15,
					border = new RectOffset(6, 6, 6, 6),
					padding = new RectOffset(0, 0, 6, 6),
					overflow = new RectOffset(-1, -1, 0, 0),
					normal = {background = BGBinaryResources.BGVScrollThumb.Texture}
				};

				skin.verticalScrollbarUpButton = new GUIStyle
				{
					fixedHeight = 15,
					normal = {background = BGBinaryResources.BGVScrollTop.Texture}
				};

				skin.verticalScrollbarDownButton = new GUIStyle
				{
					fixedHeight = 15,
					normal = {background = BGBinaryResources.BGVScrollBottom.Texture}
				};

				return skin;
			}
		}

		private Vector2 position;

		public class DefaultScrollView : BGView
		{
			private readonly Action onGui;
			private readonly bool alwaysShowHorizontal;
			private readonly bool alwaysShowVertical;

			/// <summary>
			/// Reads the wrapped scroll view's position, which it keeps between GUI passes.
			/// </summary>
			public Vector2 Position => scrollView.Position;

			private readonly BGScrollView scrollView = new BGScrollView();

			public DefaultScrollView(Action onGui, bool alwaysShowHorizontal = true, bool alwaysShowVertical = true)
			{
				this.onGui = onGui;
				this.alwaysShowHorizontal = alwaysShowHorizontal;
				this.alwaysShowVertical = alwaysShowVertical;
			}

			public override void Gui()
			{
				scrollView.Gui(onGui, alwaysShowHorizontal, alwaysShowVertical);
			}
		}
	}
}
