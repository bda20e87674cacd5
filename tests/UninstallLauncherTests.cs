using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// 020's uninstall launcher, run as the README does (`mono TelraTec.exe` beside the two scripts, the PowerShell
    /// stand-in first on PATH). Scripts are signed with openssl by a test publisher that the trusted case puts in
    /// the current user's TrustedPublisher store.
    /// </summary>
    public class UninstallLauncherTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "UninstallLauncherTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _bin = Path.GetDirectoryName(typeof(UninstallLauncherTests).Assembly.Location);
        private readonly X509Certificate2 _trusted;

        public UninstallLauncherTests()
        {
            Directory.CreateDirectory(_root);
            foreach (var file in new[] { "TelraTec.exe", "Evritra.CertificateValidation.dll" })
                File.Copy(Path.Combine(_bin, file), Path.Combine(_root, file));
            foreach (var publisher in new[] { "trusted", "other" })
                Tool("openssl", $"req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN={publisher} -keyout {publisher}.key -out {publisher}.pem");
            _trusted = new X509Certificate2(Path.Combine(_root, "trusted.pem"));
            Publishers(store => store.Add(_trusted));
        }

        public void Dispose()
        {
            Publishers(store => store.Remove(_trusted));
            Directory.Delete(_root, true);
        }

        [Fact]
        public void BothScriptsSignedByATrustedPublisherStartPowerShellOnDirectUninstall()
        {
            Script("DirectUninstall.ps1", "trusted");
            Script("Uninstall.ps1", "trusted");

            Assert.Equal("-ExecutionPolicy bypass -NoProfile -NonInteractive -WindowStyle Hidden -File " + Path.Combine(_root, "DirectUninstall.ps1"),
                RunLauncher());
        }

        [Theory]
        [InlineData("unsigned")]
        [InlineData("changed after signing")]
        [InlineData("signed by a publisher not trusted")]
        public void AnUntrustedScriptStartsNothing(string uninstallScript)
        {
            Script("DirectUninstall.ps1", "trusted");
            Script("Uninstall.ps1", uninstallScript == "unsigned" ? null : uninstallScript == "changed after signing" ? "trusted" : "other");
            if (uninstallScript == "changed after signing")
            {
                var path = Path.Combine(_root, "Uninstall.ps1");
                File.WriteAllText(path, File.ReadAllText(path).Replace("Write-Host", "Remove-Item"));
            }

            Assert.Null(RunLauncher());
        }

        // A script with a PowerShell signature block: the base64 of a detached PKCS#7 signature over the lines before it.
        private void Script(string name, string publisher)
        {
            var path = Path.Combine(_root, name);
            File.WriteAllText(path, "Write-Host \"" + name + "\"\r\n");
            if (publisher == null)
                return;
            Tool("openssl", $"cms -sign -binary -md sha256 -in {name} -signer {publisher}.pem -inkey {publisher}.key -outform DER -out {name}.p7s");
            File.AppendAllText(path, "# SIG # Begin signature block\r\n# " + Convert.ToBase64String(File.ReadAllBytes(path + ".p7s")) + "\r\n# SIG # End signature block\r\n");
        }

        // Runs the launcher; returns the arguments PowerShell was started with (joined by spaces), or null if it was not.
        private string RunLauncher()
        {
            var log = Path.Combine(_root, "powershell.log");
            var start = new ProcessStartInfo("mono", "TelraTec.exe") { UseShellExecute = false, WorkingDirectory = _root };
            start.EnvironmentVariables["PATH"] = Path.Combine(_bin, "powershell") + Path.PathSeparator + Environment.GetEnvironmentVariable("PATH");
            start.EnvironmentVariables["POWERSHELL_LOG"] = log;
            using (var process = Process.Start(start))
                process.WaitForExit();
            for (int i = 0; i < 10 && !File.Exists(log); i++)
                Thread.Sleep(100);
            return File.Exists(log) ? File.ReadAllText(log).Trim().Replace("\n", " ") : null;
        }

        private static void Publishers(Action<X509Store> change)
        {
            var store = new X509Store(StoreName.TrustedPublisher, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            change(store);
            store.Close();
        }

        private void Tool(string file, string arguments)
        {
            var start = new ProcessStartInfo(file, arguments) { UseShellExecute = false, WorkingDirectory = _root, RedirectStandardError = true };
            using (var process = Process.Start(start))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
