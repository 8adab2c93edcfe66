/*
 * Foldable toolbar that draws the table's entity selection controls, disabled in data protection
 * paint mode, and saves its folded state in TBSelectFolded.
 */
using static BansheeGz.BGDatabase.Editor.BGSettingsEditor;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGTableEntitiesSelectToolbar : BGTableEntitiesToolbarA
	{
		public BGTableEntitiesSelectToolbar(BGTableEntities table) : base(table, Model.TBSelectFolded)
		{
		}

		protected override void MyGui()
		{
			using (BGUsingEditor.DisableGUI(table.dataProtectionUi.PaintEnabled))
			{
				table.entitySelection.Gui(table);
			}
		}

		protected override void SetFolded(bool value)
		{
			Model.TBSelectFolded = value;
			FireChange();
		}
	}
}
