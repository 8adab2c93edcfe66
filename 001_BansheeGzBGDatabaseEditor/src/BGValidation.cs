/*
 * Keeps editor validation state for the whole repository and draws its results. When switched on,
 * Validate walks every meta with its fields, keys and entities, then the BGEntityGo and binder
 * objects in loaded scenes, and stores errors in logs keyed by id. ControlsGui draws the toggle
 * button and reruns Validate whenever a repository change has marked the state dirty; MarkDirty is
 * subscribed only while validation is on. Tab decorations and per-row icons read only the cached
 * logs, and icons are drawn only on repaint events. Repositories with more than MaxEntities
 * entities are not validated.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public static class BGValidation
    {
        /// <summary>
        /// Entity count limit; it is checked when validation is switched on and again on every
        /// Validate run.
        /// </summary>
        private const int MaxEntities = 20000;
        private const int MaxErrorInTooltip = 10;

        /// <summary>
        /// Id-keyed logs that are cleared and rebuilt on every Validate, so errors that were fixed
        /// disappear on the next run.
        /// </summary>
        private static readonly BGIdDictionary<BGValidationLog> MetaId2MetaLog = new BGIdDictionary<BGValidationLog>();
        private static readonly BGIdDictionary<BGValidationLog> EntityId2EntityLog = new BGIdDictionary<BGValidationLog>();
        private static readonly BGIdDictionary<BGValidationLog> FieldId2FieldLog = new BGIdDictionary<BGValidationLog>();
        /// <summary>
        /// Collects errors from all meta and field validators and from key validator Finish calls;
        /// its HasError decides the database tab decoration.
        /// </summary>
        private static readonly BGValidationLog DatabaseLog = new BGValidationLog();
        private static readonly BGValidationLog SceneLog = new BGValidationLog();

        /// <summary>
        /// Starts true so the first ControlsGui call runs Validate; when validation is off, that
        /// run only clears the flag.
        /// </summary>
        private static bool dirty = true;
        private static bool on;
        private static bool filterOn;
        private static GUIContent validationGuiContent;
        private static GUIContent settingsErrorContent ;
        private static GUIContent databaseErrorContent ;
        private static GUIContent sceneExplorerErrorContent;

        public static bool On => on;

        #region Controls

        public static void ControlsGui(BGTabbedView tabbedView)
        {
            if (dirty) Validate();
            AssignContent();
            var change = GUILayout.Button(validationGuiContent,BGStyle.Button,GUILayout.Width(20));
            // The button has empty text; the on or off texture is painted over it, fitted to the
            // button rect, on repaint only.
            if (BGEditorUtility.EventIsRepaint)
            {
                var lastRect = GUILayoutUtility.GetLastRect();
                var texture = on ? BGBinaryResources.BGValOn.Texture : BGBinaryResources.BGValOff.Texture;
                GUI.DrawTexture(BGEditorUtility.Fit(lastRect, new Vector2(texture.width, texture.height)), texture);
            }
            if (!change) return;

            //any change - mark dirty
            if (!on && BGRepo.I.CountEntities > MaxEntities) BGEditorUtility.Exit($"Repo is too big for validation.");
            // Marks dirty so the next ControlsGui call validates in the new state.
            dirty = true;
            on = !on;
            // Forces the tooltip content to be rebuilt.
            AssignContent(true);
            AttachListeners();
            // Switching off removes all tab decorations, because ShowTabsErrors stops drawing them
            // once On is false.
            if (!on) tabbedView.ClearDecorations();
            BGEditorUtility.ExitGui();
        }

        /// <summary>
        /// Called once per toggle with the new state, so each switch on adds one subscription and
        /// each switch off removes it.
        /// </summary>
        private static void AttachListeners()
        {
            if (on)
            {
                BGRepo.I.Events.OnAnyChange += MarkDirty;

            }
            else
            {
                BGRepo.I.Events.OnAnyChange -= MarkDirty;
            }
        }

        private static void MarkDirty(object sender, BGEventArgsAnyChange e)
        {
            dirty = true;
        }

        private static void AssignContent(bool force = false)
        {
            if (force) validationGuiContent = null;
            BGEditorUtility.Assign(ref validationGuiContent,()=>
                new GUIContent("","Validation let you highlight records/GameObjects, which are not valid. Both 'Database' and 'Scene Explorer' support highlighting of not valid records/GameObjects."));
        }

        #endregion

        #region Tabs

        public static void ShowTabsErrors(BGTabbedView tabbedView)
        {
            if (!On) return;
            if (!BGRepo.Ok || !BGSettingsEditor.Ok)
            {
                ShowSettingsError(tabbedView);
                return;
            }

            // Settings are fine at this point, so tab 7 gets a decoration with no error and no
            // texture.
            tabbedView.DecorateTab(false, 7, ref settingsErrorContent, null);
            ShowDatabaseError(tabbedView);
            ShowSceneError(tabbedView);

        }

        /// <summary>
        /// Same steps as ShowTabsErrors, but without the On check.
        /// </summary>
        private static void ShowErrors(BGTabbedView tabbedView)
        {
            if (!BGRepo.Ok || !BGSettingsEditor.Ok)
            {
                ShowSettingsError(tabbedView);
                return;
            }
            tabbedView.DecorateTab(false, 7, ref settingsErrorContent, null);
            ShowDatabaseError(tabbedView);
            ShowSceneError(tabbedView);

        }

        private static void ClearDecoration(BGTabbedView tabbedView)
        {
            tabbedView.ClearDecorations();
        }

        #endregion


        #region Validation

        public static void Validate()
        {
            // Dirty is cleared first, so returning early (validation off or repository too big)
            // still counts as a finished run.
            dirty = false;
            if (!on) return;
            if (BGRepo.I.CountEntities > MaxEntities)
            {
                // A repository that grew past the limit switches validation off instead of
                // validating.
                on = false;
                return;
            }
            Clear();
            BGRepo.I.ForEachMeta(meta =>
            {
                var metaLog = GetLog(meta.Id, MetaId2MetaLog);

                // For each meta the order is: meta validator Start, then every entity through the
                // meta, field and key validators, then key validator Finish and meta validator
                // Finish. The Finish calls therefore run after every entity of that meta has been
                // seen.
                var metaValidator = BGMetaEntityValidator.GetValidator(meta);
                metaValidator.Start(DatabaseLog, metaLog);

                // One validator and one log per field, indexed by field position; each field log
                // is also registered under its field id for GetFieldLog and ShowFieldValid.
                var fieldValidators = new BGFieldValidator[meta.CountFields];
                var fieldLogs = new BGValidationLog[meta.CountFields];
                for (var i = 0; i < fieldValidators.Length; i++)
                {
                    var field = meta.GetField(i);
                    fieldValidators[i] = BGFieldValidator.GetValidator(field);
                    fieldLogs[i] = new BGValidationLog();
                    FieldId2FieldLog[field.Id] = fieldLogs[i];
                }

                var keyValidators = new BGKeyValidator[meta.CountKeys];
                for (var i = 0; i < keyValidators.Length; i++)
                {
                    var key = meta.GetKey(i);
                    keyValidators[i] = new BGKeyValidator(key);
                }

                meta.ForEachEntity(entity =>
                {
                    metaValidator.Validate(entity, DatabaseLog, metaLog);
                    // The entity log is created only the first time a validator calls the log
                    // callback, so the dictionary gets an entry only then. IsEntityValid treats an
                    // entity with no entry as valid.
                    BGValidationLog entityLog = null;

                    for (var i = 0; i < fieldValidators.Length; i++)
                    {
                        var validator = fieldValidators[i];
                        validator.Validate(entity, () =>
                        {
                            if (entityLog == null) entityLog = GetLog(entity.Id, EntityId2EntityLog);
                            // Field errors are written to the database, meta, field and entity
                            // logs at once.
                            return new []{DatabaseLog, metaLog, fieldLogs[i], entityLog};
                        });
                    }

                    for (var i = 0; i < keyValidators.Length; i++)
                    {
                        var validator = keyValidators[i];
                        validator.Validate(entity, () =>
                        {
                            if (entityLog == null) entityLog = GetLog(entity.Id, EntityId2EntityLog);
                            // Per-entity key errors reach only the entity log; the key validators
                            // write to the database and meta logs in Finish.
                            return new []{entityLog};
                        });
                    }
                });

                foreach (var keyValidator in keyValidators)
                {
                    keyValidator.Finish(DatabaseLog, metaLog);
                }

                metaValidator.Finish(DatabaseLog, metaLog);

            });

            //scene - make additional pass
            var entities = UnityEngine.Object.FindObjectsOfType<BGEntityGo>();
            if (entities != null) 
                foreach (var entity in entities)
                {
                    // A BGEntityGo whose Entity is null is reported under its GameObject name.
                    if (entity.Entity == null) SceneLog.Add("Game object [$] does not define Entity",entity.gameObject.name);
                }

            var binders = UnityEngine.Object.FindObjectsOfType<BGDataBinderGoA>();
            if (binders != null) 
                foreach (var binder in binders)
                {
                    var error = binder.Error;
                    // A binder with a non-null Error adds that text to the scene log.
                    if (error != null) SceneLog.Add("Binder error: $", error);
                }

        }

        private static void Clear()
        {
            MetaId2MetaLog.Clear();
            EntityId2EntityLog.Clear();
            FieldId2FieldLog.Clear();
            DatabaseLog.Clear();
            SceneLog.Clear();
        }

        /// <summary>
        /// An entity with no log, or with a log holding no errors, is valid.
        /// </summary>
        public static bool IsEntityValid(BGEntity entity)
        {
            return !EntityId2EntityLog.TryGetValue(entity.Id, out var log) || !log.HasError;
        }

        #endregion

        #region

        /// <summary>
        /// Tab 0 is decorated with the error texture when the database log has errors.
        /// </summary>
        private static void ShowDatabaseError(BGTabbedView tabbedView)
        {
            tabbedView.DecorateTab(DatabaseLog.HasError, 0, ref databaseErrorContent, BGBinaryResources.BGNotValid.Texture);
        }

        /// <summary>
        /// Always marks tab 7 with the error texture; the local log it builds is not passed on.
        /// </summary>
        private static void ShowSettingsError(BGTabbedView tabbedView)
        {
            const string settingsError = "Error in settings";
            var log = new BGValidationLog();
            log.Add(settingsError);
            tabbedView.DecorateTab(true, 7, ref settingsErrorContent, BGBinaryResources.BGNotValid.Texture);
        }

        /// <summary>
        /// Tab 2 reflects errors from the scene pass.
        /// </summary>
        private static void ShowSceneError(BGTabbedView tabbedView)
        {
            tabbedView.DecorateTab(SceneLog.HasError, 2, ref sceneExplorerErrorContent, BGBinaryResources.BGNotValid.Texture);
        }

        #endregion

        #region Other


        public static BGValidationLog GetFieldLog(BGId fieldId)
        {
            return BGUtil.Get(FieldId2FieldLog, fieldId);
        }

        public static void ShowMetaValid(BGId metaId)
        {
            ShowError(metaId, MetaId2MetaLog);
        }

        public static void ShowFieldValid(BGId fieldId, bool atRectStart = false)
        {
            ShowError(fieldId, FieldId2FieldLog, atRectStart);
        }

        public static void ShowEntityValid(BGId entityId)
        {
            ShowError(entityId, EntityId2EntityLog);
        }

        /// <summary>
        /// Draws an icon only while validation is on, during repaint, and for an id whose log has
        /// errors; the icon is placed relative to the last layout rect.
        /// </summary>
        private static void ShowError(BGId id, Dictionary<BGId, BGValidationLog> id2Log, bool atRectStart = false)
        {
            if (!On || !BGEditorUtility.EventIsRepaint) return;
            var log = BGUtil.Get(id2Log, id);
            if (log == null || !log.HasError) return;
            Show(GetErrorRectFromLastRect(atRectStart), log);
        }

        /// <summary>
        /// Returns a square with side MinRowHeight at the right end of the last rect. For a rect
        /// spanning x 10 to 210 and row height h, the square spans 210-h to 210; with atRectStart
        /// it starts at x 10.
        /// </summary>
        public static Rect GetErrorRectFromLastRect(bool atRectStart = false)
        {
            var lastRect = GUILayoutUtility.GetLastRect();
            var lastRectEdit = new Rect(lastRect)
            {
                x = lastRect.xMax - BGEditorUtility.MinRowHeight, width = BGEditorUtility.MinRowHeight,
                height = BGEditorUtility.MinRowHeight
            };
            if (atRectStart) lastRectEdit.x = lastRect.x;
            return lastRectEdit;
        }

        /// <summary>
        /// The icon's tooltip is the log text produced by ToString(MaxErrorInTooltip).
        /// </summary>
        public static void Show(Rect rect, BGValidationLog log)
        {
            var content = log.ToString(MaxErrorInTooltip);
            GUI.Label(rect, new GUIContent("", BGBinaryResources.BGNotValid.Texture, content));
        }


        #endregion

        #region Helper methods

        /// <summary>
        /// Returns the log for the id, creating and registering an empty one when none exists.
        /// </summary>
        private static BGValidationLog GetLog(BGId id, BGIdDictionary<BGValidationLog> id2Log)
        {
            var log = BGUtil.Get(id2Log, id);
            if (log == null)
            {
                log = new BGValidationLog();
                id2Log.Add(id, log);
            }

            return log;
        }

        #endregion

    }
}
