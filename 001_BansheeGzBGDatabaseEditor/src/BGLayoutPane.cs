/*
 * Abstract container view holding an ordered list of child views; both Add overloads append or
 * insert and return the pane so calls can chain, and the indexer reads children by position.
 */
using System.Collections.Generic;

namespace BansheeGz.BGDatabase.Editor
{
	public abstract class BGLayoutPane : BGView
	{
		public override int ChildrenCount => Children.Count;

		protected readonly List<BGView> Children = new List<BGView>();

		public BGLayoutPane Add<T>(T child)
			where T : BGView
		{
			Children.Add(child);
			return this;
		}
		
		public BGLayoutPane Add<T>(T child, int index)
			where T : BGView
		{
			Children.Insert(index, child);
			return this;
		}

		public void Clear()
		{
			Children.Clear();
		}

		public BGView this[int i] => Children[i];
	}
}
