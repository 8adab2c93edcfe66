/*
 * Draws the machine-translation section for a localized field and runs translation requests
 * through the chosen service. Gui is called on every editor GUI pass. On each pass it reads the
 * service, source locale and destination locales from BGSettingsLocalization.Model into fields,
 * validates them, ticks any running batch and offers Run and Setup. Run goes through TryToStart,
 * which builds one request per destination locale covering all entities. Translate handles a
 * single entity and reads the fields that an earlier Gui pass filled in. Both queue requests in a
 * BGMultiAsyncActions batch; each request's callback writes results back and calls Next, and the
 * batch's completion clears multiActions and reports the error count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Ui for translation on meta and record levels. Very similar
    /// </summary>
    public class BGTranslationUi
    {
        /// <summary>
        /// Localized meta whose fields are named after locales; the per-locale values are read from
        /// and written to these fields by locale name.
        /// </summary>
        private readonly BGMetaLocalizationA meta;
        /// <summary>
        /// Service resolved by name from the settings on each Gui pass, or picked in the Setup
        /// popup; null when None is chosen.
        /// </summary>
        private BGTranslationServiceA service;
        /// <summary>
        /// Batch of queued translation requests while a run is in progress, otherwise null.
        /// IsRunning and the progress bar in Gui both depend on it.
        /// </summary>
        private BGMultiAsyncActions multiActions;


        /// <summary>
        /// How many error occurred while translating.
        /// </summary>
        private int errorCount;

        private GUIStyle okStyle;
        private GUIStyle errorStyle;
        /// <summary>
        /// Starts true so that the first Gui pass with no batch clears any leftover progress bar.
        /// After that it records whether a bar was shown, so ClearProgressBar is called once when a
        /// run ends rather than on every pass.
        /// </summary>
        private bool progressShown = true;

        public BGTranslationUi(BGMetaLocalizationA meta)
        {
            this.meta = meta;
        }

        public bool IsRunning => multiActions != null;

        /// <summary>
        /// source locale used for translation
        /// </summary>
        private BGEntity sourceLocale;


        /// <summary>
        /// destination locales used for translation
        /// </summary>
        private List<BGEntity> destinationLocales;

        /// <summary>
        /// Cached lookup of the locales-meta field named by the service's LanguageFieldName;
        /// ServiceLanguageField refreshes it.
        /// </summary>
        private BGFieldString serviceLangField;

        /// <summary>
        /// Returns null when there is no service. The field is looked up again when the cache is
        /// empty, deleted or no longer named after the service's field, so switching services picks
        /// up the new field. The lookup throws if the localization addon is disabled, and yields
        /// null if the field is missing or is not a string field.
        /// </summary>
        private BGField ServiceLanguageField
        {
            get
            {
                if (service == null) return null;

                if (serviceLangField == null || serviceLangField.IsDeleted || serviceLangField.Name != service.LanguageFieldName)
                {
                    var addonLocalization = BGRepo.I.Addons.Get<BGAddonLocalization>();
                    if (addonLocalization == null) throw new Exception("Localization addon is not enabled");

                    serviceLangField = addonLocalization.LocalesMeta.GetField(service.LanguageFieldName) as BGFieldString;
                }

                return serviceLangField;
            }
        }

        // service used for translation
        public BGTranslationServiceA Service => service;

        // source locale used for translation
        public BGEntity SourceLocale => sourceLocale;

        // destination locales used for translation
        public List<BGEntity> DestinationLocales => destinationLocales;

        /// <summary>
        /// Runs on every editor GUI pass, so the service and locale state is rebuilt from the
        /// settings model each time rather than carried over between passes.
        /// </summary>
        public void Gui()
        {
            //styles
            var labelStyle = new GUIStyle(BGStyle.Editor_label) {fontSize = 11};
            var buttonOptions = GUILayout.Height(18);

            //check if supported
            var type = meta.FieldType;
            // Only locale string and text fields are handled; any other field type gets an
            // explanatory label and no controls.
            if (type != typeof(BGFieldLocaleString) && type != typeof(BGFieldLocaleText))
            {
                GUILayout.Label("Machine translation is not supported for this field (only string or text fields are supported)",
                    labelStyle);
                return;
            }


            GUILayout.Label("Machine translation: ", labelStyle);

            //check db setup
            var error = GetAddonError();
            // Addon problems stop drawing here, so the code below can read addon.Locales without a
            // null check.
            if (error != null)
            {
                GUILayout.Label("Error: " + error, new GUIStyle(labelStyle) {normal = {textColor = Color.red}});
                return;
            }

            //get db info
            var addon = BGRepo.I.Addons.Get<BGAddonLocalization>();


            // While a batch runs, each pass redraws the progress bar with the batch's progress and
            // calls Tick to advance it.
            if (multiActions != null)
            {
                progressShown = true;
                EditorUtility.DisplayProgressBar("Please, wait", "", multiActions.Progress);
                multiActions.Tick();
            }
            else if (progressShown)
            {
                progressShown = false;
                EditorUtility.ClearProgressBar();
            }

            //setup service
            var currentService = BGSettingsLocalization.Model.TranslatorService;
            var list = BGTranslationServiceA.TranslationServices;

            // Index 0 holds a null entry shown as None, so popup indices match list indices. A
            // stored name that matches no service gives FindIndex -1, which falls back to 0.
            var serviceOptions = new List<BGTranslationServiceA> {null};
            serviceOptions.AddRange(list);

            var serviceOption = string.IsNullOrEmpty(currentService)
                ? 0
                : serviceOptions.FindIndex(s => s != null && string.Equals(s.Name, currentService));
            if (serviceOption < 0) serviceOption = 0;
            service = serviceOptions[serviceOption];

            //some checks
            var serviceLanguageField = ServiceLanguageField;

            //setup source locale
            var locales = addon.Locales;
            // The option list again starts with null. A locale whose Id matches the stored source
            // Id is selected at i + 1; for example, the third locale (i = 2) becomes option 3. If
            // nothing matches, option 0 (no source) stays selected.
            var id = BGId.Parse(BGSettingsLocalization.Model.TranslationLocaleSourceId);
            var sourceLocaleOptions = new List<BGEntity> {null};
            var sourceIndex = 0;
            for (var i = 0; i < locales.Count; i++)
            {
                var localeEntity = locales[i];
                sourceLocaleOptions.Add(localeEntity);
                if (localeEntity.Id == id)
                {
                    sourceIndex = i + 1;
                }
            }

            sourceLocale = sourceLocaleOptions[sourceIndex];
            // Service language code of the source locale. It is null when there is no source or
            // the language field is not a string field, and the validation below reports that
            // case.
            var sourceLocaleLanguage = sourceLocale == null || !(serviceLanguageField is BGFieldString)
                ? null
                : sourceLocale.Get<string>(serviceLanguageField);

            //setup destination
            destinationLocales = BGSettingsLocalization.Model.GetDestinationLocales(locales);
            // Builds the comma-separated name list shown next to the source; for example,
            // destinations de and fr give "de,fr".
            var destinationLocalesList = "";
            foreach (var localeEntity in destinationLocales)
            {
                if (destinationLocalesList.Length > 0) destinationLocalesList += ",";
                destinationLocalesList += localeEntity.Name;
            }


            //validate settings
            string error0 = null;
            // Checks run in order and only the first failure is reported. Run is offered only when
            // every check passes, so TryToStart gets a service, a string language field, a source
            // with a language, and destinations that each have a language.
            if (service == null)
            {
                error0 = "Translation Service is not chosen";
            }
            else if (serviceLanguageField == null)
            {
                error0 = "Service language field [" + service.LanguageFieldName + "] is not found";
            }
            else if (!(serviceLanguageField is BGFieldString))
            {
                error0 = "Service language field [" + service.LanguageFieldName + "] has wrong type (should be string)";
            }
            else if (service.Error != null)
            {
                error0 = "Service error: " + service.Error;
            }
            else if (sourceLocale == null)
            {
                error0 = "Source locale is not defined";
            }
            else if (sourceLocaleLanguage == null)
            {
                error0 = "Service language [" + serviceLanguageField.Name + "] is not set for source locale [" + sourceLocale.Name +
                         "]. Set it under Database->Localization";
            }
            else if (destinationLocales.Count == 0)
            {
                error0 = "Destination locales are not set";
            }
            else
            {
                //iterate destination locales
                foreach (var destinationLocale in destinationLocales)
                {
                    // check if not empty
                    var destinationLanguage = destinationLocale.Get<string>(serviceLanguageField);
                    // Stops at the first destination that has no language, since every request
                    // needs a target language.
                    if (string.IsNullOrEmpty(destinationLanguage))
                    {
                        error0 = "Service language is not set for destination locale [" + destinationLocale.Name +
                                 "]. Set it under Database->Localization";
                        break;
                    }
                }
            }


            //draw error if needed
            if (!string.IsNullOrEmpty(error0))
            {
                // The light skin uses plain red; other skins use a paler red.
                GUILayout.Label("Error: " + error0,
                    new GUIStyle(labelStyle)
                    {
                        normal =
                        {
                            textColor = BGStyle.GuiSkin == BGGuiSkin.Light
                                ? Color.red
                                : new Color(1f, 0.61f, 0.63f)
                        }
                    }, buttonOptions);
            }
            else
            {
                GUILayout.Label(sourceLocale.Name + "->" + destinationLocalesList, labelStyle);

                if (GUILayout.Button("Run", BGStyle.Button, buttonOptions))
                {
                    // The language field and source language passed here were validated earlier in
                    // this same pass.
                    if (BGEditorUtility.Confirm("Are you sure you want to run machine translation?"))
                        TryToStart(serviceLanguageField, sourceLocaleLanguage);
                }
            }

            if (GUILayout.Button("Setup", BGStyle.Button, buttonOptions))
            {
                // Passes the current indices so the popup opens on the values this pass selected.
                Setup(serviceOptions, serviceOption, sourceIndex, sourceLocaleOptions);
            }

            GUILayout.Space(8);
        }

        /// <summary>
        /// Builds the popup content once. The lambdas capture serviceOption and sourceIndex as
        /// locals and update them on change, so the popup keeps its selection across repaints,
        /// while each change is also written to the settings model and announced with FireChange.
        /// serviceLanguageField is read once, when the popup opens, and is used for the labels and
        /// table columns.
        /// </summary>
        private void Setup(List<BGTranslationServiceA> serviceOptions, int serviceOption, int sourceIndex, List<BGEntity> sourceList)
        {
            var serviceLanguageField = ServiceLanguageField;

            //destination locales whitelist table
            var destinationTable = new FieldsTable(serviceLanguageField);

            //box content
            var scrollView = new BGScrollView.DefaultScrollView(() =>
            {
                //service
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("Service");
                    // A new choice stores the service name, or null for None, in the settings; the
                    // next Gui pass resolves it again by that name.
                    var option = EditorGUILayout.Popup(serviceOption,
                        serviceOptions.ConvertAll(s => s == null ? "None" : s.Name).ToArray(), BGStyle.Editor_MiniPopup);
                    if (serviceOption != option)
                    {
                        serviceOption = option;
                        service = serviceOptions[option];
                        BGSettingsLocalization.Model.TranslatorService = service?.Name;
                        BGSettingsEditor.FireChange();
                    }
                });

                //service settings                    
                service?.EntityViewGui();

                //source locale
                BGEditorUtility.Horizontal(() =>
                {
                    BGEditorUtility.Label("Source Locale");
                    // When the language field is missing or is not a string field, the labels show
                    // only locale names.
                    var serviceFieldProblem = !(serviceLanguageField is BGFieldString);
                    var option = EditorGUILayout.Popup(sourceIndex,
                        sourceList.ConvertAll(e =>
                        {
                            if (e == null) return "None";
                            var text = e.Name;
                            if (serviceFieldProblem) return text;

                            // Each label shows the locale's service language; for example, a
                            // locale named English with code en reads "English->[en]", and "->[Not
                            // set]" is shown when the code is empty.
                            var language = e.Get<string>(serviceLanguageField);
                            if (!string.IsNullOrEmpty(language))
                            {
                                text += "->[" + language + "]";
                            }
                            else
                            {
                                text += "->[Not set]";
                            }

                            return text;
                        }).ToArray(), BGStyle.Editor_MiniPopup, GUILayout.Width(100));
                    if (option != sourceIndex)
                    {
                        sourceIndex = option;
                        // Choosing None stores BGId.Empty as the source Id.
                        var newId = sourceList[option]?.Id ?? BGId.Empty;
                        BGSettingsLocalization.Model.TranslationLocaleSourceId = newId.ToString();
                        BGSettingsEditor.FireChange();
                    }
                });

                //translate only if locale value is not null
                BGEditorUtility.Toggle("Only if target value is empty", BGSettingsLocalization.Model.TranslateOnlyIfDestinationIsEmpty,
                    b =>
                    {
                        // When this is set, TryToStart skips every entity whose destination value
                        // is already filled.
                        BGSettingsLocalization.Model.TranslateOnlyIfDestinationIsEmpty = b;
                        BGSettingsEditor.FireChange();
                    });

                //destination table
                destinationTable.Gui();
            }, false);


            //show
            BGPopup.Popup("Translation", 400, 400, popup => { scrollView.Gui(); });
        }


        /// <summary>
        /// Builds one request per destination locale. Each request holds the source text of every
        /// entity that has one, keyed by entity Id, and is queued in a new batch whose completion
        /// clears it and reports errors. Requests with no texts are skipped; if none remain, the
        /// batch is dropped with a message instead of being started.
        /// </summary>
        private void TryToStart(BGField serviceLanguageField, string sourceLanguage)
        {
            BGEditorUtility.ResetHotControl();

            // Created before the loop because the actions below are added to it.
            multiActions = new BGMultiAsyncActions(() =>
            {
                multiActions = null;
                BGEditorUtility.ExitIf(errorCount > 0, "$ errors while translating: see log for more details", errorCount);
            });

            var sourceField = meta.GetField(sourceLocale.Name);
            // multiActions is cleared before Exit, so IsRunning does not stay true.
            if (sourceField == null) multiActions = null;
            BGEditorUtility.ExitIf(sourceField == null, "Can not find field for source locale [$]", sourceLocale.Name);

            foreach (var destinationLocale in destinationLocales)
            {
                // Destination field for this locale; it is used both for the empty-value check and
                // as the target that results are written to.
                var destinationField = meta.GetField(destinationLocale.Name, true);

                var destinationLanguage = destinationLocale.Get<string>(serviceLanguageField);
                // One request per destination language, all from the source language validated in
                // Gui.
                var request = new BGTranslationServiceA.TranslateRequest(sourceLanguage, destinationLanguage);

                //populate request
                meta.ForEachEntity(entity =>
                {
                    //check if source_entity value exists
                    var sourceValue = entity.Get<string>(sourceField);
                    // Entities with an empty source value are not sent.
                    if (string.IsNullOrEmpty(sourceValue)) return;

                    //skip if destinationField is not empty
                    if (BGSettingsLocalization.Model.TranslateOnlyIfDestinationIsEmpty &&
                        !string.IsNullOrEmpty(entity.Get<string>(destinationField)))
                        return;

                    // Texts are keyed by entity Id so that results can be written back through
                    // meta[id].
                    request.AddText(entity.Id, sourceValue);
                });


                //skip if there is nothing to translate
                if (request.CountText == 0) continue;

                //add to batch
                multiActions.AddAction(() =>
                {
                    // Each action sends its request. The callback counts and logs every error,
                    // stores each result in the destination field, and then calls Next to move the
                    // batch on.
                    service.Translate(request, () =>
                    {
                        //errors
                        request.ForEachError((id, err) =>
                        {
                            errorCount++;
                            Debug.Log("Error: " + err);
                        });

                        //results
                        request.ForEachResult((id, result) => { meta[id].Set(destinationField, result); });

                        //next request
                        multiActions.Next();
                    });
                });
            }


            // Reset just before Start so that the count covers only this run's callbacks.
            errorCount = 0;
            // Nothing is queued when every entity had an empty source or, with the empty-only
            // option set, already had filled destinations.
            if (multiActions.CountAction == 0)
            {
                multiActions = null;
                BGEditorUtility.Exit("Nothing to translate.");
                return;
            }

            multiActions.Start();
        }

        /// <summary>
        /// Returns null when the addon is enabled with two or more locales, since translation needs
        /// a source and at least one other locale.
        /// </summary>
        private static string GetAddonError()
        {
            var addon = BGRepo.I.Addons.Get<BGAddonLocalization>();
            string result = null;
            if (addon == null)
            {
                result = "Localization addon is not enabled";
            }
            else if (addon.CountLocales < 2)
            {
                result = "You need at least 2 locales to use translation service";
            }

            return result;
        }

        /// <summary>
        /// Start translation just for one record (record editor) to a particular locale
        /// </summary>
        public void Translate(BGId entityId, string targetLocale)
        {
            //check
            BGEditorUtility.ExitIf(multiActions != null, "Translating is currently running");

            //service
            BGEditorUtility.ExitIf(service == null, "Service is not chosen");
            // The service, source and destinations come from the fields last set by Gui, so Gui
            // must have run on this instance first; each ExitIf reports its message when its
            // condition holds.
            BGEditorUtility.ExitIf(!string.IsNullOrEmpty(service.Error), "Service error: " + service.Error);

            //source and destination locales
            BGEditorUtility.ExitIf(sourceLocale == null, "Source locale is not chosen");
            BGEditorUtility.ExitIf(this.destinationLocales == null || this.destinationLocales.Count == 0, "Destination locale is not chosen");


            //get language names that are used by service
            var langField = ServiceLanguageField;
            BGEditorUtility.ExitIf(langField == null, "Service language field is not set (Settings->Translation)");
            // Source language is read through the service language field of the source locale.
            var sourceLanguage = sourceLocale.Get<string>(langField);
            BGEditorUtility.ExitIf(string.IsNullOrEmpty(sourceLanguage), "Service source language is not set, no mapping for [$] locale (Database->Localization)",
                sourceLocale.Name);


            List<string> destinationLanguages;
            List<BGEntity> destinationLocales;

            // A null target translates into every configured destination. Otherwise only the named
            // locale is used, and it must be among the configured destinations.
            if (targetLocale == null)
            {
                //translate everywhere

                destinationLanguages = new List<string>(this.destinationLocales.Count);
                // The same list object as the field; it is only read below, in parallel with
                // destinationLanguages.
                destinationLocales = this.destinationLocales;

                //for each destination locale
                foreach (var destinationLocale in this.destinationLocales)
                {
                    var destinationLanguage = destinationLocale.Get<string>(langField);
                    BGEditorUtility.ExitIf(string.IsNullOrEmpty(destinationLanguage),
                        "Service destination language is not set, no mapping for [$] locale (Database->Localization)", destinationLocale.Name);

                    destinationLanguages.Add(destinationLanguage);
                }
            }
            else
            {
                //translate to particular locale
                destinationLanguages = new List<string>(1);

                destinationLocales = new List<BGEntity>(1);
                // Matched by exact name, because locale fields on the meta are named after their
                // locales.
                var destinationLocale = this.destinationLocales.Find(e => string.Equals(e.Name, targetLocale));
                BGEditorUtility.ExitIf(destinationLocale == null, "Can not find destination locale $", targetLocale);

                //for destination locale
                var destinationLanguage = destinationLocale.Get<string>(langField);
                BGEditorUtility.ExitIf(string.IsNullOrEmpty(destinationLanguage),
                    "Service destination language is not set, no mapping for [$] locale (Database->Localization)", destinationLocale.Name);


                //add just one
                destinationLocales.Add(destinationLocale);
                destinationLanguages.Add(destinationLanguage);
            }

            //get entity
            var entity = meta[entityId];
            BGEditorUtility.ExitIf(entity == null, "Entity is null ");

            //ensure that fields exist for all destination locales
            foreach (var destinationLocale in destinationLocales)
            {
                // Every target field must exist before any request is sent, so each result has a
                // field to go into.
                BGEditorUtility.ExitIf(!meta.HasField(destinationLocale.Name), "Field [$] for locale is not found ", destinationLocale.Name);
            }


            //prepare texts

            var sourceText = entity.Get<string>(sourceLocale.Name);
            // Read through the field named after the source locale.
            BGEditorUtility.ExitIf(string.IsNullOrEmpty(sourceText), "Source value is null ");


            errorCount = 0;

            multiActions = new BGMultiAsyncActions(() =>
            {
                multiActions = null;
                BGEditorUtility.ExitIf(errorCount > 0, "$ errors while translating: see log for more details", errorCount);
            });


            BGEditorUtility.ResetHotControl();
            // A single request carries one text per destination, each with its own target
            // language. Each text is keyed by the destination field's Id rather than by an entity
            // Id.
            var request = new BGTranslationServiceA.TranslateRequest(sourceLanguage);


            for (var index = 0; index < destinationLanguages.Count; index++)
            {
                var destinationLanguage = destinationLanguages[index];
                var destinationLocale = destinationLocales[index];
                var destinationFieldId = meta.GetFieldId(destinationLocale.Name);

                //request for this language
                request.AddText(destinationFieldId, sourceText, destinationLanguage);
            }

            multiActions.AddAction(() =>
            {
                // Results come back keyed by field Id, so entity.Set writes each translation into
                // its locale field on this one entity; errors are counted and logged first, then
                // Next moves the batch on.
                service.Translate(request, () =>
                {
                    //errors
                    request.ForEachError((id, err) =>
                    {
                        errorCount++;
                        Debug.Log("Error: " + err);
                    });

                    //results
                    request.ForEachResult((id, result) => { entity.Set(id, result); });

                    //next request
                    multiActions.Next();
                });
            });

            // With a single action, the completion callback runs after this one request finishes.
            multiActions.Start();
        }


        /// <summary>
        /// Table of candidate target locales, listing every locale except the stored source, with
        /// an Included checkbox column. Each tick writes straight to the settings model, and
        /// includedLocalesList is then reloaded from the model.
        /// </summary>
        private class FieldsTable : BGTableView<BGEntity>
        {
            private readonly List<BGEntity> includedLocalesList;

            public FieldsTable(BGField languageField) : base("Target locales")
            {
                includedLocalesList = new List<BGEntity>();

                var addon = BGRepo.I.Addons.Get<BGAddonLocalization>();

                UseScrollView = true;

                Provider = () =>
                {
                    //apply filter
                    //skip source locale
                    var sourceLocaleId = BGId.Parse(BGSettingsLocalization.Model.TranslationLocaleSourceId);
                    // With an empty source Id, all locales are listed. For example, with locales
                    // en, de and fr and source en, only de and fr appear.
                    return sourceLocaleId.IsEmpty ? addon.Locales : addon.Locales.Where(entity => entity.Id != sourceLocaleId).ToList();
                };

                // Local copy of the included locales, which the Included column checks each entity
                // against.
                includedLocalesList.AddRange(BGSettingsLocalization.Model.GetDestinationLocales(addon.Locales));


                //add columns
                var col0 = new ColumnString("Name", e => e.Name) {GetWidth = () => 200};
                Add(col0);

                // The language column is added only for a string field, since its values are read
                // as strings.
                if (languageField is BGFieldString)
                {
                    var col1 = new ColumnString("Service Language", e => e.Get<string>(languageField)) {GetWidth = () => 100};
                    Add(col1);
                }

                // Ticking adds the locale's Id to the destinations, and unticking removes it.
                var colIncluded = new ColumnBool("Included", e => includedLocalesList.Contains(e), (e, val) =>
                {
                    if (val)
                    {
                        BGSettingsLocalization.Model.AddTranslationDestinationLocale(e.Id);
                    }
                    else
                    {
                        BGSettingsLocalization.Model.RemoveTranslationDestinationLocale(e.Id);
                    }

                    // Rebuilt from the model after each change so the checkboxes show the stored
                    // state.
                    includedLocalesList.Clear();
                    includedLocalesList.AddRange(BGSettingsLocalization.Model.GetDestinationLocales(addon.Locales));
                }) {GetWidth = () => 60};
                Add(colIncluded);
            }

            protected override void AdditionalHeader()
            {
                BGEditorUtility.Horizontal(BGStyle.TableBack, () =>
                {
                    if (BGEditorUtility.Button("Select all"))
                    {
                        var addon = BGRepo.I.Addons.Get<BGAddonLocalization>();
                        // Adds every locale, including the source, which the table's provider
                        // hides.
                        addon.Locales.ForEach(e => BGSettingsLocalization.Model.AddTranslationDestinationLocale(e.Id));

                        includedLocalesList.Clear();
                        includedLocalesList.AddRange(BGSettingsLocalization.Model.GetDestinationLocales(addon.Locales));

                        // ExitGUI aborts the rest of the current GUI event after the change.
                        GUIUtility.ExitGUI();
                    }

                    if (BGEditorUtility.Button("Unselect all"))
                    {
                        var addon = BGRepo.I.Addons.Get<BGAddonLocalization>();
                        // Removes every locale, leaving no destinations, which Gui then reports as
                        // an error.
                        addon.Locales.ForEach(e => BGSettingsLocalization.Model.RemoveTranslationDestinationLocale(e.Id));

                        includedLocalesList.Clear();
                        includedLocalesList.AddRange(BGSettingsLocalization.Model.GetDestinationLocales(addon.Locales));

                        GUIUtility.ExitGUI();
                    }
                });
            }
        }
    }
}
