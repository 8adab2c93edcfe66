/*
 * Supplies the entity-id column of the table editor. It draws each row's id cell as a pressable
 * button that can start a drag of the entity, and it builds the right-click menu for that row.
 * Menu actions either change the row's meta directly (insert, reorder, paste, duplicate) or attach
 * database components to the selected game objects. Every action that changes rows or their order
 * raises DataChanged so the owner can refresh. The copied row id and the press/drag state of the
 * id button live in fields of the single column instance, so all rows and all menu openings share
 * them.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{

    public class BGColumnEntityIdWithMenu : BGTableView<BGEntity>.ColumnIdWithMenu
    {
        #region private

        /// <summary>
        /// Extra items appended at the end of every row menu; a null or empty array adds nothing.
        /// </summary>
        private readonly MenuOption[] menuOptions;
        /// <summary>
        /// Receives, through LastEditRequestEntityId, the id of a row created by Insert before,
        /// Insert after or Duplicate row.
        /// </summary>
        private readonly BGTableEntities table;
        /// <summary>
        /// When false, the copy, paste and duplicate items are left out of the menu.
        /// </summary>
        private readonly bool supportDuplication;
        private readonly Action updateData;

        private GUIContent copyContent;
        /// <summary>
        /// Id of the row chosen with Copy row. Only the id is kept, so a paste duplicates that row
        /// as it is at paste time. The id stays set for later pastes until another row is copied.
        /// </summary>
        private BGId copiedEntityId;

        #endregion


        #region public

        /// <summary>
        /// Raised after each menu action that inserts, moves, swaps, pastes or duplicates rows. The
        /// component-assignment items do not raise it.
        /// </summary>
        public event Action DataChanged;

        public BGColumnEntityIdWithMenu(BGTableEntities table, BGMetaEntity meta, MenuOption[] menuOptions, bool supportDuplication) : base(meta)
        {
            this.table = table;
            this.menuOptions = menuOptions;
            this.supportDuplication = supportDuplication;
        }

        #endregion

        #region overrides

        //options specific for current row
        protected override void AddMenuItems(BGId val, Vector2 mousePos, GenericMenu menu)
        {
            // If the id no longer resolves to a row of this meta, this column adds no items to the
            // menu.
            var entity = Meta[val];
            if (entity == null) return;

            menu.AddItem(new GUIContent("Edit in popup form"), false, data => BGEntityEditWindow.OpenWindow(entity));

            menu.AddSeparator("");

            //ordering
            if (!Meta.IsManagingItsOwnEntities)
            {
                // Insertion is offered only for metas that do not manage their own entities. The
                // meta creates the new row, which is then moved to the clicked row's index,
                // pushing the clicked row one place down.
                menu.AddItem(new GUIContent("Insert before"), false, data =>
                {
                    var newEntity = Meta.NewEntity();
                    Meta.MoveEntities(newEntity.Index, entity.Index, 1);
                    table.LastEditRequestEntityId = newEntity.Id;
                    RemoveHotControlRequest = true;
                    FireUpdate();
                });
                menu.AddItem(new GUIContent("Insert after"), false, data =>
                {
                    var newEntity = Meta.NewEntity();
                    // The new row is taken to be appended last. With 5 rows and the clicked row at
                    // 4, the count becomes 6 and 4 == 6 - 2, so the new row already sits right
                    // after it. In any other case it is moved to index + 1.
                    if (entity.Index != Meta.CountEntities - 2) Meta.MoveEntities(newEntity.Index, entity.Index + 1, 1);
                    table.LastEditRequestEntityId = newEntity.Id;
                    RemoveHotControlRequest = true;
                    FireUpdate();
                });
            }

            menu.AddSeparator("");

            //order
            if (entity.Index > 0)
            {
                // Up and down are swaps with the neighbour and are disabled on the first and last
                // row, so SwapEntities gets no index outside 0..Count-1.
                menu.AddItem(new GUIContent("Move 1 row up"), false, data =>
                {
                    Meta.SwapEntities(entity.Index, entity.Index - 1);
                    RemoveHotControlRequest = true;
                    FireUpdate();
                });
            }
            else
            {
                menu.AddDisabledItem(new GUIContent("Move 1 row up"));
            }

            if (entity.Index < Meta.CountEntities - 1)
            {
                menu.AddItem(new GUIContent("Move 1 row down"), false, data =>
                {
                    Meta.SwapEntities(entity.Index, entity.Index + 1);
                    RemoveHotControlRequest = true;
                    FireUpdate();
                });
            }
            else
            {
                menu.AddDisabledItem(new GUIContent("Move 1 row down"));
            }

            menu.AddItem(new GUIContent("Move to row # \u200E"), false, data =>
            {
                // newRow and ctx are declared outside the popup callback, which runs on every GUI
                // pass, so the typed number survives between passes instead of resetting to 0.
                var newRow = 0;
                var ctx = new BGTableFocusController.TransferFocus(true);
                BGPopup.Popup("Move entity", 300, 100, popup =>
                    {
                        ctx.Start();
                        newRow = EditorGUILayout.IntField(
                            "Move to row #(0-" + (Meta.CountEntities - 1) + ")", newRow, BGStyle.Editor_textField
                        );
                        ctx.End();

                        if (!BGEditorUtility.Button("Move", 100)) return;

                        // Nothing changes until the button is pressed. A target equal to the
                        // current index, or one outside 0..Count-1, is handed to CloseIf with a
                        // message before MoveEntities; with 5 rows only 0 to 4 pass.
                        popup.CloseIf(newRow == entity.Index, "Entity already at position # $", newRow);

                        popup.CloseIf(newRow < 0 || newRow >= Meta.CountEntities,
                            "Invalid row number- it should be in range (0,$)", Meta.CountEntities - 1);

                        Meta.MoveEntities(entity.Index, newRow, 1);

                        RemoveHotControlRequest = true;
                        FireUpdate();
                        popup.Close();
                    },
                    null, () => mousePos);
            });

            menu.AddItem(new GUIContent("Swap with row # \u200E"), false, data =>
            {
                var newRow = 0;
                var ctx = new BGTableFocusController.TransferFocus(true);
                BGPopup.Popup("Swap entities", 300, 100, popup =>
                {
                    ctx.Start();
                    newRow = EditorGUILayout.IntField(
                        "Swap with row #(0-" + (entity.Meta.CountEntities - 1) + ")", newRow, BGStyle.Editor_textField
                    );
                    ctx.End();

                    if (!BGEditorUtility.Button("Swap", 100)) return;

                    // Same checks as the move item: the target must differ from the current index
                    // and lie in 0..Count-1 before SwapEntities is called.
                    popup.CloseIf(newRow == entity.Index, "Entity already at position # $", newRow);

                    popup.CloseIf(newRow < 0 || newRow >= Meta.CountEntities,
                        "Invalid row number- it should be in range (0,$)", Meta.CountEntities - 1);

                    Meta.SwapEntities(entity.Index, newRow);

                    RemoveHotControlRequest = true;

                    FireUpdate();
                    popup.Close();
                },
                null, () => mousePos);
            });

            if (supportDuplication)
            {
                //Copy-paste
                menu.AddSeparator("");

                menu.AddItem(new GUIContent("Copy row"), false, data => copiedEntityId = val);
                menu.AddItem(new GUIContent("Paste row"), false, data =>
                {
                    // Paste needs an earlier copy, and the copied id must still resolve in this
                    // meta; otherwise ExitIf reports the message.
                    BGEditorUtility.ExitIf(copiedEntityId.IsEmpty, "Please, copy row first");

                    var copied = Meta[copiedEntityId];
                    BGEditorUtility.ExitIf(copied == null, "Can not find copied entity");

                    // The copy is placed right after the clicked row. With 5 rows and the clicked
                    // row at 2, index is 3; the copy is appended at 5 and the count becomes 6, so
                    // 3 < 5 and it moves to 3. With the clicked row at 4, index 5 is not below 5
                    // and the copy stays last.
                    var index = entity.Index + 1;
                    var newEntity = copied.Duplicate();
                    if (index < Meta.CountEntities - 1) Meta.MoveEntities(newEntity.Index, index, 1);

                    RemoveHotControlRequest = true;
                    FireUpdate();
                });

                menu.AddItem(new GUIContent("Duplicate row"), false, data =>
                {
                    // Duplicates the clicked row itself with the same last-position check as
                    // Insert after. Unlike paste, it also hands the new row to the table for
                    // editing.
                    var newEntity = entity.Duplicate();
                    if (entity.Index != Meta.CountEntities - 2) Meta.MoveEntities(newEntity.Index, entity.Index + 1, 1);

                    table.LastEditRequestEntityId = newEntity.Id;
                    RemoveHotControlRequest = true;
                    FireUpdate();
                });
            }

            menu.AddSeparator("");

            //Add BGEntityGo components to selected game objects and assign variable automatically
            var selected = Selection.gameObjects?.Length ?? 0;
            AddForSelected(menu, selected, "add BGEntityGo component to selected game objects (if not added) and assign row id",
                go =>
                {
                    var entityGo = go.GetComponent<BGEntityGo>();
                    if (entityGo != null)
                    {
                        //component already added
                        if (entityGo.GetType() != typeof(BGEntityGo))
                        {
                            Debug.Log("Can not add BGEntityGo component to GameObject=" + go.name +
                                      ", cause other database component " +
                                      $"with different type={entityGo.GetType()} already attached");
                            return;
                        }
                    }
                    else
                    {
                        //add component
                        entityGo = Undo.AddComponent<BGEntityGo>(go);
                    }

                    entityGo.Entity = entity;
                    // SetDirty marks the object as changed so the editor keeps the new entity
                    // reference.
                    EditorUtility.SetDirty(go);
                });


            //Add BGDataBinderFieldGo components to selected game objects and assign variable automatically
            AddForSelected(menu, selected, "add BGDataBinderFieldGo to selected game objects (if not added) and assign row id",
                go =>
                {
                    var dataBinder = go.GetComponent<BGDataBinderFieldGo>();
                    if (dataBinder == null)
                    {
                        dataBinder = Undo.AddComponent<BGDataBinderFieldGo>(go);
                    }

                    // Meta and Entity are set on new and existing binders alike, so an existing
                    // binder is re-pointed at this row.
                    dataBinder.Meta = Meta;
                    dataBinder.Entity = entity;

                    EditorUtility.SetDirty(go);
                });

            //Custom entity behavior
            var classesModel = BGSettingsEditor.Model.CodeGenMonoBehaviorClasses;
            // Builds the name of a generated class for this meta: package Game, prefix D and meta
            // Item give Game.DItem, and an empty package drops the dot. The item is offered only
            // if that type is found and derives from BGEntityGo.
            var typeName = (string.IsNullOrEmpty(classesModel.ClassesNamePrefix) ? "" : classesModel.ClassesNamePrefix) +
                           Meta.Name;
            var fullTypeName = (string.IsNullOrEmpty(classesModel.Package) ? "" : classesModel.Package + ".") + typeName;
            var type = BGUtil.GetType(fullTypeName);
            if (type != null && typeof(BGEntityGo).IsAssignableFrom(type))
            {
                menu.AddSeparator("");
                AddForSelected(menu, selected, $" add {type.Name} (from CodeGen) to selected game objects (if not added) and assign row id",
                    go =>
                    {
                        var entityGo = go.GetComponent(type) as BGEntityGo;
                        if (entityGo == null)
                        {
                            entityGo = (BGEntityGo) Undo.AddComponent(go, type);
                        }
            
                        entityGo.Entity = entity;
                        EditorUtility.SetDirty(go);
                    });
            }

            //custom options
            if (menuOptions != null && menuOptions.Length > 0)
            {
                menu.AddSeparator("");
                foreach (var option in menuOptions)
                {
                    // Each option's callback receives the clicked row's id, not the entity.
                    menu.AddItem(option.Content, false, data => option.Action(val));
                }
            }

            //Global items
            BGEditorUtility.AddMenuItems<BGMenuItemEntity, BGEntity>(menu, true, entity);
        }

        private void AddForSelected(GenericMenu menu, int selected, string message, Action<GameObject> action)
        {
            // With nothing selected the item is still shown, but disabled and with a [0] count.
            if (selected == 0)
            {
                menu.AddDisabledItem(new GUIContent($"[{0}] selected: " + message));
                return;
            }

            menu.AddItem(new GUIContent($"[{selected}] selected: {message}"), false, data =>
            {
                // All selected objects are recorded for undo before any of them is changed, and
                // then the action runs once for each selected object.
                var selectedGO = new List<GameObject>();
                BGTableEntities.ForEachSelectedObject(go => selectedGO.Add(go));
                var recordObjects = selectedGO.ToArray();
                Undo.RecordObjects(recordObjects, "before modification");

                BGTableEntities.ForEachSelectedObject(action);
            });
        }


        private void FireUpdate()
        {
            DataChanged?.Invoke();
        }

        protected override string Tooltip => "1) Click to copy id\n2) Click+drag to entity button to assign entity";

        /// <summary>
        /// Id of the id button that was pressed and not yet released; empty when no press is in
        /// progress. Every row is drawn by this one column, so this field and dragging are shared
        /// by all rows.
        /// </summary>
        private BGId activeEntityId;
        /// <summary>
        /// Set once a drag has started for the pressed button, so StartDrag is called only once per
        /// press.
        /// </summary>
        private bool dragging;

        protected override bool ShowButton(Rect buttonRect, GUIContent buttonContent, BGMetaEntity metaEntity, BGId entityId, BGFieldViewContext fieldViewContext)
        {
            bool result = false;
            var active = buttonRect.Contains(Event.current.mousePosition);
            var style = BGStyle.CellEntityId;
            // Only the pressed button, while the mouse is over it, gets the style's active look.
            // The style is copied so the shared CellEntityId style is not changed.
            if (activeEntityId == entityId && active)
            {
                style = new GUIStyle(style)
                {
                    normal =
                    {
                        background = style.active.background,
                        textColor = style.active.textColor
                    }
                };
            }
            GUI.Label(buttonRect, buttonContent, style);

            if (!activeEntityId.IsEmpty)
            {
                //dragging now button.We need that cause we want stop drag even if mouse is out of ractangle
                if (entityId == activeEntityId)
                {
                    switch (Event.current.type)
                    {
                        case EventType.MouseDrag:
                            // A drag starts on the first MouseDrag event that arrives while the
                            // pointer is still inside the pressed button.
                            bool shouldStartDrag = !dragging && active && activeEntityId == entityId;
                            if (shouldStartDrag)
                            {
                                dragging = true;
                                BGEntityDragNDrop.StartDrag(metaEntity.GetEntity(entityId));
                            }

                            break;
                        case EventType.MouseUp:
                            // Releasing inside the pressed button counts as a click and makes the
                            // method return true. Releasing elsewhere only ends the press.
                            if (active)
                            {
                                result = true;
                            }

                            activeEntityId = BGId.Empty;
                            dragging = false;
                            break;
                        case EventType.DragPerform:
                        case EventType.DragExited:
                            activeEntityId = BGId.Empty;
                            dragging = false;
                            // When a drag is dropped or cancelled, the press state is cleared and
                            // the current GUI pass is ended.
                            GUIUtility.ExitGUI();
                            break;
                    }
                }
            }
            else
            {
                // A press on a button marks its row active and ends the GUI pass at once, so the
                // drag and release handling above acts on later events, not on the press itself.
                if (active && Event.current.type == EventType.MouseDown)
                {
                    activeEntityId = entityId;
                    GUIUtility.ExitGUI();
                }
            }


            return result;
        }

        #endregion

        private static void Copy(BGEntity from, BGEntity to, Predicate<BGField> cancelCopy = null)
        {
            from.Meta.ForEachField(field =>
            {
                if (cancelCopy != null && cancelCopy(field)) return;

                switch (field)
                {
                    case BGFieldNested bgFieldNested:
                        var entities = bgFieldNested[from.Index];
                        if (BGUtil.IsEmpty(entities)) return;

                        foreach (var entity in entities)
                        {
                            var nested = bgFieldNested.NestedMeta;
                            var entityNew = nested.NewEntity(to);
                            Copy(entity, entityNew, f => Equals(f, nested.OwnerRelation));
                        }

                        break;
                    case BGFieldEntityName _:
                        to.Name = BGEditorUtility.GenerateEntityName(from.Meta, from.Name);
                        break;
                    default:
                        field.CopyValue(field, from.Id, from.Index, to.Id);
                        break;
                }
            });
        }
        /// <summary>
        /// Caller-supplied menu entry: a label and a callback that receives the id of the row whose
        /// menu was opened.
        /// </summary>
        public class MenuOption
        {
            public readonly GUIContent Content;
            public readonly Action<BGId> Action;

            public MenuOption(GUIContent content, Action<BGId> action)
            {
                Content = content;
                Action = action;
            }
        }
    }
}
