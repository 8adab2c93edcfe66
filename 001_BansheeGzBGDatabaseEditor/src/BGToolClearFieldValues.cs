/*
 * Clears every value of one chosen field in the current table, either for all rows or only for the
 * rows selected in the editor. The user picks the field and the selection toggle in Ui, and DoIt
 * acts on them later. DoIt checks the choices first and stops with a message if one fails. It then
 * walks the table's entities and clears the field at each row index. Rows whose edit is disabled
 * by the modding repo protection are skipped.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGToolClearFieldValues : BGEntityTool
	{
		#region Fields
		private BGField field;
		private bool selectedRowsOnly;
		#endregion


		#region Public
		public override string Title
		{
			get { return "Clear field values"; }
		}
		public override string Description
		{
			get { return "This utility clears all values for a chosen field"; }
		}
		protected override Vector2 Size
		{
			get { return new Vector2(400, 300); }
		}
		protected override bool RequireWindow
		{
			get { return true; }
		}


		public override bool IsEnabled(BGMetaEntity meta)
		{
			return !BGLocalizationUglyHacks.IsLocalesTable(meta);
		}

		public override void Ui()
		{
			// Fields that are read-only are offered only if they store strings.
			ShowField(Meta, field, f => field = f, f => !f.ReadOnly || f is BGStorable<string>, "Field");
			BGEditorUtility.Horizontal(() =>
			{
				selectedRowsOnly = EditorGUILayout.Toggle("Selected rows only", selectedRowsOnly, BGStyle.Editor_Toggle);
				GUILayout.Label("(" + Selection.Count + ") selected", BGStyle.Editor_label);
			});

		}

		public override void DoIt()
		{
			BGEditorUtility.ExitIf(field == null, "Please, choose the field");
			// The field object can be deleted while this window stays open, so the stale reference
			// is rejected.
			BGEditorUtility.ExitIf(field.IsDeleted, "Please, reopen the window cause the context was lost");
			BGEditorUtility.ExitIf(selectedRowsOnly && Selection.Count == 0, "No rows selected");

			// If no protection object is present, the null-conditional call yields null and "??
			// false" keeps every row editable.
			var repoProtection = BGAddonManagerModding.RepoProtection;
			// The value is cleared by row index. The filter's checks are combined with "and", so a
			// row must pass both the selection test and the protection test.
			Meta.ForEachEntity(entity => field.ClearValue(entity.Index),
				entity => (!selectedRowsOnly || Selection.IsSelected(entity))
				&& (!(repoProtection?.IsEditDisabled(field.MetaId, field.Id, entity.Id) ?? false))
				);

		}
		#endregion
	}
}
