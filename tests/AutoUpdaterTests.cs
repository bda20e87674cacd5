using System;
using System.IO;
using AutoUpdaterDotNET;
using AutoUpdaterExample;
using Xunit;

namespace Backend.Tests
{
    /// <summary>002's job (check, download, install) against the example's local update server on 127.0.0.1.</summary>
    public class AutoUpdaterTests : IDisposable
    {
        private readonly string work = Path.Combine(Path.GetTempPath(), "AutoUpdaterTests-" + Guid.NewGuid().ToString("N"));
        private readonly string package;
        private readonly UpdateServer server;
        private readonly StringWriter log = new StringWriter();

        public AutoUpdaterTests()
        {
            package = UpdateServer.MakePackage(work, "2.0.0.0");
            server = new UpdateServer($"http://127.0.0.1:{SecurityCenterTests.FreePort()}/", "2.0.0.0", package);
        }

        private string Download => Path.Combine(work, "download");
        private string Installation => Path.Combine(work, "app");

        private AutoUpgrade Upgrade(string currentVersion, string trustedPrefix = null, string packageSha256 = null) =>
            new AutoUpgrade(
                new UpgradeParam { UpgradeInfoUri = server.InfoUri, DownloadPath = Download, InstallationPath = Installation, CurrentVersion = new Version(currentVersion) },
                new PackageHashValidator(trustedPrefix ?? server.Prefix, packageSha256 ?? UpdateServer.Sha256(package)),
                new TextLogger(log));

        [Fact]
        public void NewerVersionIsDownloadedAndUnpackedIntoTheInstallationPath()
        {
            Upgrade("1.0.0.0").UpgradeAsync().Wait();

            var installed = Path.Combine(Installation, UpdateServer.PackedFile);
            var expected = File.ReadAllText(Path.Combine(work, UpdateServer.PackedFile));
            Program.WaitUntilUnpacked(installed, expected);
            Assert.Equal(expected, File.ReadAllText(installed));
        }

        [Fact]
        public void NotNewerVersionDownloadsNothing()
        {
            var upgrade = Upgrade("2.0.0.0");
            Assert.True(upgrade.IsLastAsync().Result);
            upgrade.UpgradeAsync().Wait();
            Assert.False(Directory.Exists(Download));
        }

        [Fact]
        public void UntrustedUpdateIsNotInstalled()
        {
            // Update XML pointing off the trusted server: the check fails, nothing is downloaded (no null upgrade info).
            Upgrade("1.0.0.0", trustedPrefix: "http://127.0.0.1:1/").UpgradeAsync().Wait();
            Assert.False(Directory.Exists(Download));
            Assert.Contains("certificate validation failed", log.ToString());

            // Downloaded package with another hash: the installer refuses it and starts no extractor.
            var error = Assert.Throws<AggregateException>(() => Upgrade("1.0.0.0", packageSha256: "00").UpgradeAsync().Wait());
            Assert.Contains("Digital Signature is UnValid", error.InnerException.Message);
            Assert.False(File.Exists(Path.Combine(Download, "ZipExtractor.exe")));
            Assert.False(Directory.Exists(Installation));
        }

        [Fact]
        public void AFailedVersionCheckAfterAnEarlierOneStopsTheUpgrade()
        {
            var upgrade = Upgrade("1.0.0.0");
            Assert.False(upgrade.IsLastAsync().Result);
            server.Dispose();
            upgrade.UpgradeAsync().Wait();
            Assert.False(Directory.Exists(Download));
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(work, true);
        }
    }
}
