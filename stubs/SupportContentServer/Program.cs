// Stand-in for the support site's content API, which 006 asks for a machine type's online user guide. It serves,
// on a local prefix, the manuals of a catalog file: a JSON array of manuals, each with ID, Type, Products (the
// machine types it is for), Categories, FileType and Urls (the manual's URL by language code).
//   GET ?Product=<machine type>&Type=<type>   the records (ID, Type) of the manuals for that machine type
//   GET ?ID=<id>&ID=<id>...                    the details of those manuals
//   GET ?ID=<id> with a Language header         that manual's details with its URL in the language (else "en")
// Start: SupportContentServer.exe <prefix, e.g. http://127.0.0.1:8767/> <catalog.json>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace SupportContentServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            using (var listener = Start(args[0], args[1]))
            {
                Console.WriteLine("serving " + args[0]);
                Thread.Sleep(Timeout.Infinite);
            }
        }

        public static HttpListener Start(string prefix, string catalogPath)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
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
                        return;
                    }
                    var body = Encoding.UTF8.GetBytes(Answer(JArray.Parse(File.ReadAllText(catalogPath)), context.Request).ToString());
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        private static JToken Answer(JArray catalog, HttpListenerRequest request)
        {
            var product = request.QueryString["Product"];
            if (product != null)
            {
                return new JArray(catalog.Where(m => m["Products"].Values<string>().Contains(product) && (string)m["Type"] == request.QueryString["Type"])
                    .Select(m => new JObject { ["ID"] = m["ID"], ["Type"] = m["Type"] }));
            }

            var ids = (request.QueryString.GetValues("ID") ?? new string[0]).SelectMany(id => id.Split(','));
            var details = catalog.Where(m => ids.Contains((string)m["ID"])).Select(m => Detail(m, request.Headers["Language"])).ToList();
            return request.Headers["Language"] == null ? new JArray(details) : (JToken)details.FirstOrDefault() ?? new JObject();
        }

        private static JObject Detail(JToken manual, string language)
        {
            var detail = new JObject(((JObject)manual).Properties().Where(p => p.Name != "Products" && p.Name != "Urls"));
            if (language != null)
                detail["URL"] = manual["Urls"]?[language] ?? manual["Urls"]?["en"];
            return detail;
        }
    }
}
