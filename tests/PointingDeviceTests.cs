using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// 005's jobs through the host stand-in and PluginEntry, on a touchpad driver described by the lines of its
    /// state file (see stubs/native/SynCpl.c): "11 0 1" makes a five-button touchpad, none a two-button one.
    /// </summary>
    public class PointingDeviceTests
    {
        private const string Contract = "SystemManagement.PointingDevice";
        private const string Plugin = "Evritra.Modern.Plugins.Core.PointingDevicesPlugin.dll";
        private const string FiveButtons = "11 0 1";

        private static void Machine(params string[] lines)
        {
            File.WriteAllLines(Path.Combine(Path.GetDirectoryName(typeof(PointingDeviceTests).Assembly.Location), "SynCpl.state"), lines);
        }

        private static string Request(string command, params (string Key, string Value)[] settings)
        {
            var payload = new XElement("PointingDeviceRequest", new XElement("SettingList",
                settings.Select(s => new XElement("Setting", new XAttribute("key", s.Key), s.Value))));
            return Host.Run("request", Contract, command, payload.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>The settings of the final response (or of an intermediate line): key → (value, errorCode).</summary>
        private static Dictionary<string, (string Value, string Error)> Settings(string output, string prefix = "response: ")
        {
            var line = output.Split('\n').Last(l => l.StartsWith(prefix));
            var data = XElement.Parse(line.Substring(prefix.Length)).Descendants("Data").Single().Value;
            return XElement.Parse(data).Descendants("Setting")
                .ToDictionary(s => (string)s.Attribute("key"), s => (s.Value, (string)s.Attribute("errorCode")));
        }

        private static string Value(string command, string key) => Settings(Host.Run("request", Contract, command))[key].Value;

        /// <summary>The capabilities that Get-Capability answers True.</summary>
        private static string Present()
        {
            var line = Host.Run("request", Contract, "Get-Capability").Trim().Substring("response: ".Length);
            var data = XElement.Parse(line).Descendants("Data").Single().Value;
            return string.Join(",", XElement.Parse(data).Descendants("Capability").Where(c => c.Value == "True").Select(c => (string)c.Attribute("key")));
        }

        [Fact]
        public void CapabilitiesTellTheButtonLayout()
        {
            Machine(FiveButtons);
            Assert.Equal("TouchPadControl,5BCP-Present", Present());
        }

        [Theory]
        [InlineData("7 0x100001C9 0x10000", "TouchPadControl,3Plus2BCP-Present")]                              // driver up to 18.1.27
        [InlineData("7 0x10000004 0x13020000|7 0x100001D0 0x20000", "TouchPadControl,3Plus2BCP-Present")]     // later driver: other property
        [InlineData("7 0x10000004 0x13020000|7 0x100001C9 0x10000", "TouchPadControl,2BCP-Present")]
        [InlineData("7 0x10000004 0x13000C3D|7 0x100001DE 1|11 0 1", "TouchPadControl,3Plus3BCP-Present")]   // 3+3 before the 5-button probe
        [InlineData("7 0x100001E9 1", "2BCP-Present,PrecisionTouchPad-Present")]                               // no control of a precision touchpad
        public void LayoutIsDetectedFromTheDriver(string machine, string present)
        {
            Machine(machine.Split('|'));
            Assert.Equal(present, Present());
        }

        [Fact]
        public void TouchpadSettingsAreSetAndReadBack()
        {
            Machine(FiveButtons);
            var set = Settings(Request("Set-TouchPadSettings", ("TouchPadSpeed", "12"), ("TouchPadLargerZoneOn", "True"), ("TouchPadTopButtonOn", "True")));
            Assert.All(set.Values, s => Assert.Equal("True", s.Error));
            Settings(Request("Set-TouchPad-Speed", ("TouchPadSpeed", "3")));
            Settings(Request("Set-TopButton", ("TouchPadTopButtonOn", "False")));
            Settings(Request("Set-BottomButton", ("TouchPadBottomButtonOn", "True")));
            Settings(Request("Set-TouchPadLargeZone", ("TouchPadLargerZoneOn", "False")));
            Settings(Request("Set-TouchPad", ("TouchPadEnabled", "False")));

            var get = Settings(Host.Run("request", Contract, "Get-TouchPadSettings"));
            Assert.Equal(("3", "False", "True", "False", "False", "18"), (get["TouchPadSpeed"].Value, get["TouchPadTopButtonOn"].Value,
                get["TouchPadBottomButtonOn"].Value, get["TouchPadLargerZoneOn"].Value, get["TouchPadEnabled"].Value, get["Supported-TouchPadSpeed"].Value));
        }

        [Fact]
        public void BadTouchpadValuesAreRefused()
        {
            Machine();
            var set = Settings(Request("Set-TouchPadSettings", ("TouchPadSpeed", "19"), ("TouchPadLargerZoneOn", "yes"), ("IsTouchPadEnabledbyBIOS", "False"), ("Volume", "3")));
            Assert.Equal(("9", "False"), set["TouchPadSpeed"]);
            Assert.Equal(("False", "False"), set["TouchPadLargerZoneOn"]);
            Assert.Equal(("True", "False"), set["IsTouchPadEnabledbyBIOS"]);
            Assert.Equal("NoCapability", set["Volume"].Error);
            Assert.Equal("NoCapability", Settings(Request("Set-TouchPad-Speed", ("TouchPadEnabled", "False")))["TouchPadEnabled"].Error);
            Assert.Equal("True", Value("Get-TouchPad", "TouchPadEnabled"));
            Assert.Contains("<Error>", Host.Run("request", Contract, "Set-TouchPad", "<PointingDeviceRequest><SettingList>"));
        }

        [Fact]
        public void TrackPointSettingsAreSetAndReadBack()
        {
            Machine(FiveButtons);
            Settings(Request("Set-Trackpoint", ("TrackPointEnabled", "False")));
            Settings(Request("Set-TrackpointSettings", ("TrackPointSpeed", "6"), ("ClassicModeOn", "True")));
            Settings(Request("Set-TrackpointSpeed", ("TrackPointSpeed", "2")));
            Settings(Request("Set-MiddleButton", ("TrackPointMiddleButtonOn", "False")));
            Settings(Request("Set-TrackpointLargeZone", ("TrackPointLargerZoneOn", "True")));
            Settings(Request("Set-ReverseClickZone", ("ReverseClickZoneOn", "True")));
            var get = Settings(Host.Run("request", Contract, "Get-TrackpointSettings"));
            Assert.Equal(("2", "True", "False", "True", "True", "False"), (get["TrackPointSpeed"].Value, get["ClassicModeOn"].Value,
                get["TrackPointMiddleButtonOn"].Value, get["TrackPointLargerZoneOn"].Value, get["ReverseClickZoneOn"].Value, get["TrackPointEnabled"].Value));

            Machine();
            Settings(Request("Set-MiddleButton-Action", ("TrackPointMiddleButtonAction", "True")));
            Settings(Request("Set-FullMode", ("FullModeOn", "True")));
            Settings(Request("Set-MiddleButton", ("TrackPointMiddleButtonOn", "False")));
            get = Settings(Host.Run("request", Contract, "Get-TrackpointSettings"));
            Assert.Equal(("True", "True", "False"), (get["TrackPointMiddleButtonAction"].Value, get["FullModeOn"].Value, get["TrackPointMiddleButtonOn"].Value));
            Assert.Equal(("4", "False"), Settings(Request("Set-TrackpointSpeed", ("TrackPointSpeed", "9")))["TrackPointSpeed"]);
        }

        [Fact]
        public void ButtonLayoutGatesTheSettings()
        {
            Machine();
            var twoButtons = Settings(Request("Set-TrackpointSettings", ("TrackPointLargerZoneOn", "True"), ("ClassicModeOn", "True"), ("FullModeOn", "True")));
            var topButton = Settings(Request("Set-TopButton", ("TouchPadTopButtonOn", "True")))["TouchPadTopButtonOn"].Error;
            Assert.Equal(("False", "False", "True", "False"), (twoButtons["TrackPointLargerZoneOn"].Error, twoButtons["ClassicModeOn"].Error, twoButtons["FullModeOn"].Error, topButton));

            Machine(FiveButtons);
            var fiveButtons = Settings(Request("Set-TrackpointSettings", ("TrackPointLargerZoneOn", "True"), ("ClassicModeOn", "True"), ("FullModeOn", "True"), ("TrackPointMiddleButtonAction", "True")));
            Assert.Equal(("True", "True", "False", "False"), (fiveButtons["TrackPointLargerZoneOn"].Error, fiveButtons["ClassicModeOn"].Error,
                fiveButtons["FullModeOn"].Error, fiveButtons["TrackPointMiddleButtonAction"].Error));
        }

        [Fact]
        public void AllPropertiesAndTouchpadWithBiosState()
        {
            Machine("7 0x010001BF 1");
            Assert.Equal(17, Settings(Host.Run("request", Contract, "Get-AllPointingDeviceProperties")).Count);
            Settings(Request("Set-TouchPad", ("TouchPadEnabled", "False")));
            var touchpad = Settings(Host.Run("request", Contract, "Get-TouchPad"));
            Assert.Equal(("False", "False"), (touchpad["TouchPadEnabled"].Value, touchpad["IsTouchPadEnabledbyBIOS"].Value));
        }

        [Fact]
        public void TurningOneDeviceOffTurnsTheOtherOn()
        {
            Machine();
            Settings(Request("Set-Trackpoint", ("TrackPointEnabled", "False")));
            Settings(Request("Set-TouchPad", ("TouchPadEnabled", "False")));
            Assert.Equal("True", Value("Get-TrackpointSettings", "TrackPointEnabled"));
            Settings(Request("Set-Trackpoint", ("TrackPointEnabled", "False")));
            Assert.Equal("True", Value("Get-TouchPad", "TouchPadEnabled"));

            Machine("7 0x100001E9 1");   // a precision touchpad is left as it is
            Settings(Request("Set-TouchPad", ("TouchPadEnabled", "False")));
            Settings(Request("Set-Trackpoint", ("TrackPointEnabled", "False")));
            Assert.Equal("False", Value("Get-TouchPad", "TouchPadEnabled"));
        }

        [Fact]
        public void ChangeWatchSendsEachTouchpadChange()
        {
            Machine();
            Assert.Equal("True", Value("Get-TouchPad", "TouchPadEnabled"));
            var watch = Task.Run(() => Request("Get-TouchPadOnSystemChange", ("IntermediateResponseDuration", "00:00:02")));
            Thread.Sleep(700);
            Settings(Request("Set-TouchPad", ("TouchPadEnabled", "False")));
            var output = watch.Result;

            var intermediate = output.Split('\n').Where(l => l.StartsWith("intermediate: ")).ToList();
            Assert.Equal(2, intermediate.Count);
            Assert.Equal("True", Settings(intermediate[0], "intermediate: ")["TouchPadEnabled"].Value);
            Assert.Equal("False", Settings(intermediate[1], "intermediate: ")["TouchPadEnabled"].Value);
            Assert.Equal("False", Settings(output)["TouchPadEnabled"].Value);

            Assert.Equal(7, Settings(Host.Run("request", Contract, "Get-TouchPadSettingsOnSystemChange")).Count);
            Assert.Contains("not a time span", Request("Get-TouchPadOnSystemChange", ("IntermediateResponseDuration", "soon")));
        }

        [Fact]
        public void ResetRestoresDefaultsAndAdvancedSettingsOpen()
        {
            Machine(FiveButtons);
            Settings(Request("Set-TouchPadSettings", ("TouchPadSpeed", "3"), ("TouchPadTopButtonOn", "True")));
            var reset = Settings(Host.Run("request", Contract, "Reset-To-Default"));
            Assert.Equal(("9", "False", "True"), (reset["TouchPadSpeed"].Value, reset["TouchPadTopButtonOn"].Value, reset["TouchPadTopButtonOn"].Error));
            Assert.Contains("Advanced settings opened.", Host.Run("request", Contract, "Launch-Advanced-Settings"));

            Machine("0 0 0");   // no pointing device driver
            Assert.Contains("<Error>", Host.Run("request", Contract, "Launch-Advanced-Settings"));
            Assert.Contains("<Error>", Host.Run("request", Contract, "Reset-To-Default"));
        }

        [Fact]
        public void SystemEventsAnswerTheTouchpadState()
        {
            Machine();
            Settings(Request("Set-TouchPad", ("TouchPadEnabled", "False")));
            foreach (var (monitor, trigger) in new[] { ("RegistryEventMonitor", "RegistryChange"), ("WindowMessageEventMonitor", "SessionChange"), ("SystemEventMonitor", "UserLogin") })
                Assert.Contains("TouchPadEnabled\" enabled=\"True\" errorCode=\"True\"&gt;False", Host.Run("event", Plugin, monitor, trigger, "<x/>"));
        }
    }
}
