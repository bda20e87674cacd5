// Example caller of AutoUpdaterDotNET: it does the caller's part (its own IValidator and ILogger), serves the
// update XML and a package it packs with gcab from a local update server on the URL it is given (127.0.0.1),
// then checks for an update and, where the server's version is newer, downloads and installs it.
// usage: AutoUpdaterExample <server URL, e.g. http://127.0.0.1:8765/> <installation path> [current version, default 1.0.0.0]
using System;
using System.IO;
using System.Threading;
using AutoUpdaterDotNET;

namespace AutoUpdaterExample
{
    public static class Program
    {
        private const string ServerVersion = "2.0.0.0";

        public static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: AutoUpdaterExample <server URL, e.g. http://127.0.0.1:8765/> <installation path> [current version]");
                return 2;
            }
            var work = Path.Combine(Path.GetTempPath(), "AutoUpdaterExample-" + Guid.NewGuid().ToString("N"));
            try { return Run(args, work); }
            finally { Directory.Delete(work, true); }
        }

        private static int Run(string[] args, string work)
        {
            var package = UpdateServer.MakePackage(work, ServerVersion);
            var installed = Path.Combine(Path.GetFullPath(args[1]), UpdateServer.PackedFile);
            using (var server = new UpdateServer(args[0], ServerVersion, package))
            {
                var upgrade = new AutoUpgrade(
                    new UpgradeParam
                    {
                        UpgradeInfoUri = server.InfoUri,
                        DownloadPath = Path.Combine(work, "download"),
                        InstallationPath = Path.GetFullPath(args[1]),
                        CurrentVersion = new Version(args.Length > 2 ? args[2] : "1.0.0.0"),
                    },
                    new PackageHashValidator(server.Prefix, UpdateServer.Sha256(package)),
                    new TextLogger(Console.Out));
                if (upgrade.IsLastAsync().Result)
                {
                    Console.WriteLine("Up to date: the server's version is not newer.");
                    return 0;
                }
                upgrade.UpgradeAsync().Wait();
            }
            var expected = File.ReadAllText(Path.Combine(work, UpdateServer.PackedFile));
            if (!WaitUntilUnpacked(installed, expected))
            {
                Console.Error.WriteLine($"Not installed: {installed} was not unpacked.");
                return 1;
            }
            Console.WriteLine($"Installed: {installed}: {expected}");
            return 0;
        }

        /// <summary>The installer starts the extractor and returns: waits (30 s at most) for the package's file in the installation path.</summary>
        public static bool WaitUntilUnpacked(string installed, string expected)
        {
            for (var i = 0; i < 300; i++)
            {
                if (File.Exists(installed) && File.ReadAllText(installed) == expected) { return true; }
                Thread.Sleep(100);
            }
            return false;
        }
    }

    /// <summary>The caller's logger: one line per message.</summary>
    public sealed class TextLogger : ILogger
    {
        private readonly TextWriter writer;
        public TextLogger(TextWriter writer) { this.writer = writer; }
        public void LoggerInfo(string message) => writer.WriteLine("info: " + message);
        public void LoggerError(string message) => writer.WriteLine("error: " + message);
    }

    /// <summary>
    /// The caller's validator. No code-signing or XML-signature check is possible here (nothing is signed), so it
    /// checks only what the example itself controls: the update XML's package URL lies on the server the example was
    /// given, and the downloaded package's SHA-256 equals that of the package the example packed and its server publishes.
    /// </summary>
    public sealed class PackageHashValidator : IValidator
    {
        private readonly string serverPrefix;
        private readonly string packageSha256;

        public PackageHashValidator(string serverPrefix, string packageSha256)
        {
            this.serverPrefix = serverPrefix;
            this.packageSha256 = packageSha256;
        }

        public bool IsValid(System.Xml.XmlDocument xmlDocument) =>
            xmlDocument.SelectSingleNode("/item/url")?.InnerText.StartsWith(serverPrefix, StringComparison.Ordinal) == true;

        public bool IsValid(string filePath) => UpdateServer.Sha256(filePath) == packageSha256;
    }
}
