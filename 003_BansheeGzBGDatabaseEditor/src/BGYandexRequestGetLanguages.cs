/*
 * Fetches the Yandex language list once and caches it in a static list shared by all instances.
 * While the list is empty, the Languages getter starts a request authenticated with an Api-Key
 * header and returns the list at once. The list fills in only after the response arrives.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGYandexRequestGetLanguages : BGHttpRequest
    {
        private static readonly List<BGTranslationServiceA.Language> languages = new List<BGTranslationServiceA.Language>();
        /// <summary>
        /// The configured Url is joined without a separator, so it must end with a slash.
        /// </summary>
        private static string LanguagesUrl => BGSettingsLocalization.Model.YandexUrl + "languages";
        public List<BGTranslationServiceA.Language> Languages
        {
            get
            {
              
                if (languages.Count == 0)
                {
                    var loc= BGSettingsLocalization.Model;
                    var model = new RequestModel(LanguagesUrl);
                    model.AddHeader("Authorization","Api-Key "+ loc.YandexAPIKey);
                    
                    Send(model, (message, isError) =>
                    {
                        if (isError)
                        {
                            Debug.Log("error:" + error);
                            // On error the list stays empty, so the next get sends the request
                            // again.
                            return;
                        }

                        var json = BGDatabase.JSON.Parse(message);

                        var langs = json["languages"];
                        if(langs == null) return;

                        // Only an array under "languages" is read, and each entry supplies its
                        // code and name.
                        if (langs is BGDatabase.JSONArray jsonArray)

                        foreach (var jsonNode in jsonArray.Children)
                        {
                            languages.Add(new BGTranslationServiceA.Language(jsonNode["code"],jsonNode["name"]));
                        }

                    });


                }

                return languages;
            }
        }
    }
}
