using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// 016's two jobs, run as the README does (`mono <program>.exe ARG`), each run with its own registry,
    /// telemetry folder and battery data (the battery stand-in's BATTERY_DATA).
    /// </summary>
    public class BatteryTelemetryTests : IDisposable
    {
        private const string ProgramFile = "Evritra.Modern.Plugins.EvritraBatteryGaugePackage.IdeaIntelligentCoolingMetrics.exe";
        private const string ToastKey = @"Software\Evritra\BatteryGaugeToast";
        private const string ItsKey = @"SYSTEM\CurrentControlSet\Services\LITSSVC\LNBITS\IC";
        private const string ToolbarKey = @"Software\Evritra\BatteryGauge";
        private const ulong FnQ = 1UL << 60;

        private readonly string _root = Path.Combine(Path.GetTempPath(), "BatteryTelemetryTests-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        [Fact]
        public void BatteryUsageLogsAnEventPerBatteryAndSetsTheFlag()
        {
            Batteries(Battery("1", "4500", "5000", DaysAgo(10), DaysAgo(400)), Battery("2", "3000", "6000", DaysAgo(100), ""));

            var events = Run("BatteryUsage");

            Assert.Equal(2, events.Count);
            Assert.All(events, e => Assert.Equal("BatteryUsage", e.Attribute("name").Value));
            Assert.Equal(new[] { "2-1", "90.00", "1", DaysAgo(10) }, Values(events[0], "SlotNumber", "RetentionRate", "BatteryAgeInMonths", "FirstUseDate"));
            Assert.Equal(new[] { "2-2", "50.00", "4" }, Values(events[1], "SlotNumber", "RetentionRate", "BatteryAgeInMonths"));
            Assert.Equal("1", Registry("CurrentUser", ToastKey, "CollectBatteryUsage"));
        }

        [Fact]
        public void RetentionRateRoundsToTwoDecimalsAndAgeFallsBackToTheManufactureDate()
        {
            Batteries(Battery("1", "2000", "3000", "", DaysAgo(45)));

            var e = Run("BatteryUsage").Single();

            Assert.Equal(new[] { "66.67", DaysAgo(45), "2" }, Values(e, "RetentionRate", "FirstUseDate", "BatteryAgeInMonths"));
        }

        [Theory]
        [InlineData("4500", "")]
        [InlineData("", "5000")]
        [InlineData("4500", "0")]
        public void BatteryWithoutCapacitiesIsNotLoggedAndTheFlagIs999(string fullCharge, string design)
        {
            Batteries(Battery("1", fullCharge, design, DaysAgo(10), ""));

            Assert.Empty(Run("BatteryUsage"));
            Assert.Equal("999", Registry("CurrentUser", ToastKey, "CollectBatteryUsage"));
        }

        [Fact]
        public void ModeSwitchIsDecodedAndLoggedWithItsWay()
        {
            SetRegistry("LocalMachine", ItsKey, ("Version", 0x5000));
            SetRegistry("CurrentUser", ToolbarKey, ("IdeaITSToolbarInitTime", "100"), ("IdeaITSToolbarExitTime", "200"));

            Run(((1UL << 30) | (1UL << 2)) + ",90,150,s1");          // current ISTD, last EP, no FnQ bit
            Run((FnQ | (1UL << 33) | (1UL << 4)) + "|90|150|s2");    // current BS, last IAP, inside the toolbar window
            var events = Run((FnQ | (1UL << 40) | 1UL) + ",90,300,s3"); // current CQL, last ISTD, after the window

            Assert.Equal(3, events.Count);
            Assert.All(events, e => Assert.Equal("9D44MKUAG915", e.Attribute("name").Value));
            var json = events.Select(e => Values(e, "its_status_json")[0]).ToList();
            Assert.Equal(@"{""ITS_status"": [{""name"":""SessinId"",""value"":""s1""},{""name"":""CurrentMode"",""value"":""ISTD""},{""name"":""LastMode"",""value"":""EP""},"
                + @"{""name"":""LastModeStartTime"",""value"":""90""},{""name"":""Event_time"",""value"":""150""},{""name"":""ModeSwitchWay"",""value"":""AUTO""},{""name"":""ITSVersion"",""value"":""4.0""}]}", json[0]);
            Assert.Contains(@"""CurrentMode"",""value"":""BS""},{""name"":""LastMode"",""value"":""IAP""}", json[1]);
            Assert.Contains(@"""ModeSwitchWay"",""value"":""TRAY""", json[1]);
            Assert.Contains(@"""CurrentMode"",""value"":""CQL""}", json[2]);
            Assert.Contains(@"""ModeSwitchWay"",""value"":""FNQ""", json[2]);
        }

        [Theory]
        [InlineData("1073741825,90,150", 0x6000)]   // too few fields
        [InlineData("2,90,150,s1", 0x6000)]         // last mode SESSIONOUT
        [InlineData("1073741825,90,150,s1", 0x3000)] // no known ITS version
        public void ModeSwitchIsNotLogged(string argument, int version)
        {
            SetRegistry("LocalMachine", ItsKey, ("Version", version));

            Assert.Empty(Run(argument));
        }

        private List<XElement> Run(string argument)
        {
            var start = new ProcessStartInfo("mono", $"\"{Path.Combine(Path.GetDirectoryName(typeof(BatteryTelemetryTests).Assembly.Location), ProgramFile)}\" \"{argument}\"") { UseShellExecute = false };
            start.EnvironmentVariables["HOME"] = _root;
            start.EnvironmentVariables["MONO_REGISTRY_PATH"] = Path.Combine(_root, "registry");
            start.EnvironmentVariables["TELEMETRY_DIR"] = Path.Combine(_root, "telemetry");
            start.EnvironmentVariables["LOG_DIR"] = Path.Combine(_root, "logs");
            start.EnvironmentVariables["BATTERY_DATA"] = Path.Combine(_root, "batteries.xml");
            using (var process = Process.Start(start))
            {
                Assert.True(process.WaitForExit(60000));
                Assert.Equal(0, process.ExitCode);
            }
            var file = Path.Combine(_root, "telemetry", "EvritraBatteryGaugePackage.events");
            return File.Exists(file) ? File.ReadAllLines(file).Select(XElement.Parse).ToList() : new List<XElement>();
        }

        private static string[] Values(XElement e, params string[] names)
        {
            return names.Select(n => e.Elements("Variable").Single(v => v.Attribute("name").Value == n).Value).ToArray();
        }

        private static string DaysAgo(int days)
        {
            return DateTime.Now.AddDays(-days).ToString("yyyy-MM-dd");
        }

        private static XElement Battery(string slot, string fullCharge, string design, string firstUsed, string manufactured)
        {
            return new XElement("BatteryInformation",
                new XElement("BatterySlotNumber", slot), new XElement("CycleCount", "10"), new XElement("FullChargeCapacity", fullCharge),
                new XElement("DesignCapacity", design), new XElement("FirstUsedDate", firstUsed), new XElement("ManufactureDate", manufactured));
        }

        private void Batteries(params XElement[] batteries)
        {
            Directory.CreateDirectory(_root);
            new XElement("BatteryInformationResponse", new XElement("BatteryList", batteries)).Save(Path.Combine(_root, "batteries.xml"));
        }

        // Mono keeps its registry in files: one values.xml per key (names in lower case), HKLM under
        // MONO_REGISTRY_PATH and HKCU under ~/.mono/registry.
        private string KeyFile(string hive, string key)
        {
            var root = hive == "LocalMachine" ? Path.Combine(_root, "registry") : Path.Combine(_root, ".mono", "registry");
            return Path.Combine(root, hive, key.ToLowerInvariant().Replace('\\', '/'), "values.xml");
        }

        private void SetRegistry(string hive, string key, params (string Name, object Value)[] values)
        {
            var file = KeyFile(hive, key);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            new XElement("values", values.Select(v => new XElement("value", new XAttribute("name", v.Name), new XAttribute("type", v.Value is int ? "int" : "string"), v.Value))).Save(file);
        }

        private string Registry(string hive, string key, string name)
        {
            var file = KeyFile(hive, key);
            return File.Exists(file) ? XDocument.Load(file).Root.Elements("value").SingleOrDefault(v => v.Attribute("name").Value == name)?.Value : null;
        }
    }
}
