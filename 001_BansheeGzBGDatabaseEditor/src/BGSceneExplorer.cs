/*
 * Editor scene explorer made of two views. The left view draws a hierarchy tree with a Refresh
 * button. The right view shows details for whichever node the tree reports as selected. Selection
 * reaches the right pane through the tree's OnSelect callback, which sets the pane's Model. Gui
 * then draws a tab panel for each kind of attachment the model reports: entities, field binders,
 * template binders, graph binders and batch binders. The left width lives in editor settings, and
 * Reset discards the tree so it is rebuilt on next access.
 */
using BansheeGz.BGDatabase;
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	#region right pane 
	public class BGSceneExplorerPane : BGView
	{
		/// <summary>
		/// Set by the tree's selection callback. While it is null, Gui shows only a hint.
		/// </summary>
		public BGTreeViewSceneExplorer.SceneObjectModel Model { get; set; }

		private GUIStyle richTextStyle;

		public override void Gui()
		{
			// Rich text is turned on so the markup from BGRichText.Highlight renders as colour
			// rather than as literal tags.
			BGEditorUtility.Assign<GUIStyle>(ref richTextStyle, () => new GUIStyle { richText = true });

			if (Model == null)
			{
				BGEditorUtility.HelpBox(BGUtil.Format("Choose object from hierarchy"), MessageType.Info);
				return;
			}

			// Scene rows stop after this notice, so the Select button and the attachment panels
			// below are drawn only for object rows.
			if (Model.IsScene)
			{
				BGEditorUtility.HelpBox(BGUtil.Format("[$] is one of loaded scenes", Model.Name), MessageType.Info);
				return;
			}

			BGEditorUtility.Horizontal(() =>
			{
				// Makes the model's GameObject the active selection in the Unity editor.
				if (BGEditorUtility.Button("Select", 80))
					Selection.activeGameObject = Model.GameObject;

				BGEditorUtility.Label(BGUtil.Format("[$]", Model.Name))
			   ;
			});

			if (Model.HasEntities)
			{
				BGEditorUtility.TabPanel("Attached entities", () =>
				{
					var list = Model.AttachedEntities;
					for (var i = 0; i < list.Count; i++)
					{
						var value = list[i];
						var entity = value.Entity;
						// The index is copied so each closure captures this iteration's value
						// rather than the shared loop variable.
						var i1 = i;
						BGEditorUtility.Horizontal(() =>
						{
							// The row names the attached object's runtime type even when no entity
							// resolves from it.
							string cSharpName = value.GetType().FullName;
							if (entity == null)
							{
								GUILayout.Label("# " + i1 + ": C# type [" + cSharpName + "] " + BGRichText.Highlight("Entity not defined", "red"), richTextStyle);
							}
							else
							{
								GUILayout.Label("# " + i1 + ": C# type [" + cSharpName + "] Entity [" + BGRichText.Highlight(entity.Name) + "] of [" + BGRichText.Highlight(entity.MetaName) + "] type", richTextStyle);
							}
							GUILayout.FlexibleSpace();
						});
					}
				});
			}
			
			if (Model.HasFieldBinders)
			{
				BGEditorUtility.TabPanel("Attached field binders", () =>
				{
					var list = Model.AttachedFieldBinders;
					for (var i = 0; i < list.Count; i++)
					{
						var value = list[i];
						var i1 = i;
						BGEditorUtility.Horizontal(() =>
						{
							// A binder with a non-null Error is shown by its message only, and its
							// ids are never looked up in the repository.
							var error = value.Error;
							if (error != null)
							{
								GUILayout.Label("# " + i1 + ": " + BGRichText.Highlight(error, "red"), richTextStyle);
							}
							else
							{
								// The meta is resolved by id in the repository singleton, then the
								// entity is resolved inside that meta. The row reads
								// meta@path@entity >> target.
								var meta = BGRepo.I[value.MetaId];
								var entity = meta.GetEntity(value.EntityId);
								var fieldPath = value.FieldPath;
								// A null path and an empty path both render as "[error!]".
								var path = fieldPath == null ? "[error!]" : fieldPath.ToString();
								if (string.IsNullOrEmpty(path)) path = "[error!]";

								GUILayout.Label("# " + i1
								+ ": binder for [" + BGRichText.Highlight(meta.Name + "@" + path + "@" + entity.Name)
								+ " >> " + BGRichText.Highlight(value.TargetAsString)
								+ "]", richTextStyle);
							}
							GUILayout.FlexibleSpace();
						});
					}
				});
			}
			
			if (Model.HasTemplateBinders)
			{
				BGEditorUtility.TabPanel("Attached template binders", () =>
				{
					var list = Model.AttachedTemplateBinders;
					for (var i = 0; i < list.Count; i++)
					{
						var value = list[i];
						var i1 = i;
						BGEditorUtility.Horizontal(() =>
						{
							var error = value.Error;
							if (error != null)
							{
								GUILayout.Label("# " + i1 + ": " + BGRichText.Highlight(error, "red"), richTextStyle);
							}
							else
							{
								BGEditorUtility.Label("# " + i1 + ": Status ok.");
							}

							GUILayout.FlexibleSpace();
						});
					}
				});
			}
			
			if (Model.HasGraphBinders)
			{
				BGEditorUtility.TabPanel("Attached graph binders", () =>
				{
					var list = Model.AttachedGraphBinders;
					for (var i = 0; i < list.Count; i++)
					{
						var value = list[i];
						var i1 = i;
						BGEditorUtility.Horizontal(() =>
						{
							// Graph binders are probed instead of checked: reading ValueToBind and
							// discarding the result turns any exception into this row's error
							// text.
							string error = null;
							try
							{
								var valueToBind = value.ValueToBind;
							}
							catch (Exception e)
							{
								// Falls back to fixed text if the exception carries no message.
								error = e.Message ?? "unknown graph binder error";
							}
							if (error != null)
							{
								GUILayout.Label("# " + i1 + ": " + BGRichText.Highlight(error, "red"), richTextStyle);
							}
							else
							{
								BGEditorUtility.Label("# " + i1 + ": Status ok.");
							}

							GUILayout.FlexibleSpace();
						});
					}
				});
			}
			
			if (Model.HasBatchBinders)
			{
				BGEditorUtility.TabPanel("Attached batch binders", () =>
				{
					var list = Model.AttachedBatchBinders;
					for (var i = 0; i < list.Count; i++)
					{
						var value = list[i];
						// Each batch binder gets its own nested panel listing its template, field
						// and graph binders in that order.
						BGEditorUtility.TabPanel("Batch binder # " + i, () =>
						{
							// j is shared by all three sub-lists and incremented by each row, so
							// numbering runs on across them. For example, two template binders and
							// one field binder are shown as #0, #1 and #2.
							int j = 0;
							if (value.TemplateBinders != null)
							{
								for (var k = 0; k < value.TemplateBinders.Count; k++)
								{
									var value1 = value.TemplateBinders[k];
									BGEditorUtility.Horizontal(() =>
									{
										// The cast to BGDBA is what gives access to Error for
										// template binders inside a batch.
										var error = ((BGDBA)value1).Error;
										if (error != null)
										{
											GUILayout.Label("# " + j++ + ": Template binder " + BGRichText.Highlight(error, "red"), richTextStyle);
										}
										else
										{
											BGEditorUtility.Label("# " + j++ + ": Template binder. Status ok.");
										}

										GUILayout.FlexibleSpace();
									});
								}
							}
							if (value.FieldBinders != null)
							{
								for(var k = 0; k < value.FieldBinders.Count; k++)
								{
									var value1 = value.FieldBinders[k];
									BGEditorUtility.Horizontal(() =>
									{
										var error = value1.Error;
										if (error != null)
										{
											GUILayout.Label("# " + j++ + ": Field binder " + BGRichText.Highlight(error, "red"), richTextStyle);
											return;
										}
										
										// Batch field binders keep their ids as strings, so each
										// id is parsed before lookup. A field that does not
										// resolve is shown by its raw id string instead of its
										// name.
										var meta = BGRepo.I[BGId.Parse(value1.MetaIdString)];
										var field = meta.GetField(BGId.Parse(value1.FieldIdString), false);
										var entity = meta.GetEntity(BGId.Parse(value1.EntityIdString));
										// The order here is field@entity@meta, the reverse of the
										// standalone field binder row.
										GUILayout.Label("# " + j++ + " Field binder for [" 
										                + BGRichText.Highlight((field == null ? value1.FieldIdString : field.Name) + "@" + entity.Name + "@" + meta.Name)
												+ " >> " + BGRichText.Highlight(value1.TargetComponent.name+ "@" + value1.TargetAsString)
												+ "]", richTextStyle);
									});
								}
							}
							if (value.GraphBinders != null)
							{
								for (var k = 0; k < value.GraphBinders.Count; k++)
								{
									var value1 = value.GraphBinders[k];
									BGEditorUtility.Horizontal(() =>
									{
										var error = value1.Error;
										if (error != null)
										{
											GUILayout.Label("# " + j++ + ": Graph binder " + BGRichText.Highlight(error, "red"), richTextStyle);
										}
										else
										{
											BGEditorUtility.Label("# " + j++ + ": Graph binder. Status ok.");
										}
									});
								}
							}
						});
					}
				});
			}
		}
	}
	#endregion


	

	#region split pane
	public class BGSplitPaneSceneExplorer : BGSplitPaneWithDelegates
	{
		private readonly BGSceneExplorerPane pane;
		private BGTreeViewSceneExplorer tree;

		/// <summary>
		/// The tree is created on first access and wired so that selecting a node pushes its model
		/// into the right pane.
		/// </summary>
		private BGTreeViewSceneExplorer Tree
		{
			get
			{
				if (tree == null)
				{
					tree = new BGTreeViewSceneExplorer
					{
						OnSelect = model => { pane.Model = model; }
					};
				}

				return tree;
			}
		}

		public BGSplitPaneSceneExplorer()
		{
			pane = new BGSceneExplorerPane();
			// The pane exists before the left view's delegate runs, so the tree's callback always
			// has a target.
			RightView.Delegate = pane;

			LeftView.Delegate = new BGView.DefaultView(() =>
			{
				// Refresh rebuilds the tree first and then runs validation.
				if (BGEditorUtility.Button("Refresh")) { Tree.Rebuild(); BGValidation.Validate(); }

				Tree.Gui();
			});
		}

		public override void Reset()
		{
			// Only the tree is dropped here. The pane keeps its current Model.
			tree = null;
		}

		public override float GetLeftWidth()
		{
			return BGSettingsEditor.Model.SceneExplorerLeftWidth;
		}

		/// <summary>
		/// Stores the width in settings and fires a change so listeners pick up the new value.
		/// </summary>
		public override void SetLeftWidth(float width)
		{
			BGSettingsEditor.Model.SceneExplorerLeftWidth = width;
			BGSettingsEditor.FireChange();
		}
	}
	#endregion
}
