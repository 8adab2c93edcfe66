/*
 * Translates each text of a TranslateRequest with its own Yandex POST, carrying a JSON body and an
 * Api-Key header, then maps the responses back by BGId. The requests run as one BGHttpRequests
 * batch, and onComplete fires after results and errors are stored.
 */
using System;

using System.Collections.Generic;
using UnityEditor;
using UnityEngine;
using UnityEngine.Networking;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGYandexRequestTranslate : BGHttpRequests
    {
        [Serializable]
        private class YandexRequest
        {
            public string sourceLanguageCode;
            public string targetLanguageCode;
            public string[] texts;
        }

        [Serializable]
        private class YandexResponse
        {
            public YandexResponseItem[] translations;
        }

        [Serializable]
        private class YandexResponseItem
        {
            public string text;
        }


        public BGYandexRequestTranslate()
        {
            // The API key is read from settings each time a model is built, so an edit takes
            // effect for any request not yet sent.
            RequestModelPostProcess = model =>
            {
                model.AddHeader("Content-Type","application/json");
                model.AddHeader("Authorization","Api-Key "+ BGSettingsLocalization.Model.YandexAPIKey);
            };
        }
        /// <summary>
        /// This is the configured Url plus "translate", so the Url must end with a slash.
        /// </summary>
        private static string TranslateUrl => BGSettingsLocalization.Model.YandexUrl + "translate";

        public void Request(BGTranslationServiceA.TranslateRequest request, Action onComplete)
        {

            // If a batch is already running, this call does nothing and onComplete is not called.
            if (InProgress) return;


            var parameters = new List<RequestParamsA>();
            request.ForEachText((id, text) =>
            {
                var jsonRequest= new YandexRequest();
                jsonRequest.sourceLanguageCode = request.SourceLanguage;
                jsonRequest.targetLanguageCode = request.GetDestination(id);
                jsonRequest.texts = new[] {text};
                
                var  param = new RequestParamsBody
                {
                    Id = id,
                    Body = JsonUtility.ToJson(jsonRequest)
                };
                parameters.Add(param);
            });



            Send(TranslateUrl, parameters, () =>
            {
                foreach (var param in parameters)
                {
                    // Non-200 codes become errors carrying the response text. This includes 0 for
                    // a parameter left unsent because of a repeated Id.
                    if (param.ResponseCode != 200)
                    {
                        request.AddError(param.Id, param.ResponseCode, param.Response);
                        continue;
                    }

                    var response = JsonUtility.FromJson<YandexResponse>(param.Response);

                    // A 200 response with no translation text records nothing, so that Id ends up
                    // with neither a result nor an error.
                    if (response !=null && response.translations != null && response.translations.Length != 0 && !string.IsNullOrEmpty(response.translations[0].text))
                    {
                        request.AddResult(param.Id, response.translations[0].text);
                    }
                }
                onComplete();
            });
        }
    }
}
