using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using Evritra.Modern.Plugins.GamingToast;
using Evritra.Modern.Plugins.GamingUtilities;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    /// <summary>The gaming user plug-in (021) through the host stand-in, and the shared toast and registry helpers.</summary>
    public class GamingUserTests
    {
        private const string Sid = "S-1-5-21-1000-2000-3000-1001";
        private const string GamingReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin";
        private static readonly string Folder = Path.Combine(Path.GetTempPath(), "gaming-user-tests-" + Process.GetCurrentProcess().Id);
        private static readonly string ShellLog = Path.Combine(Folder, "shell.log");

        static GamingUserTests()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("USER_SID", Sid);
            Environment.SetEnvironmentVariable("USERPROFILE", Folder);
            Environment.SetEnvironmentVariable("SHELL_EXECUTE_LOG", ShellLog);
            Environment.SetEnvironmentVariable("MACROKEY_STORE", Path.Combine(Folder, "macrokey.store"));
        }

        /// <summary>The Data of the final response of a request to the user plug-in.</summary>
        private static string Request(string contract, string command, string payload = "") => GamingSystemTests.Request(contract, command, payload, "ObdaZo.dll");

        private static void SetMacroKeyType(int type)
        {
            using (var key = Registry.LocalMachine.CreateSubKey(GamingReg + @"\Data\MagicYKeyPlugin"))
                key.SetValue("type", type, RegistryValueKind.DWord);
        }

        [Fact]
        public void RecordToggleFlipsTheStatusAndSettingsKeepOnlyValidValues()
        {
            Assert.Contains("key=\"Record\"", Request("Gaming.GameRecorder", "Get-Capability"));
            var before = Request("Gaming.GameRecorder", "Get-Status");
            var toggled = Request("Gaming.GameRecorder", "Do-RecordToggle");
            Assert.NotEqual(before, toggled);
            Assert.Equal(toggled, Request("Gaming.GameRecorder", "Get-Status"));

            Assert.Contains("Success", Request("Gaming.GameRecorder", "Set-RecorderSettings",
                "<RecorderSettings><RecordAudio>OFF</RecordAudio><MaxRecordMinutes>45</MaxRecordMinutes><FrameRate>60</FrameRate></RecorderSettings>"));
            Assert.Contains("Failed", Request("Gaming.GameRecorder", "Set-RecorderSettings",
                "<RecorderSettings><RecordAudio>on</RecordAudio><MaxRecordMinutes>45</MaxRecordMinutes><FrameRate>25</FrameRate></RecorderSettings>"));
            Assert.Equal("<RecorderSettings><RecordAudio>off</RecordAudio><MaxRecordMinutes>45</MaxRecordMinutes><FrameRate>60</FrameRate></RecorderSettings>",
                Request("Gaming.GameRecorder", "Get-RecorderSettings"));
        }

        [Fact]
        public void HardwareInfoReportsThisMachine()
        {
            Assert.Contains("key=\"CpuInfoFeature\"", Request("Gaming.Hardwareinfo", "Get-Capability"));
            var cpu = File.ReadLines("/proc/cpuinfo").First(l => l.StartsWith("model name")).Split(':')[1].Trim();
            Assert.Contains("<Info key=\"cpuname\">" + cpu + "</Info>", Request("Gaming.Hardwareinfo", "Get-MachineInfomation"));
            Assert.Contains("key=\"memoryUsage\"", Request("Gaming.Hardwareinfo", "Get-DynamicInfo2"));
            Assert.Contains("<DynamicHardwareUsageResponse didSuccess=\"true\"", Request("Gaming.Hardwareinfo", "Get-DynamicHardwareUsage"));
            Assert.Contains("<info key=\"cpuname\">" + cpu + "</info>", Request("Gaming.Hardwareinfo", "Get-HardwareInformation"));
        }

        [Fact]
        public void MacroKeysAreSetMappedClearedAndTheAppLaunched()
        {
            SetMacroKeyType(2);
            Assert.Contains("MacroKeyfeature", Request("Gaming.MagicYKey", "Get-Capability"));
            Assert.Contains("<KeyType Key=\"NumPad3\" />", Request("Gaming.MagicYKey", "Get-AllInfo"));
            Assert.Contains("Success", Request("Gaming.MagicYKey", "Set-MacroKey",
                "<MacroKeyValue><MacroKeyValueSettingList><MacroList Name=\"4\"><MacroKeySetting><MacroKey KeyValue=\"A\" KeyStatus=\"1\" TimeDelay=\"20\"/><MacroKey KeyValue=\"5\" KeyStatus=\"0\" TimeDelay=\"10\"/></MacroKeySetting></MacroList></MacroKeyValueSettingList></MacroKeyValue>"));
            Assert.Contains("Success", Request("Gaming.MagicYKey", "Set-Loop", "<MacroList Name=\"4\" Loop=\"1\"/>"));
            Assert.Contains("Success", Request("Gaming.MagicYKey", "Set-KeyMapMacro",
                "<KeyMapMacroValue><KeyMapMacroValueSetting><KeyMapMacro Key=\"NumPad3\" MacroName=\"4\"/></KeyMapMacroValueSetting></KeyMapMacroValue>"));
            var all = Request("Gaming.MagicYKey", "Get-AllInfo");
            Assert.Contains("<KeyboardType Type=\"2\">", all);
            Assert.Contains("<KeyMapMacro Key=\"NumPad3\" MacroName=\"4\" />", all);
            Assert.Contains("<MacroList Name=\"4\" Loop=\"1\" Delay=\"false\"><MacroKeySetting><MacroKey KeyValue=\"A\" KeyStatus=\"1\" TimeDelay=\"20\" /><MacroKey KeyValue=\"5\" KeyStatus=\"0\" TimeDelay=\"10\" /></MacroKeySetting></MacroList>", all);
            // A new plug-in instance (another host process) reads the macro set back from the device.
            Assert.Contains("MacroList Name=\"4\"", Host.RunProcess("request Gaming.MagicYKey Get-AllInfo --plugin ObdaZo.dll"));

            // A key the keyboard does not have is refused.
            Assert.Contains("Failed", Request("Gaming.MagicYKey", "Set-KeyMapMacro",
                "<KeyMapMacroValue><KeyMapMacroValueSetting><KeyMapMacro Key=\"M9\" MacroName=\"4\"/></KeyMapMacroValueSetting></KeyMapMacroValue>"));

            Assert.Contains("Success", Request("Gaming.MagicYKey", "Set-Clear", "<MacroName><MacroNameSetting MacroName=\"0\"/></MacroName>"));
            Assert.DoesNotContain("<MacroList", Request("Gaming.MagicYKey", "Get-AllInfo"));

            Request("Gaming.MagicYKey", "Launch-UWP");
            Assert.Contains("open\tevritra-companion:PARAM?featureId=F5DDCA3F-7C86-4EBA-B31D-F54CCCC114C2", File.ReadAllText(ShellLog));
        }

        [Fact]
        public void MacroRecordingKeepsTheMacroUnlessItEndsOnAnException()
        {
            Request("Gaming.MagicYKey", "Start-Record", "<MacroList Name=\"6\" Loop=\"1\" Delay=\"true\"/>");
            Assert.Contains("Success", Request("Gaming.MagicYKey", "Stop-Record", "1"));
            Assert.Contains("<MacroList Name=\"6\" Loop=\"1\" Delay=\"true\"><MacroKeySetting /></MacroList>",
                Request("Gaming.MagicYKey", "Get-MacroKey", "<MacroName><MacroNameSetting MacroName=\"6\"/></MacroName>"));
            Assert.Contains("Failed", Request("Gaming.MagicYKey", "Stop-Record", "not a number"));
        }

        [Fact]
        public void ReleaseClosesListedProcessesButTheGames()
        {
            var program = Path.Combine(Folder, "listed-sleep");
            File.Copy("/bin/sleep", program, true);
            var listed = Process.Start(program, "60");
            var game = Process.Start(program, "60");
            try
            {
                var item = "<AutoListProcess><GamingCommonList><GamingCommonListItem><Key>Path</Key><Value>" + program + "</Value></GamingCommonListItem></GamingCommonList></AutoListProcess>";
                Assert.Contains("OptimizationFeature", Request("Gaming.Optimization", "Get-Capability"));
                Assert.Contains(program, Request("Gaming.Optimization", "Get-ProcessRunning"));
                Assert.Contains("Success", Request("Gaming.Optimization", "Add-AutoList", item));
                Assert.Contains("Failed", Request("Gaming.Optimization", "Add-AutoList", "<AutoListProcess><GamingCommonList /></AutoListProcess>"));

                Assert.Contains("Success", Request("Gaming.Optimization", "Set-Release",
                    "<GameProcessIds><GamingCommonList><GamingCommonListItem><Key>GameProcessId</Key><Value>" + game.Id + "</Value></GamingCommonListItem></GamingCommonList></GameProcessIds>"));
                Assert.True(listed.WaitForExit(5000));
                Assert.False(game.HasExited);
                Assert.Contains("<Key>ReleaseTimes</Key><Value>1</Value>", Request("Gaming.Optimization", "Get-ProcessInAutoList"));

                Request("Gaming.Optimization", "Delete-AutoList", item);
                Assert.DoesNotContain(program, Request("Gaming.Optimization", "Get-ProcessInAutoList"));
                Request("Gaming.Optimization", "Delete-AutoListFile");
                Assert.False(File.Exists(Path.Combine(Folder, "AppData", "Local", "Evritra", "ImController", "PluginData", "EvritraGamingUserPlugin", "EvritraAutoMemoryClearPlugin.xml")));
            }
            finally
            {
                foreach (var process in new[] { listed, game }.Where(p => !p.HasExited))
                    process.Kill();
            }
        }

        [Fact]
        public void AllUserCapabilitiesJoinTheAgents()
        {
            SetMacroKeyType(0);
            var all = Request("Gaming.GameUserCommon", "Get-GetAllCapability");
            Assert.Contains("key=\"CpuInfoFeature\"", all);
            Assert.Contains("key=\"OptimizationFeature\"", all);
            Assert.Contains("<Capability key=\"accessoryFeature\">true</Capability>", all);
            Assert.DoesNotContain("MacroKeyfeature", all);
            SetMacroKeyType(1);
            Assert.Contains("MacroKeyfeature", Request("Gaming.GameUserCommon", "Get-GetAllCapability"));
        }

        [Fact]
        public void AccessoryFollowsTheAttachedKeyboard()
        {
            Assert.Contains("<Capability key=\"accessoryFeature\">true</Capability>", Request("Gaming.Accessory", "Get-Capability"));
            var keyboard = new ManagementObjectSearcher("SELECT * FROM Win32_PnPEntity WHERE PNPClass = 'Keyboard'").Get().Cast<ManagementBaseObject>().First();
            var properties = keyboard.Properties.Cast<PropertyData>().ToDictionary(p => p.Name, p => p.Value);
            WmiModel.Remove(@"root\cimv2", "Win32_PnPEntity", "PNPClass", "Keyboard");
            try
            {
                Assert.Contains("<Capability key=\"accessoryFeature\">false</Capability>", Request("Gaming.Accessory", "Get-Capability"));
            }
            finally
            {
                WmiModel.Add(@"root\cimv2", "Win32_PnPEntity", properties);
            }
        }

        [Fact]
        public void LearnMoreOnAToastOpensTheFeatureAndStopsTheToast()
        {
            const string action = "<NotificationAction><NotificationID>{0}</NotificationID><NotificationArguments>choice={1}</NotificationArguments></NotificationAction>";
            Assert.Contains("<Result>Success</Result>", Request("Messaging.v2", "Receive-MessageAction", string.Format(action, "47BE2D80-BB07-4253-81A0-63FEFBAC6B4E", "Learnmore")));
            Assert.Contains("open\tevritra-vantage3:gaming-autoclose", File.ReadAllText(ShellLog));
            using (var key = Registry.Users.OpenSubKey(Sid + @"\" + GamingReg + @"\Toast\AutoClose"))
                Assert.Equal(3, key.GetValue("FeatureTipsTimes"));

            Assert.Contains("<Result>UnexpectedInput</Result>", Request("Messaging.v2", "Receive-MessageAction", string.Format(action, "47BE2D80-BB07-4253-81A0-63FEFBAC6B4E", "Ignore")));
            Assert.Contains("<Result>UnexpectedInput</Result>", Request("Messaging.v2", "Receive-MessageAction", string.Format(action, "00000000-0000-0000-0000-000000000000", "Learnmore")));
        }

        [Fact]
        public void ToastShowsAtMostThreeTimesOnceADayAndTheSameOnceAWeek()
        {
            var regpath = GamingReg + @"\Toast\Test" + Guid.NewGuid().ToString("N");
            var shared = GamingReg + @"\Toast";
            var registry = RegistryHelper.GetInstance();
            int sent = 0;
            Func<string, bool> send = id => { sent++; return true; };
            string Ago(double days) => DateTime.Now.AddDays(-days).ToString("yyyy-MM-dd HH:mm");

            registry.SetRegistryData(Registry.CurrentUser, shared, "Times", Ago(2));
            Assert.True(ToastCondition.GameNotifyToast(regpath, "Tips", send, "id"));
            Assert.False(ToastCondition.GameNotifyToast(regpath, "Tips", send, "id"));            // one toast a day
            registry.SetRegistryData(Registry.CurrentUser, shared, "Times", Ago(2));
            Assert.False(ToastCondition.GameNotifyToast(regpath, "Tips", send, "id"));            // the same toast: after 7 days
            registry.SetRegistryData(Registry.CurrentUser, regpath, "Tips", Ago(8));
            Assert.True(ToastCondition.GameNotifyToast(regpath, "Tips", send, "id"));
            registry.SetRegistryData(Registry.CurrentUser, shared, "Times", Ago(2));
            registry.SetRegistryData(Registry.CurrentUser, regpath, "Tips", Ago(8));
            Assert.True(ToastCondition.GameNotifyToast(regpath, "Tips", send, "id"));
            registry.SetRegistryData(Registry.CurrentUser, shared, "Times", Ago(2));
            registry.SetRegistryData(Registry.CurrentUser, regpath, "Tips", Ago(8));
            Assert.False(ToastCondition.GameNotifyToast(regpath, "Tips", send, "id"));            // at most 3 times
            Assert.Equal(3, sent);
            Assert.False(ToastCondition.GameNotifyToast(regpath, "Other", id => false, "id"));    // not sent: nothing recorded
            Assert.Equal(string.Empty, registry.GetRegistryString(Registry.CurrentUser, regpath, "Other"));
        }

        [Fact]
        public void CurrentUserValuesGoUnderTheUsersSid()
        {
            var subkey = @"SOFTWARE\Evritra\GamingUserTests\" + Guid.NewGuid().ToString("N");
            Assert.True(RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, subkey, "Value", "mapped"));
            using (var key = Registry.Users.OpenSubKey(Sid + @"\" + subkey))
                Assert.Equal("mapped", key.GetValue("Value"));
            Assert.Null(Registry.CurrentUser.OpenSubKey(subkey));
            Assert.Equal("mapped", RegistryHelper.GetInstance().GetRegistryString(Registry.CurrentUser, subkey, "Value"));
            Assert.Equal(string.Empty, RegistryHelper.GetInstance().GetRegistryString(Registry.CurrentUser, subkey, "Value", false));
        }
    }
}
