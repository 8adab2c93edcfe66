// Stands in for the three translation services the localization editor calls (Amazon Translate, IBM Watson Language Translator v3, Yandex Cloud Translate v2): translations come back as the text marked with the target code.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;

namespace Translation
{
    /// <summary>
    /// Start: dotnet run --project stubs/Translation -- [PORT]   (or: dotnet translation-standin.dll [PORT])
    ///   PORT missing or 0: a free port is taken. The first line printed is "Listening on http://127.0.0.1:PORT/",
    ///   then the three settings (BGSettingsLocalization) that point the editor here:
    ///     WatsonTranslatorUrl = http://127.0.0.1:PORT/watson
    ///     YandexUrl           = http://127.0.0.1:PORT/yandex/translate/v2/
    ///     AmazonUrl           = http://127.0.0.1:PORT/amazon/
    ///   The program runs until its standard input closes (or it is killed).
    ///
    /// A translation of TEXT into TARGET is "[TARGET] TEXT" (e.g. "[fr] Hello"). Languages known: see Languages;
    /// another source or target code answers the service's error. Each request needs its credentials header
    /// (any value): otherwise 401/403.
    ///   Watson (Authorization: Basic base64(apikey:KEY)):
    ///     GET  /watson/v3/languages?version=...   -> {"languages":[{"language","language_name"}]}
    ///     POST /watson/v3/translate?version=...   {"text":[..],"source","target"} -> {"translations":[{"translation"}],"word_count","character_count"}
    ///   Yandex (Authorization: Api-Key KEY):
    ///     POST /yandex/translate/v2/languages     -> {"languages":[{"code","name"}]}
    ///     POST /yandex/translate/v2/translate     {"sourceLanguageCode","targetLanguageCode","texts":[..]} -> {"translations":[{"text"}]}
    ///   Amazon (Authorization: AWS4-HMAC-SHA256 Credential=KEY/..., X-Amz-Target: AWSShineFrontendService_20170701.TranslateText):
    ///     POST /amazon/                           {"Text","SourceLanguageCode","TargetLanguageCode"} -> {"TranslatedText","SourceLanguageCode","TargetLanguageCode"}
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// A fixed list of nine languages stands in for each service's own list, which is far
        /// longer; any other code is refused here even where the real service would accept it.
        /// </summary>
        private static readonly string[][] Languages =
        {
            new[] {"en", "English"},
            new[] {"fr", "French"},
            new[] {"de", "German"},
            new[] {"es", "Spanish"},
            new[] {"it", "Italian"},
            new[] {"pt", "Portuguese"},
            new[] {"ru", "Russian"},
            new[] {"ja", "Japanese"},
            new[] {"zh", "Chinese"}
        };

