/*
 * Draws the batch toolbar above an entity table: an add-row button, a tools menu, the settings
 * GUI, the "only not valid" toggle, the filter toggle and keyboard shortcuts. The tools menu holds
 * batch insert, batch delete and batch update, then the meta menu items, then one entry per
 * BGEntityTool subtype. Those subtypes are created once by reflection and cached in a static list.
 * The base class calls MyGui to draw the toolbar and SetFolded to save the folded state in the
 * shared settings model.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGTableEntitiesBatchToolbar : BGTableEntitiesToolbarA
	{
		private readonly GUIContent onAddContent;
		private readonly GUIContent toolsContent = new GUIContent("", "Utility tools");
		private readonly BGDataProtectionUI dataProtectionUi;


		/// <summary>
		/// Static cache shared by every toolbar. Its instances only supply Title, Description and
		/// IsEnabled; a real run goes through Open, which creates a fresh instance of the same
		/// type.
		/// </summary>
		private static List<BGEntityTool> tools;

		private static List<BGEntityTool> Tools
		{
			get
			{
				if (tools != null)
				{
					return tools;
				}

				tools = new List<BGEntityTool>();
				// A type that cannot be created, such as an abstract one or one without a
				// parameterless constructor, throws here and is skipped by the empty catch.
				var all = BGUtil.GetAllSubTypes(typeof(BGEntityTool));
				foreach (var type in all)
				{
					try
					{
						var tool = (BGEntityTool) Activator.CreateInstance(type);
						if (tool == null)
						{
							continue;
						}

						tools.Add(tool);
					}
					catch
					{
						// ignored
					}
				}

				return tools;
			}
		}

		public BGTableEntitiesBatchToolbar(BGTableEntities table) : base(table, BGSettingsEditor.Model.TBBatchFolded)
		{
			// The tooltip is fixed at construction; MyGui checks the flag again each time it
			// draws.
			onAddContent = new GUIContent("", Meta.IsManagingItsOwnEntities
				? "This meta does not support manual rows adding"
				: "Press to add");
			dataProtectionUi = table.dataProtectionUi;
		}

		protected override void MyGui()
		{
			// Adding is blocked when the meta creates its own rows or when data protection forbids
			// adding to this meta.
			using (BGUsingEditor.DisableGUI(Meta.IsManagingItsOwnEntities || dataProtectionUi.IsAddDisabled(Meta.Id)))
			{
				if (GUILayout.Button(Meta.IsManagingItsOwnEntities
					    ? new GUIContent("", "This meta does not support manual rows adding")
					    : onAddContent
				    , BGStyle.ButtonAdd
				    ))
				{
					BGEditorUtility.CatchException(() =>
					{
						table.AddEntity();
						table.AfterAdding();
					});
				}
			}


			// The whole tools menu is unavailable while data protection paint mode is on.
			using (BGUsingEditor.DisableGUI(dataProtectionUi.PaintEnabled))
			{
				if (GUILayout.Button(toolsContent, BGStyle.Tools, BGEditorUtility.OptionsToolBarButton))
				{
					// Convert to screen coordinates now, while Event.current belongs to this
					// click; the menu callbacks run later and reuse this point to place their
					// popups.
					var mousePos = GUIUtility.GUIToScreenPoint(Event.current.mousePosition);
					var menu = new GenericMenu();

					// && binds tighter than ||, so insert is disabled when batch editing is not
					// allowed, or when delta mode is on and adding is protected.
					if (table.BatchNotAllowed || table.deltaOn && dataProtectionUi.IsAddDisabled(Meta.Id))
					{
						menu.AddDisabledItem(new GUIContent("Batch insert"));
					}
					else
					{
						menu.AddItem(new GUIContent("Batch insert"), false, () =>
						{
							// These locals are captured by the popup closure, so the values typed
							// in survive the popup's repeated redraws. The default position is the
							// end of the table.
							var rowsNumber = 1;
							var atRow = Meta.CountEntities;
							var generateName = false;

							BGPopup.Popup("Batch insert", 300, 105, popup =>
							{
								rowsNumber = EditorGUILayout.IntField("Insert (number of rows)" , rowsNumber, BGStyle.Editor_textField);
								// The label shows the allowed range: with 5 rows it reads "At row
								// (0-5)", and with no rows "At row (0)".
								atRow = EditorGUILayout.IntField("At row (0" +
									(Meta.CountEntities > 0 ? "-" + Meta.CountEntities : "") + ")", atRow, BGStyle.Editor_textField);

								// Name generation is unavailable for metas with EmptyName.
								using (BGUsingEditor.DisableGUI(Meta.EmptyName))
								{
									generateName = EditorGUILayout.Toggle("Generate names", generateName, BGStyle.Editor_toggle);
								}

								if (BGEditorUtility.Button("Insert", 100)) //Insert
								{
									// The conditions passed to CloseIf are a count below 1 and a
									// position outside 0..CountEntities inclusive.
									popup.CloseIf(rowsNumber < 1, "Invalid number of rows $. It should be more than 0", rowsNumber);
									popup.CloseIf(atRow < 0 || atRow > Meta.CountEntities,
										"Invalid 'At row position' parameter $. It should be more or equal to 0 and less or equal than total number of rows", atRow);

									// New rows are always appended at the end first, so prevCount
									// is the index of the first new row. Example: 5 rows, insert 2
									// at row 1: the rows land at 5 and 6, then MoveEntities(5, 1,
									// 2) is called.
									var prevCount = Meta.CountEntities;

									for (var i = 0; i < rowsNumber; i++)
									{
										var entity = table.NewEntity();
										if (generateName)
										{
											entity.Name = BGEditorUtility.GenerateEntityName(Meta, null);
										}
									}
									//move
									if (atRow != prevCount)
									{
										Meta.MoveEntities(prevCount, atRow, rowsNumber);
									}

									popup.Close();

									table.MarkDataDirty();
								}
							}, null, () => mousePos);
						});
					}

					if (table.BatchNotAllowed)
					{
						menu.AddDisabledItem(new GUIContent("Batch delete"));
					}
					else
					{
						menu.AddItem(new GUIContent("Batch delete"), false, () =>
						{
							// Both ends default to 0, the first row. The range is inclusive.
							var startRow = 0;
							var endRow = 0;

							BGPopup.Popup("Batch delete", 300, 105, popup =>
							{
								// With 5 rows the label reads "(0-4)"; with one row or none it
								// reads "(0)".
								startRow = EditorGUILayout.IntField("Start row (0" +
									(Meta.CountEntities > 1 ? "-" + (Meta.CountEntities - 1) : "") + ")", startRow, BGStyle.Editor_textField);
								endRow = EditorGUILayout.IntField("End row (0" +
									(Meta.CountEntities > 1 ? "-" + (Meta.CountEntities - 1) : "") + ")", endRow, BGStyle.Editor_textField);

								// Each redraw returns here until Delete is pressed.
								if (!BGEditorUtility.Button("Delete", 100))
								{
									return;
								}

								// Together these checks require 0 <= startRow <= endRow <
								// CountEntities.
								popup.CloseIf(startRow < 0, "Invalid startRow $. It should be more than 0", startRow);
								popup.CloseIf(startRow >= Meta.CountEntities, "Invalid startRow $. It should be less than total number of rows $", startRow,
									Meta.CountEntities);
								popup.CloseIf(endRow < 0, "Invalid endRow $. It should be more than 0", endRow);
								popup.CloseIf(endRow >= Meta.CountEntities, "Invalid endRow $. It should be less than total number of rows $", endRow,
									Meta.CountEntities);
								popup.CloseIf(startRow > endRow, "StartRow should be less or equal to endRow");


								// The table turns the row range into entities. The set is then
								// deleted in a single call.
								var toDelete = new HashSet<BGEntity>();
								table.GetRowsForBatchDelete(startRow, endRow, toDelete);


								Meta.DeleteEntities(toDelete);
								table.entitySelection.Update();

								popup.Close();

								table.MarkDataDirty(); //mark data dirty
								// The filter is marked dirty too, because the set of rows it works
								// on has changed.
								table.MarkFilterDirty();
							}, null, () => mousePos);
						});
					}

					if (table.BatchNotAllowed)
					{
						menu.AddDisabledItem(new GUIContent("Batch update"));
					}
					else
					{
						menu.AddItem(new GUIContent("Batch update"), false, BGBatchUpdateWindow.OpenBatchUpdateWindow);
					}

					BGEditorUtility.AddMenuItems<BGMenuItemMeta, BGMetaEntity>(menu, true, Meta);

					menu.AddSeparator("");
					foreach (var tool in Tools)
					{
						// A disabled tool is still listed, greyed out and without its description
						// tooltip.
						if (tool.IsEnabled(Meta))
						{
							menu.AddItem(new GUIContent(tool.Title, tool.Description), false, data =>
							{
								// Open is called on the cached instance, but it builds a new
								// instance for this run.
								tool.Open(table.entitySelection, Meta, table.Owner, mousePos);
							}, null);
						}
						else
						{
							menu.AddDisabledItem(new GUIContent(tool.Title));
						}
					}

					menu.ShowAsContext();
				}
			}

			using (BGUsingEditor.DisableGUI(table.SettingsNotAllowed))
			{
				table.settingsGui.Gui();
			}

//no validation - no  toggle
			if (!BGValidation.On && table.onlyNotValid)
			{
				// Validation is off, so the toggle below is disabled. The filter is cleared here
				// so it cannot stay switched on with no way to turn it off.
				table.onlyNotValid = false;
				table.MarkDataDirty();
			}

			using (BGUsingEditor.DisableGUI(!BGValidation.On))
			{
				if (GUILayout.Button(
					new GUIContent("",
						BGValidation.On
							? "Only not valid entities are shown"
							: "Turn on validation to enable this filter"
					),
					table.onlyNotValid
						? BGStyle.NotValidOnlyOn
						: BGStyle.NotValidOnly, BGEditorUtility.OptionsToolBarButton))
				{
					table.onlyNotValid = !table.onlyNotValid;
					table.MarkDataDirty();
				}
			}

			if (GUILayout.Button(new GUIContent("", "Enable/disable filter"),
				table.filterEnabled
					? BGStyle.FilterOn
					: BGStyle.Filter, BGEditorUtility.OptionsToolBarButton))
			{
				// The filter state is saved per meta id. Both the entity filter and the table are
				// marked dirty so the shown rows are rebuilt.
				table.filterEnabled = !table.filterEnabled;
				BGSettingsEditor.Model.SetFilterEnabled(Meta.Id, table.filterEnabled);
				table.entityFilter.MarkDataDirty();
				table.MarkDataDirty();
			}


			using (BGUsingEditor.DisableGUI(dataProtectionUi.PaintEnabled))
			{
				//shortcuts
				var shortCutsController = table.shortCutsController;
				// Not every table has a shortcuts controller, so it may be null.
				shortCutsController?.Gui();
			}

		}

		protected override void SetFolded(bool value)
		{
			// The folded state lives in the global settings model, and the change is broadcast.
			BGSettingsEditor.Model.TBBatchFolded = value;
			BGSettingsEditor.FireChange();
		}
	}
}
