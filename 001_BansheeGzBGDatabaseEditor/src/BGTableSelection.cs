/*
 * Tracks which database objects are selected by storing their ids in a set, so membership and
 * duplicates are decided by BGId. Add and Remove report whether the set changed, and the base
 * class uses that result to decide whether to raise the selection event.
 */
using System.Collections.Generic;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGTableSelection : BGTableSelectionA<BGObject>
	{
		protected readonly HashSet<BGId> selected = new HashSet<BGId>();

		public HashSet<BGId> Selected => selected;

		public override int Count => selected.Count;

		public override void Clear()
		{
			// Clear raises the event itself, whereas Add and Remove leave that to the base class
			// drag logic.
			selected.Clear();
			FireSelectionChangedEvent();
		}

		public override bool Add(BGObject obj)
		{
			return selected.Add(obj.Id);
		}

		public override bool Remove(BGObject obj)
		{
			return selected.Remove(obj.Id);
		}

		public override bool IsSelected(BGObject obj)
		{
			return selected.Contains(obj.Id);
		}
	}
}
