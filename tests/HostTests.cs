using System.Diagnostics;
using System.IO;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Runs the plug-in host stand-in's entry as the README's commands do.</summary>
    public static class Host
    {
        public static string Run(params string[] args)
        {
            var output = new StringWriter();
            PluginHost.Program.Run(args, output);
            return output.ToString();
        }

        /// <summary>Runs the host in a process of its own (`mono PluginHost.exe -`), one run per line; its output once it has ended.</summary>
        public static string RunProcess(params string[] lines)
        {
            var start = new ProcessStartInfo("mono", "PluginHost.exe -") { UseShellExecute = false, WorkingDirectory = Path.GetDirectoryName(typeof(Host).Assembly.Location), RedirectStandardInput = true, RedirectStandardOutput = true };
            start.EnvironmentVariables.Remove("DISPLAY"); // the tests' X server has this process as its one client
            using (var process = Process.Start(start))
            {
                var output = process.StandardOutput.ReadToEndAsync();
                process.StandardInput.Write(string.Join("\n", lines) + "\n");
                process.StandardInput.Close();
                Assert.True(process.WaitForExit(120000), "the host ends after its runs");
                return output.Result;
            }
        }
    }

    public class HostTests
    {
        private const string Front = "<MmDictionary><Items><MmDictionaryKeyValueList><Item><MmDictionaryKeyValueListItem><Key>{0}</Key><Value>{1}</Value></MmDictionaryKeyValueListItem></Item></MmDictionaryKeyValueList></Items></MmDictionary>";

        [Fact]
        public void OneProcessTakesARunPerLineAndEachRunEndsAfterTheDeliveriesItStarted()
        {
            var output = Host.RunProcess(
                "request SystemManagement.Camera Set-Camera-Privacy '" + string.Format(Front, "front", "On") + "'",
                // 006 forwards the uninstall through the broker to the plug-ins that its setting lists (022 and 018).
                "event ElbeDex.dll AppMonitor InstallUninstall '<AppMonitorEventReaction><Event>Uninstall</Event></AppMonitorEventReaction>'",
                "request SystemManagement.Camera Get-Camera-Privacy '" + string.Format(Front, "Location", "front") + "'");

            Assert.Contains("<Data>Uninstalled</Data>", output);
            Assert.Contains("front&lt;/Key&gt;&lt;Value&gt;Off&lt;", output.Substring(output.LastIndexOf("response: ")));
        }
    }

    public class UdcPreloadPluginTests
    {
        private const string Plugin = "Evritra.Modern.Plugins.UDCForModernPreloadPackage.dll";

        [Fact]
        public void AnyRequestGetsTheWrappersNotHandledError()
        {
            var output = Host.Run("request", "SystemManagement.Any", "Get-Anything", "<x/>", "--plugin", Plugin);
            Assert.Contains("<IsComplete>true</IsComplete>", output);
            Assert.Contains("Request not handled: contract 'SystemManagement.Any', command 'Get-Anything'", output);
        }

        [Fact]
        public void AnyEventIsNotHandled()
        {
            Assert.Contains("Event not handled", Host.Run("event", Plugin, "SystemEventMonitor", "UserLogin"));
        }
    }
}
