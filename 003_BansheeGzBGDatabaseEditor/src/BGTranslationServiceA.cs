/*
 * Base class for editor translation services. Each service is tied to a string field in the
 * localization locales meta, and that field holds the service's own language code.
 * TranslateRequest carries the texts to translate, keyed by BGId, and collects the results and
 * errors that a service fills in. The static TranslationServices list creates one instance of each
 * subtype that BGUtil.GetAllSubTypes returns, then reuses those instances. Error and
 * SettingsViewGui both check that the language field exists and is a string field.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public abstract class BGTranslationServiceA
    {
        /// <summary>
        /// Holds the input and output of one translation pass: the texts, optional per-text target
        /// languages, and then the results and errors that callers walk through with the ForEach
        /// methods.
        /// </summary>
        public class TranslateRequest
        {
            private readonly string sourceLanguage;
            private readonly string destinationLanguage;

            public string SourceLanguage
            {
                get { return sourceLanguage; }
            }

            /// <summary>
            /// A destination given here applies to every text and overrides any per-text
            /// destination.
            /// </summary>
            public TranslateRequest(string sourceLanguage, string destinationLanguage) : this(sourceLanguage)
            {
                this.destinationLanguage = destinationLanguage;
            }

            private readonly Dictionary<BGId, string> id2Text = new Dictionary<BGId, string>();
            private readonly Dictionary<BGId, string> id2Result = new Dictionary<BGId, string>();
            private readonly Dictionary<BGId, string> id2Error = new Dictionary<BGId, string>();
            private readonly Dictionary<BGId, string> id2DestinationLocale = new Dictionary<BGId, string>();

            public TranslateRequest(string sourceLanguage)
            {
                this.sourceLanguage = sourceLanguage;
            }

            public int CountText
            {
                get { return id2Text.Count; }
            }

            public void AddText(BGId id, string text)
            {
                id2Text[id] = text;
            }

            /// <summary>
            /// Records a target language for this text alone. It is used only when the request has
            /// no shared destination.
            /// </summary>
            public void AddText(BGId id, string text, string destinationLanguage)
            {
                AddText(id, text);
                id2DestinationLocale[id] = destinationLanguage;
            }

            public void AddResult(BGId id, string text)
            {
                id2Result[id] = text;
            }

            public void AddError(BGId id, long code, string text)
            {
                // Example: code 401 and text "bad key" give "Http Response code: 401: Error=bad
                // key".
                id2Error[id] = "Http Response code: " + code + ": Error=" + text;
            }


            public string GetDestination(BGId id)
            {
                // The request-wide destination wins when it is non-empty. Otherwise the text's own
                // destination is looked up by Id.
                return !string.IsNullOrEmpty(destinationLanguage) ? destinationLanguage : BGUtil.Get(id2DestinationLocale, id);
            }

            public void ForEachText(Action<BGId, string> action)
            {
                foreach (var pair in id2Text)
                {
                    action(pair.Key, pair.Value);
                }
            }

            public void ForEachResult(Action<BGId, string> action)
            {
                foreach (var pair in id2Result)
                {
                    action(pair.Key, pair.Value);
                }
            }

            public void ForEachError(Action<BGId, string> action)
            {
                foreach (var pair in id2Error)
                {
                    action(pair.Key, pair.Value);
                }

            }
        }

        public class Language
        {
            public string code;
            public string language;

            public Language(string code, string language)
            {
                this.code = code;
                this.language = language;
            }
        }

        public abstract string Name { get; }

        public abstract string ExecutionError { get; }
        public abstract string LanguageFieldName { get; }
        public abstract List<Language> Languages { get; }

        private string MissingFieldError
        {
            get { return "Error: missing field. String field must be named [" + LanguageFieldName + "]. Open \"Configuration\"->\"Locale\" meta and create new string field with name [" + LanguageFieldName + "]"; }
        }
        private string WrongFieldType
        {
            get { return "Error: wrong field type. Field [" + LanguageFieldName + "] must have type string, but it's not"; }
        }

        public virtual string Error
        {
            get
            {
                var field = LanguageField;
                // Null means the field is present and is a BGFieldString. A missing field reports
                // MissingFieldError before the type is checked.
                return field == null ? MissingFieldError : field as BGFieldString == null ? WrongFieldType : null;
            }
        }

        public BGField LanguageField
        {
            // Looked up by LanguageFieldName in the locales meta of the localization addon on
            // BGRepo.I.
            get { return BGRepo.I.Addons.Get<BGAddonLocalization>().LocalesMeta.GetField(LanguageFieldName, false); }
        }

        public static List<BGTranslationServiceA> TranslationServices
        {
            get
            {
                // The list is filled once by reflection over the subtypes, and the instances are
                // kept and shared in a static list. If no subtype is found, the search runs again
                // on each access.
                if (Services.Count == 0)
                {
                    foreach (var type in BGUtil.GetAllSubTypes(typeof(BGTranslationServiceA)))
                    {
                        Services.Add(BGUtil.Create<BGTranslationServiceA>(type));
                    }
                }

                return Services;
            }
        }
        private static readonly List<BGTranslationServiceA> Services = new List<BGTranslationServiceA>();

        public abstract void EntityViewGui();
        public abstract void Translate(TranslateRequest request, Action onComplete);
        public abstract void EntityViewTitleGui();

        public virtual void SettingsViewGui()
        {
            var meta = LanguageField;
            var c = new GUIContent("Language field (*)", "Language field- is a string field, containing language name, which is used by Translation Service natively.");
            // Shows the same three cases that Error checks: a missing field, a field of another
            // type, or a field that was found.
            if (meta == null)
            {
                EditorGUILayout.LabelField(c, new GUIContent("Missing."));
                BGEditorUtility.HelpBox(MissingFieldError, MessageType.Error);
            }
            else if (!(meta is BGFieldString))
            {
                EditorGUILayout.LabelField(c, new GUIContent(WrongFieldType));
            }
            else
            {
                EditorGUILayout.LabelField(c, new GUIContent("Found. Field name is [" + LanguageFieldName + "]"));
            }

        }
    }
}
