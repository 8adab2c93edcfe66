/*
 * Fetches Watson's supported languages once, using a GET with Basic auth, and caches them in a
 * static list shared by all instances. The Languages getter starts the request while the list is
 * empty and returns right away. It therefore gives back an empty list until the response arrives,
 * and a later call reads the filled list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
  public class BGWatsonRequestGetLanguages : BGHttpRequest
  {
    [Serializable]
    private class LanguagesResponse
    {
      public List<LanguageItem> languages = new List<LanguageItem>();
    }

    [Serializable]
    private class LanguageItem
    {
      public string language;
      public string language_name;
    }

    private static readonly List<BGTranslationServiceA.Language> languages = new List<BGTranslationServiceA.Language>();

    public List<BGTranslationServiceA.Language> Languages
    {
      get
      {

        // While the request is pending, repeated gets call Send again, which returns early because
        // a request is already stored.
        if (languages.Count == 0)
        {
          var local = BGSettingsLocalization.Model;
          var model = new RequestModel(local.WatsonTranslatorUrl+ "/v3/languages?version=2018-05-01")
          {
            User = "apikey",
            Password = local.WatsonTranslatorPassword,
            method = RequestModel.RequestModelMethod.Get

          };
          Send(model, (message, isError) =>
          {
            if (isError)
            {
              Debug.Log("error:" + error);
              BGEditorUtility.Exit("Error while retrieving languages: see log for more details");
            }

            // Each entry in the response's languages array supplies its language and language_name
            // as the code and name.
            var response = JsonUtility.FromJson<LanguagesResponse>(message);
            foreach (var item in response.languages)
            {
              languages.Add(new BGTranslationServiceA.Language(item.language, item.language_name));
            }
          });


        }

        return languages;
      }
    }

  }
}
