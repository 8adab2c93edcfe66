/*
 * Editor window that writes one value into a chosen field for all, visible or selected rows of the
 * table that is active in the BGDatabase window. The value is edited in a separate one-row repo:
 * FieldChanged clones the chosen field into it as fieldDelegate and picks a field manager for that
 * clone. UpdateRows copies that single cell into each target row and skips rows the modding
 * protection blocks. On every GUI pass the window reads the active table again, subscribes to its
 * selection event so it repaints, and clears its field state when there is no meta or the meta
 * changed.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGBatchUpdateWindow : EditorWindow
    {
        /// <summary>
        /// Floating "Rows updated!" label started by UpdateRows; Gui drops it once Process returns
        /// false.
        /// </summary>
        private BGEditorUtility.EditorFloatingEffect effect;
        /// <summary>
        /// Editor that draws the value of fieldDelegate; it is null until a field is chosen.
        /// </summary>
        private BGFieldManagerA fieldManager;

        /// <summary>
        /// Clone of the chosen field inside the one-row delegate repo; its row 0 holds the value to
        /// copy.
        /// </summary>
        private BGField fieldDelegate;
        
        //selected field; can be null
        private BGField field;


        /// <summary>
        /// A new instance is created on each call, and every instance starts with no field chosen.
        /// </summary>
        public static void OpenBatchUpdateWindow()
        {
            BGBatchUpdateWindow window = CreateInstance<BGBatchUpdateWindow>();
            window.field = null;
            window.fieldDelegate = null;
            window.titleContent = new GUIContent("Batch update");
            window.Show();
        }

        private void OnGUI()
        {
            BGEditorUtility.WindowLayout("Batch update", Gui);
        }

        private void Gui()
        {
            BGEditorUtility.HelpBox("This utility set field values for multiple (selected/visible/all) rows at once",
                MessageType.Info);

            string error = null;
            // The table is looked up again on every repaint rather than stored, so the window
            // follows whichever table is currently active.
            var table = BGEntitySelection.RetrieveFromActiveTable(ref error, SelectionChanged);
            if (error == null)
            {
                Gui(table);
            }
            else ShowError(error);

            //floating effect is present AND finished
            if (effect != null && !effect.Process()) effect = null;
        }


        //if window is closed, remove selection changed listener
        private void OnDestroy()
        {
            string error = null;
            var table = BGEntitySelection.RetrieveFromActiveTable(ref error, SelectionChanged);
            // There is nothing to unsubscribe from if the table or its selection is gone.
            if (table?.EntitySelection == null) return;

            table.EntitySelection.SelectionChanged -= SelectionChanged;
        }

        private void Gui(BGTableEntities table)
        {
            var tableEntitySelection = table?.EntitySelection;
            if (tableEntitySelection == null)
            {
                ShowError("Please, reopen this window, cause the context was lost");
                return;
            }

            // Removing before adding keeps a single subscription, even though this runs on every
            // repaint.
            tableEntitySelection.SelectionChanged -= SelectionChanged;
            //set active selection listener
            tableEntitySelection.SelectionChanged += SelectionChanged;

            BGMetaEntity meta;
            // A deleted meta is treated the same as no meta.
            if (tableEntitySelection.Meta == null || tableEntitySelection.Meta.IsDeleted)
            {
                meta = null;
            }
            else
            {
                //we have meta we are interested in
                meta = tableEntitySelection.Meta;
            }

            if (meta == null)
            {
                // All three are cleared together, so a leftover manager never edits a field of
                // another table.
                field = null;
                fieldDelegate = null;
                fieldManager = null;
                ShowError("Meta not selected in BGDatabase window");
                return;
            }

            //meta, opened in window, differs from meta, selected in bgdatabase window
            if (field != null && field.MetaId != meta.Id)
            {
                field = null;
                fieldDelegate = null;
                fieldManager = null;
            }

            // Read here because the row-editor lambda below uses it to size the value field.
            var windowWidth = position.width;

            using (BGUsingEditor.LabelWidth(140))
            {
                //meta
                using (BGUsingEditor.DisableGUI(true))
                    EditorGUILayout.TextField("Meta", meta.Name, BGStyle.Editor_textField);
                //selection
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("Selected rows count", 140);


                    // A count of zero is drawn in red, because the selected-rows button is then
                    // disabled.
                    GUILayout.Label(
                        tableEntitySelection.Count.ToString() ?? "",
                        tableEntitySelection.Count == 0 ? BGStyle.RedText : BGStyle.Editor_label);
                });

                //Target row
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("The field to update", 140);

                    if (GUILayout.Button(field == null ? "None" : field.Name,
                        field == null ? BGStyle.ButtonError : BGStyle.Button))
                    {
                        // The picker leaves out nested fields and fields the localization helper
                        // excludes; the current field, if any, is passed as the preselected path.
                        var listView = new BGFBFieldsList(meta,
                            field == null ? null : new BGDBField.FieldPath(field),
                            f => !(f is BGFieldNested) && !(BGLocalizationEditorUglyHacks.ExcludedFromBatchUpdate(f)));

                        listView.OnSelect = t =>
                        {
                            // Choosing nothing clears the field; FieldChanged then rebuilds the
                            // delegate repo and manager for the new choice.
                            field = t == null ? null : t.TargetField;
                            FieldChanged();
                            listView.Close();
                        };

                        BGPopup.Popup("Choose a field", 400, 500,
                            popup => listView.Gui(popup));
                    }
                });

                //row editor
                var valid = field != null && fieldManager != null;

                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("Value", 140);
                    if (!valid)
                    {
                        OneLineError("Choose the field");
                        return;
                    }

                    // Leaves 140 px for the label and 20 px of margin, but never goes below 100: a
                    // 400 px window gives 240, a 200 px window gives 100.
                    var fieldWidth = Mathf.Max(100, windowWidth - 140 - 20);

                    // The editor works on row 0 of the delegate meta, so editing changes only the
                    // value to copy, never a real row.
                    fieldManager.Edit(new BGEntityViewContext(BGEntityViewContext.ModeEnum.Editor), fieldDelegate,
                        fieldDelegate.Meta.GetEntity(0), new BGFieldViewContext(fieldWidth));
                });
                GUILayout.FlexibleSpace();

                //buttons
                BGEditorUtility.Horizontal(() =>
                {
                    // Disabled without a valid field or when the meta has no rows; the update runs
                    // only after confirmation.
                    using (BGUsingEditor.DisableGUI(!valid || meta.CountEntities == 0))
                    {
                        if (BGEditorUtility.Button("Update all " + tableEntitySelection.Meta.CountEntities + " rows!"))
                            BGEditorUtility.Confirm(
                                "Are you sure you want to update all " + tableEntitySelection.Meta.CountEntities +
                                " rows?", () => UpdateRows(meta.EntitiesToList()));
                    }

                    // The visible-rows list comes from the table's provider and is read on every
                    // repaint.
                    var visible = table.Provider();
                    using (BGUsingEditor.DisableGUI(!valid || visible.Count == 0))
                    {
                        if (BGEditorUtility.Button("Update visible " + visible.Count + " rows!"))
                            BGEditorUtility.Confirm("Are you sure you want to update visible " + visible.Count + " rows?",
                                () => UpdateRows(visible));
                    }

                    using (BGUsingEditor.DisableGUI(!valid || tableEntitySelection.Count == 0))
                    {
                        // Selected rows are updated with no confirmation dialog, unlike the other
                        // two buttons.
                        if (BGEditorUtility.Button("Update selected " + tableEntitySelection.Count + " rows!"))
                            UpdateRows(tableEntitySelection.EntitiesToList());
                    }
                });
            }
        }

    
        private void UpdateRows(List<BGEntity> entities)
        {
            // With nothing to update, no effect is shown and no change is fired.
            if (entities == null || entities.Count == 0) return;
            //effect
            effect = new BGEditorUtility.EditorFloatingEffect(this, "Rows updated!", 0.3f);
            //start
            effect.Start(Event.current.mousePosition - new Vector2(0, 21));

            //modding settings to apply some changes, required by modding tools
            var repoProtection = BGAddonManagerModding.RepoProtection;

            // Rows are matched by entity id; each row gets the delegate's row-0 value for the same
            // field.
            entities.ForEach(entity =>
            {
                //modding settings check
                if (repoProtection != null && repoProtection.IsEditDisabled(entity.MetaId, field.Id, entity.Id))
                    return;

                // Row 0 is the only row of the delegate meta, created in FieldChanged; its id is
                // the source id.
                field.CopyValue(fieldDelegate, fieldDelegate.Meta.GetEntity(0).Id, 0, entity.Id);
            });

            // Fired once after the loop rather than per row, so change handling and key/index
            // marking run once for the whole batch.
            BGEditorUtility.FireAnyChangeAndMarkDirtyKeysAndIndexes(field.Meta.Repo);
        }

        private void SelectionChanged()
        {
            // Repainting refreshes the selected-rows count and the button labels.
            Repaint();
        }


        private void OneLineError(string message)
        {
            GUILayout.Label(message, BGStyle.Attention);
        }

        private void FieldChanged()
        {
            // Only the manager is cleared; the old fieldDelegate is left in place but unused,
            // because Gui requires a non-null field.
            if (field == null)
            {
                fieldManager = null;
                return;
            }

            //separate repo with a single row to hold the value to copy
            var delegateRepo = new BGRepo();
            // The delegate meta takes the real meta's name.
            var delegateMeta = new BGMetaRow(delegateRepo, field.Meta.Name);
            // This single row is what Gui edits and what UpdateRows copies from.
            delegateMeta.NewEntity();
            // The entity-name field is not cloned; the delegate meta's own name field is used in
            // its place.
            fieldDelegate = field is BGFieldEntityName ? delegateMeta.NameField : field.CloneTo(delegateMeta, false);

            //related tables are required by relation fields
            if (field is BGRelationI relation)
            {
                // Each related meta is copied into the delegate repo, keeping only its name field,
                // so the relation editor has rows to choose from.
                relation.RelatedMeta.CloneTo(delegateRepo, (Predicate<BGEntity>) null, f => f is BGFieldEntityName, true);
            }
            else if (field is BGManyTablesRelationI manyTablesRelation)
            {
                foreach (var relatedMeta in manyTablesRelation.RelatedMetas)
                    relatedMeta.CloneTo(delegateRepo, (Predicate<BGEntity>) null, f => f is BGFieldEntityName, true);
            }

            // The manager is chosen by the runtime type of the clone.
            fieldManager = BGFieldManagerA.GetManager(fieldDelegate.GetType(), true);
        }


        private void ShowError(string message)
        {
            BGEditorUtility.HelpBox(message, MessageType.Error);
        }
    }
}
