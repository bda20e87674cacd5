// Stand-in for the messaging plug-in's servers: the configuration and CMS digest download server and the
// campaign (UPE) service, as one HTTP server on 127.0.0.1.
//   GET/HEAD <path>                          a file under the site folder (the query is ignored), with its ETag
//   POST /upe/registration/v1/devices        registers a device: answers {apiKey, nonce, timestamp}
//   POST /upe/recommendation/v1/campaigns    campaigns.json of the site, for a registered apiKey (else 401)
// Publish turns a site's sources into what the servers serve (see Publisher).
//   MessagingServer.exe serve <site folder> <port>
//   MessagingServer.exe publish <source folder> <site folder> <base url> <publisher .pfx> [password]
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;

namespace MessagingServer
{
    public class Server : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly ConcurrentDictionary<string, bool> _apiKeys = new ConcurrentDictionary<string, bool>();

        public Server(string siteFolder, int port = 0)
        {
            SiteFolder = Path.GetFullPath(siteFolder);
            if (port == 0)
            {
                var probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            BaseUrl = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Task.Run(ServeAsync);
        }

        public string SiteFolder { get; }

        public string BaseUrl { get; }

        public static int Main(string[] args)
        {
            if (args.Length >= 3 && args[0] == "serve")
            {
                using (var server = new Server(args[1], int.Parse(args[2])))
                {
                    Console.WriteLine("serving " + server.SiteFolder + " at " + server.BaseUrl);
                    Thread.Sleep(Timeout.Infinite);
                }
            }
            if (args.Length >= 5 && args[0] == "publish")
            {
                Publisher.Publish(args[1], args[2], args[3], args[4], args.Length > 5 ? args[5] : string.Empty);
                return 0;
            }
            Console.WriteLine("usage: MessagingServer.exe serve <site folder> <port>");
            Console.WriteLine("       MessagingServer.exe publish <source folder> <site folder> <base url> <publisher .pfx> [password]");
            return 1;
        }

        public void Dispose()
        {
            _listener.Close();
        }

        private async Task ServeAsync()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = await _listener.GetContextAsync().ConfigureAwait(false);
                }
                catch (Exception ex) when (ex is HttpListenerException || ex is ObjectDisposedException || ex is InvalidOperationException)
                {
                    return;
                }
                try
                {
                    Answer(context);
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex);
                    context.Response.StatusCode = 500;
                }
                finally
                {
                    context.Response.Close();
                }
            }
        }

        private void Answer(HttpListenerContext context)
        {
            var request = context.Request;
            var path = request.Url.AbsolutePath;
            if (request.HttpMethod == "POST")
            {
                var body = JObject.Parse(new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd());
                if (path == "/upe/registration/v1/devices")
                {
                    var apiKey = Guid.NewGuid().ToString("N");
                    _apiKeys[apiKey] = true;
                    Send(context, 200, new JObject { ["apiKey"] = apiKey, ["nonce"] = Guid.NewGuid().ToString("N"), ["timestamp"] = DateTime.UtcNow.ToString("o") }.ToString());
                }
                else if (path == "/upe/recommendation/v1/campaigns")
                {
                    var apiKey = (string)body["identity"]?["apiKey"];
                    if (apiKey == null || !_apiKeys.ContainsKey(apiKey))
                        Send(context, 401, "{}");
                    else
                        Send(context, 200, File.Exists(SitePath("campaigns.json")) ? File.ReadAllText(SitePath("campaigns.json")) : "{\"results\":[]}");
                }
                else
                {
                    Send(context, 404, string.Empty);
                }
                return;
            }
            var file = SitePath(Uri.UnescapeDataString(path.TrimStart('/')));
            if (!file.StartsWith(SiteFolder, StringComparison.Ordinal) || !File.Exists(file))
            {
                Send(context, 404, string.Empty);
                return;
            }
            var content = File.ReadAllBytes(file);
            using (var sha = SHA256.Create())
                context.Response.AddHeader("ETag", "\"" + BitConverter.ToString(sha.ComputeHash(content), 0, 8).Replace("-", "") + "\"");
            context.Response.StatusCode = 200;
            context.Response.ContentLength64 = content.Length;
            if (request.HttpMethod != "HEAD")
                context.Response.OutputStream.Write(content, 0, content.Length);
        }

        private string SitePath(string relative)
        {
            return Path.GetFullPath(Path.Combine(SiteFolder, relative));
        }

        private static void Send(HttpListenerContext context, int status, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
        }
    }
}
