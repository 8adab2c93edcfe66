/*
 * An editor table view lists the sheet-to-meta sync entries of an import structure and lets the
 * user rename, ignore or inspect each one. Each GUI pass first draws a header bar with the overall
 * status, the view toggles, the filter and the auto-correction button. It then draws one of three
 * bodies: the flattened view, the summary grid, or the single table the user drilled into. The
 * summary grid gets its rows from ProviderFunc, which applies the filter text and the invalid-only
 * toggle to the shared list. The fields currentTable, isFlattenView, invalidOnly and filter hold
 * the view state between passes, and the width fields keep column sizes after the user resizes
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;
using static BansheeGz.BGDatabase.BGSyncDataStructure;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGEXTSummaryTable : BGTableView<BGEXTSyncTable>
	{
		    /// <summary>
		    /// Supplies the overall error count for the header and is handed to the auto-correction
		    /// tool.
		    /// </summary>
		    private readonly BGSyncDataStructure structure;
		        /// <summary>
		        /// The full, unfiltered set of rows. ProviderFunc narrows it for display, and
		        /// SwitchTo rewrites the HeightProvider of every entry in it.
		        /// </summary>
		        private readonly List<BGEXTSyncTable> list;
		            /// <summary>
		            /// Built once in the constructor with a reference back to this table, and drawn
		            /// instead of the grid while isFlattenView is true.
		            /// </summary>
		            private readonly BGEXTFlattenSummaryView flattenView;

		                /// <summary>
		                /// When non-null and the flattened view is off, Gui draws only this table's
		                /// own view. ViewFieldsDetails sets it and the header's Back button clears
		                /// it.
		                /// </summary>
		                private BGEXTSyncTable currentTable;

		                    /// <summary>
		                    /// TopHeader forces this back to false whenever the structure reports
		                    /// zero errors.
		                    /// </summary>
		                    private bool invalidOnly;
		                        private bool isFlattenView;
		                            /// <summary>
		                            /// Holds the raw text typed in the header. Rows are matched
		                            /// against it with an ordinal, case-sensitive substring test.
		                            /// </summary>
		                            private string filter;

		                                /// <summary>
		                                /// The column width fields are read and written by the
		                                /// GetWidth and SetWidth lambdas of the columns, so a
		                                /// resized column keeps its width for the life of this
		                                /// object.
		                                /// </summary>
		                                private float numberWidth = 30;
		                                    private float sheetNameWidth = 130;
		                                        private float metaNameWidth = 130;
		                                            private float statusWidth = 260;
		                                                private float disabledWidth = 60;
		                                                    private float fieldDetailsWidth = 120;

		                                                        /// <summary>
		                                                        /// The title captures the row count at construction
		                                                        /// time. For example, 12 tables give "Summary [12]",
		                                                        /// and the title is not recomputed if the list
		                                                        /// changes later.
		                                                        /// </summary>
		                                                        public BGEXTSummaryTable(BGSyncDataStructure structure, List<BGEXTSyncTable> list) : base(string.Format("Summary [{0}]", list.Count))
		                                                        								  {
		                                                        									  this.structure = structure;
		                                                        									      this.list = list;
		                                                        									          flattenView = new BGEXTFlattenSummaryView(this);

		                                                        									              // The body height is the wizard window height minus
		                                                        									              // 80 minus two minimum row heights. For example, a
		                                                        									              // 600-pixel window with an 18-pixel minimum row
		                                                        									              // gives 600 - 80 - 36 = 484, and the cast truncates
		                                                        									              // any fraction.
		                                                        									              HeightProvider = () => (int) (BGImportStructureWizard.I.position.height - 80 - BGEditorUtility.MinRowHeight * 2);
		                                                        									                  // This must follow the HeightProvider assignment,
		                                                        									                  // because SwitchTo(false) copies HeightProvider into
		                                                        									                  // every table. It also repaints
		                                                        									                  // BGImportStructureWizard.I, so the wizard instance
		                                                        									                  // has to exist at this point.
		                                                        									                  SwitchTo(false);

		                                                        									                      Provider = ProviderFunc;

		                                                        									                          // Shows the base class's current row counter as the
		                                                        									                          // row number.
		                                                        									                          Add(new ColumnString("#", table => CurrentRow + "") {GetWidth = () => numberWidth, SetWidth = f => numberWidth = f});
		                                                        									                              Add(new ColumnString("Sheet name", table => table.Meta.sheetName)
		                                                        									                              {
		                                                        										                              GetWidth = () => sheetNameWidth, SetWidth = f => sheetNameWidth = f
		                                                        									                              });
		                                                        									                                  Add(new Column("Meta name")
		                                                        									                                  {
		                                                        										                                  Gui = (table, context) =>
		                                                        										                                                    {
		                                                        											                                                    // The edited name is written straight into
		                                                        											                                                    // table.Meta on every pass, so there is no separate
		                                                        											                                                    // apply step.
		                                                        											                                                    table.Meta.metaName = EditorGUILayout.TextField(table.Meta.metaName, BGStyle.CellLB, context.Options);

		                                                        											                                                        // The highlight marks a meta name that differs from
		                                                        											                                                        // its sheet name, and only for rows that are not
		                                                        											                                                        // ignored. It is drawn only on repaint events, over
		                                                        											                                                        // the rect of the text field just laid out, and the
		                                                        											                                                        // texture coordinates (0,0,1,1) map the whole
		                                                        											                                                        // texture onto that rect.
		                                                        											                                                        if (!table.Meta.disabled && !string.Equals(table.Meta.sheetName, table.Meta.metaName) && BGEditorUtility.EventIsRepaint)
		                                                        												                                                        GUI.DrawTextureWithTexCoords(GUILayoutUtility.GetLastRect(),
		                                                        													                                                                                                  BGEXTSyncTable.CustomNameHighlight,
		                                                        													                                                                                                        new Rect(
		                                                        														                                                                                                    0,
		                                                        														                                                                                                        0,
		                                                        														                                                                                                            1,
		                                                        														                                                                                                            1));
		                                                        										                                              },
		                                                        										                                                  GetWidth = () => metaNameWidth, SetWidth = f => metaNameWidth = f,
		                                                                                                                     IsDisabled = table => table.Meta.disabled
		                                                                                        });
		                                                        										                                              // The revert button copies the sheet name back into
		                                                        										                                              // the meta name. It is disabled once the two names
		                                                        										                                              // are already equal.
		                                                        										                                              Add(new ColumnWithButton("R", () => BGStyle.ButtonRevert, table => "", table =>
		                                                        										                                                {
		                                                        											                                                table.Meta.metaName = table.Meta.sheetName;
		                                                        											                                                    BGEditorUtility.ResetHotControl();
		                                                        										                                                }) {GetWidth = () => BGEditorUtility.MinRowHeight, Tooltip = () => "Revert meta name to default value (sheet name)", IsDisabled = table => table.Meta.metaName == table.Meta.sheetName});
		                                                        										                                                  // Toggling the ignored state goes through
		                                                        										                                                  // SetDisabled. A settings change is fired only when
		                                                        										                                                  // the meta has a DisabledConfig afterwards.
		                                                        										                                                  Add(new ColumnBool("Ignored", table => table.Meta.disabled, (table, b) =>
		                                                        										                                                                                                                   {
		                                                        											                                                                                                                   table.Meta.SetDisabled(b);
		                                                        											                                                                                                                       if (table.Meta.DisabledConfig != null)
		                                                        												                                                                                                                       BGSettingsEditor.FireChange();
		                                                        										                                                        }) {GetWidth = () => disabledWidth, SetWidth = f => disabledWidth = f});


		                                                        										                                              // The status cell uses a fixed order of precedence:
		                                                        										                                              // "Disabled" first, then any error on the table or
		                                                        										                                              // its fields, then Ok.
		                                                        										                                              Add(new Column("Status")
		                                                        										                                              {
		                                                        											                                              Gui = (table, context) =>
		                                                        											                                                    {
		                                                        												                                                    if (table.Meta.disabled)
		                                                        												                                                	    {
		                                                        													                                                    	GUILayout.Label("Disabled", BGStyle.CellLB, context.Options);
		                                                        													                                                    	return;
		                                                        													                                                    }

		                                                        												                                                    var error = table.Meta.ErrorIncludingFields;
		                                                        													                                                    if (error != null)
		                                                        													                                                    {
		                                                        														                                                    // Adds an "Error " prefix unless the text already
		                                                        														                                                    // starts with "error", compared case-insensitively.
		                                                        														                                                    // For example, "missing column" becomes "Error
		                                                        														                                                    // missing column", while "ERROR: bad" is left as is.
		                                                        														                                                    var message = error.StartsWith("Error", StringComparison.OrdinalIgnoreCase) ? error : "Error " + error;
		                                                        														                                                    	// The same message is used as the tooltip, so a long
		                                                        														                                                    	// error that is cut off in the narrow cell can still
		                                                        														                                                    	// be read in full.
		                                                        														                                                    	GUILayout.Label(new GUIContent(message, message), new GUIStyle(BGStyle.CellLB){normal = {textColor = BGEXTSyncTable.RedHighlightColor}}, context.Options);
		                                                        														                                                    	return;
		                                                        														                                                    }

		                                                        													                                                    // "Existing" (green) means the repository already
		                                                        													                                                    // has a meta with this name, and "New" (blue) means
		                                                        													                                                    // the import would create one.
		                                                        													                                                    var exists = BGRepo.I.HasMeta(table.Meta.metaName);
		                                                        													                                                    	GUILayout.Label("Ok (" + (exists ? "Existing" : "New") + ")", new GUIStyle(BGStyle.CellLB){normal = { textColor = exists ? BGEXTSyncTable.GreenHighlightColor : BGEXTSyncTable.BlueHighlightColor }}, context.Options);
		                                                        										                                              },
		                                                        										                                                  GetWidth = () => statusWidth, SetWidth = f => statusWidth = f,
		                                                                                                                      IsDisabled = table => table.Meta.disabled
		                                                                                         });


		                                                        										                                              // Counts this table's ignored fields. Zero shows an
		                                                        										                                              // empty cell instead of "0", so only tables with
		                                                        										                                              // ignored fields stand out.
		                                                        										                                              Add(new Column("I")
		                                                        										                                              {
		                                                        											                                              Gui = (table, context) =>
		                                                        											                                                    {
		                                                        												                                                    int c = table.Meta.fields.Count(data => data.disabled);
		                                                        													                                                    	GUILayout.Label(c <= 0 ? "" : c + "", BGStyle.CellLB, context.Options);

		                                                        													                                                    	// The highlight is drawn only when the table itself
		                                                        													                                                    	// is active; for an ignored table the field-level
		                                                        													                                                    	// count is shown without emphasis.
		                                                        													                                                    	if (!table.Meta.disabled && c > 0)
		                                                        														                                                    	{
		                                                        															                                                    	if (BGEditorUtility.EventIsRepaint)
		                                                        																                                                    	GUI.DrawTextureWithTexCoords(GUILayoutUtility.GetLastRect(), BGEXTSyncTable.CustomNameHighlight, new Rect(0, 0, 1, 1));
		                                                        														        	                                                    }
		                                                        										                                              }, GetWidth = () => 30, Tooltip = () => "Number of ignored fields",
		                                                                                                                      IsDisabled = table => table.Meta.disabled
		                                                                                         });


		                                                        										                                              // Counts fields whose header name differs from their
		                                                        										                                              // field name. The != test is ordinal and
		                                                        										                                              // case-sensitive, so header "Name" with field "name"
		                                                        										                                              // counts as 1.
		                                                        										                                              Add(new Column("O")
		                                                        										                                              {
		                                                        											                                              Gui = (table, context) =>
		                                                        											                                                    {
		                                                        												                                                    int c = table.Meta.fields.Count(data => data.headerName != data.fieldName);
		                                                        													                                                    	GUILayout.Label(c <= 0 ? "" : c + "", BGStyle.CellLB, context.Options);

		                                                        													                                                    	if (!table.Meta.disabled && c > 0)
		                                                        												                                                    	{
		                                                        													                                                    	if (BGEditorUtility.EventIsRepaint)
		                                                        																                                                    	GUI.DrawTextureWithTexCoords(GUILayoutUtility.GetLastRect(), BGEXTSyncTable.CustomNameHighlight, new Rect(0, 0, 1, 1));
		                                                        															                                                    }
		                                                        										                                              }, GetWidth = () => 30, Tooltip = () => "Number of fields with name being overridden",
		                                                                                                                      IsDisabled = table => table.Meta.disabled
		                                                                                         });

		                                                        										                                              // The button label shows the total field count, for
		                                                        										                                              // example "View fields [7]". Clicking it switches
		                                                        										                                              // the body to that table's detail view.
		                                                        										                                              Add(new ColumnWithButton("Fields details", () => BGStyle.CellButton, table => string.Format("View fields [{0}]", table.Meta.fields.Count), ViewFieldsDetails)
		                                                        										                                              {
		                                                        											                                              	GetWidth = () => fieldDetailsWidth, SetWidth = f => fieldDetailsWidth = f
		                                                        										                                              });
		                                                        										  }

		/// <summary>
		/// With no filter and invalidOnly off, this returns the shared list itself rather than a
		/// copy. Otherwise it builds new lists, applying the text filter first and the invalid-only
		/// filter second.
		/// </summary>
		private List<BGEXTSyncTable> ProviderFunc()
		{
			var cur = list;

			if (!string.IsNullOrEmpty(filter))
			{
				cur = cur.Where(table =>
				{
					var meta = table.Meta;

					// A table matches if its meta name or sheet name contains the filter text.
					// Failing that, it matches if any one of its fields does, by field name or
					// header name.
					if (CheckFilter(meta.metaName) || CheckFilter(meta.sheetName)) return true;

					foreach (var fieldData in meta.fields)
						if (CheckFilter(fieldData.fieldName) || CheckFilter(fieldData.headerName))
							return true;

					return false;
				}).ToList();
			}

			if (!invalidOnly) return cur;

			// A table counts as invalid when it has an error on itself or on any of its fields.
			return cur.Where(table => table.Meta.ErrorIncludingFields != null).ToList();
		}

		/// <summary>
		/// This is a plain substring test with no case folding. For example, filter "Item" matches
		/// "ItemSheet" but not "items".
		/// </summary>
		private bool CheckFilter(string toCheck)
		{
			return toCheck?.IndexOf(filter, StringComparison.Ordinal) != -1;
		}

		private void TopHeader()
		{
			BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)}, () =>
			{
				// The Back button appears only in the drill-down state. ExitGUI ends the current
				// pass at once, so the rest of the old layout is not drawn in the same event.
				if (!isFlattenView && currentTable != null && BGEditorUtility.Button("<< Back to summary"))
				{
					currentTable = null;
					GUIUtility.ExitGUI();
				}

				var errorsCount = structure.ErrorsCount;

				GUILayout.Label("Status:", BGStyle.Editor_label);

				if (errorsCount == 0) GUILayout.Label("Ok", BGEXTSyncTable.GreenStyle);
				else GUILayout.Label((errorsCount) + " error(s)", BGEXTSyncTable.RedStyle);

				// The toggles, filter and correction tools are shown only in the summary or
				// flattened view, not while a single table is open.
				if (isFlattenView || currentTable == null)
				{
					BGEditorUtility.Toggle(new GUIContent("Flattened view", "In flattened view, all tables with their fields are shown on the same page"), isFlattenView, SwitchTo);

					// The invalid-only toggle is greyed out when there are no errors. The reset on
					// the next line stops a toggle the user can no longer change from continuing
					// to filter rows.
					using (BGUsingEditor.DisableGUI(errorsCount == 0))
					{
						if (errorsCount == 0 && invalidOnly) invalidOnly = false;
						BGEditorUtility.Toggle("Invalid only", invalidOnly, b =>
						{
							invalidOnly = b;
							// Ends the GUI pass right after the change, so the next pass draws
							// rows from the new filter state.
							BGEditorUtility.ExitGui();
						});
					}

					BGEditorUtility.Label("Filter");
					filter = GUILayout.TextField(filter, BGStyle.Editor_textField, GUILayout.Width(80));
					var notEmpty = !string.IsNullOrEmpty(filter);

					// The clear button is disabled and drawn with its inactive style while the
					// filter is empty.
					using (BGUsingEditor.DisableGUI(!notEmpty))
						if (GUILayout.Button("", notEmpty ? BGStyle.ButtonClearFilterActive : BGStyle.ButtonClearFilter, GUILayout.Width(21)))
							filter = "";

					// Auto-correction is offered only while errors exist, and it runs only after
					// the user confirms the dialog. It works on the repository and the shared
					// structure.
					if (errorsCount > 0)
					{
						GUILayout.Label("Fix all errors to proceed ", BGStyle.Attention, GUILayout.Width(155));
						if (BGEditorUtility.Button("Run auto correction") && BGEditorUtility.Confirm("Auto correction tool will try to fix the errors automatically. Are you sure you want to run it?"))
							new BGEXTAutoCorrectionTool(BGRepo.I, structure).Fix();
					}
				}

				GUILayout.FlexibleSpace();
			});
		}

		/// <summary>
		/// In the flattened view each table's HeightProvider is set to null, which removes the
		/// height limit used in the summary layout. Switching back restores the shared provider,
		/// and the wizard is repainted so the change shows at once.
		/// </summary>
		private void SwitchTo(bool value)
		{
			isFlattenView = value;

			if (isFlattenView)
			{
				foreach (var table in list) table.HeightProvider = null;
			}
			else
				foreach (var table in list) table.HeightProvider = HeightProvider;
			BGImportStructureWizard.I.Repaint();
		}

		/// <summary>
		/// The header is always drawn first. The body is then chosen with the flattened view taking
		/// priority over the drill-down, so a selected currentTable is ignored while flattening is
		/// on.
		/// </summary>
		public override void Gui()
		{
			TopHeader();

			if (isFlattenView)
			{
				flattenView.Gui();
				return;
			}

			if (currentTable == null)
			{
				base.Gui();
				return;
			}

			currentTable.Gui();
		}

		/// <summary>
		/// Stores the chosen table, resets the hot control and ends the current GUI pass. On the
		/// next pass Gui draws the selected table instead of the grid.
		/// </summary>
		private void ViewFieldsDetails(BGEXTSyncTable table)
		{
			currentTable = table;
			BGEditorUtility.ResetHotControl();
			GUIUtility.ExitGUI();
		}
	}
}
