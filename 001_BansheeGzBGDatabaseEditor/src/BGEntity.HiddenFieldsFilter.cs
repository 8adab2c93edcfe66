/*
 * Lets the user mark fields of one entity as hidden, storing their ids per entity in the editor
 * settings model. The constructor drops stored ids whose fields no longer exist in the entity. The
 * table reads the hidden list from the model each time a checkbox is drawn and writes every toggle
 * straight back. It invokes OnChange after each change so the owner can refresh.
 */
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

#pragma warning disable 1591

namespace BansheeGz.BGDatabase.Editor
{
	public class BGHiddenFieldsFilter
	{
		private readonly BGMetaEntity meta;

		private FieldsTable table;

		public bool On => !BGUtil.IsEmpty(BGSettingsEditor.Model.GetHiddenFieldsList(meta.Id));

		public System.Action OnChange { get; set; }

		public BGHiddenFieldsFilter(BGMetaEntity meta)
		{
			this.meta = meta;

			//remove all hidden fields that can't exists any more
			var hiddenFieldsList = BGSettingsEditor.Model.GetHiddenFieldsList(meta.Id);
			if (!BGUtil.IsEmpty(hiddenFieldsList))
				for (var i = hiddenFieldsList.Count - 1; i >= 0; i--)
				{
					if (meta.HasField(hiddenFieldsList[i])) continue;
					hiddenFieldsList.RemoveAt(i);
				}
		}

		public void Gui()
		{
			BGEditorUtility.HelpBox("Mark the fields you want to be hidden", MessageType.Info);

			BGEditorUtility.Assign(ref table, () => new FieldsTable(this) {HeightProvider = () => 500});
			table.Gui();
		}

		private class FieldsTable : BGTableView<BGField>
		{
			private readonly List<BGField> fieldsList = new List<BGField>();
			private readonly BGHiddenFieldsFilter filter;

			public FieldsTable(BGHiddenFieldsFilter filter)
			{
				this.filter = filter;
				UseScrollView = true;

				Provider = () => filter.meta.FindFields(fieldsList);

				Add(new ColumnString("Name", field => field.Name)
				{
					GetWidth = () => 200
				});
				// A field counts as hidden only when a stored list exists and contains its id, so
				// a missing list means nothing is hidden.
				Add(new ColumnBool("Hidden", field =>
				{
					var list = BGSettingsEditor.Model.GetHiddenFieldsList(filter.meta.Id);
					return !BGUtil.IsEmpty(list) && list.Contains(field.Id);
				}, (field, val) =>
				{
					// Checking a box adds the field id to the stored list, and unchecking removes
					// it.
					if (val) BGSettingsEditor.Model.AddHiddenField(filter.meta.Id, field.Id);
					else BGSettingsEditor.Model.RemoveHiddenField(filter.meta.Id, field.Id);
					filter.OnChange?.Invoke();
				})
				{
					GetWidth = () => 60
				});
			}


			protected override void AdditionalHeader()
			{
				BGEditorUtility.Horizontal(BGStyle.TableBack, () =>
				{
					// "Select all" hides every field and "Unselect all" shows them all again, each
					// followed by one OnChange.
					if (BGEditorUtility.Button("Select all", 80))
					{
						filter.meta.ForEachField(field =>
							BGSettingsEditor.Model.AddHiddenField(filter.meta.Id, field.Id));
						filter.OnChange?.Invoke();
					}

					if (BGEditorUtility.Button("Unselect all", 82))
					{
						filter.meta.ForEachField(field =>
							BGSettingsEditor.Model.RemoveHiddenField(filter.meta.Id, field.Id));
						filter.OnChange?.Invoke();
					}

					GUILayout.FlexibleSpace();
				});
			}
		}
	}
}
