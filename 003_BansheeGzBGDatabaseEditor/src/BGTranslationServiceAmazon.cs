/*
 * Amazon translation service for the localization editor. It stores access key, secret and
 * endpoint in the localization settings model and reports the first missing prerequisite through
 * Error. It offers a fixed language list, and it hands translation requests to a delegate type
 * looked up by name at runtime. That delegate is created once through reflection and cached. If
 * the type cannot be found or created, the service reports that the plugin is not installed.
 */
using System;
using System.Collections.Generic;
using BansheeGz.BGDatabase.Editor;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGTranslationServiceAmazon : BGTranslationServiceA
    {
        /// <summary>
        /// Resolved with BGUtil.GetType at runtime, so this assembly does not reference the
        /// implementing type directly.
        /// </summary>
        private const string DelegateImplementation = "BansheeGz.BGDatabase.Editor.BGTranslationServiceAmazonDelegate";

        private BGTranslationServiceAmazonI translationDelegate;
        
        public override string Name => "Amazon";
        

        /// <summary>
        /// Always null, since the language list is static and never fails to load.
        /// </summary>
        public override string ExecutionError => null;

        /// <summary>
        /// Returns the cached instance when present. A type that is missing, fails to be created or
        /// does not implement BGTranslationServiceAmazonI yields null, which is not cached, so the
        /// lookup is retried on each access.
        /// </summary>
        private BGTranslationServiceAmazonI Delegate
        {
            get
            {
                try
                {
                    if (translationDelegate != null) return translationDelegate;
                    var delegateType = BGUtil.GetType(DelegateImplementation);

                    if (delegateType == null) return null;
                    
                    translationDelegate = Activator.CreateInstance(delegateType) as BGTranslationServiceAmazonI;
                    
                    return translationDelegate;
                }
                catch
                {
                    return null;
                }

            }
        }



        public override string Error
        {
            get
            {
                // Checks run in order: base error, key, secret, then delegate. The first failure
                // is returned, and null means ready; the endpoint is not checked.
                var error = base.Error;
                if (error != null) return error;
                var model = BGSettingsLocalization.Model;
                if (string.IsNullOrEmpty(model.AmazonKey)) return "Amazon Access key is not set";
                if (string.IsNullOrEmpty(model.AmazonSecret)) return "Amazon Secret is not set";
                if (Delegate==null) return "Amazon plugin is not installed (Plugins->Amazon Translation plugin or download it at https://www.plugin-downloads.example/BGDatabase/Downloads/)";
                return null;
            }
        }

        /// <summary>
        /// The pane gives a string field with exactly this name the Amazon language picker column.
        /// </summary>
        public override string LanguageFieldName => "amazonLanguage";

        /// <summary>
        /// Returns the shared static list itself; the pane copies it before sorting.
        /// </summary>
        public override List<Language> Languages => LanguageList;

        public override void EntityViewGui()
        {
            var error = Error;
            if (error != null) BGEditorUtility.HelpBox(error, MessageType.Error);
        }


        public override void SettingsViewGui()
        {
            BGSettingsEditor.TextField(new GUIContent("Access Key (*)", "Access key ID must be obtained from Amazon"), BGSettingsLocalization.Model.AmazonKey,
                value => BGSettingsLocalization.Model.AmazonKey = value, true);
            BGSettingsEditor.TextField(new GUIContent("Access Secret (*)", "Access secret must be obtained from Amazon"), BGSettingsLocalization.Model.AmazonSecret,
                value => BGSettingsLocalization.Model.AmazonSecret = value, true);
            BGSettingsEditor.TextField(new GUIContent("Endpoint", "Amazon Translate service url"), BGSettingsLocalization.Model.AmazonUrl,
                value => BGSettingsLocalization.Model.AmazonUrl = value);
            // The base settings are drawn after the three Amazon fields.
            base.SettingsViewGui();
        }

        public override void Translate(TranslateRequest request, Action onComplete)
        {
            // An empty request returns without calling onComplete.
            if (request.CountText == 0) return;
            

            Delegate.Translate(request, onComplete);

         
        }

        /// <summary>
        /// Codes include region variants such as "zh-TW" and "fr-CA", so the pane's menu stores the
        /// full code, not just a two-letter prefix.
        /// </summary>
        private static readonly List<Language> LanguageList = new List<Language>()
        {
            new Language("en", "English"),
            new Language("ar", "Arabic"),
            new Language("zh", "Chinese (Simplified)"),
            new Language("zh-TW", "Chinese (Traditional)"),
            new Language("fr", "French"),
            new Language("it", "Italian"),
            new Language("ja", "Japanese"),
            new Language("pt", "Portuguese"),
            new Language("ru", "Russian"),
            new Language("es", "Spanish"),
            new Language("tr", "Turkish"),
            new Language("af", "Afrikaans"),
            new Language("sq", "Albanian"),
            new Language("am", "Amharic"),
            new Language("az", "Azerbaijani"),
            new Language("bn", "Bengali"),
            new Language("bs", "Bosnian"),
            new Language("bg", "Bulgarian"),
            new Language("hr", "Croatian"),
            new Language("cs", "Czech"),
            new Language("da", "Danish"),
            new Language("fa-AF", "Dari"),
            new Language("nl", "Dutch"),
            new Language("et", "Estonian"),
            new Language("fi", "Finnish"),
            new Language("fr-CA", "French (Canada)"),
            new Language("ka", "Georgian"),
            new Language("de", "German"),
            new Language("el", "Greek"),
            new Language("ha", "Hausa"),
            new Language("he", "Hebrew"),
            new Language("hi", "Hindi"),
            new Language("hu", "Hungarian"),
            new Language("id", "Indonesian"),
            new Language("ko", "Korean"),
            new Language("lv", "Latvian"),
            new Language("ms", "Malay"),
            new Language("no", "Norwegian"),
            new Language("fa", "Persian"),
            new Language("ps", "Pashto"),
            new Language("pl", "Polish"),
            new Language("ro", "Romanian"),
            new Language("sr", "Serbian"),
            new Language("sk", "Slovak"),
            new Language("sl", "Slovenian"),
            new Language("so", "Somali"),
            new Language("es-MX", "Spanish (Mexico)"),
            new Language("sw", "Swahili"),
            new Language("sv", "Swedish"),
            new Language("tl", "Tagalog"),
            new Language("ta", "Tamil"),
            new Language("th", "Thai"),
            new Language("uk", "Ukrainian"),
            new Language("ur", "Urdu"),
            new Language("vi", "Vietnamese")
        };

        /// <summary>
        /// Nothing happens unless the button is clicked, and a click opens the Amazon Translate
        /// page in the browser.
        /// </summary>
        public override void EntityViewTitleGui()
        {
            if (!BGEditorUtility.Button("Powered by Amazon.Translate", 200)) return;
            Application.OpenURL("https://aws.amazon.com/translate/");
        }

        /// <summary>
        /// Contract that the type named by DelegateImplementation must implement, or the cast in
        /// Delegate yields null.
        /// </summary>
        public interface BGTranslationServiceAmazonI
        {
            void Translate(TranslateRequest request, Action onComplete);
        }
        
    }
}
