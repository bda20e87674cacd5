using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// 022's camera jobs through the host stand-in and its PluginEntry. The stand-in machine has a front
    /// ("Integrated Camera") and a rear camera (WMI Win32_PnPEntity, named in 011's coreinfo.xml).
    /// </summary>
    public class CameraTests
    {
        private const string Contract = "SystemManagement.Camera";
        private const string PluginData = @"SOFTWARE\Evritra\ImController\PluginData\TalvoFen\";
        private const string Consent = @"SOFTWARE\Microsoft\Windows\CurrentVersion\CapabilityAccessManager\ConsentStore\webcam";
        private const string Bios = @"HARDWARE\DESCRIPTION\System\BIOS";

        private static XDocument Data(string output)
        {
            var response = XDocument.Parse(output.Substring(output.LastIndexOf("response: ") + 10));
            return XDocument.Parse(response.Descendants("Data").Single().Value);
        }

        private static XDocument Request(string command, string payload = "") => Data(Host.Run("request", Contract, command, payload));

        private static string Mm(params string[] pairs) =>
            "<MmDictionary><Items><MmDictionaryKeyValueList><Item>" +
            string.Concat(Enumerable.Range(0, pairs.Length / 2).Select(i => $"<MmDictionaryKeyValueListItem><Key>{pairs[2 * i]}</Key><Value>{pairs[2 * i + 1]}</Value></MmDictionaryKeyValueListItem>")) +
            "</Item></MmDictionaryKeyValueList></Items></MmDictionary>";

        private static Dictionary<string, string> Pairs(XDocument data, string item = "MmDictionaryKeyValueListItem") =>
            data.Descendants(item).Where(e => e.Element("Key") != null).ToDictionary(e => e.Element("Key").Value, e => e.Element("Value").Value);

        private static Dictionary<string, string> Mm(string command, params string[] pairs) => Pairs(Request(command, Mm(pairs)));

        private static RegistryKey Machine(string path) => RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64).CreateSubKey(path);

        private static string CameraRequest(string privacyOn) =>
            "<CameraRequest><CameraSettingList><CameraSettingList><Camera><Camera><Location>Front</Location><Setting><Setting>" +
            $"<Key>CameraPrivacyOn</Key><Value>{privacyOn}</Value></Setting></Setting></Camera></Camera></CameraSettingList></CameraSettingList></CameraRequest>";

        [Fact]
        public void GenericControlSetsAndGetsRegistryDwordsAndAnswersEachItemAfterAnUnknownKey()
        {
            string Item(string key, string value) => $"<ControlItem><KeyValueControls><KeyValueControl><Key>{key}</Key><Value>{value}</Value></KeyValueControl></KeyValueControls></ControlItem>";
            var payload = "<GenericControlType><ControlItems>" + Item("UNKNOWN", "x") +
                Item("SET_REGISTRY_DWORD", @"HKEY_CURRENT_USER;Software\Backend.Tests\Camera;Value;7") +
                Item("GET_REGISTRY_DWORD", @"HKEY_CURRENT_USER;Software\Backend.Tests\Camera;Value") +
                Item("GET_REGISTRY_SZ", @"HKEY_CURRENT_USER;Software\Backend.Tests\NoSuchKey;Value") + "</ControlItems></GenericControlType>";

            var result = Pairs(Request("GenericControl2", payload), "KeyValueControl");

            Assert.Equal("True", result[@"SET_REGISTRY_DWORD:HKEY_CURRENT_USER;Software\Backend.Tests\Camera;Value;7"]);
            Assert.Equal("7", result[@"GET_REGISTRY_DWORD:HKEY_CURRENT_USER;Software\Backend.Tests\Camera;Value"]);
            Assert.Equal("NULL", result[@"GET_REGISTRY_SZ:HKEY_CURRENT_USER;Software\Backend.Tests\NoSuchKey;Value"]);
            Assert.Equal(3, result.Count);
        }

        [Fact]
        public void PrivacySetThenGetReturnsTheStatePerLocation()
        {
            var set = Mm("Set-Camera-Privacy", "front", "On", "rear", "Off", "side", "On");
            Assert.Equal(new[] { "0", "On", "0", "Off", "255" }, new[] { set["front"], set["frontStatus"], set["rear"], set["rearStatus"], set["side"] });
            Assert.Equal(new Dictionary<string, string> { { "front", "On" }, { "rear", "Off" } }, Mm("Get-Camera-Privacy", "Location", "all"));

            Mm("Set-Camera-Privacy", "front", "Off");
            Assert.Equal("Off", Mm("Get-Camera-Privacy", "Location", "front")["front"]);
        }

        [Fact]
        public void DeniedWebcamConsentGivesNoPermissionAndLeavesTheCameraAlone()
        {
            Mm("Set-Camera-Privacy", "front", "On");
            using (var consent = Machine(Consent))
            {
                consent.SetValue("Value", "Deny");
                try
                {
                    Assert.Equal("-2", Mm("Set-Camera-Privacy", "front", "Off")["front"]);
                    Assert.Equal("NoPermission", Mm("Get-Camera-Privacy", "Location", "all")["rear"]);
                }
                finally
                {
                    consent.DeleteValue("Value", false);
                }
            }
            Assert.Equal("On", Mm("Get-Camera-Privacy", "Location", "front")["front"]);
        }

        [Fact]
        public void BackgroundBlurSetThenGetReturnsTheSettings()
        {
            Request("Get-CameraBGBlurSettings");

            Assert.Equal("0", Mm("Set-CameraBGBlurSettings", "CameraBGBlurEnabled", "1", "CameraBGBlurMode", "5")["ErrorCode"]);

            var blur = Request("Get-CameraBGBlurSettings");
            Assert.Equal(new Dictionary<string, string> { { "CameraBGBlurSupported", "1" }, { "CameraBGBlurEnabled", "1" }, { "CameraBGBlurMode", "5" }, { "ErrorCode", "0" } }, Pairs(blur));
        }

        [Fact]
        public void BlurBitFieldsChangeIndependentlyAndNoCapabilityRefusesWrites()
        {
            Request("Get-CameraBGBlurSettings");
            Mm("Set-CameraBGBlurSettings", "CameraBGBlurEnabled", "1", "CameraBGBlurMode", "7");
            Mm("Set-CameraBGBlurSettings", "CameraBGBlurEnabled", "0");
            Assert.Equal(new[] { "1", "0", "7" }, Pairs(Request("Get-CameraBGBlurSettings")).Values.Take(3));
            Mm("Set-CameraBGBlurSettings", "CameraBGBlurMode", "2");
            Assert.Equal(new[] { "1", "0", "2" }, Pairs(Request("Get-CameraBGBlurSettings")).Values.Take(3));

            Assert.Equal(new[] { "1", "1", "2" }, Mm("Get-CameraBGBlurSettings", "IsDebug", "4").Values.Take(3));
            Assert.Equal("0", Mm("Get-CameraBGBlurSettings", "IsDebug", "0")["CameraBGBlurSupported"]);
            Assert.Equal("-1", Mm("Set-CameraBGBlurSettings", "CameraBGBlurEnabled", "1")["ErrorCode"]);
            Assert.Equal("0", Pairs(Request("Get-CameraBGBlurSettings"))["CameraBGBlurEnabled"]);
        }

        [Fact]
        public void QuickshotAndPhotoModeSetThenGetReturnTheStates()
        {
            Registry.CurrentUser.CreateSubKey(PluginData + "Quickshot").Dispose();
            Registry.CurrentUser.CreateSubKey(PluginData + "Photomode").Dispose();

            Mm("Set-Camera-Quickshot", "Quickshot", "On", "Photomode", "Off");
            Assert.Equal(new Dictionary<string, string> { { "Quickshot", "On" }, { "Photomode", "Off" } }, Pairs(Request("Get-Camera-Quickshot")));
            Mm("Set-Camera-Quickshot", "Quickshot", "Off", "Photomode", "On");
            Assert.Equal(new Dictionary<string, string> { { "Quickshot", "Off" }, { "Photomode", "On" } }, Pairs(Request("Get-Camera-Quickshot")));
        }

        [Fact]
        public void CapabilitiesReportTheCamerasInstancePathAndQuickshotHardware()
        {
            using (var bios = Machine(Bios))
                bios.SetValue("BIOSVersion", "R0XET10W");
            using (var hotkey = Machine(@"SYSTEM\CurrentControlSet\services\IBMPMSVC\Parameters2\Type20\Notification"))
                hotkey.SetValue("Type22", 1);

            var capabilities = Pairs(Request("Get-Capability"), "Capability");

            Assert.Equal(new[] { "true", "true", "true", "true", "false" },
                new[] { "FrontCamera", "RearCamera", "CameraQuickshot", "CameraProperties", "CameraBrightness" }.Select(k => capabilities[k]));
            Assert.StartsWith(@"USB\VID_0000&PID_0001", capabilities["InstancePath"]);
        }

        [Fact]
        public void BiosPrefixesOfTheGatedModelsTurnTheCapabilitiesOff()
        {
            using (var bios = Machine(Bios))
            {
                foreach (var version in new[] { "N1OET40W", "N1LET20W", "3SCN11WW" })
                {
                    bios.SetValue("BIOSVersion", version);
                    var capabilities = Pairs(Request("Get-Capability"), "Capability");
                    Assert.All(new[] { "FrontCamera", "RearCamera", "CameraPrivacy", "CameraQuickshot", "CameraProperties" }, k => Assert.Equal("false", capabilities[k]));
                }
                bios.DeleteValue("BIOSVersion", false);
            }
        }

        [Fact]
        public void CameraControlSettingsSetThenGetReturnTheFrontPrivacy()
        {
            Assert.Equal("0", Pairs(Request("Set-CameraControlSettings", CameraRequest("True")), "Setting")["CameraPrivacyOn"]);
            Assert.Equal("True", Pairs(Request("Get-CameraControlSettings"), "Setting")["CameraPrivacyOn"]);
            Request("Set-CameraControlSettings", CameraRequest("False"));
            Assert.Equal("False", Pairs(Request("Get-CameraControlSettings"), "Setting")["CameraPrivacyOn"]);

            Assert.Equal("255", Pairs(Request("Set-CameraControlSettings", CameraRequest("Yes")), "Setting")["CameraPrivacyOn"]);
        }

        [Fact]
        public void AppUninstallRestoresPrivacyAndBlurOnlyWithoutACompanionApp()
        {
            const string Packages = @"Software\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Packages\";
            const string Companion = Packages + "E046963F.EvritraCompanion_1.0.0.0_x64__k1h2ywk1493x8";
            void Uninstall() => Host.Run("request", "AppEvents", "Handle-AppUninstall", "", "--plugin", "TalvoFen.dll");
            Request("Get-CameraBGBlurSettings");
            Mm("Set-Camera-Privacy", "front", "On");
            Mm("Set-CameraBGBlurSettings", "CameraBGBlurEnabled", "1");

            using (var companion = Registry.CurrentUser.CreateSubKey(Companion))
                companion.SetValue("PackageID", Companion.Substring(Packages.Length));
            try
            {
                Uninstall();
                Assert.Equal("On", Mm("Get-Camera-Privacy", "Location", "front")["front"]);
            }
            finally
            {
                Registry.CurrentUser.DeleteSubKey(Companion, false);
            }

            Uninstall();
            Assert.Equal("Off", Mm("Get-Camera-Privacy", "Location", "front")["front"]);
            Assert.Equal("0", Pairs(Request("Get-CameraBGBlurSettings"))["CameraBGBlurEnabled"]);
        }

        [Fact]
        public void SessionAndPowerEventsKeepThePluginAliveWhileQuickshotIsOn()
        {
            Registry.CurrentUser.CreateSubKey(PluginData + "Quickshot").Dispose();
            string KeepAlive(string trigger) => XDocument.Parse(Host.Run("event", "TalvoFen.dll", "WindowMessageEventMonitor", trigger).Substring(10)).Root.Element("KeepAliveMinutes").Value;

            Mm("Set-Camera-Quickshot", "Quickshot", "On");
            Assert.Equal("9000", KeepAlive("SessionChange"));
            Mm("Set-Camera-Quickshot", "Quickshot", "Off");
            Assert.Equal("1", KeepAlive("PowerChange"));
        }
    }
}
