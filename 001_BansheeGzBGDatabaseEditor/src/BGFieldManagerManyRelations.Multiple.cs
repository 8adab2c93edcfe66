/*
 * Edits a many-relations field whose value is a list of entities drawn from several permitted
 * tables, with an optional allowance for duplicates. Each cell is drawn as a button, and clicking
 * it opens a popup with a split pane. The left side is a table of the entities already related.
 * The right side first shows a tree of the permitted metas; once one is picked, it shows an entity
 * chooser for that meta. The popup's pieces are built on its first draw and then share captured
 * locals: the selected meta, the meta the chooser was built for, and the chooser's scroll view.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerManyRelationsMultiple : BGFieldManagerManyRelationsA
	{
		/// <summary>
		/// Subtracted from the left pane width to size the related-entities table, so the initial
		/// width is 320 - 18 = 302.
		/// </summary>
		private const int Spacer = 18;
		private const int LeftSectionWidth = 320;

		/// <summary>
		/// Joins the permitted meta names with ", ", so metas A and B give "Related: A, B
		/// allowDuplicates: False".
		/// </summary>
		public override string SettingsToString(BGField field)
		{
			var settings = (BGFieldManyRelationsMultiple) field;
			var relatedMetas = settings.RelatedMetas;
			var permittedString = "";
			for (var i = 0; i < relatedMetas.Count; i++)
			{
				var meta = relatedMetas[i];
				if (i != 0) permittedString += ", ";
				permittedString += meta.Name;
			}


			return "Related: " + permittedString + " allowDuplicates: " + settings.AllowDuplicates;
		}

		/// <summary>
		/// Does nothing unless the toggle value changed. Enabling duplicates applies at once, while
		/// disabling only happens inside the confirmation callback.
		/// </summary>
		protected override void EditSettingsGui(BGManyTablesRelationI relation)
		{
			var typed = (BGFieldManyRelationsMultiple) relation;

			var newDuplicatesValue = GUILayout.Toggle(typed.AllowDuplicates, "Allow duplicates", BGStyle.Editor_toggle);
			if (newDuplicatesValue == typed.AllowDuplicates) return;

			if (newDuplicatesValue)
			{
				typed.AllowDuplicates = true;
				return;
			}

			BGEditorUtility.Confirm("All duplicates will be removed! Are you sure?", () => { typed.AllowDuplicates = false; });
		}

		/// <summary>
		/// A new field starts with exactly one permitted meta.
		/// </summary>
		public override BGField NewField(BGMetaEntity meta, string name, BGMetaEntity related) =>
			new BGFieldManyRelationsMultiple(meta, name, new List<BGMetaEntity> {related});

		public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
		{
			var relation = (BGFieldManyRelationsMultiple) field;
			var relatedEntities = relation[entity.Index];

			var hasValue = !BGUtil.IsEmpty(relatedEntities);
			string message;
			// A configured text provider takes priority; otherwise the label is built from the
			// related entities.
			if (!BGFieldManagerWithButtonA.GetTextFromTextProvider(ButtonTextProvider, field, entity, out message))
				message = BGEditorUtility.GetButtonText(relatedEntities, BGEditorUtility.GetEntityName);

			var changed = GUILayout.Button(new GUIContent(message, message), BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, hasValue), fieldContext.Options);
			if (!changed) return;

			//remember
			context.SetLastEditRequestEntityId(entity.Id, field.Id);

			//reset focus
			BGEditorUtility.ResetKeyboardControl();

			//create related entities table
			var table = new BGRelatedEntitiesTable(() => relation[entity.Index], entities =>
			{
				relation[entity.Index] = entities;
				context.SetLastUpdatedFieldId(relation.Id);
			}, () => LeftSectionWidth - Spacer, context)
			{
				IncludeMetaName = true
			};


			// Raises the OnOpen event before the popup is created.
			Open(field, entity);

			//create split pane
			RelationSplitPane splitPane = null;

			//left section
			BGMetaEntity meta = null;


			// The tree only lists permitted metas. ExitGUI ends the current IMGUI pass right after
			// the selection changes.
			var tree = new BGTreeViewMeta(new BGTreeViewMeta.TreeConfig {metaFilter = m => relation.RelatedMetas.Contains(m)})
			{
				OnSelect = m =>
				{
					meta = (BGMetaEntity) m;
					GUIUtility.ExitGUI();
				},
				UseScrollView = true
			};


			// Remembers which meta the current chooser was built for, so a new chooser is created
			// only when the selection changes.
			BGMetaEntity chooserMeta = null;
			BGScrollView.DefaultScrollView scrollPane = null;

			var popupWindow = BGPopup2.GetPopup("Select values for [" + entity.Name + "." + relation.Name + "]", popup =>
			{
				// Built lazily on the first draw because the handlers need the popup instance in
				// order to close it.
				if (splitPane == null)
				{
					table.OnClear = () =>
					{
						relation.ClearValue(entity.Index);
						context.SetLastUpdatedFieldId(field.Id);
						popup.Close();
					};


					table.RightClickInterceptor = e =>
					{
						if (!BGEntityNavigation.OnNavigationButtonPressed(e)) return false;

						popup.Close();
						return true;
					};


					splitPane = new RelationSplitPane(
						new BGView.DefaultView(() =>
						{
							BGEditorUtility.Horizontal(() => { BGEditorUtility.Vertical(() => table.Gui()); });
						}),
						new BGView.DefaultView(() =>
						{
							if (meta == null)
							{
								tree.Gui();
								return;
							}


							if (chooserMeta == null || !Equals(chooserMeta, meta))
							{
								chooserMeta = meta;
								var chooser = BGMetaManagerA.GetManager(meta.GetType()).GetEntityChoser(meta);
								chooser.ClearValueDisabled = true;

								// When duplicates are not allowed, entities already in the list
								// are hidden from the chooser.
								chooser.Filter = e =>
								{
									if (relation.AllowDuplicates) return true;
									var value = relation[entity.Index];

									return value == null || !value.Contains(e);
								};

								// Appends the pick, creating a list if the value is null, and
								// writes the list back through the indexer. Clearing Selected lets
								// the same entity be picked again when duplicates are allowed.
								chooser.OnSelect = e =>
								{
									if (e == null) return;

									//if navigation button pressed - close popup
									if (BGEntityNavigation.OnNavigationButtonPressed(e))
									{
										popup.Close();
										return;
									}


									var value = relation[entity.Index] ?? new List<BGEntity>();
									value.Add(e);
									relation[entity.Index] = value;
									chooser.Selected = null;
									context.SetLastUpdatedFieldId(field.Id);
									GUIUtility.ExitGUI();
								};

								scrollPane = new BGScrollView.DefaultScrollView(chooser.Gui);
							}


							BGEditorUtility.Vertical(() =>
							{
								// Returns to the tree without discarding the chooser; the chooser
								// is rebuilt only if a different meta is picked.
								if (GUILayout.Button("<< Back to meta selection", BGStyle.Button))
								{
									meta = null;
									tree.Selected = null;
								}

								scrollPane.Gui();
							});
						}));

					// From now on the table width follows the split pane's current left width.
					table.getWidth = () => (int) splitPane.GetLeftWidth() - Spacer;
				}

				splitPane.Gui();
			}
				, null, window => BGEditorUtility.SaveWindowPosition(window, "BGZ.D.WPRM")
			);

			// The window position is stored under the same key it is restored from.
			BGEditorUtility.ShowWindowWithPosition(popupWindow, "BGZ.D.WPRM", BGSettingsEditor.Model.MRWidthProp, BGSettingsEditor.Model.MRHeightProp);
		}

		public override AddHandler GetAddHandler() => new AddHandlerRelationMultiple(this);

		private readonly List<BGEntity> candidates = new List<BGEntity>();

		/// <summary>
		/// Adds an "Allow duplicates" toggle to the base add handler and applies it to the field
		/// after creation.
		/// </summary>
		private class AddHandlerRelationMultiple : AddHandlerRelation
		{
			private bool allowDuplicates;

			public AddHandlerRelationMultiple(BGFieldManagerManyRelationsA manager) : base(manager)
			{
			}

			public override void OnGui(BGMetaEntity meta, Type fieldType)
			{
				base.OnGui(meta, fieldType);

				allowDuplicates = GUILayout.Toggle(allowDuplicates, "Allow duplicates", BGStyle.Editor_toggle);
			}

			public override void AddField(BGMetaEntity meta, string name, Type fieldType)
			{
				var related = GetRelated();
				var field = (BGFieldManyRelationsMultiple) manager.NewField(meta, name, related);
				field.AllowDuplicates = allowDuplicates;
			}
		}

		/// <summary>
		/// Starts with the left pane at 320 and takes its height from the editor settings.
		/// </summary>
		public class RelationSplitPane : BGSplitPane<BGView.DefaultView, BGView.DefaultView>
		{
			public RelationSplitPane(BGView.DefaultView leftView, BGView.DefaultView rightView) : base(leftView, rightView)
			{
				SetLeftWidth(LeftSectionWidth);
				HeightGetter = () => BGSettingsEditor.Model.MRHeightProp;
			}
		}
	}
}
