using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using ElbeDex.SecurityCenter.Services.SecurityCenterProducts;
using Evritra.Modern.Utilities.Services;
using Microsoft.Win32;
using SecurityCenterContract.DataTypes;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// 006 (ElbeDex) through the host stand-in. The support documents lie in folders the test makes under a
    /// ProgramData folder of its own; the device stand-ins (Winbio, McSysSecCheck, the Windows programs) are set
    /// through their variables.
    /// </summary>
    public class SecurityCenterTests : IDisposable
    {
        private const string SecurityCenter = "SystemInformation.SecurityCenter";
        private const string SupportDocuments = "SystemInformation.SupportDocuments";
        private static readonly string[] Variables = { "ProgramData", "XDG_DATA_HOME", "LOG_DIR", "WINBIO_UNITS", "WINBIO_ENROLLED", "MCAFEE_LOG", "WINDOWS_PROGRAMS_LOG", "PATH", "ElbeDex.SupportContentUrl", "ElbeDex.AppEvents.InstallUninstall" };
        private static readonly string[] MachineKeys = { @"SOFTWARE\Intel\Online Connect", @"SOFTWARE\Evritra\Metrics", @"HARDWARE\DESCRIPTION\System\BIOS" };
        private readonly string _root = Path.Combine(Path.GetTempPath(), "SecurityCenterTests-" + Guid.NewGuid().ToString("N"));
        private readonly string _bin = Path.GetDirectoryName(typeof(SecurityCenterTests).Assembly.Location);
        private readonly string[] _saved = Variables.Select(Environment.GetEnvironmentVariable).ToArray();

        public SecurityCenterTests()
        {
            Directory.CreateDirectory(_root);
            Environment.SetEnvironmentVariable("ProgramData", Path.Combine(_root, "pd"));
            Environment.SetEnvironmentVariable("LOG_DIR", Path.Combine(_root, "logs"));
        }

        public void Dispose()
        {
            for (int i = 0; i < Variables.Length; i++)
                Environment.SetEnvironmentVariable(Variables[i], _saved[i]);
            foreach (var key in MachineKeys)
                Registry.LocalMachine.DeleteSubKeyTree(key, false);
            Directory.Delete(_root, true);
        }

        [Fact]
        public void SecurityInformationReportsEnrolmentMcAfeeAndIntelOnlineConnect()
        {
            Environment.SetEnvironmentVariable("WINBIO_UNITS", "0xa");
            Environment.SetEnvironmentVariable("WINBIO_ENROLLED", "0x8");
            Registry.LocalMachine.CreateSubKey(MachineKeys[0]).SetValue("Version", "1.0");

            var output = Request(SecurityCenter, "Get-SecurityInformation", "<SecurityInformationRequest filter=\"255\" />");

            Assert.Contains("<FingerPrintEnabled>true</FingerPrintEnabled><FacialIdEnabled>false</FacialIdEnabled>", output);
            // The McAfee SDK stand-in never matches the SDK's pinned hash, so no status is asked of it.
            Assert.Contains("<WindowsSecurityCenterInfo McAfeeInstalled=\"false\"", output);
            Assert.Contains("<Ioc isInstalled=\"true\" />", output);
        }

        [Fact]
        public void SecurityInformationHasOnlyTheFilteredSectionsAndNeedsARequest()
        {
            var output = Request(SecurityCenter, "Get-SecurityInformation", "<SecurityInformationRequest filter=\"1\" />");
            Assert.Contains("<FingerPrintEnabled p3:nil=\"true\"", output);
            Assert.DoesNotContain("<Ioc", output);
            Assert.DoesNotContain("WindowsSecurityCenterInfo", output);

            Assert.Contains("Get-SecurityInformation needs a SecurityInformationRequest parameter.", Request(SecurityCenter, "Get-SecurityInformation", ""));
        }

        [Fact]
        public void McAfeeBuyAndOpenInContextReachTheSdk()
        {
            var log = Path.Combine(_root, "mcafee.log");
            Environment.SetEnvironmentVariable("MCAFEE_LOG", log);

            Assert.Contains("result=\"true\"", McAfee("LaunchMcAfeeBuy", ""));
            Assert.Contains("result=\"true\"", McAfee("OpenWSSInContext", "dashboard"));
            Assert.Equal(new[] { "LaunchMcAfeeBuy ", "OpenWSSInContext dashboard" }, File.ReadAllLines(log));
        }

        [Fact]
        public void McAfeeUnregisterNeedsTheTrustedSdkAndUnknownActionsFail()
        {
            Assert.Contains("result=\"false\" message=\"UnregisterMcAfeeService failed\"", McAfee("UnregisterMcAfeeService", ""));
            Assert.Contains("result=\"false\" message=\"Unknown McAfee action 'Renew'\"", McAfee("Renew", ""));
        }

        [Fact]
        public void LaunchCommandsStartTheirApplications()
        {
            var log = Path.Combine(_root, "programs.log");
            var path = Environment.GetEnvironmentVariable("PATH");
            Environment.SetEnvironmentVariable("WINDOWS_PROGRAMS_LOG", log);
            Environment.SetEnvironmentVariable("PATH", Path.Combine(_bin, "windows-programs") + Path.PathSeparator + path);

            foreach (var command in new[] { "Launch-DashlaneApp", "Launch-QuickSettings", "Launch-UACControl", "Launch-BitLockerControl" })
                Assert.Contains("<LaunchApplicationResponse status=\"Success\" />", Request(SecurityCenter, command, ""));
            for (int i = 0; i < 50 && (!File.Exists(log) || File.ReadAllLines(log).Length < 4); i++)
                Thread.Sleep(100);
            Assert.Equal(new[] { "UserAccountControlSettings.exe", "control.exe /name Microsoft.BitLockerDriveEncryption", "explorer.exe dashlane:", "explorer.exe ms-settings:notifications" },
                File.ReadAllLines(log).Select(l => l.Trim()).OrderBy(l => l, StringComparer.Ordinal));

            Environment.SetEnvironmentVariable("PATH", path);
            Assert.Contains("status=\"Fail\" errorMessage=\"UserAccountControlSettings.exe:", Request(SecurityCenter, "Launch-UACControl", ""));
        }

        [Fact]
        public void SupportDocumentsListTheManualsAndTheOnlineUserGuide()
        {
            Make(@"UserManuals/T480/de-DE.pdf");
            Make(@"UserManuals/T480/de-DE_GEL.pdf");
            var port = FreePort();
            File.WriteAllText(Path.Combine(_root, "catalog.json"), "[{\"ID\":\"UG\",\"Type\":\"Manual\",\"Products\":[\"20L5\"],\"Categories\":[\"Installation and User Guide\"],\"FileType\":\"HTML\"," +
                "\"Urls\":{\"en\":\"http://guide/en/\",\"de\":\"http://guide/de/\"}}]");
            Registry.LocalMachine.CreateSubKey(MachineKeys[2]).SetValue("SystemProductName", "20L5CTO1WW");
            Environment.SetEnvironmentVariable("ElbeDex.SupportContentUrl", $"http://127.0.0.1:{port}/Content?");

            using (SupportContentServer.Program.Start($"http://127.0.0.1:{port}/", Path.Combine(_root, "catalog.json")))
            {
                var output = Request(SupportDocuments, "Get-SupportDocuments", "<SupportDocumentsRequest requestType=\"Help\" uiLang=\"de-DE\" />");
                Assert.Contains("result=\"Success\" resultDescription=\"\" onlineUserGuide=\"http://guide/de/\"", output);
                Assert.Contains("<Group label=\"T480\"><DocumentList><Document lang=\"de-DE\" displayName=\"User Guide\" order=\"1\">", output);
                Assert.Contains("displayName=\"Safety and General Information\" order=\"2\"", output);
            }

            Assert.Contains("result=\"Fail\" resultDescription=\"GetSupportDocumentsAsync: Request object was incomplete.\"",
                Request(SupportDocuments, "Get-SupportDocuments", "<SupportDocumentsRequest requestType=\"Help\" />"));
        }

        [Fact]
        public void ManualScanningFallsBackToEnglishAndReadsTheLegacyIndex()
        {
            Make(@"UserManuals/X1/en-US.pdf");
            Make(@"UserManuals/X1/en-US_CRU.pdf");
            Make(@"UserManuals/X1/en-US_notes.pdf");
            Make(@"UserGuides/menu/fr/EvritraUserGuide.xml", "<menu><guide><name>X1 Carbon</name><path>guides/x1.pdf</path></guide><guide><name>Gone</name><path>guides/gone.pdf</path></guide></menu>");
            Make(@"UserGuides/guides/x1.pdf");
            Make(@"Windows10Manuals/fr/Bienvenue.pdf");

            var output = Request(SupportDocuments, "Get-SupportDocuments", "<SupportDocumentsRequest requestType=\"Help\" uiLang=\"fr-FR\" />");

            Assert.Contains("<Document lang=\"fr-FR\" displayName=\"Bienvenue\" order=\"1\">", output);
            Assert.Contains("<Document lang=\"en\" displayName=\"User Guide\" order=\"1\">", output);
            Assert.Contains("<Document lang=\"en\" displayName=\"Customer Replaceable Units Guide\" order=\"6\">", output);
            Assert.DoesNotContain("notes", output);
            Assert.Contains("<Document lang=\"fr-FR\" displayName=\"X1 Carbon User Guide\"", output);
            Assert.DoesNotContain("Gone", output);
        }

        [Fact]
        public void WarrantyScanningMapsTheLanguageToItsFolder()
        {
            var norwegian = Make(@"Warranty/no/Warranty.xml", "<warranty />");
            var traditionalChinese = Make(@"Warranty/zh-CHT/Warranty.xml", "<warranty />");

            Assert.Contains($"lang=\"nb-NO\" displayName=\"Warranty Terms\" order=\"1\"><FileList><File label=\"Warranty Terms\" isProtected=\"false\" launchFile=\"{norwegian}\"",
                Request(SupportDocuments, "Get-SupportDocuments", "<SupportDocumentsRequest requestType=\"Warranty\" uiLang=\"nb-NO\" />"));
            Assert.Contains($"launchFile=\"{traditionalChinese}\"", Request(SupportDocuments, "Get-SupportDocuments", "<SupportDocumentsRequest requestType=\"Warranty\" uiLang=\"zh-Hant-TW\" />"));
            Assert.Contains("result=\"Fail\" resultDescription=\"GetSupportDocumentsAsync: No local documents found.\"",
                Request(SupportDocuments, "Get-SupportDocuments", "<SupportDocumentsRequest requestType=\"Warranty\" uiLang=\"fr-FR\" />"));
        }

        [Fact]
        public void LaunchSupportDocumentOpensOnlyDocumentsOfItsKindInTheirFolders()
        {
            var manual = Make(@"UserManuals/X1/en-US.pdf");
            var notes = Make(@"UserManuals/X1/notes.txt");
            var outside = Make(@"elsewhere.pdf");

            Assert.Contains("Document did not launch. File is outside the support document folders.", Launch("Help", outside));
            Assert.Contains("Document did not launch. File is not a Help document.", Launch("Help", notes));
            Assert.Contains("Document did not launch. File is outside the support document folders.", Launch("Warranty", manual));
            Assert.Contains("Document did not launch. File does not exist.", Launch("Help", manual + ".missing"));
            // An allowed document goes to the shell's open; Mono here has none for a data file.
            Assert.Contains("result=\"Warning\" resultDescription=\"Document did not launch. Exception was thrown.\"", Launch("Help", manual));
        }

        [Fact]
        public void ListedDocumentsAreWithheldOutsideTheirFoldersAndProtectedWhenSignedByATrustedPublisher()
        {
            Make(@"UserGuides/menu/en/EvritraUserGuide.xml", "<menu><guide><name>Inside</name><path>guides/in.pdf</path></guide><guide><name>Outside</name><path>../out.pdf</path></guide></menu>");
            var signed = Make(@"UserGuides/guides/in.pdf");
            Make(@"out.pdf");
            Tool($"req -x509 -newkey rsa:2048 -nodes -days 2 -subj /CN=docs -keyout {_root}/docs.key -out {_root}/docs.pem");
            Tool($"cms -sign -binary -md sha256 -in {signed} -signer {_root}/docs.pem -inkey {_root}/docs.key -outform DER -out {signed}.p7s");
            var publisher = new X509Certificate2(Path.Combine(_root, "docs.pem"));
            var store = new X509Store(StoreName.TrustedPublisher, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(publisher);
            try
            {
                var output = Request(SupportDocuments, "Get-SupportDocuments", "<SupportDocumentsRequest requestType=\"Help\" uiLang=\"en-US\" />");
                Assert.Contains("result=\"Success\" resultDescription=\"1 document file(s) withheld by the security rules.\"", output);
                Assert.Contains($"<File isProtected=\"true\" launchFile=\"{signed}\" />", output);
                Assert.DoesNotContain("Outside", output);
            }
            finally
            {
                store.Remove(publisher);
                store.Close();
            }
        }

        [Fact]
        public void AppUninstallCleansUpAndForwardsToTheListedPlugins()
        {
            var settings = Path.Combine(_root, "data", "Packages", "windows.immersivecontrolpanel_cw5n1h2txyewy", "LocalState", "Indexed", "Settings");
            Directory.CreateDirectory(Path.Combine(settings, "en-US", "Evritra", "Companion", "cache"));
            Directory.CreateDirectory(Path.Combine(settings, "en-US", "Other", "Companion"));
            // The companion's metrics setting, as the gaming plug-ins' MetricCollection reads it.
            Registry.SetValue(@"HKEY_CURRENT_USER\" + MachineKeys[1], "com.evritra.companion", "1");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(_root, "data"));
            // Forwarded to this plug-in itself (not handled there), so that no other plug-in starts in this test process.
            Environment.SetEnvironmentVariable("ElbeDex.AppEvents.InstallUninstall", "ElbeDex");

            Assert.Contains("<Data>Installed</Data>", AppEvent("Install"));
            Assert.True(Directory.Exists(Path.Combine(settings, "en-US", "Evritra", "Companion")));

            Assert.Contains("<Data>Uninstalled</Data>", AppEvent("Uninstall"));
            Assert.False(Directory.Exists(Path.Combine(settings, "en-US", "Evritra", "Companion")));
            Assert.True(Directory.Exists(Path.Combine(settings, "en-US", "Other", "Companion")));
            Assert.Null(Registry.GetValue(@"HKEY_CURRENT_USER\" + MachineKeys[1], "com.evritra.companion", null));
            var log = Logs();
            Assert.Contains("Forwarding ElbeDex event as contract to Handle-AppInstall plugin", log);
            Assert.Contains("Forwarding ElbeDex event as contract to Handle-AppUninstall plugin", log);

            Assert.Contains("Unknown app event 'Update'", AppEvent("Update"));
        }

        [Fact]
        public void DailyEventQueuesTheMetricsToastsOnTheMessagingContract()
        {
            // Run as the README does, in a host process of its own: the messaging plug-in answers there.
            Host.RunProcess("event ElbeDex.dll SystemEventMonitor Daily");
            Assert.Single(Succeeded(Logs()));

            using (var metrics = Registry.LocalMachine.CreateSubKey(MachineKeys[1]))
                metrics.SetValue("DeviceMetrics", "1");
            Directory.Delete(Path.Combine(_root, "logs"), true);
            Host.RunProcess("event ElbeDex.dll SystemEventMonitor Daily");
            Assert.Equal(2, Succeeded(Logs()).Length);
        }

        [Fact]
        public void McAfeeStatusMapsToTheContract()
        {
            var sdkStatus = Serializer.Deserialize<McAfeeProtectionStatus>(
                "<mcafeeprotectionstatus><mcafeeApplicationstatus>" +
                "<productdetails product-name=\"Antivirus\" Localized-product-name=\"Virenschutz\" product-status=\"1\" product-id=\"VSO\" />" +
                "<productdetails product-name=\"Firewall\" product-status=\"0\" product-id=\"mpf\" />" +
                "<productdetails product-name=\"Web\" product-status=\"7\" product-id=\"wa\" /></mcafeeApplicationstatus>" +
                "<mcafeeSubscriptionstatus><packagedetails product-suite-name=\"LiveSafe\" /><registrationdetails registration-complete-status=\"1\" />" +
                "<expirydetails trial=\"1\" expired=\"0\" days-left=\"12\" /></mcafeeSubscriptionstatus></mcafeeprotectionstatus>");

            var status = McAfeeStatusConverter.ToContract(sdkStatus, "LaunchMcAfeeBuy");

            Assert.Equal(new[] { "Virenschutz:Enabled", "Firewall:Disabled" }, status.ApplicationStatus.Select(p => p.ProductName + ":" + p.ProtectionStatus));
            Assert.Equal(ProtectStatus.Unknown, status.ApplicationStatusAll[2].ProtectionStatus);
            Assert.True(status.SubscriptionStatus.ExpiryDetails.IsTrial && !status.SubscriptionStatus.ExpiryDetails.IsExpired && status.SubscriptionStatus.RegistrationDetails.IsRegistrationComplete);
            Assert.Equal(12, status.SubscriptionStatus.ExpiryDetails.DaysLeft);
            Assert.Equal("LaunchMcAfeeBuy", status.AdditionalCapabilities);
            Assert.Null(McAfeeStatusConverter.ToContract(null, ""));
        }

        private static string Request(string contract, string command, string payload)
        {
            return WebUtility.HtmlDecode(Host.Run("request", contract, command, payload));
        }

        private static string McAfee(string action, string parameter)
        {
            return Request(SecurityCenter, "Do-McAfeeActions", $"<DoMcAfeeActionsRequest actionName=\"{action}\" actionParam=\"{parameter}\" />");
        }

        private static string Launch(string requestType, string file)
        {
            return Request(SupportDocuments, "Launch-SupportDocument", $"<SupportDocumentLaunchRequest requestType=\"{requestType}\" launchFile=\"{file}\" />");
        }

        private static string AppEvent(string appEvent)
        {
            return Host.Run("event", "ElbeDex.dll", "AppMonitor", "InstallUninstall", $"<AppMonitorEventReaction><Event>{appEvent}</Event></AppMonitorEventReaction>");
        }

        // Every plug-in log written during the test (the logger is shared by the plug-ins of the process).
        private string Logs()
        {
            var folder = Path.Combine(_root, "logs");
            return Directory.Exists(folder) ? string.Concat(Directory.GetFiles(folder).Select(File.ReadAllText)) : string.Empty;
        }

        private static string[] Succeeded(string log)
        {
            return log.Split('\n').Where(l => l.Contains("ShowToastMessageAsync: Succeed. ResponseData: <MessageRequestResult>")).ToArray();
        }

        private string Make(string relative, string content = "%PDF-1.4")
        {
            var path = Path.Combine(_root, "pd", "Evritra", relative);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, content);
            return path;
        }

        /// <summary>A port on 127.0.0.1 that nothing listens on now.</summary>
        internal static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static void Tool(string arguments)
        {
            using (var process = Process.Start(new ProcessStartInfo("openssl", arguments) { UseShellExecute = false, RedirectStandardError = true }))
            {
                process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.Equal(0, process.ExitCode);
            }
        }
    }
}
