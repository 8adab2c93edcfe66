/*
 * Draws a read-only, scrollable table of a meta's entities. The constructor adds a "#" column
 * showing each entity's index, plus one column for each field that has a registered manager;
 * fields without a manager are logged and skipped. Every cell is drawn disabled and then passed to
 * Decorate, which highlights the selected row on repaint and selects the row under a mouse-down,
 * raising OnSelect. Header clicks go to the sorter, and field column widths are saved per meta and
 * field ID in the editor settings.
 */
using System;
using UnityEditor;
using UnityEngine;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGEntityListTable : BGTableView<BGEntity>
	{
		private const float DefaultColumnWidth = 100;

		private readonly BGMetaEntity meta;

		private readonly BGEntityTableSorter sorter;


		//do something with selected row
		public Action<BGEntity> OnSelect;

		//currently selected entity
		BGEntity selected;

		/// <summary>
		/// The setter raises OnSelect on every assignment, even when the same entity is set again.
		/// </summary>
		public BGEntity Selected
		{
			get => selected;
			set
			{
				selected = value;
				OnSelect?.Invoke(value);
			}
		}


		//to highlight selected row
		static Texture2D currentHighlightTexture;

		/// <summary>
		/// Builds a 1x1 tint lazily and caches it through the ref field; the light skin gets a
		/// faint blue and the dark skin a faint white, while any other skin value throws.
		/// </summary>
		static Texture2D CurrentHighlightTexture => BGEditorUtility.Texture1X1(ref currentHighlightTexture, () =>
			{
				switch (BGStyle.GuiSkin)
				{
					case BGGuiSkin.Light:
						return new Color(0, 0, 1, 0.1f);

					case BGGuiSkin.Dark:
						return new Color(1, 1, 1, 0.2f);

					default:
						throw new ArgumentOutOfRangeException("BGStyle.GuiSkin");
				}
			});

		//so it could be reused, since it is stateless
		private static readonly BGEntityViewContext entityContext = new BGEntityViewContext(BGEntityViewContext.ModeEnum.Table);


		public BGEntityTableSorter Sorter => sorter;

		public BGEntityListTable(BGMetaEntity meta) : base(null, null)
		{
			this.meta = meta;
			UseScrollView = true;

			sorter = new BGEntityTableSorter(meta);

			//id
			Add(new Column("#")
			{
				GetWidth = () => intWidth,
				SetWidth = w => intWidth = w,
				IsServiceColumn = true,
				Gui = (entity, context) =>
				{
					using (BGUsingEditor.DisableGUI(true))
					{
						GUILayout.Label(entity.Index.ToString() ?? "", BGStyle.CellLB, context.Options);
					}

					Decorate(this, context.LastRect, entity);
				},
			});

			//all fields
			meta.ForEachField((BGField field) =>
			{
				BGFieldManagerA manager = BGFieldManagerA.GetManager(field.GetType(), true);
				//skip field
				if (manager == null)
				{
					Debug.Log(BGUtil.Format("Unable to find field editor for $ field type: field name is $", field.GetType(), field.Name));
					return;
				}


				Add(new TableListFieldColumn(this, field, manager));
			});
		}

		private static void Decorate(BGEntityListTable table, Rect lastRect, BGEntity entity)
		{
			// Highlighting happens only on repaint events, so the texture is not drawn during
			// layout or input passes.
			if (table.Selected != null && Equals(table.Selected, entity) && BGEditorUtility.EventIsRepaint)
			{
				GUI.DrawTexture(lastRect, CurrentHighlightTexture);
			}

			// A mouse-down inside the cell rect selects the row; the event is not consumed here,
			// so other controls still receive it.
			if (Event.current.type == EventType.MouseDown && lastRect.Contains(Event.current.mousePosition))
			{
				table.Selected = entity;
			}
		}


//================================= store column widths

		float intWidth = 26;

		/// <summary>
		/// The column width starts from the saved setting, with 100 as the default, and is written
		/// back to the settings on every resize.
		/// </summary>
		private class TableListFieldColumn : Column
		{
			private readonly BGEntityListTable table;

			private readonly BGField field;
			private readonly BGFieldManagerA editor;
			private float width;

			public TableListFieldColumn(BGEntityListTable table, BGField field, BGFieldManagerA editor) : base(field.Name)
			{
				this.table = table;
				this.field = field;
				this.editor = editor;

				width = BGSettingsEditor.Model.GetColumnWidth(field.MetaId, field.Id, DefaultColumnWidth);

				GetWidth = () => width;
				SetWidth = w =>
				{
					width = w;
					BGSettingsEditor.Model.SetColumnWidth(field.MetaId, field.Id, w);
				};

				UseGuiMethod = true;
			}

			public override void OnGui(BGEntity row, BGFieldViewContext context)
			{
				using (BGUsingEditor.DisableGUI(true))
				{
					// Inlined managers are shown as the field's string value; other managers draw
					// their own editor, still disabled, using the shared table-mode context.
					if (editor is BGFieldManagerInlinedI)
					{
						GUILayout.Label(field.ToString(row.Index), BGStyle.CellLB, context.Options);
					}
					else
					{
						editor.Edit(entityContext, field, row, context);
					}
				}

				//we put it into separate method to reuse the logic for the # column
				Decorate(table, context.LastRect, row);
			}
		}

		protected override void OnHeaderClick(int index)
		{
			// The table is reset and the GUI pass exited only when the sorter accepts the click.
			if (!sorter.OnHeaderClick(GetColumn(index))) return;
			Reset();
			BGEditorUtility.ExitGui();
		}

		/// <summary>
		/// Falls back to the base header style when the sorter has no style for this column.
		/// </summary>
		protected override GUIStyle GetTableHeaderStyle(int index) => sorter.GetTableHeaderStyle(GetColumn(index)) ?? base.GetTableHeaderStyle(index);
	}
}