        public static int Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0]) : 0;
            var listener = StandIns.LocalServer.Listen(port, out var root);
            Console.WriteLine("WatsonTranslatorUrl=" + root + "watson");
            Console.WriteLine("YandexUrl=" + root + "yandex/translate/v2/");
            Console.WriteLine("AmazonUrl=" + root + "amazon/");
            StandIns.LocalServer.Serve(listener, Handle);
            return 0;
        }

        private static void Handle(HttpListenerContext context)
        {
            var request = context.Request;
            int code;
            JsonNode result;
            try
            {
                string body;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8)) body = reader.ReadToEnd();
                var path = request.Url.AbsolutePath;
                Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery);
                var auth = request.Headers["Authorization"] ?? "";
                if (path.StartsWith("/watson/")) code = Watson(request.HttpMethod, path, auth, body, out result);
                else if (path.StartsWith("/yandex/")) code = Yandex(request.HttpMethod, path, auth, body, out result);
                else if (path.StartsWith("/amazon/")) code = Amazon(request.HttpMethod, request.Headers["X-Amz-Target"], auth, body, out result);
                else
                {
                    code = 404;
                    result = new JsonObject {["error"] = "Unknown address " + path};
                }
            }
            catch (Exception e)
            {
                // a body that is not the JSON expected
                code = 400;
                result = new JsonObject {["error"] = e.Message};
            }

            try
            {
                var bytes = Encoding.UTF8.GetBytes(result.ToJsonString());
                context.Response.StatusCode = code;
                context.Response.ContentType = "application/json; charset=utf-8";
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
            catch (ObjectDisposedException)
            {
                // the listener already answered this request itself (e.g. 411 for a POST without a length)
            }
        }

        private static bool Known(string code)
        {
            return Array.Exists(Languages, l => l[0] == code);
        }

        private static string Translate(string text, string target)
        {
            // Nothing is translated, unlike the real services: the text comes back unchanged
            // behind its target code, so "Hello" into "fr" gives "[fr] Hello".
            return "[" + target + "] " + text;
        }

        //================================= IBM Watson Language Translator v3
        private static int Watson(string method, string path, string auth, string body, out JsonNode result)
        {
            // Any key passes here as long as the decoded credentials begin with "apikey:", whereas
            // the real service checks the key itself.
            if (!auth.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)
                || !Encoding.UTF8.GetString(Convert.FromBase64String(auth.Substring(6).Trim())).StartsWith("apikey:"))
            {
                result = new JsonObject {["code"] = 401, ["error"] = "Unauthorized"};
                return 401;
            }

            if (method == "GET" && path.EndsWith("/v3/languages"))
            {
                var list = new JsonArray();
                foreach (var language in Languages) list.Add(new JsonObject {["language"] = language[0], ["language_name"] = language[1]});
                result = new JsonObject {["languages"] = list};
                return 200;
            }

            if (method == "POST" && path.EndsWith("/v3/translate"))
            {
                var json = JsonNode.Parse(body);
                var source = (string) json["source"];
                var target = (string) json["target"];
                // A missing source gives 404 here, while the real Watson service tries to identify
                // the source language when none is given.
                if (!Known(source) || !Known(target))
                {
                    result = new JsonObject {["code"] = 404, ["error"] = "Model not found."};
                    return 404;
                }

                var translations = new JsonArray();
                int words = 0, characters = 0;
                foreach (var node in json["text"].AsArray())
                {
                    var text = (string) node;
                    words += text.Split(' ', StringSplitOptions.RemoveEmptyEntries).Length;
                    characters += text.Length;
                    translations.Add(new JsonObject {["translation"] = Translate(text, target)});
                }

                result = new JsonObject {["translations"] = translations, ["word_count"] = words, ["character_count"] = characters};
                return 200;
            }

            result = new JsonObject {["code"] = 404, ["error"] = "Not Found"};
            return 404;
        }

        //================================= Yandex Cloud Translate v2
        private static int Yandex(string method, string path, string auth, string body, out JsonNode result)
        {
            // Any non-empty key after "Api-Key " passes here, whereas the real service checks the
            // key itself.
            if (!auth.StartsWith("Api-Key ") || auth.Length == "Api-Key ".Length)
            {
                result = new JsonObject {["code"] = 16, ["message"] = "Unknown api key"};
                return 401;
            }

            if (method == "POST" && path.EndsWith("/languages"))
            {
                var list = new JsonArray();
                foreach (var language in Languages) list.Add(new JsonObject {["code"] = language[0], ["name"] = language[1]});
                result = new JsonObject {["languages"] = list};
                return 200;
            }

            if (method == "POST" && path.EndsWith("/translate"))
            {
                var json = JsonNode.Parse(body);
                var source = (string) json["sourceLanguageCode"];
                var target = (string) json["targetLanguageCode"];
                if (!Known(target) || !string.IsNullOrEmpty(source) && !Known(source))
                {
                    result = new JsonObject {["code"] = 3, ["message"] = "unsupported language pair: " + source + " -> " + target};
                    return 400;
                }

                var translations = new JsonArray();
                foreach (var node in json["texts"].AsArray()) translations.Add(new JsonObject {["text"] = Translate((string) node, target)});
                result = new JsonObject {["translations"] = translations};
                return 200;
            }

            result = new JsonObject {["code"] = 5, ["message"] = "Not Found"};
            return 404;
        }

        //================================= Amazon Translate (JSON 1.1 protocol)
        private static int Amazon(string method, string target, string auth, string body, out JsonNode result)
        {
            // Only the header's opening is checked; unlike Amazon, no signature is verified, so
            // any key and signature pass.
            if (!auth.StartsWith("AWS4-HMAC-SHA256 Credential="))
            {
                result = new JsonObject {["__type"] = "MissingAuthenticationTokenException", ["message"] = "Missing Authentication Token"};
                return 403;
            }

            if (method != "POST" || target != "AWSShineFrontendService_20170701.TranslateText")
            {
                result = new JsonObject {["__type"] = "UnknownOperationException"};
                return 400;
            }

            var json = JsonNode.Parse(body);
            var text = (string) json["Text"];
            var sourceCode = (string) json["SourceLanguageCode"];
            var targetCode = (string) json["TargetLanguageCode"];
            // "auto", which Amazon accepts as a source code to detect the language, is refused
            // here as an unsupported pair.
            if (!Known(sourceCode) || !Known(targetCode))
            {
                result = new JsonObject
                {
                    ["__type"] = "UnsupportedLanguagePairException",
                    ["Message"] = "Unsupported language pair: " + sourceCode + " to " + targetCode + ".",
                    ["SourceLanguageCode"] = sourceCode,
                    ["TargetLanguageCode"] = targetCode
                };
                return 400;
            }

            result = new JsonObject {["TranslatedText"] = Translate(text, targetCode), ["SourceLanguageCode"] = sourceCode, ["TargetLanguageCode"] = targetCode};
            return 200;
        }
    }
}
