/*
 * Lets the user replace a field with one of a different type while keeping its ID, name and
 * position. OpenChangeFieldTypeWindow rejects unsupported fields through IsFieldSupported. OnGUI
 * and Gui then let the user pick a target type in a popup, which stores the chosen description,
 * its manager and that manager's add handler on the window. Pressing the change button passes a
 * creator callback to ChangeFieldType. That method builds the new field in a throwaway repo,
 * copies each entity's value through its string form, deletes the old field and clones the new one
 * back into the original meta. The popup and button callbacks repaint and close the window through
 * the static instance, so opening a second window makes them act on the newer one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGChangeFieldTypeWindow : EditorWindow
	{
		private BGField field;

		private BGNewFieldManager.FieldDescription newFieldType;
		private BGFieldManagerA manager;
		private BGFieldManagerA.AddHandler addHandler;


		private static BGChangeFieldTypeWindow instance;

		public static void OpenChangeFieldTypeWindow(BGField field)
		{
			if (BGEditorUtility.ShowInfo(!IsFieldSupported(field), "This field can not change it's type")) return;

			instance = CreateInstance<BGChangeFieldTypeWindow>();
			instance.titleContent = new GUIContent("Change type");
			instance.field = field;

			instance.newFieldType = null;
			instance.manager = null;
			instance.addHandler = null;

			instance.Show();
		}

		private void OnGUI()
		{
			// The field can be deleted elsewhere while the window stays open, so drawing stops
			// here instead of reading a dead field.
			if (field == null || field.IsDeleted)
			{
				BGEditorUtility.UniformStyle(() => GUILayout.Label("Please, re-open this window, cause the context was lost.", BGStyle.Attention));
				return;
			}

			BGEditorUtility.WindowLayout("Change field type", Gui);
		}

		void Gui()
		{
			GUILayout.Label("Current field : " + field.FullName, BGStyle.Editor_label);
			GUILayout.Label("Current field type : " + field.DisplayName, BGStyle.Editor_label);

			//New type     select button
			BGEditorUtility.Horizontal(() =>
			{
				GUILayout.Label("New type : ", BGStyle.Editor_label);
				GUILayout.FlexibleSpace();
				string label = newFieldType == null ? "[Select]" : newFieldType.Name;
				// Before a type is chosen the button keeps a fixed 100 px width; after that it is
				// sized to fit the chosen type's name.
				if (BGEditorUtility.Button(label, newFieldType == null ? 100 : (int) BGStyle.Button.CalcSize(new GUIContent(label)).x))
				{
					// Locale field types are left out of the choices, which matches
					// IsFieldSupported refusing locale fields as sources.
					List<BGNewFieldManager.FolderWithFieldsDescription> folders = BGNewFieldManager.GetFieldDescriptors(type => !BGLocalizationUglyHacks.IsLocaleField(type));
					// Used only to highlight the field's present type in the popup until a new
					// type has been picked.
					BGNewFieldManager.FieldDescription currentField = GetCurrentField(folders);
					BGNewFieldManager.CurrentField = null;


					BGPopup.Popup("Select type", 800, 600, popup =>
					{
						GUILayout.Label("Available field types", BGStyle.TableBack);
						for (int i = 0; i < folders.Count; i++)
						{
							BGNewFieldManager.ShowFolder(folders[i], 200, newFieldType ?? currentField, description =>
							{
								newFieldType = description;
								manager = BGFieldManagerA.GetManager(newFieldType.FieldType, false);
								addHandler = manager.GetAddHandler();

								popup.Close();
								instance.Repaint();
							});
						}
					});
				}

				//change type
				using (BGUsingEditor.DisableGUI(newFieldType == null))
				{
					if (GUILayout.Button("Change field type", BGStyle.Button, GUILayout.Width(120)))
					{
						try
						{
							ChangeFieldType(field, m =>
							{
								BGField f;

								// When the manager supplies an add handler, that handler creates
								// the field in the temporary meta using the extra parameters
								// entered below, so the result is fetched back by the old name;
								// otherwise the field is built directly.
								if (addHandler != null)
								{
									addHandler.AddField(m, field.Name, newFieldType.FieldType);
									f = m.GetField(field.Name);
								}
								else
								{
									f = BGUtil.Create<BGField>(newFieldType.FieldType, false, m, field.Name);
								}

								return f;
							});
						}
						catch (Exception e)
						{
							// ExitGUIException is Unity's way of aborting a GUI pass and must
							// propagate; any other error is shown and the window stays open.
							if (e is ExitGUIException) throw;
							BGEditorUtility.ShowInfo("Error: " + e.Message, true);
							return;
						}

						instance.Close();
					}
				}
			});


			if (addHandler != null)
			{
				BGEditorUtility.Horizontal(() =>
				{
					GUILayout.Label("Additional parameters", BGStyle.TableName);
					GUILayout.FlexibleSpace();
				});

				BGEditorUtility.Vertical(BGStyle.TableBack, () => addHandler.OnGui(field.Meta, newFieldType.FieldType));
			}

			BGEditorUtility.HelpBox("1) Very few field types combinations have valid convertible values. " +
			                        "In most cases values are not convertible, meaning the values will be lost and the effect will be" +
			                        " the same as deleting old field and creating the new field with the same ID and name but with different type" +
			                        Environment.NewLine + "2) All keys and indexes, containing the field, will be removed", MessageType.Warning);

		}

		public static void ChangeFieldType(BGField field, Func<BGMetaEntity, BGField> createFunc)
		{
			// The new field is built in a throwaway repo so it can carry the old name while the
			// old field still exists in the real meta.
			BGRepo tmpRepo = new BGRepo();
			BGMetaRow meta = new BGMetaRow(tmpRepo, "temp");
			BGField newField = createFunc(meta);

			//make a copy of all values
			field.Meta.ForEachEntity(entity =>
			{
				// Each entity is recreated with its original ID and its value is written at the
				// same Index; a value that fails to convert is skipped, so that entity gets
				// nothing from the copy.
				meta.NewEntity(entity.Id);

				try
				{
					string s = field.ToString(entity.Index);
					newField.FromString(entity.Index, s);
				}
				catch
				{
					// ignored
				}
			});

			int position = field.Index;
			BGMetaEntity metaEntity = field.Meta;

			// The old field is deleted before the clone goes in, and its ID is then copied onto
			// the new field so the replacement keeps the old ID.
			field.Delete();
			BGPrivate.SetField(newField, "id", field.Id);
			newField.CloneTo(metaEntity);


			//Move
			for (int i = metaEntity.CountFields - 1; i > position; i--)
			{
				// Moves the last field down one slot per swap until it reaches the old position;
				// for example, with 5 fields and position 1 the swaps are (4,3), (3,2) and (2,1).
				metaEntity.SwapFields(i, i - 1);
			}
		}

		/// <summary>
		/// Matches on the exact runtime type, so a subclass does not match its base type's
		/// descriptor; returns null when no folder lists the type.
		/// </summary>
		BGNewFieldManager.FieldDescription GetCurrentField(List<BGNewFieldManager.FolderWithFieldsDescription> folders) =>
			folders
				.SelectMany(folder => folder.Fields.Where(fieldDescription => field.GetType() == fieldDescription.FieldType))
				.FirstOrDefault();


		/// <summary>
		/// Refuses entity-name, nested, system, add-on and locale fields, plus the field that a
		/// nested meta uses as its owner relation.
		/// </summary>
		public static bool IsFieldSupported(BGField field)
		{
			if (field is BGFieldEntityName) return false;
			if (field is BGFieldNested) return false;
			if (field.System) return false;
			if (!string.IsNullOrEmpty(field.Addon)) return false;
			if (BGLocalizationUglyHacks.IsLocaleField(field)) return false;

			//field uses meta owner logic
			if (field.Meta is BGMetaNested meta && field.Id == meta.OwnerRelationId) return false;
			return true;
		}

	}
}
