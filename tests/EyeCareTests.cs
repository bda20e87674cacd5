using System;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using FenvoRo;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// The plug-in starts with no saved settings, location allowed and the position setting of the OS stand-in
    /// (it reads them once, at start); afterwards the registry keys the tests made are removed.
    /// </summary>
    public class EyeCareFixture : IDisposable
    {
        public const string PluginData = @"Software\Evritra\IMController\PluginData\FenvoRo";
        public const string SystemLocation = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\location";
        public const string UserLocation = @"Software\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\location";

        // On the equator where it is one in the morning (solar time) as the tests start: night for a few hours.
        public static readonly double Latitude = 0;
        public static readonly double Longitude = (540 + 15 * (1 - DateTime.UtcNow.TimeOfDay.TotalHours)) % 360 - 180;

        public EyeCareFixture()
        {
            Registry.CurrentUser.DeleteSubKeyTree(PluginData, false);
            EyeCareTests.SetValue(Registry.LocalMachine, SystemLocation, "Value", "Allow");
            EyeCareTests.SetValue(Registry.CurrentUser, UserLocation, "Value", "Allow");
            Environment.SetEnvironmentVariable("GEO_POSITION", FormattableString.Invariant($"{Latitude},{Longitude}"));
            Host.Run("request", "SystemManagement.VisionProtection", "Get-EyeCareSettings"); // the plug-in starts (Init) here
        }

        public void Dispose()
        {
            Registry.CurrentUser.DeleteSubKeyTree(PluginData, false);
            Registry.LocalMachine.DeleteSubKeyTree(SystemLocation, false);
            Registry.CurrentUser.DeleteSubKeyTree(UserLocation, false);
        }
    }

    /// <summary>004: the eye-care plug-in, through the host stand-in (contract routed by plugins.manifest).</summary>
    public class EyeCareTests : IClassFixture<EyeCareFixture>
    {
        private const string Contract = "SystemManagement.VisionProtection";
        private const string PluginData = EyeCareFixture.PluginData;
        private const string SystemLocation = EyeCareFixture.SystemLocation;
        private const string UserLocation = EyeCareFixture.UserLocation;

        internal static void SetValue(RegistryKey hive, string path, string name, object value)
        {
            using (var key = hive.CreateSubKey(path))
            {
                if (value == null)
                    key.DeleteValue(name, false);
                else
                    key.SetValue(name, value);
            }
        }

        private static string Payload(params string[] keyValues)
        {
            return new XElement("SettingList", Enumerable.Range(0, keyValues.Length / 2)
                .Select(i => new XElement("Setting", new XAttribute("key", keyValues[2 * i]), keyValues[2 * i + 1]))).ToString();
        }

        /// <summary>The SettingList the plug-in answers, as key → value.</summary>
        private static System.Collections.Generic.Dictionary<string, string> Settings(string output)
        {
            var data = Regex.Match(output, "<Data>(.*)</Data>").Groups[1].Value;
            Assert.False(string.IsNullOrEmpty(data), output);
            return XElement.Parse(WebUtility.HtmlDecode(data)).Elements("Setting").ToDictionary(s => (string)s.Attribute("key"), s => s.Value);
        }

        private static System.Collections.Generic.Dictionary<string, string> Request(string command, params string[] keyValues)
        {
            return Settings(Host.Run("request", Contract, command, Payload(keyValues)));
        }

        [Fact]
        public void GetSettingsAnswersTheColourTemperatureSet()
        {
            Request("Set-EyeCareSettings", "EyeModeState", "False", "ColorTemperature", "5200");

            var settings = Request("Get-EyeCareSettings");

            Assert.Equal("5200", settings["ColorTemperature"]);
            Assert.Equal("5200", settings["DisplayCT"]);
            Assert.Equal("False", settings["EyeModeState"]);
            Assert.Equal("6500", settings["OOBEValue"]);
        }

        [Fact]
        public void SetSettingsKeepsEyeModeAndDisplaySlidersApartForTheDualSliderClient()
        {
            var reply = Request("Set-EyeCareSettings", "Source", "3.X", "EyeModeState", "True", "ColorTemperature", "3000", "DisplayCT", "5800");
            Assert.Equal("0", reply["ErrorCode"]);

            var settings = Request("Get-EyeCareSettings", "Source", "3.X");
            Assert.Equal("True", settings["EyeModeState"]);
            Assert.Equal("3000", settings["ColorTemperature"]);
            Assert.Equal("5800", settings["DisplayCT"]);

            // a client without the dual slider sees eye mode as the fixed eye-care value
            reply = Request("Set-EyeCareSettings", "EyeModeState", "True");
            Assert.Equal("4500", reply["ColorTemperature"]);
        }

        [Fact]
        public void SetFromTheBackgroundTogglesTheFromBgFlag()
        {
            int Flag() => (int)Registry.CurrentUser.CreateSubKey(PluginData + @"\BG").GetValue("FromBG", 0);
            var before = Flag();

            Request("Set-EyeCareSettings", "Source", "BG");

            Assert.Equal(1 - before, Flag());
        }

        [Fact]
        public void BadColourTemperaturesLeaveTheSettingUnchanged()
        {
            Request("Set-EyeCareSettings", "EyeModeState", "False", "ColorTemperature", "5000");

            var output = Host.Run("request", Contract, "Set-EyeCareSettings", Payload("ColorTemperature", "warm"));
            Assert.Contains("<Error><ErrorCode>-1</ErrorCode><Message>FormatException", output);
            Assert.Equal("5000", Request("Set-EyeCareSettings", "ColorTemperature", "900")["ColorTemperature"]);
            Assert.Equal("5000", Request("Set-EyeCareSettings", "ColorTemperature", "7000")["ColorTemperature"]);
        }

        [Fact]
        public void ScheduleTurnsEyeModeOnAtNightAndOffWithTheSchedule()
        {
            Request("Set-EyeCareSettings", "EyeModeState", "False");

            var settings = Request("Set-EyeCareSettings", "MyScheduleState", "True");
            Assert.Equal("True", settings["InSchedule"]);
            Assert.Equal("True", settings["EyeModeState"]);
            Assert.NotEqual("", settings["SunriseTime"]);

            settings = Request("Set-EyeCareSettings", "MyScheduleState", "False");
            Assert.Equal("False", settings["InSchedule"]);
            Assert.Equal("False", settings["EyeModeState"]);
        }

        [Fact]
        public void ResetAndUninstallRestoreTheDisplay()
        {
            Request("Set-EyeCareSettings", "ColorTemperature", "4000", "MyScheduleState", "True");
            var settings = Request("Reset-EyeCareSettings");
            Assert.Equal("6500", settings["ColorTemperature"]);
            Assert.Equal("False", settings["MyScheduleState"]);

            // the dual-slider client's reset keeps eye mode; only uninstall turns everything back
            Request("Set-EyeCareSettings", "Source", "3.X", "EyeModeState", "True", "DisplayCT", "5500");
            Assert.Equal("True", Request("Reset-EyeCareSettings", "Source", "3.X")["EyeModeState"]);
            var reaction = "<AppMonitorEventReaction><Event>{0}</Event></AppMonitorEventReaction>";
            Assert.Equal("True", Settings(Host.Run("event", "FenvoRo.dll", "AppMonitor", "InstallUninstall", string.Format(reaction, "Install")))["EyeModeState"]);
            settings = Settings(Host.Run("event", "FenvoRo.dll", "AppMonitor", "InstallUninstall", string.Format(reaction, "Uninstall")));
            Assert.Equal("False", settings["EyeModeState"]);
            Assert.Equal("6500", settings["DisplayCT"]);
        }

        [Fact]
        public void LocationPermissionReadsEachLevelAndFallsBackToTheOlderSystemKey()
        {
            const string companion = UserLocation + @"\E046963F.EvritraCompanion_k1h2ywk1493x8";
            const string olderSystem = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\Sensor\Overrides\{BFA794E4-F964-4FDB-90F6-51056BFE4B44}";
            try
            {
                SetValue(Registry.LocalMachine, SystemLocation, "Value", "Deny");
                SetValue(Registry.CurrentUser, UserLocation, "Value", "Maybe");
                SetValue(Registry.CurrentUser, companion, "Value", "Prompt");
                var settings = Request("Get-LocationPermission");
                Assert.Equal(new[] { "Deny", "", "Prompt", "" },
                    new[] { settings["LocationSystem"], settings["LocationUser"], settings["LocationCompanion"], settings["LocationCompanionBeta"] });

                SetValue(Registry.LocalMachine, SystemLocation, "Value", null);
                SetValue(Registry.LocalMachine, olderSystem, "SensorPermissionState", 1);
                Assert.Equal("Allow", Request("Get-LocationPermission")["LocationSystem"]);
            }
            finally
            {
                Registry.LocalMachine.DeleteSubKeyTree(olderSystem, false);
                Registry.CurrentUser.DeleteSubKeyTree(companion, false);
                SetValue(Registry.LocalMachine, SystemLocation, "Value", "Allow");
                SetValue(Registry.CurrentUser, UserLocation, "Value", "Allow");
            }
        }

        [Fact]
        public void SunTimesOnKnownDatesAndPlaces()
        {
            void Check(double lat, double lon, DateTime date, string riseUtc, string setUtc)
            {
                SunTimes.Instance.CalculateSunRiseSetTimes(lat, lon, date, out var rise, out var set, out var isRise, out var isSet);
                Assert.True(isRise && isSet);
                Assert.InRange((rise.ToUniversalTime() - DateTime.Parse(riseUtc + "Z").ToUniversalTime()).TotalMinutes, -2, 2);
                Assert.InRange((set.ToUniversalTime() - DateTime.Parse(setUtc + "Z").ToUniversalTime()).TotalMinutes, -2, 2);
            }

            Check(51.5074, -0.1278, new DateTime(2024, 6, 21), "2024-06-21T03:43", "2024-06-21T20:21");    // London
            Check(-33.8688, 151.2093, new DateTime(2024, 12, 21), "2024-12-20T18:41", "2024-12-21T09:05"); // Sydney
            Check(40.7128, -74.006, new DateTime(2024, 3, 20), "2024-03-20T10:58", "2024-03-20T23:08");    // New York

            // Tromsø: midnight sun in June, polar night in December
            SunTimes.Instance.CalculateSunRiseSetTimes(69.65, 18.96, new DateTime(2024, 6, 21), out var from, out var to, out var rises, out _);
            Assert.False(rises);
            Assert.Equal(TimeSpan.FromDays(1), to - from);
            SunTimes.Instance.CalculateSunRiseSetTimes(69.65, 18.96, new DateTime(2024, 12, 21), out from, out to, out rises, out _);
            Assert.False(rises);
            Assert.Equal(from, to);
        }
    }
}
