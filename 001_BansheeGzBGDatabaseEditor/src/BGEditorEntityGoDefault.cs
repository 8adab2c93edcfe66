/*
 * Draws the Unity inspector for a BGEntityGo component. It lets the user pick a table (meta) and
 * an entity by typed id, clipboard, picker, drag-and-drop or previous/next stepping, then lists
 * the chosen entity's fields for editing. The constructor subscribes to the component's
 * entity-change event and to repository events, and Dispose detaches them, so each editor instance
 * should be disposed when its inspector goes away. Every component edit goes through Change, which
 * records undo, edits one serialized property and applies it. Saving always writes the whole
 * database, either from the button or automatically when the watched entity is updated.
 */
using System;
using UnityEditor;
using UnityEngine;
using UnityEngine.Events;
using Object = System.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGEditorEntityGoDefault
    {
        /// <summary>
        /// Carries the three values the editor needs; the editor copies them in its constructor, so
        /// setting a property on the context later does not reach an editor that already exists.
        /// </summary>
        public class BGEditorEntityGoContext
        {
            private BGEntityGo entityGo;
            private SerializedObject serializedObject;
            private Action repaint;

            public BGEntityGo EntityGo
            {
                get => entityGo;
                set => entityGo = value;
            }

            public SerializedObject SerializedObject
            {
                get => serializedObject;
                set => serializedObject = value;
            }

            public Action Repaint
            {
                get => repaint;
                set => repaint = value;
            }

            public BGEditorEntityGoContext(BGEntityGo entityGo, SerializedObject serializedObject, Action repaint)
            {
                this.entityGo = entityGo;
                this.serializedObject = serializedObject;
                this.repaint = repaint;
            }
        }

        /// <summary>
        /// Built lazily and cached in a static field shared by all instances; the constructor
        /// resets it to null so the next access rebuilds it with the current skin's text colour.
        /// </summary>
        protected static GUIStyle NumberLabelStyle
        {
            get
            {
                if (numberLabelStyle != null) return numberLabelStyle;

                numberLabelStyle = new GUIStyle {alignment = TextAnchor.MiddleCenter, stretchWidth = true};

                //fix for dark skin
                if (BGStyle.GuiSkin == BGGuiSkin.Dark)
                    numberLabelStyle.normal.textColor = BGStyleDark.LabelColor;

                return numberLabelStyle;
            }
        }

        protected readonly BGEntityGo entityGo;
        protected readonly SerializedObject serializedObject;
        private static GUIStyle numberLabelStyle;
        protected readonly Action repaint;
        /// <summary>
        /// Entity and meta ids of the update listener currently attached, remembered so
        /// RemoveListener can detach it even after entityGo.Entity points elsewhere; BGId.Empty
        /// means no entity listener was ever attached.
        /// </summary>
        private BGId listenToEntityId;
        private BGId listenToMetaId;

        //subscribe to changes
        public BGEditorEntityGoDefault(BGEditorEntityGoContext context)
        {
            entityGo = context.EntityGo;
            serializedObject = context.SerializedObject;
            repaint = context.Repaint;

            //stylez could have been changed due to skin change
            numberLabelStyle = null;

            // Switches the default repo's events on before this editor subscribes to OnAnyChange
            // in AttachListener.
            BGRepo.DefaultEvents.On = true;
            // The listener re-subscribes whenever the component's entity changes; the direct call
            // below subscribes for the entity it holds right now.
            entityGo.OnEntityChange.AddListener(AttachListener);
            AttachListener(entityGo);
        }

        //basically unsubscribe from changes
        public void Dispose()
        {
            // Both are checked because the component or its event may already be gone when the
            // inspector is disposed.
            if (entityGo != null && entityGo.OnEntityChange != null)
                entityGo.OnEntityChange.RemoveListener(AttachListener);
            RemoveListener();
        }

        /// <summary>
        /// Removing first keeps repeated calls from stacking duplicate handlers. The repo-wide
        /// handler only repaints, while the per-entity handler drives autosave. If the component
        /// has no entity, only the repaint handler is attached.
        /// </summary>
        private void AttachListener(BGEntityGo entityGo)
        {
            RemoveListener();

            BGRepo.DefaultEvents.OnAnyChange += RepaintWindow;

            var entity = entityGo.Entity;
            if (entity != null)
            {
                entity.Meta.AddEntityUpdatedListener(entity.Id, EntityChanged);
                listenToEntityId = entity.Id;
                listenToMetaId = entity.MetaId;
            }
        }

        /// <summary>
        /// The meta is looked up by the stored id rather than through entityGo.Entity, because by
        /// now the component may hold a different entity. If that meta can no longer be found, no
        /// entity listener is removed.
        /// </summary>
        private void RemoveListener()
        {
            BGRepo.DefaultEvents.OnAnyChange -= RepaintWindow;
            if (listenToEntityId != BGId.Empty)
            {
                var meta = BGRepo.I.GetMeta(listenToMetaId);
                if (meta != null)
                    meta.RemoveEntityUpdatedListener(listenToEntityId, EntityChanged);
            }
        }

        /// <summary>
        /// Called when the watched entity is updated. With autosave off, or in play mode, nothing
        /// is saved. Otherwise the whole repository is written, and an open database window is
        /// marked saved again through a delayed call.
        /// </summary>
        protected virtual void EntityChanged(object sender, BGEventArgsEntityUpdated e)
        {
            //autosave only
            if (!BGEditorPrefs.EntityAutosave || EditorApplication.isPlaying) return;

            Save();

            if (BGRepoWindow.Active)
                BGEditorUtility.InvokeDelayed(1, () => BGRepoWindow.Instance.MarkRepoSaved());
        }


        /// <summary>
        /// Any change in the repository repaints the host through the callback supplied in the
        /// context.
        /// </summary>
        private void RepaintWindow(object sender, BGEventArgsAnyChange e)
        {
            repaint();
        }

        /// <summary>
        /// Gui only forwards to EntityGui, so a subclass can replace either the whole inspector or
        /// just the entity part.
        /// </summary>
        public virtual void Gui()
        {
            EntityGui();
        }

        /// <summary>Override this one, if need custom Gui for entity</summary>
        public virtual void EntityGui()
        {
            //from scene view we can not load db automatically
            if (!BGRepo.DefaultRepoLoaded)
                BGRepo.Load();

            // Drawing stops here when the repo or editor settings failed to load, so nothing below
            // runs against a broken database.
            if (!BGRepo.Ok || ! BGSettingsEditor.OkWithLoad)
            {
                BGEditorUtility.Label("There was an error while loading database or editor's settings. Open BGDatabase window to fix them.");
                return;
            }


            // Pulls the component's current serialized values in before any Change call edits and
            // applies properties.
            serializedObject.Update();

            // Meta and entity are read once per pass; every lambda below uses these values even if
            // a button changes the component during the same pass.
            var meta = entityGo.Meta;
            var entity = entityGo.Entity;

            BGEditorUtility.UniformStyle(() =>
                {
                    GUILayout.Label("Entity", BGStyle.TableName);
                    BGEditorUtility.Vertical(BGStyle.TableBack, () =>
                        {
                            BGEditorUtility.Horizontal(() =>
                                {
                                    var labelWidth = GUILayout.Width(EditorGUIUtility.labelWidth);

                                    BGEditorUtility.Label("Meta", labelWidth);

                                    // With a meta constraint the table is fixed, so the meta
                                    // button is disabled.
                                    using (BGUsingEditor.DisableGUI(entityGo.MetaConstraint != null))
                                        if (BGEditorUtility.Button(meta == null ? "None" : meta.Name))
                                        {
                                            var tree = new BGTreeViewMeta(MetaTreeConfig)
                                            {
                                                UseScrollView = true,
                                                HeightProvider = () => 500
                                            };

                                            // Picking a meta in the tree stores its id and clears
                                            // the stored entity id, because an entity id from the
                                            // old table would not belong to the new one; all of
                                            // this runs inside a single Change.
                                            BGPopup.Popup("Select meta", 450, 500, popup => tree.Gui(), popup =>
                                            {
                                                tree.OnSelect = m =>
                                                {
                                                    var newMeta = (BGMetaEntity) m;


                                                    Change(serializedObject, "metaIdString", property =>
                                                    {
                                                        entityGo.Meta = newMeta;
                                                        property.stringValue = newMeta.Id.ToString();
                                                        SetEntityId(serializedObject, null);
                                                    });

                                                    popup.Close();
                                                };
                                            });
                                        }
                                });

                            BGEditorUtility.Horizontal(() =>
                            {
                                BGEditorUtility.Label("Init with first", GUILayout.Width(EditorGUIUtility.labelWidth));
                                // Turning "Init with first" on also clears the stored entity id.
                                // ExitGUI then ends this layout pass, because the rows below would
                                // be laid out from state that just changed.
                                var initWithFirst = GUILayout.Toggle(entityGo.InitWithFirst, "", BGStyle.Editor_toggle, new GUILayoutOption[0]);
                                if (initWithFirst != entityGo.InitWithFirst)
                                {
                                    Change(serializedObject, "initWithFirst", property =>
                                    {
                                        if (initWithFirst)
                                            SetEntityId(serializedObject, null);
                                        property.boolValue = initWithFirst;
                                    });

                                    EditorApplication.RepaintHierarchyWindow();
                                    GUIUtility.ExitGUI();
                                }
                            }
                            );

                            // While "Init with first" is set, the id row is disabled and cannot be
                            // edited.
                            using (BGUsingEditor.DisableGUI(entityGo.InitWithFirst))
                            {
                                BGEditorUtility.Horizontal(() =>
                                    {
                                        BGEditorUtility.Label("Entity Id", GUILayout.Width(EditorGUIUtility.labelWidth));

                                        var id = entity != null ? entity.Id.ToString() : "";
                                        var width = EditorGUIUtility.fieldWidth - 82;
                                        var rect = GUILayoutUtility.GetRect(width, 17f);
                                        // DelayedTextField only returns edited text after Enter or
                                        // loss of focus, so SetEntityId runs once per edit, not on
                                        // every keystroke.
                                        var newId = EditorGUI.DelayedTextField(rect, id, BGStyle.Editor_textField);
                                        if (!string.Equals(newId, id))
                                            SetEntityId(newId, meta);

                                        using (BGUsingEditor.DisableGUI( entity == null))
                                            if (GUILayout.Button("Copy", BGStyle.Button, GUILayout.Width(44)))
                                            {
                                                var entityId = entity.Id;
                                                BGEditorUtility.CopyToClipboard(entityId.ToString());
                                            }

                                        if (GUILayout.Button("Paste", BGStyle.Button, GUILayout.Width(46)))
                                        {
                                            var text = BGEditorUtility.GetClipboardValue();
                                            // Clipboard text is accepted only if it is exactly 22
                                            // characters long and parses to a non-empty id;
                                            // otherwise ExitIf stops with the message.
                                            BGEditorUtility.ExitIf(text == null || text.Length != 22, "Clipboard does not have valid id value");
                                            BGEditorUtility.ExitIf(BGId.Parse(text).IsEmpty, "Clipboard does not have valid id value");

                                            SetEntityId(text, meta);
                                        }
                                    }
                                );
                            }

                            // Picking or stepping entities needs a meta and is disabled while
                            // "Init with first" is set.
                            using (BGUsingEditor.DisableGUI(entityGo.Meta == null || entityGo.InitWithFirst))
                            {
                                BGEditorUtility.Horizontal(() =>
                                    {
                                        EditorGUILayout.LabelField("Entity", GUILayout.Width(EditorGUIUtility.labelWidth));
                                        // Entity navigation gets the click first; only if it does
                                        // not handle the click does the picker for this meta's
                                        // type open, and the chosen entity goes through
                                        // ChangeEntity.
                                        if (GUILayout.Button(entity == null ? "None" : BGEditorUtility.GetEntityName(entity), entity == null ? BGStyle.ButtonNoValue : BGStyle.Button))
                                        {
                                            //navigating enabled?
                                            if (BGEntityNavigation.OnNavigationButtonPressed(entity, BGEntityNavigation.EffectOrigin.Inspector)) return;
                                            //show entity picker otherwise
                                            BGMetaManagerA.GetManager(entityGo.Meta.GetType()).ChoseObject(entityGo.Meta, newEntity => ChangeEntity(entityGo, serializedObject, newEntity));
                                        }
                                        // GUI.enabled is forced on so the drag area still accepts
                                        // drops while the row is disabled, then restored to its
                                        // saved value afterwards.
                                        var enabled = GUI.enabled;
                                        GUI.enabled = true;
                                        var commandRect = GUILayoutUtility.GetLastRect();
                                        BGEntityDragNDrop.DragArea(commandRect, newEntity =>
                                        {
                                            //set meta if empty
                                            var metaToSet = entityGo.Meta == null || entityGo.Meta.Id != newEntity.MetaId;

                                            if (metaToSet)
                                            {
                                                if (entityGo.MetaConstraint != null && entityGo.MetaConstraint.Id != newEntity.MetaId)
                                                {
                                                    BGEditorUtility.ShowInfo("Can not set entity, cause it has the wrong table(meta)!", true);
                                                    return;
                                                }

                                                BGEditorDataBinderGoA.Change(serializedObject, new[] {"metaIdString", "entityIdString", "initWithFirst"}, 
                                                    properties =>
                                                    {
                                                        properties[0].stringValue = newEntity.MetaId.ToString();
                                                        properties[1].stringValue = newEntity.Id.ToString();
                                                        properties[2].boolValue = false;
                                                    }
                                                );
                                            }
                                            else
                                            {
                                                BGEditorDataBinderGoA.Change(serializedObject, new[] {"entityIdString", "initWithFirst"}, 
                                                    properties =>
                                                    {
                                                        properties[0].stringValue = newEntity.Id.ToString();
                                                        properties[1].boolValue = false;
                                                    });
                                            }

                                            EditorApplication.RepaintHierarchyWindow();
                                        });

                                        GUI.enabled = enabled;
                                    });

                                BGEditorUtility.Horizontal(() =>
                                    {
                                        BGEditorUtility.Label("", GUILayout.Width(EditorGUIUtility.labelWidth));

                                        // Position of the current entity in its table, or -1 when
                                        // there is no entity or it is not found, which disables
                                        // both arrows.
                                        var index = entity != null ? entity.Meta.FindEntityIndex(e => e.Id == entity.Id) : -1;
                                        using (BGUsingEditor.DisableGUI(index < 0))
                                        {
                                            const float width = 28;
                                            const float height = 16;
                                            //prev
                                            if (GUILayout.Button(BGBinaryResources.BGPrevious.Texture, BGStyle.Button, BGEditorUtility.GetOptions(width, height)))
                                                if (entity != null)
                                                    ChangeEntity(entityGo, serializedObject, entity.Meta[index > 0 ? index - 1 : entity.Meta.CountEntities - 1]);
                                        }

                                        //number of entity
                                        var text = entity == null || index < 0 ? "No data" : (index + 1) + " of " + entity.Meta.CountEntities;
                                        // The label is one-based, so index 2 of 5 entities reads
                                        // "3 of 5".
                                        GUILayout.Label(text, NumberLabelStyle);

                                        //next
                                        using (BGUsingEditor.DisableGUI(index < 0))
                                        {
                                            const float width = 28;
                                            const float height = 16;
                                            if (GUILayout.Button(BGBinaryResources.BGNext.Texture, BGStyle.Button, BGEditorUtility.GetOptions(width, height)))
                                                if (entity != null)
                                                    ChangeEntity(entityGo, serializedObject, entity.Meta[index == entity.Meta.CountEntities - 1 ? 0 : index + 1]);
                                        }
                                    });
                            }

                        });

                    // Fields are drawn after the entity block, and pending navigation effects are
                    // processed last, at the end of the pass.
                    ShowFields(entity);

                    BGEntityNavigation.ProcessEffect(BGEntityNavigation.EffectOrigin.Inspector);
                }
            );
        }

        /// <summary>
        /// Width left for a field's value: view width minus label width minus 54, so a 400-wide
        /// view with a 150 label gives 196.
        /// </summary>
        public static int FieldValueWidth => (int)(EditorGUIUtility.currentViewWidth - EditorGUIUtility.labelWidth) - 54;

        /// <summary>
        /// The base returns null; a subclass can override it to supply its own config for the meta
        /// selection tree.
        /// </summary>
        public virtual BGTreeViewMeta.TreeConfig MetaTreeConfig => null;

        public static BGEntityViewContext Context => new BGEntityViewContext(BGEntityViewContext.ModeEnum.Editor, null);

        /// <summary>
        /// A new field context is built on each access, so it picks up the current FieldValueWidth.
        /// </summary>
        public static BGFieldViewContext FieldContext => new BGFieldViewContext(FieldValueWidth, BGEditorUtility.MinRowHeight, 0, 1);


        /// <summary>
        /// Without an entity, only a help box is shown and no field rows are drawn.
        /// </summary>
        protected virtual void ShowFields(BGEntity entity)
        {
            GUILayout.Space(4);

            GUILayoutOption[] labelOptions;
            if (entity == null)
            {
                BGEditorUtility.Vertical(BGStyle.TableBack, () => BGEditorUtility.HelpBox("Entity is not identified. Choose entity to be able to edit fields.", MessageType.Info));
                return;
            }

            GUILayout.Label("Fields", BGStyle.TableName);
            BGEditorUtility.Vertical(BGStyle.TableBack, () =>
            {
                BGEditorUtility.Horizontal(() =>
                    {
                        BGEditorUtility.Toggle("Autosave (slow)", BGEditorPrefs.EntityAutosave, b => BGEditorPrefs.EntityAutosave = b);
                        // While autosave is on, every entity update already saves, so the manual
                        // save button is disabled.
                        using (BGUsingEditor.DisableGUI(BGEditorPrefs.EntityAutosave))
                        {
                            if (BGEditorUtility.Button("Save database", FieldValueWidth))
                            {
                                // In play mode a confirmation is asked first, because the save
                                // writes all runtime changes to the database; the preference skips
                                // it.
                                if (!UnityEditor.EditorApplication.isPlaying || BGEditorPrefs.DisableRuntimeWarningsOnSave)
                                    Save();
                                else
                                    BGEditorUtility.Confirm("Do you want to save runtime changes to database? All changes to database will be saved, not only changes for this entity.",
                                        Save);
                            }
                        }
                    }
                );

                // The warning stays until the user presses Ok; ExitGUI ends the pass right after
                // the preference changes so the layout is rebuilt without the box.
                if (!BGEditorPrefs.EntityAutosaveWarning)
                    BGEditorUtility.Horizontal(() =>
                        {
                            BGEditorUtility.HelpBox("You save the whole database, not a single row", MessageType.Warning);
                            if (BGEditorUtility.Button("Ok"))
                            {
                                BGEditorPrefs.EntityAutosaveWarning = true;
                                GUIUtility.ExitGUI();
                            }
                        }
                    );

                var context = Context;
                var fieldContext = FieldContext;
                var first = true;
                labelOptions = LabelOptions;
                // The first drawn row gets the header style. A skipped name field returns before
                // first is cleared, so the next drawn field still counts as first. Each value is
                // edited by the manager for the field's type.
                entity.Meta.ForEachField(field =>
                {
                    //skip first name field
                    if (entity.Meta.EmptyName && field is BGFieldEntityName)
                        return;
                    BGEditorUtility.Horizontal(() =>
                    {
                        //label
                        GUILayout.Label(field.Name, first ? BGStyle.CellHeader : BGStyle.CellHeaderLRB, labelOptions);
                        //field value
                        BGFieldManagerA.GetManager(field.GetType(), false).Edit(context, field, entity, fieldContext);
                    });
                    first = false;
                });
            }
            );
        }


        /// <summary>
        /// Label column is the editor label width plus 4, and rows are at least the minimum row
        /// height.
        /// </summary>
        public static GUILayoutOption[] LabelOptions => new[] { GUILayout.Width(EditorGUIUtility.labelWidth + 4), GUILayout.Height(BGEditorUtility.MinRowHeight) };


        /// <summary>
        /// Null or malformed text makes the constructor throw; that is caught and leaves the id
        /// empty. A valid id is looked up in the given meta first, then in the whole repository, so
        /// an id from another table still resolves. An unknown id clears both the entity and the
        /// stored id.
        /// </summary>
        private void SetEntityId(string entityId, BGMetaEntity meta)
        {
            BGEntity newEntity = null;
            var id = BGId.Empty;
            try
            {
                id = new BGId(entityId.Trim());
            }
            catch
            {
                // ignored
            }

            if (BGId.Empty != id)
            {
                if (meta != null)
                    newEntity = meta[id];

                if (newEntity == null)
                    newEntity = BGRepo.I.GetEntity(id);
            }

            Change(serializedObject, "entityIdString", property =>
            {
                if (newEntity != null)
                {
                    // The meta id is written inside the same Change as the entity id, so one undo
                    // step restores both.
                    if (entityGo.MetaId != newEntity.MetaId)
                        SetMetaId(serializedObject, newEntity.MetaId.ToString());

                    entityGo.Entity = newEntity;
                    property.stringValue = newEntity.Id.ToString();
                }
                else
                {
                    entityGo.Entity = null;
                    property.stringValue = null;
                }
            });
        }

        /// <summary>
        /// Writes the property without recording undo or applying; every caller shown runs it
        /// inside a Change action, which does both.
        /// </summary>
        private static void SetEntityId(SerializedObject serializedObject, string value)
        {
            serializedObject.FindProperty("entityIdString").stringValue = value;
        }

        private static void SetMetaId(SerializedObject serializedObject, string value)
        {
            serializedObject.FindProperty("metaIdString").stringValue = value;
        }

        /// <summary>
        /// A null entity stores a null id and clears the component's entity.
        /// </summary>
        private static void ChangeEntity(BGEntityGo entityGo, SerializedObject serializedObject, BGEntity newEntity)
        {
            Change(serializedObject, "entityIdString", property =>
                {
                    property.stringValue = newEntity?.Id.ToString();
                    entityGo.Entity = newEntity;
                }
            );

            EditorApplication.RepaintHierarchyWindow();
        }


        /// <summary>
        /// Undo is recorded before the property is touched so the edit can be reverted, and
        /// ApplyModifiedProperties writes the result back to the component.
        /// </summary>
        protected static void Change(SerializedObject serializedObject, string name, Action<SerializedProperty> action)
        {
            Undo.RecordObject(serializedObject.targetObject, "entity changed");
            var property = serializedObject.FindProperty(name);
            action(property);
            serializedObject.ApplyModifiedProperties();
        }

        /// <summary>
        /// Saves the whole repository, not one entity, and clears the open database window's
        /// unsaved state.
        /// </summary>
        public static void Save()
        {
            BGRepoSaver.SaveRepo();
            if (BGRepoWindow.Active)
                BGRepoWindow.Instance.MarkRepoSaved();
        }



        /// <summary>Editor field for selecting entity</summary>
        public void EntityEditor(string propertyName, string labelName, BGMetaEntity meta)
        {
            // The button shows the name of the entity whose id is stored in the given string
            // property. An empty, unparsable or unknown id shows "None". Choosing in the picker
            // stores the new id through Change, and a null choice stores null.
            var property = serializedObject.FindProperty(propertyName);
            BGEditorUtility.Horizontal(() =>
            {
                EditorGUILayout.LabelField(labelName, BGStyle.Editor_label, GUILayout.Width(EditorGUIUtility.labelWidth));

                var entityName = "None";
                if (!string.IsNullOrEmpty(property.stringValue))
                {
                    var entityId = BGId.Empty;
                    try
                    {
                        entityId = new BGId(property.stringValue);
                    }
                    catch
                    {
                        // ignored
                    }

                    if (entityId != BGId.Empty)
                    {
                        var e = meta[entityId];
                        if (e != null) entityName = e.Name;
                    }
                }

                if (GUILayout.Button(entityName, BGStyle.CellButton, GUILayout.ExpandWidth(true)))
                {
                    BGMetaManagerA.GetManager(meta.GetType()).ChoseObject(meta, entity => Change(serializedObject, propertyName, p => p.stringValue = entity?.Id.ToString()));
                }
            });
        }
    }
}
