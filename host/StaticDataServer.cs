// Stand-in for the static-data buckets and the Kongregate web API: a loopback HTTP server serving the files of
// <assets>/Server, and api/user_info.json from the Kongregate stand-in.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using UnityEngine;

namespace Host
{
    public static class StaticDataServer
    {
        /// <summary>
        /// Created once by Start and never replaced; Serve keeps taking requests for as long as it
        /// listens.
        /// </summary>
        private static HttpListener listener;
        private static string url;

        // The base URL ("http://127.0.0.1:<port>/"); starts the server on first use.
        public static string Url
        {
            get
            {
                // url stays null until the first read. That read starts the server, and later
                // reads return the same URL.
                if (url == null)
                {
                    Start();
                }
                return url;
            }
        }

        public static string Root => Path.Combine(Application.dataPath, "Server");

        private static void Start()
        {
            // Binding port 0 lets the OS pick a free loopback port, say 50123. The probe is
            // stopped at once so that HttpListener can take that port for url.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            url = "http://127.0.0.1:" + port + "/";
            listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // Serve runs on the thread pool, so requests are answered off Unity's main thread.
            Task.Run(Serve);
        }

        private static async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContextAsync throws once the listener is stopped or closed, and that ends
                    // the loop quietly.
                    context = await listener.GetContextAsync();
                }
                catch (Exception)
                {
                    return;
                }
                // Answered synchronously, so requests are handled one at a time.
                Answer(context);
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            // For "/data/a%20b.json" this gives "data/a b.json", taken relative to root.
            string relative = Uri.UnescapeDataString(context.Request.Url.AbsolutePath).TrimStart('/');
            string root = Path.GetFullPath(Root);
            string path = Path.GetFullPath(Path.Combine(root, relative));
            try
            {
                byte[] data = relative == "api/user_info.json"
                    ? System.Text.Encoding.UTF8.GetBytes(KongregateAPI.StandInUserInfo(context.Request.QueryString["username"]))
                    : path.StartsWith(root, StringComparison.Ordinal) && File.Exists(path) ? File.ReadAllBytes(path) : null;
                if (data != null)
                {
                    context.Response.StatusCode = 200;
                    context.Response.ContentLength64 = data.Length;
                    context.Response.OutputStream.Write(data, 0, data.Length);
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
            }
            finally
            {
                // Placed in finally so the response is closed even when reading or writing throws.
                context.Response.Close();
            }
        }
    }
}
