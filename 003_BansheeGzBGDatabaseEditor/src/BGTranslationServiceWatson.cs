/*
 * Watson translation service. It reads its URL and API key from the localization settings, draws
 * editor fields for them, and hands language lookup and translation to two request objects it
 * owns. Error adds the URL and key checks after the base language-field check, and ExecutionError
 * reports the first request error it finds.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTranslationServiceWatson : BGTranslationServiceA
    {
        /// <summary>
        /// One request object for each kind of call; each runs only a single request or batch at a
        /// time.
        /// </summary>
        private readonly BGWatsonRequestGetLanguages getLanguagesRequest = new BGWatsonRequestGetLanguages();
        private readonly BGWatsonRequestTranslate translateRequest = new BGWatsonRequestTranslate();

        public override string Name
        {
            get { return "Watson"; }
        }
        public override string LanguageFieldName
        {
            get { return "watsonLanguage"; }
        }
        public override List<Language> Languages
        {
            get { return getLanguagesRequest.Languages; }
        }
        public override string ExecutionError
        {
            // The language-list error is reported first. The translation error shows only when the
            // language-list error is null.
            get { return getLanguagesRequest.Error ?? translateRequest.Error; }
        }
        public override string Error
        {
            get
            {
                var baseError= base.Error;
                if (baseError != null) return baseError;
                // The checks run in order: a missing field is reported before a missing Url, and a
                // missing Url before a missing key.
                if (string.IsNullOrEmpty(BGSettingsLocalization.Model.WatsonTranslatorUrl)) return "Watson Url is not set. Go to Settings->Translation and fill Url parameter for Watson service. ";
                if (string.IsNullOrEmpty(BGSettingsLocalization.Model.WatsonTranslatorPassword)) return "Watson API KEY is not set. Go to Settings->Translation and fill API KEY for Watson service. ";
                return null;
            }
        }
        public override void EntityViewGui()
        {
            var err = Error;
            if (err != null) BGEditorUtility.HelpBox(err, MessageType.Error);
        }

        public override void SettingsViewGui()
        {
            // The user name is fixed to "apikey", the same value the request classes send as the
            // Basic auth user. The field is therefore shown disabled and its edits are dropped.
            using (BGUsingEditor.DisableGUI(true))
            {
                BGSettingsEditor.TextField(new GUIContent("User", "User name is set to apiKey by default"), "apikey", value => { });
            }
            BGSettingsEditor.TextField(new GUIContent("Url (*)", "Url must be obtained from IBM Watson"), BGSettingsLocalization.Model.WatsonTranslatorUrl, value =>
            {
                BGSettingsLocalization.Model.WatsonTranslatorUrl = value;
            });

            BGSettingsEditor.TextField(new GUIContent("API KEY (*)", "API Key must be obtained from IBM Watson"), BGSettingsLocalization.Model.WatsonTranslatorPassword, value =>
            {
                BGSettingsLocalization.Model.WatsonTranslatorPassword = value;
            });

            base.SettingsViewGui();
        }
        public override void Translate(TranslateRequest request, Action onComplete)
        {
            // When there is no text, nothing is sent and onComplete is not called.
            if (request.CountText == 0) return;

            translateRequest.Request(request, onComplete);
        }
        public override void EntityViewTitleGui()
        {
            if (!BGEditorUtility.Button("Powered by IBM.Watson", 200)) return;
            Application.OpenURL("https://www.ibm.com/watson/services/language-translator/");
        }
    }
}
