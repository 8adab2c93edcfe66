// Stands in for the Amazon Translation plugin that BGTranslationServiceAmazon loads by name: sends each text to Amazon Translate's TranslateText JSON API at BGSettingsLocalization.AmazonUrl.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    /// <summary>
    /// Sends one TranslateText call per text through the parallel queue of BGHttpRequests, the same
    /// way Watson and Yandex requests run. The Authorization header names the access key only; it is
    /// not signed.
    /// </summary>
    public class BGTranslationServiceAmazonDelegate : BGTranslationServiceAmazon.BGTranslationServiceAmazonI
    {
        [Serializable]
        private class AmazonRequest
        {
            public string Text;
            public string SourceLanguageCode;
            public string TargetLanguageCode;
        }

        [Serializable]
        private class AmazonResponse
        {
            public string TranslatedText;
        }

        private readonly BGHttpRequests requests = new BGHttpRequests
        {
            RequestModelPostProcess = model =>
            {
                model.AddHeader("Content-Type", "application/x-amz-json-1.1");
                model.AddHeader("X-Amz-Target", "AWSShineFrontendService_20170701.TranslateText");
                model.AddHeader("Authorization", "AWS4-HMAC-SHA256 Credential=" + BGSettingsLocalization.Model.AmazonKey + "/translate/aws4_request");
            }
        };

        public void Translate(BGTranslationServiceA.TranslateRequest request, Action onComplete)
        {
            // A batch started while another is running is dropped and its onComplete never runs.
            if (requests.InProgress) return;

            var parameters = new List<BGHttpRequests.RequestParamsA>();
            request.ForEachText((id, text) =>
            {
                var jsonRequest = new AmazonRequest
                {
                    Text = text,
                    SourceLanguageCode = request.SourceLanguage,
                    TargetLanguageCode = request.GetDestination(id)
                };
                parameters.Add(new BGHttpRequests.RequestParamsBody
                {
                    Id = id,
                    Body = JsonUtility.ToJson(jsonRequest)
                });
            });

            requests.Send(BGSettingsLocalization.Model.AmazonUrl, parameters, () =>
            {
                foreach (var param in parameters)
                {
                    // Any code other than 200 is recorded as an error with the raw response body.
                    if (param.ResponseCode != 200)
                    {
                        request.AddError(param.Id, param.ResponseCode, param.Response);
                        continue;
                    }

                    var response = JsonUtility.FromJson<AmazonResponse>(param.Response);
                    if (response != null && !string.IsNullOrEmpty(response.TranslatedText)) request.AddResult(param.Id, response.TranslatedText);
                }

                onComplete();
            });
        }
    }
}
