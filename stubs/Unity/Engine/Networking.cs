// Stands in for UnityEngine.Networking (UnityWebRequest, its handlers and async operation): real HTTP through System.Net.Http; a request runs to its end when sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine.Networking
{
    public class UploadHandler : IDisposable
    {
        internal byte[] DataInternal = Array.Empty<byte>();

        public byte[] data => DataInternal;

        public string contentType { get; set; }

        /// <summary>
        /// Always 1 in this stub, before and during sending, unlike Unity, where it reports how
        /// much of the body has been sent.
        /// </summary>
        public float progress => 1f;

        public void Dispose()
        {
        }
    }

    public sealed class UploadHandlerRaw : UploadHandler
    {
        public UploadHandlerRaw(byte[] data)
        {
            DataInternal = data ?? Array.Empty<byte>();
        }
    }

    public class DownloadHandler : IDisposable
    {
        internal byte[] DataInternal;

        public bool isDone { get; internal set; }

        public byte[] data => DataInternal;

        public string text => DataInternal == null ? null : Encoding.UTF8.GetString(DataInternal);

        public string error { get; internal set; }

        public void Dispose()
        {
        }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler
    {
        public static string GetContent(UnityWebRequest www) => www.downloadHandler?.text;
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";
        public const string kHttpVerbPUT = "PUT";
        public const string kHttpVerbCREATE = "CREATE";
        public const string kHttpVerbDELETE = "DELETE";

        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
            DataProcessingError
        }

        /// <summary>
        /// HttpClient's own default Timeout of 100 seconds still applies to every request here. So
        /// even with timeout 0, a slow request ends as a "Request timeout" ConnectionError, whereas
        /// Unity treats 0 as no limit at all.
        /// </summary>
        private static readonly HttpClient Client = new HttpClient();

        private readonly Dictionary<string, string> requestHeaders = new Dictionary<string, string>();
        private Dictionary<string, string> responseHeaders;
        private UnityWebRequestAsyncOperation operation;

        public UnityWebRequest()
        {
        }

        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public UnityWebRequest(Uri uri) : this(uri.ToString())
        {
        }

        public UnityWebRequest(string url, string method) : this(url)
        {
            this.method = method;
        }

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler) : this(url, method)
        {
            this.downloadHandler = downloadHandler;
            this.uploadHandler = uploadHandler;
        }

        public string url { get; set; }

        public Uri uri
        {
            get => new Uri(url);
            set => url = value.ToString();
        }

        public string method { get; set; } = kHttpVerbGET;

        public UploadHandler uploadHandler { get; set; }

        public DownloadHandler downloadHandler { get; set; }

        /// <summary>Seconds; 0 means no limit.</summary>
        public int timeout { get; set; }

        public bool chunkedTransfer { get; set; }

        public bool useHttpContinue { get; set; } = true;

        /// <summary>
        /// Stored but never read in this stub. Redirects are followed as the shared HttpClient's
        /// handler decides, whereas Unity stops after this many redirects.
        /// </summary>
        public int redirectLimit { get; set; } = 32;

        public bool disposeDownloadHandlerOnDispose { get; set; } = true;

        public bool disposeUploadHandlerOnDispose { get; set; } = true;

        public long responseCode { get; private set; }

        public string error { get; private set; }

        public Result result { get; private set; } = Result.InProgress;

        public bool isDone => operation != null && operation.isDone;

        public bool isNetworkError => result == Result.ConnectionError;

        public bool isHttpError => result == Result.ProtocolError;

        public bool isModifiable => operation == null;

        public float downloadProgress => isDone ? 1f : operation == null ? -1f : 0f;

        public float uploadProgress => isDone ? 1f : operation == null ? -1f : 0f;

        public ulong downloadedBytes => (ulong) (downloadHandler?.data?.Length ?? 0);

        public ulong uploadedBytes => isDone ? (ulong) (uploadHandler?.data?.Length ?? 0) : 0;

        //================================= factories
        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);

        public static UnityWebRequest Delete(string uri) => new UnityWebRequest(uri, kHttpVerbDELETE);

        public static UnityWebRequest Head(string uri) => new UnityWebRequest(uri, kHttpVerbHEAD);

        public static UnityWebRequest Put(string uri, byte[] bodyData) =>
            new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData) {contentType = "application/octet-stream"});

        public static UnityWebRequest Put(string uri, string bodyData) => Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));

        /// <summary>The string goes url-encoded as a form body.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            var bytes = string.IsNullOrEmpty(postData) ? Array.Empty<byte>() : Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData));
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(),
                new UploadHandlerRaw(bytes) {contentType = "application/x-www-form-urlencoded"});
        }

        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(Encoding.UTF8.GetBytes(postData ?? "")) {contentType = contentType});

        public static UnityWebRequest Post(string uri, Dictionary<string, string> formFields)
        {
            var body = SerializeSimpleForm(formFields);
            return new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), new UploadHandlerRaw(body) {contentType = "application/x-www-form-urlencoded"});
        }

        public static byte[] SerializeSimpleForm(Dictionary<string, string> formFields)
        {
            if (formFields == null || formFields.Count == 0) return Array.Empty<byte>();
            var text = string.Join("&", formFields.Select(p => Uri.EscapeDataString(p.Key) + "=" + Uri.EscapeDataString(p.Value ?? "")));
            return Encoding.UTF8.GetBytes(text);
        }

        public static string EscapeURL(string s) => s == null ? null : Uri.EscapeDataString(s);

        public static string UnEscapeURL(string s) => s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));

        //================================= headers
        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (value == null) throw new ArgumentException("Cannot set a Request header with a null");
            if (!isModifiable) throw new InvalidOperationException("UnityWebRequest has already been sent and its request headers cannot be altered");
            requestHeaders[name] = value;
        }

        public string GetRequestHeader(string name) => requestHeaders.TryGetValue(name, out var value) ? value : null;

        public string GetResponseHeader(string name)
        {
            if (responseHeaders == null) return null;
            return responseHeaders.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;
        }

        public Dictionary<string, string> GetResponseHeaders() => responseHeaders == null ? null : new Dictionary<string, string>(responseHeaders);

        //================================= sending
        /// <summary>Runs the request to its end (the returned operation is done; completed handlers run when added).</summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (operation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot begin request");
            operation = new UnityWebRequestAsyncOperation {webRequest = this};
            // Sends the request and waits for the response on the calling thread. SendWebRequest
            // therefore returns only after the request has finished, with isDone already true. In
            // Unity it returns at once and the request runs in the background.
            Execute();
            operation.CompleteInternal();
            return operation;
        }

        public AsyncOperation Send() => SendWebRequest();

        private void Execute()
        {
            try
            {
                using (var message = new HttpRequestMessage(new HttpMethod(method ?? kHttpVerbGET), url))
                {
                    if (uploadHandler != null && method != kHttpVerbGET && method != kHttpVerbHEAD)
                    {
                        message.Content = new ByteArrayContent(uploadHandler.data ?? Array.Empty<byte>());
                        var contentType = GetRequestHeader("Content-Type") ?? uploadHandler.contentType ?? "application/octet-stream";
                        message.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                    }
                    foreach (var pair in requestHeaders)
                    {
                        if (string.Equals(pair.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                        {
                            if (message.Content != null)
                            {
                                message.Content.Headers.Remove("Content-Type");
                                message.Content.Headers.TryAddWithoutValidation("Content-Type", pair.Value);
                            }
                            continue;
                        }
                        if (!message.Headers.TryAddWithoutValidation(pair.Key, pair.Value)) message.Content?.Headers.TryAddWithoutValidation(pair.Key, pair.Value);
                    }
                    using (var cancel = new System.Threading.CancellationTokenSource())
                    {
                        if (timeout > 0) cancel.CancelAfter(TimeSpan.FromSeconds(timeout));
                        using (var response = Client.SendAsync(message, cancel.Token).GetAwaiter().GetResult())
                        {
                            responseCode = (long) response.StatusCode;
                            responseHeaders = new Dictionary<string, string>();
                            foreach (var header in response.Headers.Concat(response.Content.Headers)) responseHeaders[header.Key] = string.Join(", ", header.Value);
                            var bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                            if (downloadHandler != null)
                            {
                                downloadHandler.DataInternal = bytes;
                                downloadHandler.isDone = true;
                            }
                            if (responseCode >= 400)
                            {
                                result = Result.ProtocolError;
                                error = "HTTP/1.1 " + responseCode + " " + response.ReasonPhrase;
                            }
                            else result = Result.Success;
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                result = Result.ConnectionError;
                error = "Request timeout";
            }
            catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is UriFormatException || e is ArgumentException)
            {
                result = Result.ConnectionError;
                error = e is HttpRequestException ? "Cannot connect to destination host" : e.Message;
                if (downloadHandler != null)
                {
                    downloadHandler.DataInternal = Array.Empty<byte>();
                    downloadHandler.isDone = true;
                }
            }
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, which stops a request that is still running.
        /// </summary>
        public void Abort()
        {
        }

        public void Dispose()
        {
            if (disposeDownloadHandlerOnDispose) downloadHandler?.Dispose();
            if (disposeUploadHandlerOnDispose) uploadHandler?.Dispose();
        }
    }
}
