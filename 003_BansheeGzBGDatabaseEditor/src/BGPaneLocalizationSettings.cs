/*
 * Builds the editor pane where locales are managed. The constructor makes sure the localization
 * settings meta has an entity at index 0. It then wraps the nested locale meta in a private table
 * whose add, delete and current-locale actions go through the localization addon and the "current"
 * relation of that entity. The table's add and delete actions call back to set skipMouseMove, and
 * the next MouseMove or Repaint event in Gui consumes that flag and exits the GUI pass before the
 * table draws. String fields named after a translation service's language field get a popup that
 * picks a language code from that service's list.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGPaneLocalizationSettings : BGView
    {
        private readonly BGMetaLocalizationSettings meta;
        private readonly BGEntityViewContext context;


        private readonly BGTableLocales table;
        /// <summary>
        /// Set only through the repaintRequest lambda handed to the table, and cleared by Gui the
        /// next time it handles a MouseMove or Repaint event.
        /// </summary>
        private bool skipMouseMove;

        public BGPaneLocalizationSettings(BGMetaLocalizationSettings meta, BGEntityViewContext context)
        {
            this.meta = meta;
            this.context = context;
            // The table always edits meta[0], so an empty settings meta gets one entity created
            // here rather than failing on the indexer below.
            if (meta.CountEntities == 0) meta.NewEntity();
            var localizationEntity = meta[0];

            var nestedDnaMeta = BGLocalizationDna.Instance.Locale.NestedDnaMeta;

            // Table rows are entities of the meta nested under the DNA's Locale; the lambda is the
            // table's only way to ask this pane to cut the next GUI pass short.
            table = new BGTableLocales(nestedDnaMeta.MetaAs<BGMetaNested>(), context, () => skipMouseMove = true, localizationEntity);
        }

        public override void Gui()
        {
            var eventType = Event.current.type;
            // While the flag is set, other event types still draw the table and leave the flag in
            // place.
            if (skipMouseMove)
                if (eventType == EventType.MouseMove || eventType == EventType.Repaint)
                {
                    skipMouseMove = false;
                    // ExitGUI throws Unity's exit exception, so table.Gui is not reached in this
                    // pass.
                    GUIUtility.ExitGUI();
                }
            table.Gui();
        }

        /// <summary>
        /// Table of locale rows: its columns, header, add and delete actions all go through the
        /// localization addon or the current-locale relation.
        /// </summary>
        private class BGTableLocales : BGTableEntities
        {
            /// <summary>
            /// Kept as a field so the text survives between the popup's repeated GUI calls, and it
            /// is prefilled with the last value on the next open.
            /// </summary>
            private string newLocale;

            /// <summary>
            /// Reused buffer that each language popup pass clears and refills; menu callbacks read
            /// from it by position when an item is clicked.
            /// </summary>
            private readonly List<BGTranslationServiceA.Language> languagesList = new List<BGTranslationServiceA.Language>();
            private readonly Action repaintRequest;
            private readonly BGEntity localizationEntity;
            private readonly BGFieldRelationSingle currentField;
            private readonly Action OnAdd;

            public BGTableLocales(BGMetaNested meta, BGEntityViewContext context, Action repaintRequest, BGEntity localizationEntity)
                : base(meta, context)
            {
                this.repaintRequest = repaintRequest;
                this.localizationEntity = localizationEntity;
                // Stays null when there is no entity or its "current" field is missing or not a
                // single relation, and OnHeaderDraw then draws no current-locale picker.
                if (localizationEntity != null) currentField = localizationEntity.Meta.GetField("current") as BGFieldRelationSingle;

                BatchNotAllowed = true;
                SettingsNotAllowed = true;

              

                // The Create button runs the addon's Add inside CatchException, and the popup
                // closes and a repaint is requested only when that call returns false.
                OnAdd = () =>
                {
                    var transferFocus = new BGTableFocusController.TransferFocus(true);
                    BGPopup.Popup("Add locale", 400, 120, popup =>
                    {
                        // Start and End bracket only the text field, so the focus transfer applies
                        // to that control.
                        transferFocus.Start();
                        newLocale = EditorGUILayout.TextField("New locale", newLocale, BGStyle.Editor_textField);
                        transferFocus.End();
                        BGEditorUtility.Horizontal(() =>
                        {
                            GUILayout.FlexibleSpace();
                            if (BGEditorUtility.Button("Create"))
                                if (!BGEditorUtility.CatchException(() => { BGRepo.I.Addons.Get<BGAddonLocalization>().Add(newLocale); }, null))
                                {
                                    popup.Close();
                                    repaintRequest();
                                }
                        });
                    });
                };
            }

            /// <summary>
            /// Creates a raw nested entity; the table's add button instead goes to AddEntity below,
            /// which opens the addon popup.
            /// </summary>
            public override BGEntity NewEntity() => Meta.NewEntity();

            public override void AddEntity() => OnAdd?.Invoke();

            public override void OnHeaderDraw()
            {
                GUILayout.Label("Manage your locales here", new GUIStyle(BGStyle.Attention) {fontSize = 11}, GUILayout.Height(18));
                if (currentField == null) return;
                GUILayout.Space(8);
                GUILayout.Label("Current locale", new GUIStyle(BGStyle.Editor_label) {fontSize = 11}, GUILayout.Height(18));
                // Reads the relation on the settings entity, and the button below shows "[None]"
                // when no locale is set.
                var currentLocale = currentField[localizationEntity.Index];
                if (!GUILayout.Button(currentLocale == null ? "[None]" : currentLocale.Name, BGStyle.Button, GUILayout.Height(18))) return;
                var manager = BGMetaManagerA.GetManager(Meta.GetType());
                var choser = manager.GetEntityChoser(Meta);
                if (currentLocale != null) choser.Selected = currentLocale;
                var closeRequested = false;
                // Runs inside the chooser's GUI: it stores the pick and sets the captured flag,
                // which the popup checks right after choser.Gui to close itself.
                choser.OnSelect = e =>
                {
                    currentField[localizationEntity.Index] = e;
                    closeRequested = true;
                };
                BGPopup.Popup("Choose entity", 600, 600, popup =>
                {
                    choser.Gui();
                    if (closeRequested) popup.Close();
                });
            }



            /// <summary>
            /// Header clicks are ignored.
            /// </summary>
            public override void OnHeaderClick(int index)
            {
            }


            public override void AddColumns()
            {
                base.AddColumns();
                // Whatever base.AddColumns added is discarded, so the final order is Id, the field
                // columns, then the delete button.
                renderer.Clear();

                // Id
                var column = new BGTableView<BGEntity>.ColumnId("Id", o => o.Id) {GetWidth = () => BGSettingsEditor.Model.GetColumnWidthId(Meta.Id, 40), SetWidth = i => BGSettingsEditor.Model.SetColumnWidthId(Meta.Id, i)};
                renderer.Add(column);

                //Columns
                var fieldColumns = new List<BGTableView<BGEntity>.Column>();
                // Passes this table's ColumnProvider, so the overrides below decide each field's
                // column.
                new BGColumnsProvider(this, ColumnProvider).AddFieldsColumns(fieldColumns);
                fieldColumns.ForEach(c => renderer.Add(c));

                var removal = new BGTableView<BGEntity>.ColumnWithButton("D", () => BGStyle.ButtonDelete, entity => "", entity =>
                {
                    // After confirmation the locale is deleted through the addon by its name, then
                    // data is marked dirty and both the repo window and this pane are asked to
                    // repaint.
                    BGEditorUtility.Confirm("Deleting locale [" + entity.Name + "] will delete ALL localization data for this locale! Are you sure?", () =>
                    {
                        BGRepo.I.Addons.Get<BGAddonLocalization>().Delete(entity.Name);
                        MarkDataDirty();
                        BGRepoWindow.RepaintInstance();
                        repaintRequest();
                    });
                }) {IsServiceColumn = true, GetWidth = () => 22};
                renderer.Add(removal);
            }


            //some fields get custom renderers
            public override BGTableView<BGEntity>.Column ColumnProvider(BGField field, BGFieldManagerA editor)
            {
                // Name fields become read-only labels, and string fields matching a service's
                // language field get a picker; all others fall through to the base provider.
                switch (field)
                {
                    case BGFieldEntityName _:
                        return new DisabledNameColumn(Context, field, editor, EntitySelection, dataProtectionUi);
                    case BGFieldString _:
                        foreach (var service in BGTranslationServiceA.TranslationServices)
                        {
                            var langFieldName = service.LanguageFieldName;
                            // The first service whose LanguageFieldName equals the field name
                            // wins, because the column is returned inside the loop.
                            if (string.Equals(field.Name, langFieldName))
                            {
                                var c = new BGTableView<BGEntity>.ColumnWithButton(field.Name, () => BGStyle.CellButton, entity => entity.Get<string>(field), entity =>
                                {
                                    var error = service.Error;
                                    // A non-empty service error stops the click here with that
                                    // message, before any popup opens.
                                    BGEditorUtility.ExitIf(!string.IsNullOrEmpty(error), service.Name + " is not set properly: error=" + error);
                                    BGPopup.Popup("", 400, 100, popup =>
                                    {
                                        var languages = service.Languages;
                                        // An empty list shows the service's ExecutionError if set,
                                        // otherwise a loading note, and the popup keeps redrawing
                                        // until languages arrive.
                                        if (languages.Count == 0)
                                        {
                                            BGEditorUtility.Label(service.ExecutionError != null ? "Error:" + service.ExecutionError : "Languages are loading...");
                                            return;
                                        }

                                        languagesList.Clear();
                                        // Copying into the buffer keeps the service's own list
                                        // from being reordered by the sort.
                                        languagesList.AddRange(languages);

                                        // Only the first character of each code is compared, so
                                        // codes sharing a first letter are not ordered among
                                        // themselves.
                                        languagesList.Sort((l1, l2) => l1.code[0].CompareTo(l2.code[0]));

                                        var value = entity.Get<string>(field);
                                        // -1 when the stored value matches no code, and the button
                                        // then reads "None".
                                        var index = languagesList.FindIndex(s => string.Equals(value, s.code));

                                        BGEditorUtility.Horizontal(() =>
                                        {
                                            BGEditorUtility.Label("Language");
                                            var text = index < 0 ? "None" : $"{languagesList[index].code} : {languagesList[index].language}";
                                            if (BGEditorUtility.Button(text, 0))

                                            {
                                                GenericMenu menu = new GenericMenu();
                                                for (var i = 0; i < languagesList.Count; i++)
                                                    menu.AddItem(GetLanguageMenuItem(languagesList[i]), index == i,
                                                        data =>
                                                        {
                                                            var currentIndex = (int) data;
                                                            var code = languagesList[currentIndex].code;
                                                            entity.Set(field, code);
                                                            popup.Close();
                                                        }, i);


                                                menu.ShowAsContext();
                                            }
                                        });
                                    });
                                });
                                BGColumnsProvider.AssignColumnWidthHandlers(c, Meta, field.Id);
                                return c;
                            }
                        }

                        break;
                }

                return base.ColumnProvider(field, editor);
            }

            private static GUIContent GetLanguageMenuItem(BGTranslationServiceA.Language language)
            {
                // Groups menu items into submenus by uppercase first letter, e.g. "fr" gives 'F',
                // zone "E-J", label "E-J/fr : French".
                var c = char.ToUpper(language.code[0]);

                // A first character outside A–Z leaves the zone empty.
                string zone = "";
                if (c >= 'A' && c <= 'D') zone = "A-D";
                else if (c >= 'E' && c <= 'J') zone = "E-J";
                else if (c >= 'K' && c <= 'N') zone = "K-N";
                else if (c >= 'O' && c <= 'T') zone = "O-T";
                else if (c >= 'U' && c <= 'Z') zone = "U-Z";

                return new GUIContent($"{zone}/{language.code} : {language.language}");
            }

            /// <summary>
            /// Shows the entity name as a gray label that cannot be edited.
            /// </summary>
            private class DisabledNameColumn : BGColumnField
            {
                public DisabledNameColumn(BGEntityViewContext Context, BGField field, BGFieldManagerA editor, BGEntitySelection selection, BGDataProtectionUI protectionUi) 
                    : base(Context, field, editor, selection, protectionUi, null)
                {
                }

                public override void OnGui(BGEntity entity, BGFieldViewContext viewContext)
                {
                    var style = viewContext.Last ? BGStyle.CellNoValue : BGStyle.CellNoValueLB;
                    // The style is copied before it is recolored, so the shared BGStyle instance
                    // is left unchanged.
                    style = new GUIStyle(style) {normal = {textColor = Color.gray}};
                    GUILayout.Label(entity.Name, style, viewContext.Options);
                }
            }
        }
    }
}
