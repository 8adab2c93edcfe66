using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace BansheeGz.BGDatabase
{
    /// <summary>
    /// Loads the content of a live update URL
    /// </summary>
    public abstract class BGLiveUpdateLoaderA
    {
        /// <summary>
        /// What to load: the URL, the log to write to and the HTTP method
        /// </summary>
        public class LoadContext
        {
            public readonly string Url;
            public readonly BGLiveUpdateLog Log;
            public readonly BGLiveUpdateHttpMethodEnum HttpMethod;

            /// <summary>
            /// Request parameters (sent in the query for GET, as a form for POST; not sent for Default)
            /// </summary>
            public readonly List<KeyValuePair<string, string>> Parameters = new List<KeyValuePair<string, string>>();

            /// <summary>
            /// Request headers (not sent for Default)
            /// </summary>
            public readonly List<KeyValuePair<string, string>> Headers = new List<KeyValuePair<string, string>>();

            public LoadContext(string url, BGLiveUpdateLog log, BGLiveUpdateHttpMethodEnum httpMethod)
            {
                Url = url;
                Log = log;
                HttpMethod = httpMethod;
            }
        }

        /// <summary>
        /// Result of a load: the content or the error
        /// </summary>
        public class LoadResult<T>
        {
            public readonly T Result;
            public readonly string Error;

            public bool IsError => Error != null;

            public LoadResult(T result)
            {
                Result = result;
            }

            public LoadResult(string error, bool isError)
            {
                Error = error ?? "Unknown error";
            }
        }

        /// <summary>
        /// Loads the URL's content as bytes and passes the result to the callback
        /// </summary>
        public abstract void LoadBinary(LoadContext context, Action<LoadResult<byte[]>> callback);

        /// <summary>
        /// Loads the URL's content as text (UTF-8) and passes the result to the callback
        /// </summary>
        public void LoadText(LoadContext context, Action<LoadResult<string>> callback) => LoadBinary(context, result =>
            callback(result.IsError ? new LoadResult<string>(result.Error, true) : new LoadResult<string>(System.Text.Encoding.UTF8.GetString(result.Result))));
    }

    /// <summary>
    /// Loads live update URLs with the .NET HTTP client, synchronously (the callback runs before LoadBinary returns)
    /// </summary>
    public class BGLiveUpdateLoaderWebClient : BGLiveUpdateLoaderA
    {
        /// <summary>
        /// Web client with a timeout (milliseconds)
        /// </summary>
#pragma warning disable SYSLIB0014
        public class MyWebClient : WebClient
        {
            /// <summary>
            /// Timeout in milliseconds
            /// </summary>
            public int Timeout { get; set; } = 100000;

            protected override WebRequest GetWebRequest(Uri address)
            {
                var request = base.GetWebRequest(address);
                if (request != null) request.Timeout = Timeout;
                return request;
            }
        }
#pragma warning restore SYSLIB0014

        private readonly int timeout;

        /// <param name="timeout">timeout in milliseconds</param>
        public BGLiveUpdateLoaderWebClient(int timeout)
        {
            this.timeout = timeout;
        }

        public override void LoadBinary(LoadContext context, Action<LoadResult<byte[]>> callback)
        {
            LoadResult<byte[]> result;
            try
            {
                context.Log?.AppendInfo("Loading $ ($)", context.Url, context.HttpMethod);
                using (var client = new HttpClient {Timeout = TimeSpan.FromMilliseconds(timeout)})
                using (var request = CreateRequest(context))
                using (var response = client.SendAsync(request).GetAwaiter().GetResult())
                {
                    var bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    if (!response.IsSuccessStatusCode)
                    {
                        var error = BGUtil.Format("Request to $ failed: HTTP $ $", context.Url, (int) response.StatusCode, response.ReasonPhrase);
                        context.Log?.AppendError(error);
                        result = new LoadResult<byte[]>(error, true);
                    }
                    else
                    {
                        context.Log?.AppendInfo("Loaded $ bytes from $", bytes.Length, context.Url);
                        result = new LoadResult<byte[]>(bytes);
                    }
                }
            }
            catch (Exception e)
            {
                var message = e is System.Threading.Tasks.TaskCanceledException ? "Request to " + context.Url + " timed out" : e.Message;
                context.Log?.AppendError(message);
                result = new LoadResult<byte[]>(message, true);
            }

            callback(result);
        }

        private static HttpRequestMessage CreateRequest(LoadContext context)
        {
            var url = context.Url;
            switch (context.HttpMethod)
            {
                case BGLiveUpdateHttpMethodEnum.Default:
                    return new HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);
                case BGLiveUpdateHttpMethodEnum.Get:
                {
                    if (context.Parameters.Count > 0)
                    {
                        var query = new System.Text.StringBuilder();
                        foreach (var parameter in context.Parameters)
                        {
                            if (query.Length > 0) query.Append('&');
                            query.Append(Uri.EscapeDataString(parameter.Key ?? "")).Append('=').Append(Uri.EscapeDataString(parameter.Value ?? ""));
                        }

                        url += (url.IndexOf('?') == -1 ? "?" : "&") + query;
                    }

                    var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Get, url);
                    AddHeaders(request, context);
                    return request;
                }
                case BGLiveUpdateHttpMethodEnum.Post:
                {
                    var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Post, url) {Content = new FormUrlEncodedContent(context.Parameters)};
                    AddHeaders(request, context);
                    return request;
                }
                default:
                    throw new BGException("Unsupported HTTP method $", context.HttpMethod);
            }
        }

        private static void AddHeaders(HttpRequestMessage request, LoadContext context)
        {
            foreach (var header in context.Headers) request.Headers.TryAddWithoutValidation(header.Key, header.Value);
        }
    }

    /// <summary>
    /// Live update data source that exports a Google spreadsheet as an Excel file.
    /// The service address is a setting: ServiceUrl (default from the BG_GOOGLE_SHEETS_URL environment
    /// variable, else https://docs.google.com); runs and tests point it at the stand-in on 127.0.0.1.
    /// </summary>
    public class BGLiveUpdateDataSourceExcelExport
    {
        public const string DefaultServiceUrl = "https://docs.google.com";
        public const string ServiceUrlVariable = "BG_GOOGLE_SHEETS_URL";

        private static string serviceUrl;

        /// <summary>
        /// Address of the spreadsheet service
        /// </summary>
        public static string ServiceUrl
        {
            get
            {
                if (serviceUrl != null) return serviceUrl;
                var fromEnvironment = Environment.GetEnvironmentVariable(ServiceUrlVariable);
                return string.IsNullOrEmpty(fromEnvironment) ? DefaultServiceUrl : fromEnvironment;
            }
            set => serviceUrl = string.IsNullOrEmpty(value) ? null : value;
        }

        /// <summary>
        /// URL of the Excel (xlsx) export of the spreadsheet with this id (or of another request of it: the part after its id)
        /// </summary>
        public static string GetUrl(string spreadsheetId, string request = "/export?format=xlsx")
        {
            if (string.IsNullOrEmpty(spreadsheetId)) throw new BGException("Spreadsheet ID is not set");
            return ServiceUrl.TrimEnd('/') + "/spreadsheets/d/" + Uri.EscapeDataString(spreadsheetId) + request;
        }
    }
}
