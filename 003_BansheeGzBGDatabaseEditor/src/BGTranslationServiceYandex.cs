/*
 * Yandex translation service. It keeps its API key and base URL in the localization settings,
 * draws editor fields for them, and hands language lookup and translation to its two request
 * objects. Error checks the base language field first, then the key, then the URL.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTranslationServiceYandex : BGTranslationServiceA
    {

        private readonly BGYandexRequestGetLanguages getLanguages= new BGYandexRequestGetLanguages();
        private readonly BGYandexRequestTranslate  translate= new BGYandexRequestTranslate();
        /// <summary>
        /// Ends with a slash, the form the request classes need, because they append "languages" or
        /// "translate" directly to the configured Url.
        /// </summary>
        public const string BaseUrl = "https://translate.api.cloud.yandex.net/translate/v2/";

        public override string Name
        {
            get { return "Yandex"; }
        }
        public override string ExecutionError
        {
            // A language-list error hides any translation error.
            get { return getLanguages.Error?? translate.Error; }
        }
        public override string Error
        {
            get
            {
                var baseError= base.Error;
                // Only the first failure is returned, checked in this order: language field, API
                // key, then URL.
                if (baseError != null) return baseError;
                if (string.IsNullOrEmpty(BGSettingsLocalization.Model.YandexAPIKey)) return "Yandex API key is not set";
                if (string.IsNullOrEmpty(BGSettingsLocalization.Model.YandexUrl)) return "Yandex Url is not set";
                return null;
            }
        }

        public override string LanguageFieldName
        {
            get { return "yandexLanguage"; }
        }
        public override List<Language> Languages
        {
            get { return getLanguages.Languages; }
        }
        public override void EntityViewGui()
        {
            var err = Error;
            if (err != null) BGEditorUtility.HelpBox(err, MessageType.Error);
        }

        public override void SettingsViewGui()
        {
            BGEditorUtility.HelpBox("Yandex service is no more recommended, cause they replaced free service and zero setup with paid service and overcomplicated setup", MessageType.Info);
        
            // Edits are written straight to the settings model through the callbacks.
            BGSettingsEditor.TextField(new GUIContent("API Key (*)", "API key must be obtained from Yandex"), BGSettingsLocalization.Model.YandexAPIKey, value =>
            {
                BGSettingsLocalization.Model.YandexAPIKey = value;
            });
            BGSettingsEditor.TextField(new GUIContent("Url", "Yandex service url"), BGSettingsLocalization.Model.YandexUrl, value => BGSettingsLocalization.Model.YandexUrl = value);

            base.SettingsViewGui();
        }
        public override void Translate(TranslateRequest request, Action onComplete)
        {
            // An empty request returns without sending or calling onComplete. A batch that is
            // already running also makes the translate call do nothing.
            if (request.CountText == 0) return;
            translate.Request(request, onComplete);
        }
        public override void EntityViewTitleGui()
        {
            if (!BGEditorUtility.Button("Powered by Yandex.Translate", 200)) return;
            Application.OpenURL("http://translate.yandex.com/");
        }
    }
}
