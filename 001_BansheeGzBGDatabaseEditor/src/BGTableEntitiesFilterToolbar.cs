/*
 * Foldable toolbar that draws the table's text filter and saves its folded state in the settings
 * model's TBFilterFolded flag.
 */
using static BansheeGz.BGDatabase.Editor.BGSettingsEditor;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGTableEntitiesFilterToolbar : BGTableEntitiesToolbarA
	{
		public BGTableEntitiesFilterToolbar(BGTableEntities table) : base(table, Model.TBFilterFolded)
		{
		}

		protected override void MyGui()
		{
			table.textFilter.Gui();
		}

		protected override void SetFolded(bool value)
		{
			Model.TBFilterFolded = value;
			FireChange();
		}
	}
}
