/*
 * Foldable toolbar that draws the table's pager and saves its folded state in the settings model's
 * TBPageFolded flag.
 */
using static BansheeGz.BGDatabase.Editor.BGSettingsEditor;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGTableEntitiesPagerToolbar : BGTableEntitiesToolbarA
	{
		public BGTableEntitiesPagerToolbar(BGTableEntities table) : base(table, Model.TBPageFolded)
		{
		}

		protected override void MyGui()
		{
			table.pager.Gui();
		}


		protected override void SetFolded(bool value)
		{
			Model.TBPageFolded = value;
			FireChange();
		}
	}
}
