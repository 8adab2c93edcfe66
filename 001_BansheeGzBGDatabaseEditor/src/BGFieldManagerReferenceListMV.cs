/*
 * Edits a field whose per-entity value is a list of BGId values that link the entity to scene
 * objects carrying BGWithId components. The cell button shows two counts, the stored list and the
 * list returned by the field indexer, and it also accepts dropped game objects. Clicking it opens
 * a popup run by Wizard, which switches between the IdsTable listing of IDs and a GameObjectsList
 * of the objects that share one ID. Every change to the list goes through SetValue, so storing the
 * value and notifying watchers always happen together.
 */
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerReferenceListMV : BGFieldManagerA
	{
		private const int PopupWidth = 340;

		public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity,
			BGFieldViewContext fieldContext)
		{
			var typedField = (BGFieldReferenceListMV) field;
			// The stored value is read before the indexer, and a null list counts as 0, so the
			// button can show for example [3/2] when three IDs are stored but the indexer yields a
			// list of two.
			var oldValue = typedField.GetStoredValue(entity.Index)
				;
			var value = typedField[entity.Index];

			var oldCount = oldValue?.Count ?? 0;
			var count = value?.Count ?? 0;


			var clicked = GUILayout.Button($"[{oldCount}/{count}]",
				fieldContext.Last ? BGStyle.CellButton : BGStyle.CellButtonLB, fieldContext.Options);

			//drag area
			BGEditorUtility.DragAreaMulti<GameObject>(GUILayoutUtility.GetLastRect(),
				goList =>
				{
					// Dropped objects are merged into the stored list. An object with no BGWithId
					// gets one through Undo with a fresh ID; otherwise only its first component's
					// ID is used, and IDs already present are skipped.
					var values = typedField.GetStoredValue(entity.Index) ?? new System.Collections.Generic.List<BGId>();
					foreach (var go in goList)
					{
						var components = go.GetComponents<BGWithId>();
						if (components == null || components.Length == 0)
						{
							//let's add new component
							var withId = (BGWithId) Undo.AddComponent(go, typeof(BGWithId));
							withId.Id = BGId.NewId;
							if (!values.Contains(withId.Id)) values.Add(withId.Id);
							continue;
						}

						var id = components[0].Id;
						if (!values.Contains(id)) values.Add(id);
					}

					SetValue(entity, typedField, values);
				});


			if (!clicked) return;

			var wizard = new Wizard(typedField, entity);
			BGPopup.Popup("IDs", PopupWidth, 300, popup =>
			{
				wizard.Gui(popup); //draw ui
			});
		}

		/// <summary>
		/// Shared write path for drag-drop, Add and Delete: the list is stored and then watchers
		/// are told the value changed.
		/// </summary>
		private static void SetValue(BGEntity entity, BGFieldReferenceListMV typedField,
			System.Collections.Generic.List<BGId> list)
		{
			typedField.SetStoredValue(entity.Index, list); //set cached value 
			typedField.FireValueChanged(entity); //all watchers notification
		}


		private class Wizard
		{
			/// <summary>
			/// Static so that transitions and IdsTable's copy effect can reach the current popup;
			/// Gui refreshes it on every call.
			/// </summary>
			public static BGPopup Window;
			private readonly IdsTable table;
			public readonly BGFieldReferenceListMV field;
			public readonly BGEntity entity;
			private GameObjectsList list;
			private string newId;
			private string error;

			public Wizard(BGFieldReferenceListMV field, BGEntity entity)
			{
				this.field = field;
				this.entity = entity;
				table = new IdsTable(this);
			}

			public void Gui(BGPopup popup)
			{
				Window = popup; //remember it

				// While a transition runs it replaces the normal view. Once it has ended and a
				// Repaint event arrives, it is dropped and the pass is exited, so the next pass
				// draws Table or Details directly.
				if (transition != null)
				{
					transition.Gui();

					if (!transition.Ended || !BGEditorUtility.EventIsRepaint) return;
					transition = null;
					BGEditorUtility.ExitGui();
					return;
				}

				if (showDetails)
				{
					Details();
				}
				else
				{
					Table();
				}
			}


			public void GoTable()
			{
				showDetails = false;
				// showDetails is switched before the transition is built. GoDetails differs only
				// in passing false and in creating the object list first, which Details needs.
				transition = new BGWizardTransition(Table, Details, true, () => PopupWidth, Window);
			}

			public void GoDetails(BGId id)
			{
				list = new GameObjectsList(id);
				showDetails = true;
				transition = new BGWizardTransition(Table, Details, false, () => PopupWidth, Window);
			}

			private void Table()
			{
				BGEditorUtility.Horizontal(() =>
				{
					newId = EditorGUILayout.TextField(newId, BGStyle.Editor_textField);
					if (GUILayout.Button("Add", BGStyle.Button, GUILayout.Width(40)))
					{
						error = null;
						if (!BGId.TryParse(newId, out var id))
						{
							error = "Can not parse ID";
						}
						else
						{
							var list = field.GetStoredValue(entity.Index) ?? new System.Collections.Generic.List<BGId>();
							// Find returns the matching ID, and a non-empty result means the typed
							// ID is already in the list.
							var idExists = !list.Find(id1 => id1 == id).IsEmpty;
							if (idExists)
							{
								error = "ID already added";
							}
							else
							{
								list.Add(id);
								SetValue(entity, field, list);
								// The table shows a snapshot of the list, so it has to be rebuilt
								// after the list changes.
								table.ReBuild();
							}
						}
					}
				});
				if (error != null) GUILayout.Label(error, BGStyle.Attention);

				table.Gui();
			}

			private void Details()
			{
				if (GUILayout.Button("<< Back", BGStyle.Button))
				{
					GoTable();
				}

				list.Gui();
			}

			private bool showDetails;
			private BGWizardTransition transition;
		}

		private class GameObjectsList : BGListView<BGWithId>
		{
			public GameObjectsList(BGId id) : base("Game Objects", () => BGWithId.GetAll(id))
			{
			}

			
			protected override void ItemUi(BGWithId item, GUIStyle guiStyle, bool isCurrent)
			{
				var result = GUILayout.Button(new GUIContent(item.gameObject.name,
						"Click to ping the object in Hierarchy window"),
					BGStyle.CellButton);
				if (!result) return;
				EditorGUIUtility.PingObject(item.gameObject);
			}
		}

		private class IdsTable : BGTableView<BGIdValue>
		{
			private readonly BGFieldReferenceListMV field;
			private readonly int index;


			public IdsTable(Wizard wizard) : base("IDs and components")
			{
				field = wizard.field;
				index = wizard.entity.Index;

				UseScrollView = true;

				ReBuild();

				Add(new IdColumn());
				Add(new Column("Ping")
				{
					Gui = (value, context) =>
					{
						// Ping and N are disabled when no loaded component carries the ID, that
						// is, when components is 0.
						using (BGUsingEditor.DisableGUI(value.components == 0))
						{
							if (GUILayout.Button(guiContent, BGStyle.CellButton, context.Options))
							{
								var withId = BGWithId.Get(value.id);
								if (withId != null) EditorGUIUtility.PingObject(withId.gameObject);
							}
						}
					},
					Tooltip = () => "Ping the first GameObject",
					GetWidth = () => 40
				});
				Add(new Column("N")
				{
					Gui = (value, context) =>
					{
						using (BGUsingEditor.DisableGUI(value.components == 0))
						{
							// The label shows the count followed by '>' when it is above zero, so
							// 2 becomes '2>'. Clicking it opens the details view for that ID.
							if (!GUILayout.Button(
								new GUIContent(value.components + (value.components > 0 ? ">" : ""),
									"Click to review GameObjects with current ID"),
								BGStyle.CellButtonLB,
								context.Options)) return;
						}

						wizard.GoDetails(value.id);
					},
					Tooltip = () => "Number of currently loaded components with this ID",
					GetWidth = () => 40
				});
				Add(new ColumnWithButton("D", () => BGStyle.ButtonDelete, value => "",
						delegate(BGIdValue value)
						{
							// Deleting removes every copy of the ID and stores null instead of an
							// emptied list, so removing the only ID writes null.
							var list = field.GetStoredValue(index);
							list?.RemoveAll(id => id == value.id);
							SetValue(field.Meta.GetEntity(index), field, list?.Count == 0 ? null : list);
							ReBuild();
						})
					{
						Tooltip = () => "Delete ID",
						GetWidth = () => BGEditorUtility.MinRowHeight
					}
				);
			}

			public override void Gui()
			{
				base.Gui();
				effect?.Process();
			}


			/// <summary>
			/// Builds one row per stored ID with the count of its loaded components, treating a
			/// null result as 0. Provider returns this snapshot until the next ReBuild.
			/// </summary>
			public void ReBuild()
			{
				var storedValue = field.GetStoredValue(index);

				var valueList = new System.Collections.Generic.List<BGIdValue>();
				if (storedValue != null)
					foreach (var id in storedValue)
					{
						var withId = BGWithId.GetAll(id);
						valueList.Add(new BGIdValue(id, withId?.Count ?? 0));
					}


				Provider = () => valueList;
			}

			private static readonly GUIContent guiContent = new GUIContent("Ping", "Ping the first component");
			private static BGEditorUtility.EditorFloatingEffect effect;

			private class IdColumn : Column
			{
				public IdColumn() : base("ID")
				{
					GetWidth = () => 220;
					UseGuiMethod = true;
				}

				private static readonly GUIContent guiContent = new GUIContent("C", "Copy ID to clipboard");

				public override void OnGui(BGIdValue row, BGFieldViewContext context)
				{
					// The ID label takes the cell width minus 25 so that the copy button fits on
					// the same row.
					const int buttonWidth = 25;

					GUILayout.Label(row.id.ToString(), BGStyle.CellLB,
						BGEditorUtility.GetOptions(context.Width - buttonWidth, context.Height));

					var result = GUILayout.Button(guiContent, BGStyle.CellButton,
						BGEditorUtility.GetOptions(buttonWidth, context.Height));

					if (!result) return;
					BGEditorUtility.CopyToClipboard(row.id.ToString());
					effect = new BGEditorUtility.EditorFloatingEffect(Wizard.Window, "Id is copied!", 0.3f);
					effect.OnFinish += () => { effect = null; };
					effect.Start(Event.current.mousePosition);
				}
			}
		}

		private class BGIdValue
		{
			public readonly BGId id;
			public readonly int components;

			public BGIdValue(BGId id, int components)
			{
				this.id = id;
				this.components = components;
			}
		}
	}
}
