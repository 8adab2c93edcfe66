/*
 * Draws a single BGId reference cell that links an entity to a BGWithId component in the scene.
 * The shared generic Edit lays out optional select and clear buttons, an ID button that copies the
 * ID, a drop area that assigns IDs from dragged game objects, and a paste button. Feedback
 * messages run as a static floating effect, which PostProcess advances until it finishes. Find
 * gathers all BGWithId components, preferring a reflected Unity call and falling back to walking
 * the loaded scenes.
 */
using System;
using System.Reflection;
using UnityEditor;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerReferenceToUnityObject: BGFieldManagerReferenceA<BGWithId>, BGFieldManagerA.FieldPostProcessor
	{
		static BGEditorUtility.EditorFloatingEffect effect;

		public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
		{
			var typedField = (BGFieldReferenceToUnityObject)field;
			var storedValue = typedField.GetStoredValue(entity.Index); //store early to prevent subsequent load
			var value = typedField[entity.Index]; //and this will call status load
			
			
			// The ping action selects the resolved object. The S button is disabled while value is
			// null, so the action is not called then.
			Edit(typedField,entity,fieldContext, storedValue,value
				,storedValue.ToString()
				,() =>
				{
					EditorGUIUtility.PingObject(value.gameObject);
					Selection.activeGameObject=  value.gameObject;
				});
		}
		
		
		
		
		
		public static void Edit<T>(BGFieldCachedA<T, BGId> typedField, BGEntity entity, BGFieldViewContext fieldContext
			,BGId storedValue, T value, string buttonText
			, Action ping)
		{
			

			// count is the number of square buttons: 1 for paste, or 3 with select and clear once
			// an ID is stored. showClear is true when those three would not fit, and then select
			// and clear are hidden. For example, with a row height of 20 and a width of 50, 50 <
			// 60, so the ID button gets 50 - 20 = 30.
			var loaded = !storedValue.IsEmpty;

			var showClear = false;
			var spaceWithoutButton = BGEditorUtility.MinRowHeight;

			var count = 1; 
			if (loaded)
			{
				count += 2; 
				showClear = fieldContext.Width < count * BGEditorUtility.MinRowHeight;
			}


			// ping button if any
			if (loaded && !showClear)
			{
				using (BGUsingEditor.DisableGUI(value==null))
				{
					//let's draw 'S' button
					var clicked = GUILayout.Button(
								new GUIContent("S", "Click to select Game Object in Hierarchy window"),
								BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, value!=null),
								BGEditorUtility.GetOptions(BGEditorUtility.MinRowHeight, fieldContext.Height)
							)
						;

					if (clicked)
					{
						ping();
					}
				}
			}



			//the id button itself
			var buttonWidth =
				showClear ? fieldContext.Width - spaceWithoutButton : fieldContext.Width - BGEditorUtility.MinRowHeight * count;
			

			var options = BGEditorUtility.GetOptions(buttonWidth, fieldContext.Height);
			if (!loaded)
			{
				using (BGUsingEditor.DisableGUI(true))
				{
					GUILayout.Button("None", BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, false), options);
				}
			}
			else
			{
				var clicked = GUILayout.Button(
					new GUIContent(buttonText, "Click to copy ID to clipboard"),
					BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last), options);
				if (clicked)
				{
					BGEditorUtility.CopyToClipboard(buttonText);
					StartEffect($"Id is copied");
				}
			}



			//let's make our rect droppable
			BGEditorUtility.DragArea<GameObject>(GUILayoutUtility.GetLastRect(), go => AddOrSetId(typedField, entity, go));

			
			//clear button if any
			if (loaded && !showClear)
			{
				//let's draw 'C' button
				var clicked = GUILayout.Button(
							new GUIContent("C", "Click to clear ID value"),
							BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last),
							BGEditorUtility.GetOptions(BGEditorUtility.MinRowHeight, fieldContext.Height)
						)
					;

				if (clicked)
				{
					BGEditorUtility.Confirm("Are you sure you want to clear ID value?", () => { typedField.ClearValue(entity.Index); });
				}
			}


			//paste button
			var value1 = BGEditorUtility.GetClipboardValue();
			// Clipboard text that cannot be parsed yields an empty ID, which both the tooltip and
			// the click treat as invalid.
			var id = BGId.Parse(value1);
			var clipboardMessage = id.IsEmpty ? "Value is not valid id " : "Value is valid id";
			var clicked2 = GUILayout.Button(new GUIContent("P", $"Click to paste the value from clipboard [{value1}] {clipboardMessage}"),
				BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last),
				BGEditorUtility.GetOptions(BGEditorUtility.MinRowHeight, fieldContext.Height));
			if (clicked2)
			{
				if (id.IsEmpty)
				{
					StartEffect("Id is not valid!!!", true);
				}
				else
				{
					typedField.SetStoredValue(entity.Index, id);
					StartEffect("Id is pasted");
				}
			}
		}

		private static MethodInfo method;
		private static bool methodLoaded;


		public static BGWithId[] Find()
		{
			try
			{
				// methodLoaded makes the reflection lookup run only once. If that lookup fails,
				// later calls go straight to FindDefault.
				if (method == null && !methodLoaded)
				{
					methodLoaded = true;

					var methods = typeof(UnityEngine.Object).GetMethod("FindObjectsOfType", new[] {typeof(bool)});
					if (methods != null) method = methods.MakeGenericMethod(typeof(BGWithId));
				}

				// Passing true asks Unity to include inactive objects. Any exception falls through
				// to FindDefault.
				if (method != null) return method.Invoke(null, new object[] {true}) as BGWithId[];
			}
			catch
			{
				//ignore
			}

			return FindDefault();
		}

		private static BGWithId[] FindDefault()
		{
			var list = new System.Collections.Generic.List<BGWithId>();

			// Only loaded scenes are walked, and inactive children are included so the result
			// matches the reflected call.
			for (var i = 0; i < SceneManager.sceneCount; i++)
			{
				var scene = SceneManager.GetSceneAt(i);
				if (!scene.isLoaded) continue;

				foreach (var go in scene.GetRootGameObjects())
				{
					list.AddRange(go.GetComponentsInChildren<BGWithId>(true));
				}
			}

			return list.ToArray();
		}


		/// <summary>
		/// An object without BGWithId gets one through Undo with a new ID. With one component, its
		/// ID is stored. With several, a context menu lets the user pick which ID to store.
		/// </summary>
		private static void AddOrSetId<T>(BGFieldCachedA<T, BGId> typedField, BGEntity entity, GameObject go)
		{
			var withIds = go.GetComponents<BGWithId>();
			if (withIds == null || withIds.Length == 0)
			{
				var withId = (BGWithId) Undo.AddComponent(go,typeof(BGWithId));
				withId.Id = BGId.NewId;
				typedField.SetStoredValue(entity.Index, withId.Id);
			}
			else if (withIds.Length == 1)
			{
				typedField.SetStoredValue(entity.Index, withIds[0].Id);
			}
			else
			{
				//more than one BGWithId component
				var menu = new GenericMenu();
				foreach (var id in withIds)
				{
					menu.AddItem(new GUIContent(id.Id.ToString()), false, () => { typedField.SetStoredValue(entity.Index, id.Id); });
				}

				menu.ShowAsContext();
			}
		}

		/*
		 * efefect
		 */
		private static void StartEffect(string message, bool error = false)
		{
			// Only one effect exists at a time, so a new message replaces any message still
			// showing.
			effect = new BGEditorUtility.EditorFloatingEffect(BGRepoWindow.Instance, message, 0.3f)
			{
				Error = error
			};
			effect.Start(Event.current.mousePosition);
		}

		public void PostProcess()
		{
			// When Process returns false the effect has ended, and it is released.
			if (effect == null) return;

			if (!effect.Process())
			{
				effect = null;
			}
		}
	}
}
