/*
 * Edits a many-relations field that holds one entity, which may come from any of several permitted
 * metas. The cell button shows "MetaName.EntityName", along with a sprite preview when the related
 * meta has a sprite field that yields a sprite. A click either triggers entity navigation or opens
 * a chooser limited to the permitted metas.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
	public class BGFieldManagerManyRelationsSingle : BGFieldManagerManyRelationsA
	{
		/// <summary>
		/// Produces the same comma-joined meta list as the multiple variant, but without a
		/// duplicates flag.
		/// </summary>
		public override string SettingsToString(BGField field)
		{
			var settings = (BGFieldManyRelationsSingle) field;
			var relatedMetas = settings.RelatedMetas;
			var permittedString = "";
			for (var i = 0; i < relatedMetas.Count; i++)
			{
				var meta = relatedMetas[i];
				if (i != 0) permittedString += ", ";
				permittedString += meta.Name;
			}


			return "Related: " + permittedString;
		}

		public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
		{
			var relation = (BGFieldManyRelationsSingle) field;

			BGSpriteEditor.BGSpriteWithAttributes sprite = null;

			// Shown when nothing is related and no text provider applies.
			var message = "None";

			var related = relation[entity.Index];
			if (related != null)
			{
				var meta = related.Meta;

				//figuring out sprite field and loader manager - if any
				var spriteField = BGSpriteEditor.GetSpriteField(meta);
				var loaderManager = spriteField == null ? null : BGAssetLoaderManagerA.GetManager(spriteField.AssetLoader.GetType());

				BGField<string> nameField = null;
				// A configured custom name field is used only if it resolves to a string field;
				// otherwise the meta's default name field is used. If neither exists, the label
				// reads "[Name field not found]".
				if (BGEditorUtility.IsMetaHasCustomNameField(meta))
				{
					var fieldByName = meta.GetField(BGSettingsEditor.Model.GetNameFieldId(meta.Id), false) as BGField<string>;
					nameField = fieldByName ?? meta.NameField;
				}
				else
				{
					nameField = meta.NameField;
				}


				if (!BGFieldManagerWithButtonA.GetTextFromTextProvider(ButtonTextProvider, field, entity, out message))
					message = meta.Name + "." + (nameField == null ? "[Name field not found]" : nameField[related.Index]);

				sprite = BGSpriteEditor.GetSprite(spriteField, related, loaderManager);
			}

			var buttonPressed = false;
			// The preview layout is used only when a sprite was actually resolved; otherwise a
			// plain button is drawn.
			if (sprite != null && sprite.sprite != null)
			{
				BGEditorUtility.ButtonWithPreview(
					fieldContext,
					out var rect,
					() => { buttonPressed = GUILayout.Button(message, BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, related != null), fieldContext.Options); },
					newRect => BGSpriteEditor.ShowValueWithAspectRatio(newRect, sprite.sprite, true, (int) fieldContext.Height, true, false, sprite.editor.GetFilterMode(sprite.sprite, sprite.parentObject))
				);
			}
			else buttonPressed = GUILayout.Button(message, BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, related != null), fieldContext.Options);

			if (!buttonPressed) return;

			//remember
			context.SetLastEditRequestEntityId(entity.Id, field.Id);

			//reset focus
			BGEditorUtility.ResetKeyboardControl();

			// Navigation is checked first, with an origin that depends on the view mode; if it
			// handles the click, the chooser is not opened.
			if (BGEntityNavigation.OnNavigationButtonPressed(related, context.Mode == BGEntityViewContext.ModeEnum.Editor ? BGEntityNavigation.EffectOrigin.Inspector : BGEntityNavigation.EffectOrigin.TableRelation)) return;

			//otherwise open entity choser window
			BGMetaManagerA.SelectEntity(
				e => { relation[entity.Index] = e; },
				m => relation.RelatedMetas.Contains(m),
				related?.Meta,
				related
			);
		}

		public override BGField NewField(BGMetaEntity meta, string name, BGMetaEntity related) =>
			new BGFieldManyRelationsSingle(meta, name, new List<BGMetaEntity> {related});
	}
}
