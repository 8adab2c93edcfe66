/*
 * Edits a field that links an entity to at most one entity of another table. The cell is a button
 * labelled with the linked entity's name, with a sprite preview when the target table has a sprite
 * field and the linked entity yields a sprite. Clicking it either navigates to the linked entity
 * or opens a chooser popup preselected with the current value. A pick is stored and the popup
 * closes on its next draw. Lookups that depend on the target table are cached in fields and
 * rebuilt only when a different field object is edited.
 */
using System;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGFieldManagerRelationSingle : BGFieldManagerRelationA
    {
        #region Implementation of BGFieldManagerA

        /// <summary>
        /// The field the cached lookups below were computed for. It is compared by reference, so
        /// they are rebuilt only when switching to another field, not on every frame.
        /// </summary>
        private BGFieldRelationSingle lastField;

        //synchronized with lastField
        private BGFieldUnitySprite spriteField;
        /// <summary>
        /// Loader manager chosen by the type of the sprite field's asset loader; null when the
        /// target table has no sprite field.
        /// </summary>
        private BGAssetLoaderManagerA spriteLoaderManager;
        /// <summary>
        /// Target name field used for the button text: the custom name field from the editor
        /// settings when one is set and is a string field, otherwise the table's own name field.
        /// </summary>
        private BGField<string> relatedNameField;

        public override string SettingsToString(BGField field)
        {
            return "Related: " + ((BGFieldRelationSingle) field).To.Name;
        }

        public override void Edit(BGEntityViewContext context, BGField field, BGEntity entity, BGFieldViewContext fieldContext)
        {
            var relation = (BGFieldRelationSingle) field;
            var related = relation.To;
            if (!ReferenceEquals(lastField, relation))
            {
                lastField = relation;
                spriteField = BGSpriteEditor.GetSpriteField(related);
                spriteLoaderManager = spriteField == null ? null : BGAssetLoaderManagerA.GetManager(spriteField.AssetLoader.GetType());

                if (BGEditorUtility.IsMetaHasCustomNameField(related))
                    relatedNameField = (related.GetField(BGSettingsEditor.Model.GetNameFieldId(related.Id), false) as BGField<string>) ?? related.NameField;
                else
                    relatedNameField = related.NameField;
            }

            var entityRelated = relation[entity.Index];

            if (!BGFieldManagerWithButtonA.GetTextFromTextProvider(ButtonTextProvider, field, entity, out var message))
            {
                // The label falls back to "None" when there is no link, or to a placeholder when
                // no name field was found.
                message = "None";
                if (entityRelated != null)
                    message = relatedNameField == null ? "[Name field not found]" : relatedNameField[entityRelated.Index];
            }

            var buttonPressed = false;
            // The preview path is taken only when both the sprite entry and its sprite are
            // non-null; either path sets buttonPressed.
            var sprite = BGSpriteEditor.GetSprite(spriteField, entityRelated, spriteLoaderManager);
            if (sprite != null && sprite.sprite != null)
                BGEditorUtility.ButtonWithPreview(fieldContext, out _,
                    () => { buttonPressed = GUILayout.Button(message, BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, entityRelated != null), fieldContext.Options); },
                    newRect => BGSpriteEditor.ShowValueWithAspectRatio(newRect, sprite.sprite, true, (int) fieldContext.Height, true, false,
                        sprite.editor.GetFilterMode(sprite.sprite, sprite.parentObject)));
            else
                buttonPressed = GUILayout.Button(message, BGFieldManagerWithButtonA.GetButtonStyle(fieldContext.Last, entityRelated != null), fieldContext.Options);

            if (!buttonPressed) return;

            context.SetLastEditRequestEntityId(entity.Id, @field.Id);

            BGEditorUtility.ResetKeyboardControl();

            // A navigation click on a linked entity jumps to it instead of opening the chooser;
            // the effect origin depends on whether the cell is drawn in a table.
            if (BGEntityNavigation.OnNavigationButtonPressed(entityRelated, context.Mode == BGEntityViewContext.ModeEnum.Table ? BGEntityNavigation.EffectOrigin.TableRelation : BGEntityNavigation.EffectOrigin.Inspector)) return;

            var manager = BGMetaManagerA.GetManager(related.GetType());
            var choser = manager.GetEntityChoser(related);
            // Preselects the current link so the chooser opens on it.
            if (entityRelated != null)
                choser.Selected = entityRelated;

            var closeRequested = false;

            // A pick is stored through entity.Set and only flags the close; the popup closes after
            // the chooser finishes drawing in that pass.
            choser.OnSelect = e =>
            {
                context.SetLastUpdatedFieldId(field.Id);
                entity.Set(relation, e);
                closeRequested = true;
            };
            Open(field, entity);
            var popup = BGPopup2.GetPopup("Select related entity for [" + entity.FullName + "]", popup =>
                {
                    choser.Gui();
                    if (closeRequested) popup.Close();
                },
                null,
                w => BGEditorUtility.SaveWindowPosition(w, "BGZ.D.WPRS")
            );
            // Reopens at the position saved under the same key as the close callback, using the
            // single-relation size settings.
            BGEditorUtility.ShowWindowWithPosition(popup, "BGZ.D.WPRS", BGSettingsEditor.Model.SRWidthProp,
                BGSettingsEditor.Model.SRHeightProp);
        }


        public override BGField NewField(BGMetaEntity meta, string name, BGMetaEntity related)
        {
            return new BGFieldRelationSingle(meta, name, related);
        }

        #endregion
    }
}
