// Stand-in for the game's web API: answers each route with a stored JSON file and serves stored files.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace GameServer
{
    /// <summary>POST /route answers {"data": contents of data/route.json} (404 without that file);
    /// GET /files/name answers the bytes of data/files/name.</summary>
    public static class Server
    {
        private static HttpListener _listener;
        private static string _dataDir;

        /// <summary>"METHOD /route" of every request received since the last Start.</summary>
        public static List<string> Requests { get; } = new List<string>();

        /// <summary>Listens on 127.0.0.1 (port 0 = a free one) and returns the port.</summary>
        public static int Start(int port = 0, string dataDir = null)
        {
            Stop();
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            _dataDir = dataDir ?? Path.Combine(AppContext.BaseDirectory, "data");
            lock (Requests) Requests.Clear();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            _listener = listener;
            Task.Run(() => Serve(listener));
            return port;
        }

        public static void Stop()
        {
            _listener?.Close();
            _listener = null;
        }

        private static async Task Serve(HttpListener listener)
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException) { return; }
                // A request the listener already answered itself (e.g. 411 for a POST without a length) has a closed response.
                try { Answer(context); }
                catch (Exception e) when (e is HttpListenerException || e is IOException || e is ObjectDisposedException) { }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            string method = context.Request.HttpMethod;
            string route = "/" + context.Request.Url.AbsolutePath.TrimStart('/');
            lock (Requests) Requests.Add(method + " " + route);

            HttpListenerResponse response = context.Response;
            byte[] body = null;
            if (method == "GET" && route.StartsWith("/files/"))
            {
                string file = Path.Combine(_dataDir, "files", Uri.UnescapeDataString(route.Substring("/files/".Length)));
                if (File.Exists(file))
                {
                    body = File.ReadAllBytes(file);
                    response.ContentType = "application/octet-stream";
                }
            }
            else if (method == "POST")
            {
                string file = Path.Combine(_dataDir, route.Trim('/') + ".json");
                if (File.Exists(file))
                {
                    body = Encoding.UTF8.GetBytes("{\"data\": " + File.ReadAllText(file) + "}");
                    response.ContentType = "application/json";
                }
            }
            if (body == null)
            {
                response.StatusCode = 404;
                response.ContentType = "application/json";
                body = Encoding.UTF8.GetBytes("{\"error\": \"no such route: " + method + " " + route + "\"}");
            }
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
            response.Close();
        }
    }
}
