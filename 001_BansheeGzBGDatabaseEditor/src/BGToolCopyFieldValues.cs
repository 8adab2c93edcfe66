/*
 * Copies one field's values into another field of the same table, row by row, for all rows or only
 * the selected ones. Ui collects the source and target fields. The target list only offers fields
 * with the same value type as the source, other than the source itself, that the tool can write
 * to. DoIt checks both fields still belong to the table, then caches the repo protection so
 * FilterEntity can skip protected rows. It then copies by one of three routes. If both fields have
 * the same runtime type, the field's own CopyValue is used. Two string fields are copied by direct
 * indexer assignment. Otherwise, two string-storable fields are copied through their stored string
 * form. Any other pairing aborts with a message.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGToolCopyFieldValues : BGEntityTool
	{

		#region Fields
		private BGField fromField;
		private BGField toField;

		private bool selectedRowsOnly;
		private BGModdingRepoProtection repoProtection;
		#endregion

		#region Public
		public override string Title
		{
			get { return "Copy field values"; }
		}
		public override string Description
		{
			get { return "This utility copy all values from a field to another field. Both fields should have the same value type"; }
		}
		protected override bool RequireWindow
		{
			get { return true; }
		}
		protected override Vector2 Size
		{
			get { return new Vector2(400, 300); }
		}


		public override bool IsEnabled(BGMetaEntity meta)
		{
			return !BGLocalizationUglyHacks.IsLocalesTable(meta);
		}

		public override void Ui()
		{
			BGEditorUtility.Horizontal(() =>
				{
					selectedRowsOnly = EditorGUILayout.Toggle("Selected rows only", selectedRowsOnly, BGStyle.Editor_Toggle);
					GUILayout.Label("(" + Selection.Count + ") selected", BGStyle.Editor_label);
				});

			ShowField(Meta, fromField, f =>
			{
				fromField = f;
				// Picking a new source clears the target, because the old target may no longer
				// match the new source's value type.
				toField = null;
			}, f => !f.ReadOnly || f is BGStorable<string>, "From field");
			// The target picker is disabled until a source exists, since its filter below
			// dereferences fromField.
			using (BGUsingEditor.DisableGUI(fromField == null))
				ShowField(Meta, toField, f => toField = f,
					f =>
					{
						if (f.ValueType != fromField.ValueType) return false;
						if (f.Id == fromField.Id) return false;
						if (f.ReadOnly) return f is BGStorable<string>;

						return !(f is BGFieldNested || BGLocalizationEditorUglyHacks.ExcludedFromBatchUpdate(f) || f is BGAbstractRelationI);
					}, "To field");
		}

		public override void DoIt()
		{
			BGEditorUtility.ExitIf(fromField == null, "Please, choose 'from field'");
			// The checks use the field Id against the table, which rejects fields removed since
			// they were picked.
			BGEditorUtility.ExitIf(!Meta.HasField(fromField.Id), "Please, choose 'from field'");

			BGEditorUtility.ExitIf(toField == null, "Please, choose 'to field'");
			BGEditorUtility.ExitIf(!Meta.HasField(toField.Id), "Please, choose 'to field'");
			BGEditorUtility.ExitIf(selectedRowsOnly && Selection.Count == 0, "No rows selected");

			// This is kept in a field rather than a local because FilterEntity reads it, so it
			// must be assigned before any ForEachEntity call below.
			repoProtection = BGAddonManagerModding.RepoProtection;
			// If both fields have the same runtime type, the field's own CopyValue does the work.
			// It is given the entity Id twice and the row index. Change events and key/index
			// dirtiness are raised once, after the loop.
			if (fromField.GetType() == toField.GetType())
			{
				Meta.ForEachEntity(entity => toField.CopyValue(fromField, entity.Id, entity.Index, entity.Id), FilterEntity);
				BGEditorUtility.FireAnyChangeAndMarkDirtyKeysAndIndexes(Meta.Repo);
			}
			else
				switch (fromField, toField, fromField.ValueType == typeof(string))
				{
					// This case applies when both fields are typed string fields and the value
					// type is string. Values are copied by indexer at each row index.
					case (BGField<string> fromFieldString, BGField<string> toFieldString, true):
						Meta.ForEachEntity(entity => toFieldString[entity.Index] = fromFieldString[entity.Index], FilterEntity);
						break;
					// This case applies when the types differ but both fields store strings, for
					// example a read-only string-storable field. The stored text is moved from the
					// source row to the same target row.
					case (BGStorable<string> fromFieldCasted, BGStorable<string> toFieldCasted, _):
						Meta.ForEachEntity(entity => toFieldCasted.SetStoredValue(entity.Index, fromFieldCasted.GetStoredValue(entity.Index)), FilterEntity);
						BGEditorUtility.FireAnyChangeAndMarkDirtyKeysAndIndexes(Meta.Repo);
						break;
					default:
						BGEditorUtility.Exit("Oops. It looks like copying from $ to $ fields is not currently supported", fromField.GetType().Name, toField.GetType().Name); //does not support
						break;
				}
		}

		/// <summary>
		/// A row passes only if it meets the selected-rows condition and protection does not block
		/// edits to the target field for that row. The check uses the entity's own MetaId.
		/// </summary>
		private bool FilterEntity(BGEntity entity)
		{
			return (!selectedRowsOnly || Selection.IsSelected(entity))
			       && (!(repoProtection?.IsEditDisabled(entity.MetaId, toField.Id, entity.Id) ?? false));
		}
		#endregion
	}
}
