/*
 * Base for the table's foldable toolbars: it keeps the table and its meta, and binds the
 * subclass's MyGui and SetFolded overrides to the base's gui and setFolded hooks.
 */
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public abstract class BGTableEntitiesToolbarA : BGFoldableToolbar
	{
		protected readonly BGTableEntities table;
		protected readonly BGMetaEntity Meta;
		protected abstract void MyGui();
		protected abstract void SetFolded(bool value);

		public BGTableEntitiesToolbarA(BGTableEntities table, bool folded) : base(folded)
		{
			this.table = table;
			Meta = table.Meta;
			setFolded = SetFolded;
			gui = MyGui;
		}
	}
}
