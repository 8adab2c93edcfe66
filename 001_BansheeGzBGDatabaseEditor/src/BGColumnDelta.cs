/*
 * Draws one field cell in delta mode, where current data is compared with a saved copy of the
 * field. Delegates read at draw time pick one of three paths. Removed entities are edited against
 * the saved field. Changed values of existing entities get a "changed" overlay and a revert
 * button. Added entities get an "added" overlay. Each path runs inside a GUI scope that disables
 * editing for system fields other than the entity name, and for cells that data protection blocks.
 */
using System;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGColumnDelta : BGColumnField
    {
        private readonly BGField savedField;

        /// <summary>
        /// Delegates are evaluated on every OnGui call, so the column follows the current filter
        /// and selection without being rebuilt.
        /// </summary>
        private readonly Func<bool> deltaFilterOnWithRemoveState;

        private readonly Func<bool> deltaCurrentEntityIsAdded;

        private readonly Func<BGEntity> deltaCurrentEntity;

        public BGColumnDelta(BGEntityViewContext Context, BGField field, BGFieldManagerA editor, BGEntitySelection selection, BGDataProtectionUI dataProtection, BGTableShortCutsController shortCutsController, Func<bool> deltaFilterOnWithRemoveState, Func<bool> deltaCurrentEntityIsAdded, BGField savedField, Func<BGEntity> deltaCurrentEntity) : base(Context, field, editor, selection, dataProtection, shortCutsController)
        {
            this.savedField = savedField;
            this.deltaFilterOnWithRemoveState = deltaFilterOnWithRemoveState;
            this.deltaCurrentEntityIsAdded=deltaCurrentEntityIsAdded;
            this.deltaCurrentEntity = deltaCurrentEntity;
        }

        public override void OnGui(BGEntity o, BGFieldViewContext context)
        {
            using (BGUsingEditor.DisableGUI(field.System && !(field is BGFieldEntityName) ||
                                            (protectionUi.On &&
                                             protectionUi.RepoProtection.IsEditDisabled(field.MetaId, field.Id,
                                                 o.Id))))
            {
                // In this state the row belongs to a removed entity, so its value can only be read
                // from the saved field.
                if (deltaFilterOnWithRemoveState())
                {
                    if (savedField == null)
                    {
                        GUILayout.Label("[Can not read value]", BGStyle.Cell, context.Options);
                        return;
                    }

                    editor.Edit(entityContext, savedField, o, context);
                }
                else if (!deltaCurrentEntityIsAdded())
                {
                    // Set by IsChanged to the entity's row in the saved data; it is used below to
                    // read and copy the saved value.
                    var index = -1;
                    var currentEntity = deltaCurrentEntity();
                    // The current entity comes from the delegate, not from the drawn entity o.
                    var hasChanged = BGDeltaManager.IsChanged(field, currentEntity, savedField, ref index);
                    if (hasChanged)
                    {
                        var width = context.Width;
                        // Narrows the editor by 22 pixels to leave room for the revert button; the
                        // width is restored right after, so later cells keep their full width.
                        context.Set(width - 22, context.Height);
                        editor.Edit(entityContext, field, o, context);

                        context.Set(width, context.Height);
                        // GetLastRect returns the editor's real rect only after layout, so the
                        // overlay is drawn during repaint events.
                        if (BGEditorUtility.EventIsRepaint)
                        {
                            var rect = GUILayoutUtility.GetLastRect();
                            GUI.DrawTextureWithTexCoords(rect, BGDeltaManager.TextureChanged, new Rect(0, 0, 1, 1));
                        }

                        var valueCurrent = field.ToString(currentEntity.Index);
                        var valueInitial = savedField.ToString(index);
                        // The tooltip shows current and saved values, for example "5->3" when 5 is
                        // now stored and 3 was saved.
                        if (GUILayout.Button(new GUIContent("", valueCurrent + "->" + valueInitial), BGStyle.ButtonRevert, GUILayout.Width(BGEditorUtility.MinRowHeight), GUILayout.Height(BGEditorUtility.MinRowHeight)))
                        {
                            // Copies the saved value at index back into the current entity, then
                            // fires the change event so other views refresh.
                            field.CopyValue(savedField, currentEntity.Id, index, currentEntity.Id);
                            field.FireValueChanged(currentEntity);
                        }
                    }
                    else
                        editor.Edit(entityContext, field, o, context);
                }
                else
                {
                    // Added entities have no saved counterpart, so the value is editable as usual
                    // and only marked as added.
                    editor.Edit(entityContext, field, o, context);

                    if (BGEditorUtility.EventIsRepaint)
                    {
                        var rect = GUILayoutUtility.GetLastRect();
                        GUI.DrawTextureWithTexCoords(rect, BGDeltaManager.TextureAdded, new Rect(0, 0, 1, 1));
                    }

                }
            }
        }
    }
}
