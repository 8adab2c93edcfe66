/*
 * List view whose items pair a display name with a view. Each item gets a new id, and the base
 * list reads the given list on every draw, so later changes to that list show.
 */
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGListViewWithView : BGListView<BGListViewWithView.ListItemWithView>
	{
		public class ListItemWithView : BGObjectWithNameI
		{
			private readonly BGId id;
			protected readonly string name;
			protected readonly BGView view;

			public ListItemWithView(string name, BGView view)
			{
				this.name = name;
				this.view = view;
				id = BGId.NewId;
			}

			public BGId Id => id;

			public string Name => name;

			public BGView View => view;
		}

		protected BGListViewWithView(string name, System.Collections.Generic.List<ListItemWithView> list)
			: base(name, () => list)
		{
		}
	}
}
