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
