/*
 * Handles Ctrl+C, Ctrl+X and Ctrl+V on table cells in the repository window, copying, cutting or
 * pasting one field value between entities. Each frame uses a set order of calls. Started runs in
 * the layout pass and decides whether the mode is active. Process runs for each drawn cell,
 * reading the key under the mouse and drawing a short indicator on the affected cell. PostProcess
 * runs after the cells and starts the floating message that the operations queued. The copied
 * source is kept as a field plus an entity id, so it can be resolved again at paste time.
 */
using System;
using System.Linq;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTableShortCutsController
    {
        private enum Operation
        {
            Copy, Paste, Cut
        }

        public bool Enabled
        {
            get { return enabled;}
        }

        private readonly BGDataProtectionUI dataProtectionUi;
        /// <summary>
        /// Floating status text in the repository window. When it finishes, the target entity id is
        /// cleared, which ends the cell indicator.
        /// </summary>
        private readonly BGEditorUtility.EditorFloatingEffect effect =
            new BGEditorUtility.EditorFloatingEffect(BGRepoWindow.Instance, "", 0.6f);


        private GUIContent copyEnabledContent;
        private BGField sourceField;
        private BGId sourceEntityId;
        private Operation operation;
        private BGField targetIndicatorField;
        private BGId targetIndicatorEntityId;
        private bool startEffect;
        /// <summary>
        /// Recomputed only during layout by Started. Enabled, which Process and Gui read, returns
        /// this value.
        /// </summary>
        private bool enabled;

        public BGTableShortCutsController(BGDataProtectionUI dataProtectionUi)
        {
            this.dataProtectionUi = dataProtectionUi;
            effect.OnFinish += () => targetIndicatorEntityId = BGId.Empty;
        }

        public void Enable()
        {
            // Dropping keyboard focus makes Started report the mode as enabled on the next layout
            // pass.
            GUIUtility.keyboardControl = 0;
        }

        public void Process(BGFieldViewContext context, BGField field, BGEntity entity)
        {
            if (!Enabled) return;

            if (Event.current.type == EventType.KeyDown && Event.current.control)
            {
                // Only the cell under the mouse pointer reacts, since Process is called for each
                // cell.
                if (!context.LastRect.Contains(Event.current.mousePosition)) return;

                switch (Event.current.keyCode)
                {
                    case KeyCode.V:
                    {
                        if (!CheckFieldCompatible(field)) return;
                        Paste(field, entity);
                    }
                        break;
                    case KeyCode.C:
                    case KeyCode.X:
                    {
                        if (!CheckFieldCompatible(field)) return;
                        // Copy sets the operation to Copy, and a cut overrides that just below.
                        Copy(field, entity);

                        // A cut copies first and the source value is cleared only once it is pasted.
                        if (Event.current.keyCode == KeyCode.X)
                        {
                            operation = Operation.Cut;
                            StartEffect("Value is cut");
                        }
                        else StartEffect("Value is copied");
                    }
                        break;
                }
            }


            // The indicator is drawn only on repaint, on the recorded target cell, during the
            // first 0.2 seconds of a non-error effect.
            if (effect.Active && !effect.Error && 
                BGEditorUtility.EventIsRepaint && targetIndicatorField != null && field.Id == targetIndicatorField.Id && 
                targetIndicatorEntityId == entity.Id && effect.Elapsed < 0.2f)
            {
                GUI.Label(context.LastRect, "",
                    operation == Operation.Copy ? BGStyle.CopyIndicator :
                    operation == Operation.Paste ? BGStyle.PasteIndicator :
                    operation == Operation.Cut ? BGStyle.CutIndicator :
                    throw new ArgumentOutOfRangeException(nameof(operation)));
            }
        }

        private bool CheckFieldCompatible(BGField field)
        {
            // Checked on the target of a paste and on the source of a copy. Of the system fields,
            // only the entity name passes.
            if (field.ExcludedFromBatchUpdate())
            {
                StartEffect("Copy paste is not supported for this field", true);
                return false;
            }

            //can not copy id
            if (field.System && !(field is BGFieldEntityName))
            {
                StartEffect("System fields does not support copy/paste", true);
                return false;
            }

            return true;
        }

        private void Paste(BGField fieldToPaste, BGEntity entity)
        {
            if (sourceField == null)
            {
                StartEffect("No value to paste", true);
                return;
            }

            // The source is resolved again by id, so a row deleted since the copy is caught here.
            var sourceEntity = sourceField.Meta.GetEntity(sourceEntityId);
            if (sourceEntity == null)
            {
                StartEffect("Source entity was deleted", true);
                return;
            }

            if (!IsCompatible(sourceField, fieldToPaste))
            {
                StartEffect("Incompatible fields", true);
                return;
            }

            // Nested fields copy whole child rows. Every other field copies the single value from
            // the source index to the target entity.
            if (fieldToPaste is BGFieldNested nestedField) PasteNested(nestedField, sourceEntity, entity);
            else fieldToPaste.CopyValue(sourceField, sourceEntityId, sourceEntity.Index, entity.Id);

            // A cut clears the source only when the target is a different cell. Nulling
            // sourceField means a cut value can be pasted once; a later paste reports that there
            // is nothing to paste.
            if (operation == Operation.Cut && !(sourceField == fieldToPaste && sourceEntity.Id == entity.Id))
            {
                ClearValue(sourceField, sourceEntity.Index);
                sourceField = null;
            }

            fieldToPaste.FireValueChanged(entity);

            // Setting Paste also stops later pastes of a copied value from clearing its source.
            operation = Operation.Paste;
            targetIndicatorEntityId = entity.Id;
            targetIndicatorField = fieldToPaste;
            StartEffect("Value is pasted");
        }

        private static void PasteNested(BGFieldNested nestedField, BGEntity from, BGEntity to)
        {
            //delete previous nested values
            var toEntities = nestedField[to.Id];
            // Replace, not merge: the target's existing child rows are deleted even when the
            // source has none, which leaves the target empty.
            if (!toEntities.IsEmpty()) nestedField.NestedMeta.DeleteEntities(toEntities);

            //copy new values
            var fromEntities = nestedField[from.Id];
            if (fromEntities.IsEmpty()) return;

            var fields = new System.Collections.Generic.List<BGField>();
            var ownerRelationId = nestedField.NestedMeta.OwnerRelation.Id;
            nestedField.NestedMeta.ForEachField(field =>
            {
                //may break app
                if (field.ExcludedFromBatchUpdate()) return;

                //self ref can not be copied this way, because it unnecessary
                if (ownerRelationId == field.Id) return;

                fields.Add(field);
            });

            foreach (var entityFrom in fromEntities)
            {
                var entityTo = nestedField.NestedMeta.NewEntity(to);

                foreach (var field in fields)
                {
                    // Nested fields inside the child meta are copied by recursion, level by level.
                    if (field is BGFieldNested nestedFrom) PasteNested(nestedFrom, entityFrom, entityTo);
                    else field.CopyValue(field, entityFrom.Id, entityFrom.Index, entityTo.Id);
                }
            }
        }

        private static void ClearValue(BGField field, int entityIndex)
        {
            // Clearing a nested field deletes its child rows instead of resetting a value.
            if (field is BGFieldNested nestedField)
            {
                var nestedEntities = nestedField[entityIndex];
                if (!nestedEntities.IsEmpty()) nestedField.NestedMeta.DeleteEntities(nestedEntities);
                return;
            }

            field.ClearValue(entityIndex);
        }

        private static bool IsCompatible(BGField sourceField, BGField targetField)
        {
            if (sourceField == null || targetField == null) return false;

            // Any two string-family fields are compatible, even when their concrete types differ.
            if (sourceField is BGFieldStringA stringA && targetField is BGFieldStringA stringA2) return true;

            //check strict type
            if (sourceField.GetType() != targetField.GetType()) return false;

            switch (sourceField)
            {
                case BGFieldNested nested:
                    // A nested field pastes only into the same field, since its child rows belong
                    // to that one nested meta.
                    return nested == targetField;
                case BGRelationI relation:
                    return Equals(relation.RelatedMeta, ((BGRelationI) targetField).RelatedMeta);
                case BGManyTablesRelationI manyRelation:
                    var relatedMetas = manyRelation.RelatedMetas;
                    // Every related meta of the source must also be allowed by the target. The
                    // target may allow more.
                    return relatedMetas.All(((BGManyTablesRelationI) targetField).RelatedMetas.Contains);
                case BGAssetLoaderA.WithLoaderI loader:
                    var loader2 = (BGAssetLoaderA.WithLoaderI) targetField;
                    //this can only happen for abstracted class..it's more like sanity check
                    if (loader.AssetLoader.GetType() != loader2.AssetLoader.GetType()) return false;

                    switch (sourceField)
                    {
                        case BGFieldUnityObject unityObjectField:
                        {
                            var unityObjectField2 = (BGFieldUnityObject) targetField;
                            // Rules for the asset type: a target with no type takes anything; an
                            // untyped source cannot go into a typed target; equal types pass;
                            // otherwise the source type must subclass the target type and the
                            // target must allow subclasses. Example: Texture2D into Texture with
                            // AllowSubclasses passes.
                            if (unityObjectField2.AssetType == null) break; //should be fine for all types
                            if (unityObjectField.AssetType == null) return false;
                            if (unityObjectField.AssetType == unityObjectField2.AssetType) return true;
                            return unityObjectField2.AllowSubclasses &&
                                   unityObjectField.AssetType.IsSubclassOf(unityObjectField2.AssetType);
                        }

                        case BGFieldUnityObjectList unityObjectListField:
                        {
                            var unityObjectField2 = (BGFieldUnityObjectList) targetField;
                            if (unityObjectField2.AssetType == null) break; //should be fine for all types
                            if (unityObjectListField.AssetType == null) return false;
                            if (unityObjectListField.AssetType == unityObjectField2.AssetType) return true;
                            return unityObjectField2.AllowSubclasses &&
                                   unityObjectListField.AssetType.IsSubclassOf(unityObjectField2.AssetType);
                        }
                    }

                    break;
            }

            return true;
        }

        /// <summary>
        /// Only records the message. PostProcess starts it at the mouse position later, so one
        /// effect starts per frame, showing the last message set.
        /// </summary>
        private void StartEffect(string message, bool error = false)
        {
            effect.Message = message;
            effect.Error = error;
            startEffect = true;
        }

        private void Copy(BGField field, BGEntity entity)
        {
            // The copied cell is also the indicator target, so the copy indicator shows on it.
            sourceField = targetIndicatorField = field;
            sourceEntityId = targetIndicatorEntityId = entity.Id;
            operation = Operation.Copy;
        }

        public void Gui()
        {
            BGEditorUtility.Assign(ref copyEnabledContent,
                () => new GUIContent("",
                    "When this toggle is enabled- hover over a cell and press Ctrl+C to copy, Ctrl+X to cut and Ctrl+V to paste cell value. This toggle is auto-disabled when any control gets focus. If it's disabled, you can enable it again by clicking on this button. You can disable this mode at Settings->Preferences->Disable CopyPaste mode"));

            var isEnabled = Enabled;
            if (GUILayout.Button(copyEnabledContent, isEnabled
                ? BGStyle.CopyEnabled
                : BGStyle.CopyDisabled, BGEditorUtility.OptionsToolBarButton))
            {
                // Clicking while enabled discards any copied or cut value. Clicking while disabled
                // drops keyboard focus, which turns the mode back on.
                if (isEnabled)
                {
                    sourceField = null;
                    StartEffect("Enabled!");
                }
                else Enable();
            }
        }

        public void PostProcess()
        {
            if (startEffect)
            {
                effect.Start(Event.current.mousePosition);
                startEffect = false;
            }

            effect.Process();
        }

        public void Started()
        {
            if (BGEditorUtility.EventIsLayout)
            {
                // Disabled while any control has keyboard focus, while the window has no focus, or
                // while paint mode is on, so that typed keys reach those controls.
                enabled = GUIUtility.keyboardControl == 0 && BGRepoWindow.HasFocus && !dataProtectionUi.PaintEnabled;
            }
        }
    }
}
