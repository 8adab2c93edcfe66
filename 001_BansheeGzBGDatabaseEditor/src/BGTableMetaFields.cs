/*
 * Builds an editor table with one row per field of a meta entity, where the columns show or edit
 * each field's properties and the id column opens a per-field context menu. The Provider lambda
 * asks the meta for its fields, keeps those whose name contains the header filter text, and hands
 * the rest to the pager for slicing. Each column width and the pager size are stored in the
 * BGSettingsEditor model, and every write is followed by FireChange. Deleting a field, or a field
 * flagged as added, throws MetaStructureChanged out of the GUI pass. The context menu covers
 * reordering, changing the type, button text providers and string formatters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGTableMetaFields : BGTableView<BGField>
	{
		private string newFieldName;
		/// <summary>
		/// Cached string type; only fields whose value type equals it can be chosen as the name
		/// field.
		/// </summary>
		private static readonly Type StringType = typeof(string);

		/// <summary>
		/// Set from outside through FieldWasAdded and consumed by Gui on the next Repaint event,
		/// which clears it and then throws MetaStructureChanged.
		/// </summary>
		private bool fieldWasAdded;
		private readonly BGFieldChooser fieldChooser;
		public bool FieldWasAdded
		{
			set { fieldWasAdded = value; }
		}

		/// <summary>
		/// Buffer handed to meta.FindFields on every Provider call.
		/// </summary>
		private readonly List<BGField> fieldsList = new List<BGField>();

		/// <summary>
		/// Gets its item count from meta.CountFields, the total number of fields, not the filtered
		/// count.
		/// </summary>
		private readonly BGPager<BGField> pager;
		/// <summary>
		/// Edited by SimpleFilter in AdditionalHeader; null or empty disables filtering, otherwise
		/// any case-insensitive substring of the field name matches.
		/// </summary>
		private string filterValue;



		/// <summary>
		/// Passes nulls to the base and then assigns Provider and the columns itself; isView only
		/// reaches the id column, where it hides "Change field type".
		/// </summary>
		public BGTableMetaFields(BGMetaEntity meta, bool isView) : base(null, null)
		{
			UseScrollView = true;
			fieldChooser = new BGFieldChooser(meta);
			//pager
			pager = new BGPager<BGField>(()=>meta.CountFields)
			{
				SizeGetter = () => BGSettingsEditor.Model.FieldsCount,
				SizeSetter = val =>
				{
					// Ignores a value that is already stored, so redundant sets fire no change
					// event.
					if (BGSettingsEditor.Model.FieldsCount == val) return;
					// Non-positive page sizes fall back to 30, so both 0 and -5 become 30.
					if (val <= 0) val = 30;
					BGSettingsEditor.Model.FieldsCount = val;
					BGSettingsEditor.FireChange();
				}
			};
			// Order matters: fetch all fields, then filter by name, then page, so the pager slices
			// the filtered list.
			Provider = () =>
			{
				var res = meta.FindFields(fieldsList);
				//filter out by field name
				if (!string.IsNullOrEmpty(filterValue)) res = res.Where(field => field.Name.IndexOf(filterValue, StringComparison.OrdinalIgnoreCase) != -1).ToList();
				return pager.Filter(res);
			};
			Provider();

			Add(new ColumnFieldIdWithMenu(meta, isView)
			{
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldId,
				SetWidth = (width) =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldId = width;
					BGSettingsEditor.FireChange();
				}
			});
			Add(new FieldNameColumn());
			// Shows the field's physical position in the meta, not its position in the filtered
			// page.
			Add(new ColumnInt("#", field => field.Meta.GetFieldIndex(field.Id))
			{
				IsServiceColumn = true,
				Tooltip = () => "Physical row index",
				GetWidth = () => Mathf.Max(BGEditorUtility.MinRowHeight, ((meta.CountFields-1).ToString() ?? "").Length * 10)
			});

			Add(new ColumnBool("System", field => field.System)
			{
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldIsSystem,
				SetWidth = (width) =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldIsSystem = width;
					BGSettingsEditor.FireChange();
				},
				Tooltip = () => "Is this field system"
			});
			// Displays ReadonlyFinal but writes UserDefinedReadonly; the toggle is locked when the
			// field is ReadOnly or the whole meta is user-defined readonly.
			Add(new ColumnBool("Readonly", field => field.ReadonlyFinal, (field, b) => field.UserDefinedReadonly = b)
			{
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldReadonly,
				SetWidth = (width) =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldReadonly = width;
					BGSettingsEditor.FireChange();
				},
				Tooltip = () => "Is this field readonly. Currently, this setting affects code generator only (you still can change the value using basic API). Code generator generates classes for CodeGen addon, MonoBehaviour classes and actions/units for Playmaker, Bolt, FlowCanvas",
				IsDisabled = field => field.ReadOnly || field.Meta.UserDefinedReadonly
			});
			Add(new ColumnBool("Required", field => field.Required, (field, b) => field.Required = b)
			{
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldRequired,
				SetWidth = (width) =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldRequired = width;
					BGSettingsEditor.FireChange();
				},
				Tooltip = () => "Is this field required",
				IsDisabled = field => field.System || !field.ValueType.IsClass
			});
			Add(new Column("Is name?")
			{
				Gui = (field, context) =>
				{
					// The name field id comes from the editor settings for this meta, not from the
					// meta itself.
					var nameFieldId = BGSettingsEditor.Model.GetNameFieldId(meta.Id);
					// The stored id wins only if it is non-empty, still exists in the meta and
					// points to a string field; otherwise BGFieldEntityName.IsName decides which
					// field is the name.
					var isName = !nameFieldId.IsEmpty && meta.HasField(nameFieldId) && meta.GetField(nameFieldId).ValueType == StringType ? field.Id == nameFieldId : BGFieldEntityName.IsName(field);
					var style = context.ColumnIndex == context.ColumnsCount - 1 ? BGStyle.CellToggle : BGStyle.CellToggleLB;
					var newVal = EditorGUI.Toggle(GUILayoutUtility.GetRect(context.Width, BGEditorUtility.MinRowHeight, style, GUILayout.Width(context.Width)), isName, style);
					// Checking a field that is not the built-in entity name stores its id;
					// unchecking, or checking the entity name field, stores Empty, so the built-in
					// name field becomes the name again through the fallback above.
					if (isName != newVal) BGSettingsEditor.Model.SetNameFieldId(meta.Id, newVal && !BGFieldEntityName.IsName(field) ? field.Id : BGId.Empty);
				},
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldIsName,
				SetWidth = (width) =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldIsName = width;
					BGSettingsEditor.FireChange();
				},
				Tooltip = () => "Is this field used as entity name. This setting affects Unity Editor only.",
				IsDisabled = field => field.ValueType != StringType
			});

			// The built-in entity name field is shown as "entityName(string)" instead of its
			// DisplayName.
			Add(new ColumnString("Type", field => field is BGFieldEntityName ? "entityName(string)" : field.DisplayName)
			{
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldType,
				SetWidth = (width) =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldType = width;
					BGSettingsEditor.FireChange();
				},
				Tooltip = () => "Field's type"
			});
			Add(new ColumnWithButton("Comment", () => BGStyle.CellButtonLB, field=>field.Comment, field =>
			{
				BGPopup.Popup("Edit comment", 500, 300, popup =>
				{
					// Writes straight to field.Comment on every popup GUI pass, so edits apply
					// without a confirm step.
					field.Comment = EditorGUILayout.TextArea(field.Comment, new GUIStyle(BGStyle.Editor_textArea) {stretchHeight = true, stretchWidth = true});
				});
			})
			{
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldComment,
				SetWidth = (width) =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldComment = width;
					BGSettingsEditor.FireChange();
				},
				Tooltip = () => "Comment for a field"
			});
			Add(new ColumnString("Default value", field=>field.DefaultValue, (field, value) => field.DefaultValue = value)
			{
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldDefault,
				SetWidth = (width) =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldDefault = width;
					BGSettingsEditor.FireChange();
				},
				Tooltip = () => "Default field value as string (should be a valid value, convertible from string)"
			});
			Add(new ColumnString("Addon", field=>field.Addon)
			{
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldAddon,
				SetWidth = (width) =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldAddon = width;
					BGSettingsEditor.FireChange();
				},
				Tooltip = () => "Is this field is used by addon"
			});
			Add(new Column("Settings")
			{
				Gui = (field, context) =>
				{
					// The settings text and the edit callback come from the manager that
					// fieldChooser finds for the field's runtime type.
					fieldChooser.WithManager(field.GetType(),
						manager =>
						{
							var settings = manager.SettingsToString(field);

							if (field.CustomStringFormatSupported)
							{
								// Guards against a null SettingsToString result before the
								// formatter suffix is appended.
								settings = settings ?? "";
								settings += " CustomStringFormatter=" + field.CustomStringFormatterTypeAsString;
							}

							if (field.CustomEditorTypeAsString != null)
							{
								settings = settings ?? "";
								settings += " CustomEditor=" + field.CustomEditorTypeAsString;
							}

							// A null callback means this field type has nothing to edit, so no
							// settings button is drawn.
							var editSettings = manager.GetEditSettings();

							var width = context.Width;
							try
							{
								//settings
								if (editSettings != null)
								{
									// GUI.enabled is saved and restored around the button so
									// disabling it does not leak into later cells.
									var enabled = GUI.enabled;
									//system fields cannot be changed
									GUI.enabled = !field.System || BGLocalizationUglyHacks.IsLocaleField(field);
									// The button is a square of row height; the label then gets
									// the remaining width.
									context.Set(context.Height, context.Height);
									var button = GUILayout.Button("", BGStyle.Settings, context.Options);
									GUI.enabled = enabled;
									context.Set(width - context.Height, context.Height);
									if (button)
									{
										editSettings(field);
									}
								}
								var style = context.ColumnIndex == context.ColumnsCount - 1 ? BGStyle.Cell : BGStyle.CellLB;
								//type settings
								using(BGUsingEditor.DisableGUI(true))
								{
									// Drawn with GUI disabled so the label is display-only; its
									// tooltip repeats the full text in case the cell is too
									// narrow.
									GUILayout.Label(new GUIContent(settings, settings), style, context.Options);
								}
							}
							finally
							{
								// Restores the original width in finally, so later columns keep
								// the right size even if drawing throws.
								context.Set(width, context.Height);
							}
						});
				},
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldSettings,
				SetWidth = (width) =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldSettings = width;
					BGSettingsEditor.FireChange();
				},
				Tooltip = () => "Field's settings"
			});
			// Delete is disabled for system and addon fields and asks for confirmation first.
			Add(new ColumnWithButton("D", ()=>BGStyle.ButtonDelete, field => "", field => BGEditorUtility.Confirm(BGUtil.Format("Are you sure you want to delete ($) field? All values for this field will be lost", field.Name), () =>
			{
				field.Delete();
				BGEditorUtility.ResetHotControl();
				// Thrown after the delete so the current GUI pass stops instead of drawing rows
				// from the old field list.
				throw new BGMetaManagerA.MetaStructureChanged();
			}))
			{
				IsServiceColumn = true,
				GetWidth = () => BGEditorUtility.MinRowHeight,
				IsDisabled = field => field.System || !string.IsNullOrEmpty(field.Addon),
				Tooltip = () => "Delete"
			});
			// The "add" action opens the new-field dialog with this table passed in.
			OnAdd = (() => BGNewFieldManager.Open(this, meta, null));
		}

		private static bool IsSystemOrAddon(BGField field)
		{
			return field.System || !string.IsNullOrEmpty(field.Addon);
		}

		/// <summary>
		/// True only for the system relation of a nested meta that links it to its owner;
		/// FieldNameColumn uses this to keep that field's name editable.
		/// </summary>
		private static bool IsNestedRelation(BGField field)
		{
			return field.System && string.IsNullOrEmpty(field.Addon) && field is BGFieldRelationSingle && field.Meta is BGMetaNested && ((BGMetaNested) field.Meta).OwnerRelationId == field.Id;
		}

		protected class ColumnFieldIdWithMenu : ColumnIdWithMenu
		{
			private readonly bool isView;

			/// <summary>
			/// When isView is true, AddChangeFieldType adds nothing to the menu.
			/// </summary>
			public ColumnFieldIdWithMenu(BGMetaEntity meta, bool isView) : base(meta)
			{
				this.isView = isView;
			}

			protected override void AddMenuItems(BGId val, Vector2 mousePos, GenericMenu menu)
			{
				// val is the id of the row's field; its index is read once and reused by the move
				// and swap actions below.
				var field = Meta.GetField(val);
				var fieldIndex = Meta.GetFieldIndex(val);
				var fieldManager = BGFieldManagerA.GetManager(field.GetType(), true);


				AddChangeFieldType(menu, field);
				menu.AddSeparator("");
				//reorder
				menu.AddItem(new GUIContent("Reorder fields"), false, () =>
				{
					var table = new BGReorderFieldsTable(Meta)
					{
						HeightProvider = () => 400
					};
					BGPopup.Popup("Reorder fields", 300, 400, popup => { table.Gui(); }, null, () => mousePos);
				});
				//move 1 row up
				if (fieldIndex > 0) menu.AddItem(new GUIContent("Move 1 row up"), false, data =>
				{
					Meta.SwapFields(fieldIndex, fieldIndex - 1);
					//call later after reordering
					RemoveHotControlRequest = true;
				});
				else menu.AddDisabledItem(new GUIContent("Move 1 row up"));

				//move 1 row down
				if (fieldIndex < Meta.CountFields - 1) menu.AddItem(new GUIContent("Move 1 row down"), false, data =>
				{
					Meta.SwapFields(fieldIndex, fieldIndex + 1);
					//call later after reordering
					RemoveHotControlRequest = true;
				});
				else menu.AddDisabledItem(new GUIContent("Move 1 row down"));

				//move
				menu.AddItem(new GUIContent("Move to row # \u200E"), false, data =>
				{
					var newRow = 0;
					var transferFocus = new BGTableFocusController.TransferFocus();
					BGPopup.Popup("Move to row", 300, 100, popup =>
					{
						transferFocus.Start();
						newRow = EditorGUILayout.IntField("Move to row #(0-" + (Meta.CountFields-1) + ")", newRow, BGStyle.Editor_textField);
						transferFocus.End();
						if (BGEditorUtility.Button("Move", 100))
						{
							// Picking the current position or an index outside 0..CountFields-1 is
							// checked before any swap.
							popup.CloseIf(newRow == fieldIndex, "Field is already at position # $", newRow);
							popup.CloseIf(newRow < 0 || newRow >= Meta.CountFields, "Invalid row number- it should be in range (0,$)", Meta.CountFields - 1);
							if (newRow < fieldIndex)
							{
								// Moving up, from index 4 to 1, swaps (4,3), (3,2) and (2,1), so
								// the field ends at 1 and the fields at 1..3 shift down by one.
								for (var i = fieldIndex; i > newRow; i--)  Meta.SwapFields(i, i-1);
							}
							else
							{
								// Moving down, from index 1 to 3, swaps (1,2) and (2,3).
								for (var i = fieldIndex; i < newRow; i++) Meta.SwapFields(i, i+1);
							}
							popup.Close();
						}
					}, null, () => mousePos);
				}, null);

				//swap
				menu.AddItem(new GUIContent("Swap with row # \u200E"), false, data =>
				{
					var newRow = 0;
					var transferFocus = new BGTableFocusController.TransferFocus();
					BGPopup.Popup("Swap fields", 300, 100, popup =>
					{
						transferFocus.Start();
						newRow = EditorGUILayout.IntField("Swap with row #(0-" + (Meta.CountFields - 1) + ")", newRow, BGStyle.Editor_textField);
						transferFocus.End();
						if (BGEditorUtility.Button("Swap", 100))
						{
							popup.CloseIf(newRow == fieldIndex, "Field is already at position # $", newRow);
							popup.CloseIf(newRow < 0 || newRow >= Meta.CountFields, "Invalid row number- it should be in range (0,$)", Meta.CountFields - 1);
							Meta.SwapFields(fieldIndex, newRow);
							popup.Close();
						}
					}, null, () => mousePos);
				}, null);

				//custom button text provider - need to create meta structure- that's why it is here, not in settings (meta is not ready at that time)
        if (fieldManager is BGFieldManagerWithButtonI)
        {
         	menu.AddSeparator("");
	        menu.AddItem(new GUIContent("Custom button text provider "+(BGSettingsEditor.Model.Id2FieldConfig.ContainsKey(field.Id) ? "[created]" : "[not set]")), false, data =>
	        {
	        	// Lists every BGButtonTextProviderI implementation except the graph and
	        	// nested-with-meta-reference providers; the null inserted at index 0 stands for
	        	// "[none]".
	        	var options = BGUtil.GetAllImplementations(typeof(BGButtonTextProviderI), type => type != typeof(BGButtonTextProviderGraph) && type != typeof(BGButtonTextProviderNestedWithMetaReference));
		        options.Insert(0, null);
		        var currentOption = 0;
						BGFieldConfigModel fieldConfig = BGSettingsEditor.Model.Id2FieldConfig.TryGetValue(field.Id, out fieldConfig) ? fieldConfig : null;
						if (fieldConfig != null && !string.IsNullOrEmpty(fieldConfig.BTProviderClass))
						{
							var index = options.FindIndex(type => type != null && type.FullName == fieldConfig.BTProviderClass);
							// A match is always at index 1 or higher because of the leading null,
							// so a stored class that is not found leaves the selection at
							// "[none]".
							if (index > 0) currentOption = index;
						}

						BGPopup.Popup("Custom button text provider", 500, 300, popup =>
						{
							// Read again on every popup GUI pass so the Enabled toggle's add or
							// remove shows up at once.
							fieldConfig = BGSettingsEditor.Model.Id2FieldConfig.TryGetValue(field.Id, out fieldConfig) ? fieldConfig : null;
							BGEditorUtility.Toggle("Enabled", fieldConfig != null, b =>
							{
								// Enabling creates an empty config for the field id; disabling
								// removes it along with its mode, class, parameters and graph.
								if (b) BGSettingsEditor.Model.Id2FieldConfig.Add(field.Id, new BGFieldConfigModel());
								else BGSettingsEditor.Model.Id2FieldConfig.Remove(field.Id);
								BGSettingsEditor.FireChange();
							});
							if (fieldConfig != null)
							{
								//type
								var mode = (BGFieldConfigModel.BTModeEnum) EditorGUILayout.EnumPopup("Provider type", fieldConfig.BTMode, BGStyle.Editor_MiniPopup);
								if (mode != fieldConfig.BTMode)
								{
									fieldConfig.BTMode = mode;
									BGSettingsEditor.FireChange();
								}
								switch (fieldConfig.BTMode)
								{
									case BGFieldConfigModel.BTModeEnum.Class:
										// Labels use the provider attribute's name, prefixed
										// "[BuiltIn] " when flagged, or the full type name when
										// the attribute is absent.
										var newOption = EditorGUILayout.Popup("Class", currentOption, options.ConvertAll(type =>
										{
											if(type == null) return "[none]";
											var attribute = BGUtil.GetAttribute<BGButtonTextProviderAttribute>(type);
											return attribute == null? type.FullName :(attribute.BuiltIn ? "[BuiltIn] " :"")+ attribute.Name;
										}).ToArray(), BGStyle.Editor_MiniPopup);
										if (newOption != currentOption)
										{
											currentOption = newOption;
											// Stores the full type name, or null for "[none]", and
											// clears the parameters so values entered for the old
											// class are dropped.
											fieldConfig.BTProviderClass = currentOption == 0 ? null : options[currentOption].FullName;
											fieldConfig.BTParameters.Clear();
											BGSettingsEditor.FireChange();
										}
										string message;
										string help = null;
										BGButtonTextProviderI providerInstance = null;
										// Status checks in order: class name set, type resolvable,
										// type implements BGButtonTextProviderI.
										if (string.IsNullOrEmpty(fieldConfig.BTProviderClass)) message = "ERROR: Class is not set";
										else
										{
											var type = BGUtil.GetType(fieldConfig.BTProviderClass);
											if (type == null) message = "ERROR: Class is not found";
											else if (!typeof(BGButtonTextProviderI).IsAssignableFrom(type)) message = "ERROR: Class does not implement BGButtonTextProviderI interface";
											else
											{
												var attribute = BGUtil.GetAttribute<BGButtonTextProviderAttribute>(type);
												if (attribute != null) help = attribute.Description;
												try
												{
													// The instance is only needed to read its parameter
													// names; a constructor failure is logged.
													providerInstance = (BGButtonTextProviderI) Activator.CreateInstance(type);
												}
												catch (Exception e)
												{
													Debug.LogException(e);
												}
												message = "OK!";
											}
										}
										EditorGUILayout.LabelField("Status", message);
										if (help != null)
										{
											BGEditorUtility.HelpBox(help);
										}
										//Parameters
										if (providerInstance is BGButtonTextProviderWithParameters && ((BGButtonTextProviderWithParameters)providerInstance).Parameters is var parameters && parameters != null && parameters.Length > 0)
										{
											foreach (var parameter in parameters)
											{
												fieldConfig.BTParameters.TryGetValue(parameter, out var value);
												BGEditorUtility.TextField("Parameter[" + parameter + "]", value, s =>
												{
													// Clearing a parameter's text removes its key
													// instead of storing an empty string.
													if (string.IsNullOrEmpty(s)) fieldConfig.BTParameters.Remove(parameter);
													else fieldConfig.BTParameters[parameter] = s;
													BGSettingsEditor.FireChange();
												});
											}
										}
										break;
									case BGFieldConfigModel.BTModeEnum.Graph:
										if (BGEditorUtility.Button("Edit graph"))
										{
											BGCalcGraph graph = null;
											// With no stored JSON a new graph is created with the
											// String type code; otherwise the stored graph is
											// loaded.
											if (string.IsNullOrEmpty(fieldConfig.BTGraph))
											{
												graph = BGCalcGraph.NewGraph(BGCalcTypeCodeRegistry.String);
											}
											else
											{
												graph = BGCalcGraph.ExistingGraph();
												graph.FromJsonString(fieldConfig.BTGraph);
											}

											// The popup closes before the graph window opens; the
											// window's callback serializes the graph back into
											// BTGraph.
											popup.Close();
											var context = new BGCalcGraphViewContext(graph, BGCalcTypeCodeRegistry.String, default(BGCalcGraphTypeEnum));
											BGCalcWindow.OpenWindow(context, () =>
											{
												fieldConfig.BTGraph = graph.ToJsonString();
												BGSettingsEditor.FireChange();
											});
										}

										break;
									default:
										// Any mode other than Class or Graph throws.
										throw new ArgumentOutOfRangeException();
								}
							}
						}, null, () => mousePos);
					}, null);
                } 

		        menu.AddSeparator("");
				    // Formatters are offered only when StoredValueIsTheSameAsValueType is true;
				    // otherwise the item is shown disabled.
				    if (field.StoredValueIsTheSameAsValueType)
				    {
					    var formatter = field.CustomStringFormatterTypeAsString;
					    menu.AddItem(new GUIContent("Custom string formatter [" + (string.IsNullOrEmpty(formatter) ? "None":formatter) + "]"), false, data =>
					    {
						    var genericType = typeof(BGStringFormatter<>);
						    // Finds every type implementing BGStringFormatter<T> where T equals
						    // the field's value type; index 0 is again a null meaning "None".
						    var allImplementations = BGUtil.GetTypes(impl => impl.GetInterfaces().Any(i => i.IsGenericType && i.GetGenericTypeDefinition() == genericType && i.GetGenericArguments()[0] == field.ValueType));
						    allImplementations.Insert(0, null);
						    int index;
						    if (string.IsNullOrEmpty(formatter)) index = 0;
						    else
						    {
							    index = allImplementations.FindIndex(type => type != null && string.Equals(type.FullName, formatter));
							    // A stored formatter name that no type matches shows as "None".
							    if (index < 0) index = 0;
						    }
						    BGPopup.Popup("Custom string formatter", 500, 200, popup =>
                        	{
                        		// Refreshed from the field each pass so the Type and Status labels
                        		// follow the latest selection.
                        		formatter = field.CustomStringFormatterTypeAsString;
                        		
                        		BGEditorUtility.HelpBox("Custom string formatter is C# class, implementing BGStringFormatter<T> interface, which can be used to provide custom string representation of field's value.It will be used for Excel/GoogleSheets cells values.");
                        		EditorGUILayout.LabelField("Type", string.IsNullOrEmpty(formatter) ? "None" : formatter);
                        		EditorGUILayout.LabelField("Status", string.IsNullOrEmpty(formatter) ? "None" : (field.CustomStringFormatSupported ? "Ok (loaded)." : "Error (can not be loaded)"));
                        		// A count of 1 means the list holds only the "None" entry, so a
                        		// warning is shown and the popup draws nothing more.
                        		if (allImplementations.Count == 1)
                        		{
                        			BGEditorUtility.HelpBox("There is no classes in your project, which implements BGStringFormatter<"+field.ValueType.FullName+"> interface", MessageType.Warning);
                        			return;
                        		}
                        		var newVal = EditorGUILayout.Popup("String Formatter", index, allImplementations.ConvertAll(type => type == null ? "None" : type.FullName).ToArray(), BGStyle.Editor_MiniPopup);
						    	if (index != newVal)
						    	{
						    		// Choosing "None" clears the setting; any other choice stores
						    		// the type's full name on the field.
						    		field.CustomStringFormatterTypeAsString = newVal == 0 ? null : allImplementations[newVal].FullName;
						    		index = newVal;
						    	}
							}, null, () => mousePos);
					     },null);
				    }
				    else
				    {
				    	menu.AddDisabledItem(new GUIContent("Custom string formatter [not supported]"));	
				    }
                // Appends items from BGMenuItemField-based menu extensions for this field.
                BGEditorUtility.AddMenuItems<BGMenuItemField, BGField>(menu, true, field);
			}

			private void AddChangeFieldType(GenericMenu menu, BGField field)
			{
				if (isView) return;
				// Unsupported fields get a disabled item whose tooltip says why.
				if (!BGChangeFieldTypeWindow.IsFieldSupported(field))
				{
					menu.AddDisabledItem(new GUIContent("Change field type", "This field does not support type changing"));
					return;
				}

				menu.AddItem(new GUIContent("Change field type"), false, () => { BGChangeFieldTypeWindow.OpenChangeFieldTypeWindow(field); });
			}
		}

		private class FieldNameColumn : Column
		{
			public FieldNameColumn() : base("Name")
			{
				UseGuiMethod = true;
				GetWidth = () => BGSettingsEditor.Model.ColumnWidthFieldName;
				SetWidth = width =>
				{
					BGSettingsEditor.Model.ColumnWidthFieldName = width;
					BGSettingsEditor.FireChange();
				};
				Tooltip = () => "Unique field name";
				// Locked for the built-in entity name field and for system or addon fields, but
				// the nested owner relation stays editable.
				IsDisabled = f => (f is BGFieldEntityName || IsSystemOrAddon(f)) && !IsNestedRelation(f);
			}

			public override void OnGui(BGField field, BGFieldViewContext context)
			{
				var name = field.Name;
				// DelayedTextField returns the new text only when the edit is committed, so
				// renaming does not run on every keystroke.
				var newVal = EditorGUILayout.DelayedTextField(name, context.Last ? BGStyle.Cell : BGStyle.CellLB, context.Options);
				if (!string.Equals(name, newVal))
				{
					// The exception is handled by CatchException, with GUIUtility.ExitGUI passed
					// as its second argument.
					BGEditorUtility.CatchException(() =>
					{
						// The name is validated with the rule used for new meta objects; an error
						// message is thrown as an exception so the field keeps its old name.
						var err = BGUtil.CheckNameForNewMetaObject(newVal);
						if (err != null) throw new Exception(err);
						field.Name = newVal;
					}, GUIUtility.ExitGUI);
				}
			}
		}

		public override void Gui()
		{
			// Throwing only on Repaint keeps the flag alive through Layout and input events, so it
			// is consumed exactly once.
			if (fieldWasAdded && BGEditorUtility.EventIsRepaint)
			{
				fieldWasAdded = false;
				throw new BGMetaManagerA.MetaStructureChanged();
			}
			base.Gui();
		}

		protected override void AdditionalHeader()
		{
			// The header row holds the name filter (width 80), the pager controls and a flexible
			// space that pushes them left.
			BGEditorUtility.Horizontal(new GUIStyle(BGStyle.TableBack) {padding = new RectOffset(0, 0, 1, 1)},
				() =>
				{
					BGEditorUtility.SimpleFilter(ref filterValue, 80);
					pager.Gui();
					GUILayout.FlexibleSpace();
				});
		}
	}
}
