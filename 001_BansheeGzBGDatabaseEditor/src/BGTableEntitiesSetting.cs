/*
 * Draws the settings button for one table and the popup it opens, with tabs for hidden fields,
 * column order and pinned columns. The three filters are built once per instance around the same
 * meta, and each forwards its OnChange to the caller's onChange callback.
 */
using System;
using BansheeGz.BGDatabase;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGTableEntitiesSetting
	{
		public const int PopupHeight = 500;
		private readonly BGMetaEntity meta;
		private readonly BGHiddenFieldsFilter hiddenFields;
		private readonly BGEntityColumnOrder columnOrder;
		private readonly BGPinnedColumnFilter pinnedColumns;

		private GUIContent buttonContent;

		/// <summary>
		/// Tab labels are rewritten on every draw, so each tab shows [on] or [off] from its
		/// filter's current state.
		/// </summary>
		private class TabbedView : BGTabbedViewCompact
		{
			private readonly BGHiddenFieldsFilter hiddenFields;
			private readonly BGEntityColumnOrder columnOrder;
			private readonly BGPinnedColumnFilter pinnedColumns;

			public TabbedView(BGHiddenFieldsFilter hiddenFields, BGEntityColumnOrder columnOrder, BGPinnedColumnFilter pinnedColumns) : base(new[] {"Hidden fields", "Columns order", "Pinned columns"}, new BGView[] {new BGView.DefaultView(hiddenFields.Gui), new BGView.DefaultView(columnOrder.Gui), new BGView.DefaultView(pinnedColumns.Gui)})
			{
				this.hiddenFields = hiddenFields;
				this.columnOrder = columnOrder;
				this.pinnedColumns = pinnedColumns;
				ExpandHeight = true;
			}

			public override void Gui()
			{
				Options[0].text = "Hidden fields" + (hiddenFields.On ? "[on]" : "[off]");
				Options[1].text = "Columns order" + (columnOrder.On ? "[on]" : "[off]");
				Options[2].text = "Pinned columns" + (pinnedColumns.On ? "[on]" : "[off]");
				base.Gui();
			}
		}

		public BGEntityColumnOrder ColumnOrder => columnOrder;

		public BGTableEntitiesSetting(BGMetaEntity meta, Action onChange)
		{
			this.meta = meta;
			
			hiddenFields = new BGHiddenFieldsFilter(meta);
			hiddenFields.OnChange += onChange;

			columnOrder = new BGEntityColumnOrder(meta);
			columnOrder.OnChange += onChange;

			pinnedColumns = new BGPinnedColumnFilter(meta);
			pinnedColumns.OnChange += onChange;
		}

		public void Gui()
		{
			
			var list = BGSettingsEditor.Model.GetHiddenFieldsList(meta.Id);
			var hiddenCount = list?.Count ?? 0;
			
			BGEditorUtility.Assign(ref buttonContent, () => new GUIContent("", "Table settings (hidden fields, columns order).\r\n [0] hidden fields "));
			// The tooltip gives the number of hidden fields, and the button turns to the red style
			// when any are hidden; the cached content is used only for zero. Without a click the
			// method returns here.
			if (!GUILayout.Button(hiddenCount == 0 ? buttonContent :  new GUIContent("", "Table settings (hidden fields, columns order).\r\n [" + hiddenCount + "] hidden field(s) "),hiddenCount == 0 ? BGStyle.Settings: BGStyle.SettingsRed)) return;

			// A new TabbedView is built on each click and captured by the popup's draw callback,
			// while the filters it wraps stay with this object.
			var tabbed = new TabbedView(hiddenFields, columnOrder ,pinnedColumns);
			
			BGPopup.Popup("Table settings", width: 460, height: PopupHeight, guiAction: popup =>
			{
				tabbed.Gui();
			});
		}
	}
}
