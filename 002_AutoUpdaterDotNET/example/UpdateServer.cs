// Local stand-in for the update server: serves update.xml (<item><url/><version/></item>) and the package
// (a .cab packed with Debian's gcab) over HTTP on the prefix it is given (127.0.0.1).
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;

namespace AutoUpdaterExample
{
    public sealed class UpdateServer : IDisposable
    {
        public const string PackedFile = "version.txt";
        private readonly HttpListener listener = new HttpListener();
        private readonly byte[] xml;
        private readonly byte[] package;

        public UpdateServer(string prefix, string version, string packageFile)
        {
            Prefix = prefix.EndsWith("/") ? prefix : prefix + "/";
            xml = Encoding.UTF8.GetBytes($"<item><url>{Prefix}package.cab</url><version>{version}</version></item>");
            package = File.ReadAllBytes(packageFile);
            listener.Prefixes.Add(Prefix);
            listener.Start();
            Task.Run(ServeAsync);
        }

        public string Prefix { get; }

        public Uri InfoUri => new Uri(Prefix + "update.xml");

        /// <summary>Packs a version.txt (the version and the time of packing) into work/package.cab.</summary>
        public static string MakePackage(string work, string version)
        {
            Directory.CreateDirectory(work);
            File.WriteAllText(Path.Combine(work, PackedFile), $"version {version}, packed {DateTime.UtcNow:O}");
            var cab = Path.Combine(work, "package.cab");
            using (var gcab = Process.Start(new ProcessStartInfo("gcab", $"-c -n \"{cab}\" \"{Path.Combine(work, PackedFile)}\"") { UseShellExecute = false }))
            {
                gcab.WaitForExit();
                if (gcab.ExitCode != 0) { throw new IOException("gcab could not pack " + cab); }
            }
            return cab;
        }

        public static string Sha256(string file)
        {
            using (var sha = SHA256.Create())
            using (var stream = File.OpenRead(file))
            {
                return BitConverter.ToString(sha.ComputeHash(stream));
            }
        }

        private async Task ServeAsync()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = await listener.GetContextAsync(); }
                catch (Exception) { return; }
                var path = context.Request.Url.AbsolutePath;
                var body = path.EndsWith("/update.xml") ? xml : path.EndsWith("/package.cab") ? package : null;
                context.Response.StatusCode = body == null ? 404 : 200;
                if (body != null) { context.Response.OutputStream.Write(body, 0, body.Length); }
                context.Response.Close();
            }
        }

        public void Dispose() => listener.Close();
    }
}
