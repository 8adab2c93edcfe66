/*
 * Edits a nested field, whose values are the entities that point back at this entity through the
 * nested meta's owner relation. The cell button lists them by the nested meta's name field. On
 * click, the code records navigation breadcrumbs and then takes one of two paths. Inside a table,
 * it replaces the parent view with a nested table. Otherwise, it opens a 600x400 popup containing
 * a nested table.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerNested : BGFieldManagerA, BGFieldManagerWithButtonI
	{
		public BGButtonTextProviderI ButtonTextProvider {private get; set; }

		public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
		{
			var mainSettings = (BGFieldNested) field;

			// The nested values are not stored on the field; they are looked up through the owner
			// relation by this entity's id.
			var entities = mainSettings.OwnerRelation.GetRelatedIn(entity.Id);

			var nameField = BGFieldManagerRelationA.GetNameField(mainSettings.NestedMeta);

			string message;
			if (!BGFieldManagerWithButtonA.GetTextFromTextProvider(ButtonTextProvider, field, entity, out message))
				message = BGEditorUtility.GetButtonText(entities, e => nameField[e.Index]);

			// The button style marks whether there is at least one nested entity.
			var changed = GUILayout.Button(new GUIContent(message, message), BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, entities.Count != 0), fieldContext.Options);
			if (!changed) return;

			//remember
			context.SetLastEditRequestEntityId(entity.Id, field.Id);

			//save breadcrumbs - unless arrived here from breadcrumbs
			if (!BGEntityNavigation.IgnoreNavigation)
			{
				BGEntityNavigation.ClearForward();
				BGEntityNavigation.AddBack(entity.MetaId, entity.Id);
			}

			//reset focus
			BGEditorUtility.ResetKeyboardControl();

			//if opened through table - show nested table
			if (context.parentView != null)
			{
				BGEditorUtility.ResetHotControl();
				// The nested table receives the current delegate as BGTableEntities, or null if
				// the delegate is another view type.
				var tableNested = new BGTableNested(context, entity, mainSettings.OwnerRelation, context.parentView.Delegate as BGTableEntities);
				tableNested.AssignToContext();
				context.parentView.Delegate = tableNested;
				// The tabbed repo view is told about the nested meta only when the widget is an
				// entities table and the repo window is active.
				if (context.Widget is BGTableEntities && BGRepoWindow.Active && BGRepoWindow.Instance.TabbedView != null)
				{
					BGRepoWindow.Instance.TabbedView.DatabaseMetaChanged(mainSettings.NestedMeta);
				}

				return;
			}

			//otherwise will show popup
			var viewDelegate = new NestedViewDelegate();
			var rightView = new BGVerticalPane {UseScrollView = true};

			viewDelegate.Delegate = rightView;

			var localContext = new BGEntityViewContext(context.Mode, null, viewDelegate);


			var table = new BGTableNested(localContext, entity, mainSettings.OwnerRelation)
			{
				DisableNavigationButtons = true
			};
			rightView.Add(table);

			// The popup redraws the view delegate on each GUI pass.
			BGPopup.Popup("Nested entities", 600, 400, popup => { viewDelegate.Gui(); });
		}

		public override string SettingsToString(BGField field) => "Nested: " + ((BGFieldNested) field).NestedMeta.Name;

		public override AddHandler GetAddHandler() => new AddHandlerNested();

		private class NestedViewDelegate : BGViewWithDelegate
		{
		}

		/// <summary>
		/// Has no extra settings GUI. The field name goes through a case-insensitive meta-name
		/// check, and any problem text is thrown as an exception; Add can be overridden to create a
		/// different field type.
		/// </summary>
		protected class AddHandlerNested : AddHandler
		{
			public override bool HasGUI => false;

			public override void OnGui(BGMetaEntity meta, Type fieldType)
			{
			}

			public override void AddField(BGMetaEntity meta, string name, Type fieldType)
			{
				var problem = BGPaneMeta.CheckMetaNameCaseInsensitive(name);
				if (problem != null) throw new Exception(problem);
				Add(meta, name);
			}

			protected virtual void Add(BGMetaEntity meta, string name) => new BGFieldNested(meta, name);
		}
	}
}
