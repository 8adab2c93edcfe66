// Shared by the stand-in servers of stubs/ (GoogleSheets, Translation, PluginsSite: each stands in for an outside server): listening on 127.0.0.1 until standard input closes.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace StandIns
{
    public static class LocalServer
    {
        /// <summary>
        /// Listens on http://127.0.0.1:PORT/ (a free port when port is 0) and prints "Listening on http://127.0.0.1:PORT/";
        /// root is that address.
        /// </summary>
        public static HttpListener Listen(int port, out string root)
        {
            if (port == 0)
            {
                var tcp = new TcpListener(IPAddress.Loopback, 0);
                tcp.Start();
                port = ((IPEndPoint) tcp.LocalEndpoint).Port;
                tcp.Stop();
            }

            root = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(root);
            listener.Start();
            Console.WriteLine("Listening on " + root);
            return listener;
        }

        /// <summary>Hands each request to handle on the thread pool until standard input closes, then stops listening</summary>
        public static void Serve(HttpListener listener, Action<HttpListenerContext> handle)
        {
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try
                    {
                        context = listener.GetContext();
                    }
                    catch (Exception)
                    {
                        break;
                    }

                    ThreadPool.QueueUserWorkItem(_ => handle(context));
                }
            }) {IsBackground = true}.Start();

            while (Console.In.ReadLine() != null)
            {
            }

            listener.Stop();
        }
    }
}
