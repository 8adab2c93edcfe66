/*
 * Keeps a browser-like back/forward history of places visited in the database editor, and draws
 * the toolbar buttons and drop-down menus that walk through it. The back list has its newest entry
 * at the end. The forward list has its next entry at index 0. When a list already holds ten
 * entries, the entry at index 0 is removed before the new one is added. A button or menu pick
 * pushes the current table onto the opposite list, pops the target, and calls NavigateClean, which
 * goes through Navigate to select the meta and entity on the database tab. Failures appear as a
 * floating message that only the origin which raised it draws, through ProcessEffect.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public static class BGEntityNavigation
	{
		/// <summary>
		/// Origin of the last started message; ProcessEffect draws the shared effect only for a
		/// caller passing this same origin.
		/// </summary>
		private static EffectOrigin effectOrigin;

		public enum EffectOrigin
		{
			Buttons,
			TableRelation,
			Inspector
		}

		/// <summary>
		/// One shared message instance; StartEffect points it at the focused window and the current
		/// mouse position each time it starts.
		/// </summary>
		private static readonly BGEditorUtility.EditorFloatingEffect effect = new BGEditorUtility.EditorFloatingEffect(null, "", 0.8f);

		/// <summary>
		/// Newest entry is last; the Back button pops from the end.
		/// </summary>
		private static readonly List<BGEntityPointer> backQueue = new List<BGEntityPointer>();
		/// <summary>
		/// Next entry is at index 0; the Forward button pops from there and AddForward inserts
		/// there.
		/// </summary>
		private static readonly List<BGEntityPointer> forwardQueue = new List<BGEntityPointer>();

		private const int Max = 10;

		/// <summary>
		/// Set by the menu callbacks so the next Repaint event in Gui ends the GUI pass with
		/// ExitGUI.
		/// </summary>
		private static bool refreshGui;

		/// <summary>
		/// Set to true only for the duration of NavigateClean, and reset in a finally block even if
		/// navigation throws.
		/// </summary>
		public static bool IgnoreNavigation { get; set; }


		/// <summary>
		/// Switches the window to tab 0 and asks the database pane to select the meta, entity and
		/// optional owner. Any exception, including a closed window, becomes a floating message at
		/// the origin instead of propagating. The repaint runs either way.
		/// </summary>
		public static void Navigate(BGMetaEntity meta, BGEntity entity, EffectOrigin origin, BGEntity owner = null)
		{
			try
			{
				if (!BGRepoWindow.Active) throw new Exception("BGDatabase window is not opened");

				var tabbedView = BGRepoWindow.Instance.TabbedView;
				if (tabbedView.SelectedTab != 0)
					tabbedView.SelectedTab = 0;

				var paneDatabase = tabbedView.PaneDatabase;

				paneDatabase.Select(meta, entity, owner);
			}
			catch (Exception e)
			{
				StartEffect("Can not navigate: " + (string.IsNullOrEmpty(e.Message) ? "unknown error" : e.Message), origin);
			}

			BGRepoWindow.RepaintInstance();
		}


		public static void AddBack(BGId metaId, BGId entityId)
		{
			AddBack(new BGEntityPointer(metaId, entityId));
		}


		/// <summary>
		/// Example: with back list [A, B], a pointer for B's meta is dropped, while a pointer for
		/// meta C gives [A, B, C].
		/// </summary>
		private static void AddBack(BGEntityPointer pointer)
		{
			//do not add if we navigated between metas without entities
			if (BGEditorPrefs.IgnoreNavigationHistoryWithoutEntity)
				if (pointer.EntityId.IsEmpty)
					return;
			
			//do not add if last entry has same meta
			if (backQueue.Count > 0 && Equals(backQueue[backQueue.Count - 1].MetaId, pointer.MetaId)) return;

			if (backQueue.Count >= Max) backQueue.RemoveAt(0);
			backQueue.Add(pointer);
		}


		public static void AddForward(BGId metaId, BGId entityId)
		{
			AddForward(new BGEntityPointer(metaId, entityId));
		}


		/// <summary>
		/// Mirrors AddBack at the front of the list: the same-meta check looks at index 0, and new
		/// pointers go in at index 0.
		/// </summary>
		private static void AddForward(BGEntityPointer pointer)
		{
			if (BGEditorPrefs.IgnoreNavigationHistoryWithoutEntity)
				if (pointer.EntityId.IsEmpty)
					return;

			//do not add if first entry has same meta
			if (forwardQueue.Count > 0 && Equals(forwardQueue[0].MetaId, pointer.MetaId)) return;

			// The removal at index 0 runs before the insert at index 0, so a full list loses its
			// current front entry and the new pointer takes that place.
			if (forwardQueue.Count >= Max) forwardQueue.RemoveAt(0);
			forwardQueue.Insert(0, pointer);
		}

		public static void ClearForward()
		{
			forwardQueue.Clear();
		}


		/// <summary>
		/// Resolves the pointer to its meta and entity and navigates with the Buttons origin; for a
		/// nested pointer, the owner entity is passed too.
		/// </summary>
		private static void NavigateClean(BGEntityPointer target)
		{
			IgnoreNavigation = true;
			try
			{
				var meta = target.GetMeta(null);
				var entity = target.GetEntity(null);
				Navigate(meta, entity, EffectOrigin.Buttons, (target as BGEntityNestedPointer)?.GetOwner());
			}
			finally
			{
				IgnoreNavigation = false;
			}
		}

		public static void Gui(BGTableEntities table)
		{
			if (BGEditorPrefs.DisableNavigationButtons) return;
			
			// ExitGUI aborts the rest of this OnGUI pass, so nothing more is drawn from the
			// history state that the menu callback changed.
			if (BGEditorUtility.EventIsRepaint && refreshGui)
			{
				refreshGui = false;
				GUIUtility.ExitGUI();
			}
			
			using (BGUsingEditor.DisableGUI(backQueue.Count == 0))
			{
				if (GUILayout.Button(new GUIContent("", backQueue.Count > 0 ? GetToolTip(backQueue[backQueue.Count - 1], true) : ""), BGStyle.NavBack, BGEditorUtility.GetOptions(24, 18)))
				{
					// The current table goes to forward history first, so Forward can return to
					// it.
					AddForward(table);
					if (backQueue.Count > 0)
					{
						var pointer = backQueue[backQueue.Count - 1];
						backQueue.RemoveAt(backQueue.Count - 1);
						NavigateClean(pointer);
					}
				}
				// The menu lists back entries newest first.
				if (GUILayout.Button("", BGStyle.NavMore, BGEditorUtility.GetOptions(8, 18)))
				{
					var menu = new GenericMenu();
					for (var i = backQueue.Count - 1; i >= 0; i--)
					{
						var index = i;
						var pointer = backQueue[index];
						menu.AddItem(GetName(pointer), false,
							() =>
								{
									// The current table is pushed first, then entries newer than
									// the chosen one go to the forward list newest-first; each insert
									// goes to the front, so the one just after the chosen entry ends
									// up at index 0 and the current table last.
									AddForward(table);

									for (var j = backQueue.Count - 1; j > index; j--)
									{
										AddForward(backQueue[j]);
									}

									// Removes the chosen entry and everything newer, from the end
									// down. Example: back [A, B, C, D] with B picked leaves [A]
									// and navigates to B.
									for (var j = backQueue.Count - 1; j >= index; j--)
									{
										backQueue.RemoveAt(j);
									}

									NavigateClean(pointer);
									
									refreshGui = true;
								});
					}
					menu.ShowAsContext();
				}
			}

			GUILayout.Space(1);
			using (BGUsingEditor.DisableGUI(forwardQueue.Count == 0))
			{
				if (GUILayout.Button(new GUIContent("", forwardQueue.Count > 0 ? GetToolTip(forwardQueue[0], false) : ""), BGStyle.NavForward, BGEditorUtility.GetOptions(24, 18)))
				{
					AddBack(table);
					if (forwardQueue.Count > 0)
					{
						var id = forwardQueue[0];
						forwardQueue.RemoveAt(0);
						NavigateClean(id);
					}
				}
				if (GUILayout.Button("", BGStyle.NavMore, BGEditorUtility.GetOptions(8, 18)))
				{
					var menu = new GenericMenu();
					// The menu lists forward entries next-first.
					for (var i = 0; i < forwardQueue.Count; i++)
					{
						var index = i;
						var pointer = forwardQueue[index];
						menu.AddItem(GetName(pointer), false,
							() =>
							{
								// The current table goes to back history first, then the entries
								// before the chosen one in order, so the entry just before it ends
								// up newest in back history.
								AddBack(table);

								for (var j = 0; j < index; j++)
								{
									AddBack(forwardQueue[j]);
								}

								// Removes from the chosen index down to 0. Example: forward [X, Y,
								// Z] with Z picked adds table, X, Y to back history and leaves
								// forward empty.
								for (var j = index; j >= 0; j--)
								{
									forwardQueue.RemoveAt(j);
								}

								NavigateClean(pointer);
								
								refreshGui = true;
							});
					}
					menu.ShowAsContext();
				}
			}

			GUILayout.Space(1);
		}


		/// <summary>
		/// Records the table's meta and last edit-requested entity. For a nested table with no such
		/// entity, it records the owner's id instead, which NavigateClean later passes to Navigate.
		/// </summary>
		public static void AddForward(BGTableEntities table)
		{
			if (table is BGTableNested table1)
			{
				if (table.LastEditRequestEntityId.IsEmpty)
				{
					AddForward(new BGEntityNestedPointer(table.Meta.Id, table1.Owner.Id));
					return;
				}
			}

			AddForward(table.Meta.Id, table.LastEditRequestEntityId);
		}


		public static void AddBack(BGTableEntities table)
		{
			if (table is BGTableNested table1)
			{
				if (table.LastEditRequestEntityId.IsEmpty)
				{
					AddBack(new BGEntityNestedPointer(table.Meta.Id, table1.Owner.Id));
					return;
				}
			}

			AddBack(table.Meta.Id, table.LastEditRequestEntityId);
		}


		/// <summary>
		/// Label is "MetaName[EntityName]", with each part left out if it can't be resolved, and
		/// "Unknown pointer" if neither resolves.
		/// </summary>
		private static GUIContent GetName(BGEntityPointer pointer)
		{
			var result = "";
			var metaEntity = pointer.GetMeta(null);
			if (metaEntity != null)
			{
				result += metaEntity.Name;
			}

			var entity = pointer.GetEntity(null);
			if (entity != null)
			{
				result += "[" + BGEditorUtility.GetEntityName(entity) + "]";
			}

			return new GUIContent(result.Length > 0 ? result : "Unknown pointer");
		}


		/// <summary>
		/// Empty when the meta can't be resolved. The entity name is added only when the meta is
		/// not still waiting for lazy loading, so GetEntity is not called for unloaded metas.
		/// </summary>
		private static string GetToolTip(BGEntityPointer lastTarget, bool back)
		{
			var result = "";
			var metaEntity = lastTarget.GetMeta(null);
			if (metaEntity != null)
			{
				result = (back ? "Back" : "Forward") + " to " + metaEntity.Name;
				if (!metaEntity.LazyLoadingEnabledAndNotLoadedYet)
				{
					var entity = lastTarget.GetEntity(null);
					if (entity != null) result += "." + BGEditorUtility.GetEntityName(entity);
				}
			}

			return result;
		}


		public static void ProcessEffect(EffectOrigin origin)
		{
			if (effectOrigin != origin) return;

			effect.Process();
		}

		/// <summary>
		/// Returns false, leaving the click to the caller, when right-click navigation is off or
		/// the button isn't 1 (right). Otherwise it takes the click even with no target and shows a
		/// message instead.
		/// </summary>
		public static bool OnNavigationButtonPressed(BGMetaEntity targetMeta, EffectOrigin origin = EffectOrigin.Inspector)
		{
			if (BGEditorPrefs.DisableRightClickNavigation) return false;
			
			if (Event.current.button != 1) return false;

			if (targetMeta == null)
				StartEffect("Can not navigate: meta is not set", origin);
			else
				Navigate(targetMeta, null, origin);

			return true;
		}

		/// <summary>
		/// Same as the meta overload, but navigates to the entity's own meta with that entity
		/// selected.
		/// </summary>
		public static bool OnNavigationButtonPressed(BGEntity targetEntity, EffectOrigin origin = EffectOrigin.Inspector)
		{
			if (BGEditorPrefs.DisableRightClickNavigation) return false;
			
			if (Event.current.button != 1) return false;

			if (targetEntity == null)
				StartEffect("Can not navigate: value is not set", origin);
			else
				Navigate(targetEntity.Meta, targetEntity, origin);

			return true;
		}


		/// <summary>
		/// Does nothing outside a GUI event, since the position comes from Event.current.
		/// </summary>
		private static void StartEffect(string message, EffectOrigin origin)
		{
			if (Event.current == null) return;

			effectOrigin = origin;
			effect.Window = EditorWindow.focusedWindow;
			effect.Message = message;
			effect.Start(Event.current.mousePosition);
		}


		/// <summary>
		/// Pointer with an empty entity id that remembers the owner entity's id within a nested
		/// meta.
		/// </summary>
		private class BGEntityNestedPointer : BGEntityPointer
		{
			public readonly BGId ownerId;

			public BGEntityNestedPointer(BGId metaId, BGId ownerId) : base(metaId, BGId.Empty)
			{
				this.ownerId = ownerId;
			}

			/// <summary>
			/// Needs the pointer's meta to resolve to a BGMetaNested; the owner is looked up in
			/// that meta's owner meta.
			/// </summary>
			public BGEntity GetOwner()
			{
				return ((BGMetaNested) GetMeta(null)).Owner.GetEntity(ownerId);
			}
		}
	}
}
