/*
 * Runs the redirect step of the OAuth token flow inside the editor. ShowUp opens the consent page
 * in the browser and starts an HTTP listener on a random loopback port. The listener's thread
 * takes the first request, answers it with a short page and stores the returned code or error
 * under a lock. OnGUI polls that shared state through Status on every repaint. Once a code arrives
 * or the user types one, OnGUI hands it, together with the port, to the caller's callback and
 * closes the window. Closing the window stops the listener.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEditor;
using UnityEngine;

namespace BansheeGz.BGDatabase.Editor
{
    internal class BGOath2WindowRedirect : EditorWindow
    {
        /// <summary>
        /// OnGUI compares the Status text against this value to tell that a code has arrived.
        /// </summary>
        public const string TokenReceived = "Token received";

        private string token; //login code sent back by participant
        private string error; // token error
        private string manualToken;
        private bool enterManually;

        private Action<string, int> tokenAction;
        /// <summary>
        /// Non-null only while listening; StopHttpListener sets it back to null, and Status reads
        /// that as the listening having ended.
        /// </summary>
        private HttpListener http;
        private Thread httpThread;
        /// <summary>
        /// Keeps the port after the listener stops, so the callback can still be given the port
        /// that the redirect URL was built with.
        /// </summary>
        private int lastHttpPort;
        /// <summary>
        /// Holds -1 whenever no listener is running.
        /// </summary>
        private int httpPort = -1;
        /// <summary>
        /// Guards http, httpPort, lastHttpPort, token and error, which the listener thread writes
        /// and the GUI thread reads.
        /// </summary>
        private readonly object httpLock = new object();


        public BGOath2WindowRedirect()
        {
            titleContent.text = "Oath token Request";
        }

        public static void ShowUp(BGGoogleSheetRefreshTokenServiceIV2 service, Action<string, int> tokenAction)
        {
            if (service == null) throw new Exception("Google service is null");
            var window = GetWindow<BGOath2WindowRedirect>();
            window.tokenAction = tokenAction;

            try
            {
                // A failure to start is stored in error instead of being thrown, so the window
                // still opens and shows the message as its status.
                window.StartHttpListener(service);
            }
            catch (Exception e)
            {
                window.error = e.Message ?? "Unknown error";
            }


            window.ShowPopup();
        }

        private void OnGUI()
        {
            BGEditorUtility.WindowLayout("Google token receiver", () =>
            {
                // Unity's serialization does not keep delegates, so after a script reload this
                // field comes back null and the flow can't finish from this window.
                if (tokenAction == null)
                {
                    BGEditorUtility.HelpBox("Please, re-open this window cause the context was lost",
                        MessageType.Error);
                    return;
                }

                string status = Status;
                if (status == TokenReceived)
                {
                    // The callback gets the code together with the port, because the exchange uses
                    // the same port that the browser was redirected to.
                    tokenAction(token, lastHttpPort);
                    Close();
                    return;
                }

                BGEditorUtility.HelpBox("Do not close this window until code is received!", MessageType.Info);

                GUILayout.Label("Status: " + status, BGStyle.Editor_label);

                if (enterManually)
                {
                    manualToken = EditorGUILayout.TextField("Code: ", manualToken, BGStyle.Editor_textField);
                    if (GUILayout.Button("Go!", BGStyle.Button))
                    {
                        BGEditorUtility.ExitIf(string.IsNullOrEmpty(manualToken),"Please, copy the value from the browser and paste here");
                        
                        // The manual path sends the port of the last listener, which is still the
                        // port that the opened URL was built with.
                        tokenAction(manualToken, lastHttpPort);
                        Close();
                        return;
                    }
                }
                else
                {
                    BGEditorUtility.Horizontal(() =>
                    {
                        if (GUILayout.Button("I want to enter token manually >>", BGStyle.Button)) enterManually = true;
                        GUILayout.FlexibleSpace();
                    });
                }
            });

            // Repainting on every pass keeps polling Status, so a code set by the listener thread
            // appears without any user input.
            Repaint();
        }


        private void OnDestroy()
        {
            // Stops a listener that is still waiting, which makes its blocked GetContext throw and
            // the thread return.
            StopHttpListener(null,null);
        }

        private string Status
        {
            get
            {
                // Priority order: a stored error wins. Next, a stopped listener counts as success
                // only if a token was stored. Otherwise the listener is still waiting.
                lock (httpLock)
                {
                    if (error != null) return error;
                    if (http == null)
                        return token == null ? "ERROR: http listener is not initialized" : TokenReceived;

                    return $"Listening for the token on port {httpPort}...";
                }
            }
        }

        private void StartHttpListener(BGGoogleSheetRefreshTokenServiceIV2 service)
        {
            lock (httpLock)
            {
                token = null;
                enterManually = false;
                error = null;

                // If a listener is already running, only the browser is reopened with its port,
                // and no second listener is created.
                if (http != null)
                {
                    Application.OpenURL(service.GetUrl(httpPort));
                    return;
                }

                // The same port goes into the redirect URL and into the listener prefix, so the
                // browser's redirect reaches this listener.
                httpPort = lastHttpPort = GetRandomUnusedPort();

                Application.OpenURL(service.GetUrl(httpPort));

                http = new HttpListener();
                http.Prefixes.Add($"http://{IPAddress.Loopback}:{httpPort}/");
                http.Start();

                // The thread serves exactly one request; after that, StopHttpListener shuts the
                // listener down.
                httpThread = new Thread(() =>
                {
                    HttpListenerContext context;
                    try
                    {
                        context = http.GetContext();
                    }
                    catch (HttpListenerException)
                    {
                        // Thrown when the listener is stopped while waiting, for example by
                        // OnDestroy; the thread then ends without storing anything.
                        return;
                    }

                    var request = context.Request;
                    const string responseString =
                        "<html><body style='color:green;font-size:xx-large;'>Please, close this page and return to Unity Editor.</body></html>";

                    var response = context.Response;
                    var buffer = Encoding.UTF8.GetBytes(responseString);
                    response.ContentLength64 = buffer.Length;
                    var output = response.OutputStream;
                    output.Write(buffer, 0, buffer.Length);
                    output.Close();


                    // A redirect that carries "error" stores only the error; otherwise the "code"
                    // query value becomes the token.
                    var query = request.QueryString;
                    string error = query.Get("error");
                    string token = null;
                    if (error == null) token = query.Get("code");

                    // Runs on the listener thread, so the results are written under httpLock for
                    // Status to read.
                    StopHttpListener(error, error == null ? token : null);
                });
                httpThread.Start();
            }
        }

        private void StopHttpListener(string error, string token)
        {
            lock (httpLock)
            {
                // The error and token are stored even when no listener is running; that is how
                // OnDestroy clears them with two nulls.
                this.error = error;
                this.token = token;
                if (http == null) return;

                http.Stop();

                // The port is copied to lastHttpPort before httpPort is reset to -1, so the port
                // stays known after the listener stops.
                lastHttpPort = httpPort;
                httpPort = -1;
                http = null;
            }
        }

        /// <summary>
        /// Find available tcp port
        /// </summary>
        private static int GetRandomUnusedPort()
        {
            // Binding to port 0 lets the OS choose a free port; the port is read back and the
            // socket is released so that HttpListener can take the same port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint) listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
