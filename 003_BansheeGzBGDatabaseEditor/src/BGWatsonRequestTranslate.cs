/*
 * Translates each text of a TranslateRequest with its own Watson POST, sending a JSON body and
 * Basic auth with user "apikey". Every response is mapped back to the request by BGId. The
 * requests run as one BGHttpRequests batch, and onComplete fires after all results and errors have
 * been recorded.
 */
using System;
using System.Collections.Generic;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    public class BGWatsonRequestTranslate : BGHttpRequests
    {
        [Serializable]
        private class JsonRequest
        {
            public string[] text;
            public string source;
            public string target;
        }

        [Serializable]
        private class JsonResponse
        {
            public JsonResponseItem[] translations;
        }

        [Serializable]
        private class JsonResponseItem
        {
            public string translation;
        }


        public BGWatsonRequestTranslate()
        {
            // Marks every body in the batch as JSON.
            RequestModelPostProcess = model => 
            {
                model.AddHeader("Content-Type","application/json");
            };
        }

        public void Request(BGTranslationServiceA.TranslateRequest request, Action onComplete)
        {

            // If a batch is already running, this call does nothing and onComplete never fires.
            if (InProgress) return;


            var parameters = new List<RequestParamsA>();
            request.ForEachText((id, text) =>
            {
                var jsonRequest = new JsonRequest();
                // Each request carries one text, so each Id maps to exactly one response.
                jsonRequest.text = new[] {text};
                jsonRequest.source = request.SourceLanguage;
                jsonRequest.target = request.GetDestination(id);

                var param = new RequestParamsBody
                {
                    Id = id,
                    Body = JsonUtility.ToJson(jsonRequest)
                };
                parameters.Add(param);
            });

            var local = BGSettingsLocalization.Model;
            Send(local.WatsonTranslatorUrl + "/v3/translate?version=2018-05-01", "apikey", local.WatsonTranslatorPassword, parameters, () =>
            {

                foreach (var param in parameters)
                {
                    // Any status other than 200 is recorded as an error with the response text.
                    // This includes 0 for a parameter that was never sent.
                    if (param.ResponseCode != 200)
                    {
                        request.AddError(param.Id, param.ResponseCode, param.Response);
                        continue;
                    }

                    var response = JsonUtility.FromJson<JsonResponse>(param.Response);
                    // A 200 response with no translations still records an empty string as the
                    // result.
                    var translated = "";
                    if (response != null && response.translations != null && response.translations.Length != 0)
                    {
                        translated = response.translations[0].translation;
                    }
                    request.AddResult(param.Id, translated);
                }

                onComplete();
            });
        }
    }
}
