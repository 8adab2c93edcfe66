/*
 * Provides the inspector table for a batch binder's field binders, where each row picks a source
 * meta, a field path and an entity, and stores their ids as strings on the BGDBField. The
 * constructor gives the base class a supplier for the rows, and AddColumnsInternal draws three
 * equal columns whose buttons open choosers. Each chooser callback records undo on Batch and
 * rewrites the id strings. When the new source type no longer fits, it clears the targets, then
 * calls Refresh, which rebinds only in play mode. ShowFieldChooser and ShowConvertibleToggle share
 * fieldPopup, so flipping the convertible preference closes the open chooser and reopens it in the
 * other form.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using Object = UnityEngine.Object;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBindersTableField : BGBindersTable<BGDBField>
    {
        /// <summary>
        /// Holds the last popup opened by ShowFieldChooser, so ShowConvertibleToggle can close it
        /// before reopening the chooser and avoid leaving two choosers open.
        /// </summary>
        private EditorWindow fieldPopup;

        /// <summary>
        /// When the batch has no field binders yet, the supplier returns a fresh empty list that is
        /// not stored on the batch, so new rows are added through Add, which calls
        /// EnsureFieldBinders.
        /// </summary>
        public BGBindersTableField(BGDataBinderBatchGo binder) : base("Field binders", binder,
            () => binder.FieldBinders ?? new List<BGDBField>(), 0.2f)
        {
        }

        protected override Type GetValueType(BGDBField binder)
        {
            return binder.FieldType;
        }

        protected override void ShowResult(BGDBField item, float totalWidth)
        {
            object value = item.ValueToBind;
            // A null value is shown as the text "[null]" rather than an empty cell.
            string result = value == null ? "[null]" : value.ToString();

            // Text containing a newline goes into a full-width TextArea, because the label below
            // is drawn with the minimum row height and shows a single line.
            if (result.IndexOf('\n') != -1)
            {
                GUILayout.TextArea(result, BGStyle.Editor_textArea, GUILayout.Width(totalWidth));
                return;
            }

            GUILayout.Label(result, BGStyle.Editor_textField,
                BGEditorUtility.GetOptions(totalWidth, BGEditorUtility.MinRowHeight));
        }

        protected override void AddColumnsInternal(float availableSpace)
        {
            BGRepo repo = BGRepo.I;
            // Each of the three columns gets a third of the space; for example, 600 available
            // gives 200 per column.
            float columnWidth = availableSpace / 3f;

            //==========================   meta

            columns.Add(new Column(columnWidth, "Meta", "Source meta (can be replaced with template)",
                (i, binder, options) =>
                {
                    //binder 
                    BGDBField myBinder = (BGDBField) binder;

                    //entity 
                    BGId metaId = BGId.Parse(myBinder.MetaIdString);
                    // The stored id may not resolve to a meta, and then the button shows "[None]"
                    // with the invalid style.
                    BGMetaEntity meta = repo[metaId];
                    bool metaExists = meta != null;
                    if (GUILayout.Button(metaExists ? meta.Name : "[None]",
                        metaExists ? BGStyle.CellButtonLB : BGStyle.CellButtonInvalidLB, options))
                    {
                        //goto 
                        if (BGEntityNavigation.OnNavigationButtonPressed(meta, BGEntityNavigation.EffectOrigin.Inspector)) return;

                        BGFBMetasList listView = new BGFBMetasList(meta);
                        listView.OnSelect = newMeta =>
                        {
                            Undo.RecordObject(Batch, "meta change");
                            // Field and entity ids are cleared because they were chosen inside the
                            // previous meta.
                            myBinder.MetaIdString = newMeta == null ? null : newMeta.Id.ToString();
                            myBinder.FieldIdString = null;
                            myBinder.EntityIdString = null;

                            listView.Close();

                            //Localization autosetup
                            if (newMeta != null && BGLocalizationEditorUglyHacks.IsLocalizationSingleValue(newMeta))
                            {
                                // For a localization single-value meta, the field is set
                                // automatically to "$locale". The targets are cleared only when
                                // the meta's localization table class cannot be assigned to the
                                // binder's target type.
                                myBinder.FieldIdString = "$locale";

                                Type targetType = myBinder.TargetType;
                                if (targetType != null)
                                {
                                    //clear target if needed
                                    Type tableClass = BGLocalizationEditorUglyHacks.GetTableType(newMeta);

                                    if (!BGUtil.IsAssignable(tableClass, targetType)) ClearTargets(myBinder);
                                }
                            }

                            // Ends the current IMGUI pass, since the binder data changed in the
                            // middle of drawing.
                            GUIUtility.ExitGUI();
                        };

                        BGPopup.Popup("Choose a meta", 400, 500, popup => { listView.Gui(popup); });
                    }
                }));

            //==========================   field
            columns.Add(new Column(columnWidth, "Field", "Source field (can be replaced with template or graph)",
                (i, binder, options) =>
                {
                    // The field column needs a meta first; without one it draws an error label
                    // instead of a button.
                    BGDBField myBinder = (BGDBField) binder;

                    GameObject target = binder.TargetGameObject;

                    BGMetaEntity meta = myBinder.Meta;
                    if (meta == null)
                    {
                        GUILayout.Label("Choose meta", ErrorStyle, options);
                        return;
                    }

                    // A null path means no usable field is selected, and the button then shows
                    // "[None]". Otherwise the path names serve as both text and tooltip, so long
                    // paths can still be read when truncated.
                    BGDBField.FieldPath fieldPath = myBinder.BindSourceProvider.FieldPath;
                    bool fieldExists = fieldPath != null;
                    if (GUILayout.Button(
                        fieldExists ? new GUIContent(fieldPath.PathAsNames, fieldPath.PathAsNames) : new GUIContent("[None]"),
                        fieldExists ? BGStyle.CellButtonLB : BGStyle.CellButtonInvalidLB, options))
                    {
                        ShowFieldChooser(meta, fieldPath, myBinder);
                    }
                }));

            //==========================   entity

            columns.Add(new Column(columnWidth, "Entity", "Source entity (can be replaced with template)",
                (i, binder, options) =>
                {
                    BGDBField myBinder = (BGDBField) binder;
                    BGMetaEntity meta = myBinder.Meta;
                    if (meta == null)
                    {
                        // With no meta chosen, the error label also acts as a drop area. Dropping
                        // an entity sets both the meta id and the entity id from that entity, and
                        // possibly the "$locale" field.
                        GUILayout.Label("Choose meta", ErrorStyle, options);

                        BGEntityDragNDrop.DragArea(GUILayoutUtility.GetLastRect(), entity =>
                        {
                            Undo.RecordObject(Batch, "entity change");
                            myBinder.MetaIdString = entity.MetaId.ToString();
                            myBinder.EntityIdString = entity.Id.ToString();

                            // Called without a binder, so the check uses the meta's localization
                            // table type rather than the binder's target type.
                            if (AutoAssignLocaleField(entity.Meta))
                            {
                                myBinder.FieldIdString = "$locale";
                            }

                            Refresh(myBinder);
                            GUIUtility.ExitGUI();
                        });

                        return;
                    }

                    BGEntity entity = myBinder.Entity;


                    if (BGEntityDragNDrop.Button(
                        new BGEntityDragNDrop.BGButtonContext(entity == null ? "None" : BGEditorUtility.GetEntityName(entity),
                            entity != null,
                            newEntity =>
                            {
                                Undo.RecordObject(Batch, "entity change");

                                // The meta and field are reset only when the picked entity belongs
                                // to a different meta. Picking an entity of the same meta keeps
                                // the selected field.
                                bool changed = meta.Id != newEntity.MetaId;

                                if (changed)
                                {
                                    myBinder.MetaIdString = newEntity.MetaId.ToString();
                                    myBinder.FieldIdString = null;

                                    if (AutoAssignLocaleField(newEntity.Meta, myBinder))
                                    {
                                        myBinder.FieldIdString = "$locale";
                                    }
                                }

                                myBinder.EntityIdString = newEntity.Id.ToString();

                                Refresh(myBinder);
                            })
                        {
                            style = entity == null ? BGStyle.CellButtonInvalidLB : BGStyle.CellButtonLB,
                            options = options
                        }))
                    {
                        if (BGEntityNavigation.OnNavigationButtonPressed(entity, BGEntityNavigation.EffectOrigin.Inspector)) return;

                        // A plain click opens the meta's entity chooser. Only the entity id
                        // changes, because the chosen entity comes from the current meta.
                        BGMetaManagerA.GetManager(meta.GetType()).ChoseObject(meta, newEntity =>
                        {
                            Undo.RecordObject(Batch, "entity change");
                            myBinder.EntityIdString = newEntity.Id.ToString();
                            Refresh(myBinder);
                        });
                    }
                }));
        }


        private void ShowFieldChooser(BGMetaEntity meta, BGDBField.FieldPath fieldPath, BGDBField myBinder)
        {
            // The preference selects between a table chooser, whose rows can carry a conversion
            // function, and a plain list chooser, which always clears any function.
            if (BGEditorPrefs.ShowFBConvertable)
            {
                BGFBFieldsTable table = new BGFBFieldsTable(meta, myBinder.TargetType, fieldPath,
                    () => ShowConvertibleToggle(meta, fieldPath, myBinder));
                table.OnSelect = t =>
                {
                    Undo.RecordObject(Batch, "field change");

                    // Selecting nothing passes null, which clears the field id and the function.
                    SetNewField(meta, myBinder, t == null ? null : t.field, t == null ? null : t.function);

                    myBinder.AssignFunction(t == null ? null : t.function);


                    table.Close();
                    Refresh(myBinder);
                    EditorApplication.RepaintHierarchyWindow();
                    GUIUtility.ExitGUI();
                };

                // The table popup is wider, 600 against 400 for the list, and both popups record
                // themselves in fieldPopup each time they draw.
                BGPopup.Popup("Choose a field", 600, 500, popup =>
                {
                    fieldPopup = popup;
                    table.Gui(popup);
                });
            }
            else
            {
                BGFBFieldsList listView = new BGFBFieldsList(meta, null, fieldPath);
                listView.AdditionalGui = () => ShowConvertibleToggle(meta, fieldPath, myBinder);
                listView.OnSelect = t =>
                {
                    Undo.RecordObject(Batch, "field change");
                    SetNewField(meta, myBinder, t, null);
                    myBinder.AssignFunction(null);
                    listView.Close();
                    Refresh(myBinder);
                    EditorApplication.RepaintHierarchyWindow();
                    GUIUtility.ExitGUI();
                };

                BGPopup.Popup("Choose a field", 400, 500, popup =>
                {
                    fieldPopup = popup;
                    listView.Gui(popup);
                });
            }
        }

        /// <summary>
        /// Decides whether the binder's targets still fit the new source. FieldType is read before
        /// FieldIdString is replaced, so it reflects the binder as it was before this selection.
        /// Targets are kept only if the new source type, or the return type of the given function,
        /// equals that earlier type. For example, an earlier string field replaced by an int field
        /// is cleared unless the function returns string.
        /// </summary>
        private void SetNewField(BGMetaEntity meta, BGDBField myBinder, BGDBField.FieldPath t, BGFBFuntion function)
        {
            //we need to clear targets if types do not match now

            Type targetType = myBinder.FieldType;

            myBinder.FieldIdString = t == null ? null : t.PathAsIds;

            bool needToClear = true;
            if (t != null)
            {
                // Special paths take their type from the value provider for this meta; ordinary
                // paths take it from the target field's ValueType.
                Type sourceType = t.UseSpecial ? t.ValueProvider.GetValueType(meta) : t.TargetField.ValueType;

                if (targetType != null)
                {
                    if (sourceType == targetType || (function != null && function.ReturnType == targetType))
                        needToClear = false;
                }
            }


            // This also clears when the selection is null or the earlier type is null.
            if (needToClear) ClearTargets(myBinder);
        }

        private void ShowConvertibleToggle(BGMetaEntity meta, BGDBField.FieldPath fieldPath, BGDBField myBinder)
        {
            BGEditorUtility.Toggle(
                new GUIContent("Show convertible fields",
                    "Include all fields, which can be converted to a target type." +
                    "Currently only toString function is supported, which can be used to convert any value to string." +
                    "Custom functions are also support, custom function should extend BGFBFuntion class"),
                BGEditorPrefs.ShowFBConvertable, b =>
                {
                    // Flipping the toggle saves the preference, closes the current chooser and
                    // opens the other form with the same meta, path and binder.
                    BGEditorPrefs.ShowFBConvertable = b;
                    if (fieldPopup != null) fieldPopup.Close();
                    ShowFieldChooser(meta, fieldPath, myBinder);
                });
        }

        /// <summary>
        /// Returns whether "$locale" should be auto-selected for the meta. A binder with a non-null
        /// TargetType is tested against that type; otherwise the meta's localization table type is
        /// tested.
        /// </summary>
        private static bool AutoAssignLocaleField(BGMetaEntity meta, BGDBField binder = null)
        {
            Type targetType = binder?.TargetType;

            return targetType != null
                ? BGLocalizationEditorUglyHacks.IsAssignableFrom(targetType, meta)
                : BGLocalizationEditorUglyHacks.IsAssignableFrom(BGLocalizationEditorUglyHacks.GetTableType(meta), meta);
        }

        protected override void ClearAll(BGDBField item)
        {
            // After the base clearing, the meta, field and entity ids are also dropped, so the row
            // holds no source at all.
            base.ClearAll(item);
            item.MetaIdString = null;
            item.FieldIdString = null;
            item.EntityIdString = null;
        }

        protected override BGDBField Add()
        {
            BGDBField item = new BGDBField();
            // EnsureFieldBinders is used because FieldBinders may still be null on a new batch.
            Batch.EnsureFieldBinders().Add(item);
            return item;
        }

        protected override void Delete(BGDBField binder)
        {
            Batch.FieldBinders.Remove(binder);
        }

        /// <summary>
        /// Always repaints the hierarchy, but binds only in play mode and only for binders without
        /// an error. Live-update binders also get field listeners that rebind when the source
        /// changes.
        /// </summary>
        private static void Refresh(BGDBField item)
        {
            EditorApplication.RepaintHierarchyWindow();

            if (!Application.isPlaying) return;

            if (item.Error != null) return;

            item.Bind();

            if (!item.LiveUpdate) return;

            item.AddFieldsListeners(() => item.Bind());
        }
    }
}
