using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using BansheeGz.BGDatabase;

namespace BansheeGz.BGDatabase.Editor
{
	/// <summary>
	/// Dropdown for picking a field type to add. Lists only named, non-deprecated types that have a
	/// descriptor, sorted by name.
	/// </summary>
	public class BGFieldChooser
	{
		//will be invoked when something has changed in a control
		public event Action OnChange;

		/// <summary>
		/// Setting a type not in the list yields -1 from IndexOf, which clears the selection.
		/// </summary>
		public Type FieldType
		{
			get
			{
				if (newFieldIndex >= 0) return fieldTypes[newFieldIndex];
				return null;
			}
			set
			{
				// Null clears the index but leaves onAddHandler unchanged and raises no OnChange.
				if (value == null)
				{
					newFieldIndex = -1;
				}
				else
				{
					SetCurrent(fieldTypes.IndexOf(value));
				}
			}
		}

		BGFieldManagerA.AddHandler onAddHandler;

		public BGFieldManagerA.AddHandler OnAddHandler => onAddHandler;


		readonly List<string> fieldNames = new List<string>();

		readonly List<Type> fieldTypes = new List<Type>();

		//currently selected  value
		private int newFieldIndex = -1;

		private readonly BGMetaEntity meta;

		public BGFieldChooser(BGMetaEntity meta, Predicate<Type> filter = null)
		{
			this.meta = meta;

			List<Type> fieldTypes = BGField.FieldTypes.FindAll(type =>
			{
				//filter fields that do not have a Descriptor
				if (!BGUtil.HasAttribute<BGField.FieldDescriptor>(type, false)) return false;

				//we need to ignore system fields, so we need to detect this somehow.
				//here are some options:
				//1) create an instance of a field and check fields 'system' and 'Addon' flag, but
				//that's terrible in a performance wise.
				//2) Add a [HideInGui] attribute to a system fields and check this attribute. it's too much work now,
				//when we have 2 system fields per model: "entity name" and "prefab name", but maybe in a future we'd also
				//have some special fields like "W/H/D", "X/Y/Z" etc.


				BGField.FieldDescriptor descriptor = BGEditorUtility.GetAttribute<BGField.FieldDescriptor>(type);

				//filter all descriptors, that do not have name. i.e. built in fields
				if (string.IsNullOrEmpty(descriptor.Name)) return false;

				//filter all descriptors, that are not supported
				if ((descriptor.DeprecatedNote ?? "") != "") return false;

				return filter == null || filter(type);
			});

			//there is no need to seriously optimize since we do it only once,
			//but why not
			HashSet<string> typeNames = new HashSet<string>();
			// Menu items and button labels are display names, so a duplicate name would make two
			// types impossible to tell apart; it throws at construction.
			foreach (Type type in fieldTypes)
			{
				string typeName = BGAttribute.GetName(type);
				if (!typeNames.Add(typeName))
				{
					throw new BGException("Display name ($) for field ($) is not unique", typeName,type.FullName);
				}
			}



			//sort
			fieldTypes.Sort((type, type1) => string.Compare(BGEditorUtility.GetAttribute<BGField.FieldDescriptor>(type).Name, BGEditorUtility.GetAttribute<BGField.FieldDescriptor>(type1).Name, StringComparison.Ordinal));

			//populate
			this.fieldTypes.AddRange(fieldTypes);


			// Folder prefix makes GenericMenu show a submenu, e.g. "Unity/Vector3".
			fieldNames.AddRange(fieldTypes.ConvertAll(type =>
			{
				string folder = BGEditorUtility.GetAttribute<BGField.FieldDescriptor>(type).Folder;

				return (string.IsNullOrEmpty(folder) ? "" : folder + "/") + BGAttribute.GetName(type);
			}));
		}

		/// <summary>
		/// Same index does nothing, so OnChange fires only on a real change. Out-of-range indexes
		/// clear the selection.
		/// </summary>
		void SetCurrent(int index)
		{
			if (newFieldIndex == index) return;

			if (index >= 0 && index < fieldTypes.Count)
			{
				newFieldIndex = index;

				// With no manager for the type, onAddHandler keeps its earlier value.
				WithManager(fieldTypes[newFieldIndex], manager => { onAddHandler = manager.GetAddHandler(); });
			}
			else
			{
				newFieldIndex = -1;
				onAddHandler = null;
			}

			OnChange?.Invoke();
		}


		//show gui
		public void Gui(string label = null, GUIStyle style = null, GUILayoutOption[] options = null, bool showAdditional = true)
		{
			BGEditorUtility.Horizontal(() =>
			{
				// Only whether label is null matters; the text shown is always "Type".
				if (label != null) BGEditorUtility.Label("Type", 46);

				var val = newFieldIndex >= 0 ? BGAttribute.GetName(fieldTypes[newFieldIndex]) : "[Select]";

				if (GUILayout.Button(val, style ?? BGStyle.Button, options ?? new [] {GUILayout.ExpandWidth(true)}))
				{
					var menu = new UnityEditor.GenericMenu();

					for (var i = 0; i < fieldNames.Count; i++)
					{
						// The index is passed as menu data, and the callback runs after the menu
						// closes, outside this GUI pass.
						menu.AddItem(new GUIContent(fieldNames[i]), newFieldIndex == i, data => SetCurrent((int) data), i);
					}

					menu.ShowAsContext();
				}
			});

			if (showAdditional && newFieldIndex >= 0)
			{
				if (onAddHandler != null)
				{
					if (onAddHandler.HasGUI)
					{
						Type fieldType = fieldTypes[newFieldIndex];
						WithManager(fieldType, manager1 =>
						{
							BGEditorUtility.Vertical(BGStyle.Pane, () => onAddHandler.OnGui(meta, fieldType));
						});
					}
				}
			}

		}


		public void WithManager(Type fieldType, Action<BGFieldManagerA> action, Action noManagerAction = null)
		{
			var manager = BGFieldManagerA.GetManager(fieldType, false);
			if (manager == null)
			{
				noManagerAction?.Invoke();
			}
			else
			{
				action(manager);
			}
		}
	}
}
