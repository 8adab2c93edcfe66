// Stands in for the maker's download site: the plug-in list (plugins.json) and the plug-ins' packages, served as files.
using System;
using System.IO;
using System.Net;

namespace PluginsSite
{
    /// <summary>
    /// Start: dotnet run --project stubs/PluginsSite -- DATA_FOLDER [PORT]   (or the built PluginsSite.dll)
    ///   Without PORT a free one is taken. The first line printed is "Listening on http://127.0.0.1:PORT/"; point the
    ///   Plugins tab at it with the environment variable BG_PLUGINS_URL=http://127.0.0.1:PORT/plugins.json .
    ///   The program runs until its standard input closes (or it is killed).
    /// GET /PATH answers the file DATA_FOLDER/PATH (plugins.json, a plug-in's downloadUrl such as /plugin.unitypackage), else 404.
    /// </summary>
    public static class Program
    {
        private static string folder;

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("Usage: PluginsSite DATA_FOLDER [PORT]");
                return 2;
            }

            folder = Path.GetFullPath(args[0]);
            StandIns.LocalServer.Serve(StandIns.LocalServer.Listen(args.Length > 1 ? int.Parse(args[1]) : 0, out _), Handle);
            return 0;
        }

        private static void Handle(HttpListenerContext context)
        {
            var path = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/')));
            Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath);
            if (path.StartsWith(folder + Path.DirectorySeparatorChar) && File.Exists(path))
            {
                var bytes = File.ReadAllBytes(path);
                context.Response.ContentLength64 = bytes.Length;
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            }
            else context.Response.StatusCode = 404;

            context.Response.Close();
        }
    }
}
