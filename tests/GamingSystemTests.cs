using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Services;
using Evritra.Modern.Utilities.Services;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    /// <summary>Starts the gaming system plug-in (018) in the host once, with an X display for its message window and
    /// its devices' stores in a folder of the run, and waits for its feature controls (they start 5 s after it).</summary>
    public sealed class GamingSystemHost
    {
        public static readonly string Folder = Path.Combine(Path.GetTempPath(), "gaming-system-tests-" + Process.GetCurrentProcess().Id);

        public GamingSystemHost()
        {
            new XDisplay();
            // Long-polls hold a pool thread each for up to 30 s; the registry watchers' timers need free ones.
            ThreadPool.SetMinThreads(64, 64);
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("USER_SID", GamingSystemTests.Sid);
            foreach (var store in new[] { "FANMANAGER_STORE", "KEYLOCKER_STORE", "NETWORKBOOST_STORE", "GPUTHERMAL_STORE", "GAMEZONE_DATA", "OVERCLOCK_STORE", "GAME_LIST", "RUNDLL32_LOG" })
                Environment.SetEnvironmentVariable(store, Path.Combine(Folder, store.ToLowerInvariant()));
            Registry.SetValue(@"HKEY_LOCAL_MACHINE\" + GamingSystemTests.GamingReg + @"\Event\GameDetectHelperPlugin\GameStartEvent", "GameRunningState", 0);
            GamingSystemTests.Request("Gaming.GameSystemCommon", "Get-GetAllCapability");
            Thread.Sleep(7000);
        }
    }

    /// <summary>The gaming system plug-in (018) through the host stand-in.</summary>
    public class GamingSystemTests : IClassFixture<GamingSystemHost>
    {
        public const string Sid = "S-1-5-21-1000-2000-3000-1001";
        public const string GamingReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin";
        private const string OCStatusOn = "<OverClockSetStatus><SettingList><Setting key=\"OCMode\">True</Setting></SettingList></OverClockSetStatus>";
        private const string OCStatusOff = "<OverClockSetStatus><SettingList><Setting key=\"OCMode\">False</Setting></SettingList></OverClockSetStatus>";

        /// <summary>The Data of the final response of a request.</summary>
        public static string Request(string contract, string command, string payload = "", string plugin = null)
        {
            var output = plugin == null ? Host.Run("request", contract, command, payload) : Host.Run("request", contract, command, payload, "--plugin", plugin);
            var final = output.Substring(output.LastIndexOf("response: ", StringComparison.Ordinal) + "response: ".Length);
            return Serializer.Deserialize<BrokerResponseTask>(final).ContractResponse?.Response.Data;
        }

        private sealed class LineWriter : TextWriter
        {
            public readonly BlockingCollection<string> Lines = new BlockingCollection<string>();
            public override Encoding Encoding => Encoding.UTF8;
            public override void WriteLine(string value) => Lines.Add(value);
        }

        /// <summary>Starts a long-poll request (a Reg-... event command) in the host; its responses arrive as lines.</summary>
        private static BlockingCollection<string> LongPoll(string contract, string command, string payload = "")
        {
            var writer = new LineWriter();
            new Thread(() => PluginHost.Program.Run(new[] { "request", contract, command, payload }, writer)) { IsBackground = true }.Start();
            Assert.StartsWith("intermediate: ", Next(writer.Lines));
            return writer.Lines;
        }

        /// <summary>The next intermediate response of a long-poll (the registry watchers look twice a second).</summary>
        private static string Next(BlockingCollection<string> lines) => lines.TryTake(out var line, 15000) && line.StartsWith("intermediate: ") ? line : "(none)";

        private static string Switch(string contract, string command, string root, string value) =>
            Request(contract, command, "<" + root + "><SwitchSetting Switch=\"" + value + "\" /></" + root + ">");

        private static object UserValue(string key, string name) => Registry.GetValue(@"HKEY_USERS\" + Sid + @"\" + GamingReg + @"\" + key, name, null);

        private static void SetUserValue(string key, string name, object value) => Registry.SetValue(@"HKEY_USERS\" + Sid + @"\" + GamingReg + @"\" + key, name, value);

        private static object MachineValue(string key, string name) => Registry.GetValue(@"HKEY_LOCAL_MACHINE\" + GamingReg + @"\" + key, name, null);

        private static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 40 && !condition(); i++)
                Thread.Sleep(250);
            return condition();
        }

        private static void AppInstalled() => Request("AppEvents", "Handle-AppInstall");

        /// <summary>The companion app's storage key under the user's hive that VersionCheck looks for (the first string of its check).</summary>
        private static string CompanionStorageKey()
        {
            var check = Type.GetType("Evritra.Modern.Plugins.NerveCenterSPlugin.VersionCheck, PelsaVex").GetMethod("IsVantageExist");
            var il = check.GetMethodBody().GetILAsByteArray();
            var ldstr = Enumerable.Range(0, il.Length - 4).First(i => il[i] == 0x72 && il[i + 4] == 0x70);
            return Sid + @"\" + check.Module.ResolveString(BitConverter.ToInt32(il, ldstr + 1));
        }

        [Fact]
        public void OverclockingIsSetReadAndItsChangeAnnounced()
        {
            AppInstalled();
            Assert.Contains("key=\"MemOCfeature\">true", Request("Gaming.OverClock", "Get-Capability"));
            Assert.Contains("<Key>XtuService</Key><Value>Install</Value>", Request("Gaming.OverClock", "Get-XtuServiceStatus"));
            Assert.True(Eventually(() => Request("Gaming.OverClock", "Set-OCStatus", OCStatusOn).Contains("Success")));
            Assert.Contains("<GPUOCState>On</GPUOCState>", Request("Gaming.OverClock", "Get-OCStatus"));
            Thread.Sleep(1000);

            var changes = LongPoll("Gaming.OverClock", "Reg-OCStatusEvent");
            Request("Gaming.OverClock", "Set-OCStatus", OCStatusOff);
            Assert.Contains("GPUOCState&gt;Off", Next(changes));

            Request("Gaming.OverClock", "Set-MemOCStatus", OCStatusOn);
            Assert.Contains("True", Request("Gaming.OverClock", "Get-MemOCStatus"));
            Assert.Contains("Failed", Request("Gaming.OverClock", "Set-OverClockParameters",
                "<OverClockParameterList><cpuParameterList><parameterItem tuneId=\"34\" OCValue=\"2\" /></cpuParameterList></OverClockParameterList>"));
            Assert.Contains("Success", Request("Gaming.OverClock", "Set-OverClockParameters",
                "<OverClockParameterList><cpuParameterList><parameterItem tuneId=\"34\" OCValue=\"50\" /></cpuParameterList></OverClockParameterList>"));
            Assert.Contains("OCValue=\"50\"", Request("Gaming.OverClock", "Get-OverClockParameters"));
        }

        [Fact]
        public void AutoOverclockOnTurnsOverclockingOff()
        {
            AppInstalled();
            Assert.True(Eventually(() => Request("Gaming.OverClock", "Set-OCStatus", OCStatusOn).Contains("Success")));
            Assert.Contains("Success", Request("Gaming.OverClock", "Set-AutoStatus", "<CommonAutoStatusInformation><SettingList><Setting key=\"IsStart\">on</Setting></SettingList></CommonAutoStatusInformation>"));
            Assert.Contains(">On<", Request("Gaming.OverClock", "Get-AutoStatus"));
            Assert.Equal(0, MachineValue(@"Event\OverClockPlugin\OCModeChangeEvent", "OCMode"));
            Request("Gaming.OverClock", "Set-AutoStatus", "<CommonAutoStatusInformation><SettingList><Setting key=\"IsStart\">Off</Setting></SettingList></CommonAutoStatusInformation>");
            Assert.Contains(">Off<", Request("Gaming.OverClock", "Get-AutoStatus"));
        }

        [Fact]
        public void ThermalModeSetByTheAppIsReadAndAnnounced()
        {
            Assert.Contains("key=\"ThermalModeVersion\">2", Request("Gaming.FanCooling", "Get-Capability"));
            var changes = LongPoll("Gaming.FanCooling", "Reg-SmartFanModeEvent");
            Assert.Contains("Success", Request("Gaming.FanCooling", "Set-SmartFanMode", FanMode(1)));
            Assert.Contains("<Value>1</Value>", Request("Gaming.FanCooling", "Get-SmartFanMode"));
            Assert.Contains("<Value>1</Value>", Request("Gaming.FanCooling", "Get-RealStatus"));
            Assert.Contains("Value&gt;1&lt;", Next(changes));
            Assert.Contains("Failed", Request("Gaming.FanCooling", "Set-SmartFanMode", FanMode(7)));
            Request("Gaming.FanCooling", "Set-SmartFanMode", FanMode(2));
        }

        private static string FanMode(int mode) =>
            "<SmartMode><GamingCommonList><GamingCommonListItem><Key>SmartMode</Key><Value>" + mode + "</Value></GamingCommonListItem></GamingCommonList></SmartMode>";

        [Fact]
        public void FanSwitchesKeepOnOrOff()
        {
            Switch("Gaming.FanCooling", "Set-PerformanceOCSwitch", "PerformanceOCSwitch", "on");
            Assert.Contains("Switch=\"on\"", Request("Gaming.FanCooling", "Get-PerformanceOCSwitch"));
            Switch("Gaming.FanCooling", "Set-ThermalModeAutoSwitch", "ThermalModeAutoSwitch", "maybe");
            Assert.Contains("Switch=\"off\"", Request("Gaming.FanCooling", "Get-ThermalModeAutoSwitch"));
            Assert.Contains("Success", Request("Gaming.FanCooling", "Set-IntelligenceAutoSwitch", "<SwitchSetting Switch=\"on\" />"));
            Assert.Contains("Switch=\"on\"", Request("Gaming.FanCooling", "Get-IntelligenceAutoSwitch"));
        }

        [Fact]
        public void KeyLocksAreSetReadAndTheirChangeAnnounced()
        {
            Assert.Contains("Touchpadlockfeature", Request("Gaming.Locker", "Get-Capability"));
            Request("Gaming.Locker", "Set-UnLockAllKey");
            Thread.Sleep(1000);
            var changes = LongPoll("Gaming.Locker", "Reg-LockerChangeEvent");
            Assert.Contains("Success", Request("Gaming.Locker", "Set-LockAllKey"));
            Assert.Equal("<KeyLockInformation><TPstatus>On</TPstatus><WinKeystatus>On</WinKeystatus></KeyLockInformation>", Request("Gaming.Locker", "Get-LockStatus"));
            Assert.Contains("<DataType>KeyLockInformation</DataType>", Host.Run("request", "Gaming.Locker", "Get-LockStatus", ""));
            Assert.Contains("TPstatus&gt;On", Next(changes));
            Request("Gaming.Locker", "Set-UnLockAllKey");
            Assert.Contains("<TPstatus>Off</TPstatus>", Request("Gaming.Locker", "Get-LockStatus"));
            Request("Gaming.Locker", "Set-AutoStatus", "<CommonAutoStatusInformation><SettingList><Setting key=\"IsStart\">On</Setting></SettingList></CommonAutoStatusInformation>");
            Assert.Contains(">On<", Request("Gaming.Locker", "Get-AutoStatus"));
        }

        [Fact]
        public void LightingProfilesAndBrightnessAreSetAndTheProfileChangeAnnounced()
        {
            Assert.Contains("key=\"LedDriver\">1", Request("Gaming.LedSet", "Get-Capability"));
            Assert.Contains("LedAllInformation", Request("Gaming.LedSet", "Get-CapabilityByWMI"));
            Request("Gaming.LedSet", "Set-LedProfileID", "<LedSetProfileIDRequestCS><profileid>1</profileid></LedSetProfileIDRequestCS>");
            Thread.Sleep(1000);
            var changes = LongPoll("Gaming.LedSet", "Reg-LedProfileSwitchEvent");
            Assert.Contains("<type>Keyboard</type>", Request("Gaming.LedSet", "Set-LedProfileID", "<LedSetProfileIDRequestCS><profileid>3</profileid></LedSetProfileIDRequestCS>"));
            Assert.Contains("profileid&gt;3", Next(changes));
            Assert.Contains("<StatusList />", Request("Gaming.LedSet", "Read-LedProfileByID", "<LedReadProfileRequestCS><profileid>7</profileid></LedReadProfileRequestCS>"));
            Assert.Contains("<type>Logo</type>", Request("Gaming.LedSet", "Set-LedDefaultProfileByID", "<LedReadProfileRequestCS><profileid>2</profileid></LedReadProfileRequestCS>"));
            Assert.Contains("Failed", Request("Gaming.LedSet", "Set-BrightnessStatus", "<LedBrightnessRequestCS><nbrightness>5</nbrightness></LedBrightnessRequestCS>"));
            Assert.Contains("Success", Request("Gaming.LedSet", "Set-BrightnessStatus", "<LedBrightnessRequestCS><nbrightness>2</nbrightness></LedBrightnessRequestCS>"));
            Assert.Equal(2, MachineValue(@"Data\LedSettingsPlugin\Brightness", "LedBrightnessLevel"));
        }

        [Fact]
        public void NetworkBoostListTakesAndDropsPrograms()
        {
            const string Program = "<AcceProcess><GamingCommonList><GamingCommonListItem><Key>ProcessPath</Key><Value>/opt/games/racer</Value></GamingCommonListItem></GamingCommonList></AcceProcess>";
            Assert.Contains("NetworkBoostFeature", Request("Gaming.NetworkBoost", "Get-Capability"));
            Assert.Contains("<Key>FbnetFilter</Key><Value>Install</Value>", Request("Gaming.NetworkBoost", "Get-DriverStatus"));
            Assert.Contains("NetUsingProcess", Request("Gaming.NetworkBoost", "Get-NetUsingProcess"));
            Assert.Contains("Success", Request("Gaming.NetworkBoost", "Add-NetBoostList", Program));
            Assert.Contains("<Value>/opt/games/racer</Value>", Request("Gaming.NetworkBoost", "Get-ProcessInNetBoostList"));
            Assert.Contains("Success", Request("Gaming.NetworkBoost", "Delete-NetBoostList", Program));
            Assert.Contains("Failed", Request("Gaming.NetworkBoost", "Delete-NetBoostList", Program));
        }

        [Fact]
        public void GSyncAndPanelOverdriveAreSetAndRead()
        {
            Assert.Contains("HybridModeFeature", Request("Gaming.GSync", "Get-Capability"));
            Assert.Contains("Success", Request("Gaming.GSync", "Set-GSyncStatus", "<GSyncStatus><GSyncStatusSetting Status=\"on\" /></GSyncStatus>"));
            Assert.Contains("Status=\"on\"", Request("Gaming.GSync", "Get-GSyncStatus"));
            Request("Gaming.GSync", "Set-GSyncStatus", "<GSyncStatus><GSyncStatusSetting Status=\"off\" /></GSyncStatus>");
            Assert.Contains("Status=\"off\"", Request("Gaming.GSync", "Get-GSyncStatus"));

            Assert.Contains("overDriveFeature", Request("Gaming.OverDrive", "Get-Capability"));
            Assert.Contains("Success", Request("Gaming.OverDrive", "Set-OverDriveStatus", "<OverDriveStatus><Status>true</Status></OverDriveStatus>"));
            Assert.Contains("<Status>true</Status>", Request("Gaming.OverDrive", "Get-OverDriveStatus"));
        }

        [Fact]
        public void AllSystemCapabilitiesJoinTheAgents()
        {
            var capabilities = Request("Gaming.GameSystemCommon", "Get-GetAllCapability");
            foreach (var key in new[] { "ThermalModeVersion", "CpuOCfeature", "XtuService", "LedSetfeature", "FbnetFilter", "DetectGameStartfeature", "Touchpadlockfeature", "HybridModeFeature", "overDriveFeature" })
                Assert.Contains("key=\"" + key + "\"", capabilities);
        }

        [Fact]
        public void QuickSettingChangeReachesTheOtherCallersLongPoll()
        {
            const string Status = "<QuickSettingStatusRequest><Caller>Toast</Caller><FeatureName>NetworkBoost</FeatureName></QuickSettingStatusRequest>";
            Request("Gaming.GameSystemCommon", "QuickSettingSetStatus", QuickSetting("Experience", "NetworkBoost", 0));
            var toast = LongPoll("Gaming.GameSystemCommon", "RegQuickSettingStatusChangeEvent", Status);
            Assert.Contains("Success", Request("Gaming.GameSystemCommon", "QuickSettingSetStatus", QuickSetting("Experience", "NetworkBoost", 1)));
            Assert.Contains("Status&gt;1&lt;", Next(toast));
            Assert.Contains("<Status>1</Status>", Request("Gaming.GameSystemCommon", "QuickSettingGetStatus", Status));
            Assert.Equal("on", UserValue("Setting", "NetworkBoostStatus"));
            Assert.Contains("Failed", Request("Gaming.GameSystemCommon", "QuickSettingSetStatus", QuickSetting("Experience", "Turbo", 1)));
        }

        private static string QuickSetting(string caller, string feature, int status) =>
            "<QuickSettingSetStatusRequest><Caller>" + caller + "</Caller><FeatureName>" + feature + "</FeatureName><Status>" + status + "</Status></QuickSettingSetStatusRequest>";

        [Fact]
        public void AppUninstallResetsTheSettingsAndInstallAllowsOverclockingAgain()
        {
            Switch("Gaming.FanCooling", "Set-PerformanceOCSwitch", "PerformanceOCSwitch", "on");
            Switch("Gaming.FanCooling", "Set-ThermalModeAutoSwitch", "ThermalModeAutoSwitch", "on");
            SetUserValue(@"Data\AutoEnableSettings\AutoEnableKeyLock", "AutoEnableKeyLock", 1);
            Request("Gaming.Locker", "Set-LockAllKey");

            Request("AppEvents", "Handle-AppUninstall");
            Thread.Sleep(3000); // the reset runs after the answer; the shared registry helper is not safe to read meanwhile
            Assert.Equal(0, UserValue(@"Data\AutoEnableSettings\AutoEnableKeyLock", "AutoEnableKeyLock"));
            Assert.Contains("off", Request("Gaming.FanCooling", "Get-ThermalModeAutoSwitch"));
            Assert.Contains("off", Request("Gaming.FanCooling", "Get-PerformanceOCSwitch"));
            Assert.Contains("<TPstatus>Off</TPstatus>", Request("Gaming.Locker", "Get-LockStatus"));
            Assert.Equal(0, UserValue(@"Data\AutoEnableSettings\AutoEnableOC", "AutoEnableOC"));
            Assert.True(Eventually(() => !Request("Gaming.OverClock", "Set-OCStatus", OCStatusOn).Contains("Success")));

            Host.Run("event", "PelsaVex.dll", "AppMonitor", "InstallUninstall", "<AppMonitorEventReaction><Event>Install</Event></AppMonitorEventReaction>");
            Assert.True(Eventually(() => Request("Gaming.OverClock", "Set-OCStatus", OCStatusOff).Contains("Success")));
        }

        [Fact]
        public void ToastTurnOnSwitchesTheFeatureOn()
        {
            const string OffAlarm = "E1CE9A35-CAC3-479E-B62C-1D8481C7D1B6";
            Request("Gaming.GameSystemCommon", "QuickSettingSetStatus", QuickSetting("Experience", "NetworkBoost", 0));
            Assert.Contains("Success", Request("Messaging.v2", "Receive-MessageAction",
                "<NotificationAction><NotificationID>" + OffAlarm + "</NotificationID><NotificationArguments>param?choice=Turnon</NotificationArguments></NotificationAction>", "PelsaVex.dll"));
            Assert.Equal("on", UserValue("Setting", "NetworkBoostStatus"));
            Assert.Contains("Fail", Request("Messaging.v2", "Receive-MessageAction",
                "<NotificationAction><NotificationID>00000000-0000-0000-0000-000000000000</NotificationID><NotificationArguments>param?choice=Turnon</NotificationArguments></NotificationAction>", "PelsaVex.dll"));
        }

        [Fact]
        public void GameStartForcesPerformanceAndLocksTheKeysAndGameExitRestoresThem()
        {
            // The lock at a game's start (and its release) needs the companion app: its storage key.
            var storage = CompanionStorageKey();
            Registry.Users.CreateSubKey(storage).Dispose();
            var name = "racer-" + Process.GetCurrentProcess().Id;
            var program = Path.Combine(GamingSystemHost.Folder, name);
            File.Copy("/bin/sleep", program, true);
            File.WriteAllText(Environment.GetEnvironmentVariable("GAME_LIST"), name + "\n");
            try
            {
                Request("Gaming.Locker", "Set-UnLockAllKey");
                SetUserValue(@"Data\AutoEnableSettings\AutoEnableKeyLock", "AutoEnableKeyLock", 0);
                Request("Gaming.Locker", "Set-AutoStatus", "<CommonAutoStatusInformation><SettingList><Setting key=\"IsStart\">On</Setting></SettingList></CommonAutoStatusInformation>");
                Switch("Gaming.FanCooling", "Set-ThermalModeAutoSwitch", "ThermalModeAutoSwitch", "on");
                Request("Gaming.FanCooling", "Set-SmartFanMode", FanMode(2));
                // A toast was shown within the day: the game's exit queues none (the messaging plug-in stays out of this run).
                SetUserValue("Toast", "Times", DateTime.Now.ToString("yyyy-MM-dd HH:mm"));
                var game = Process.Start(program, "60");
                try
                {
                    Assert.True(Eventually(() => Request("Gaming.FanCooling", "Get-SmartFanMode").Contains("<Value>3</Value>")));
                    Assert.Contains("AppName=\"" + name + "\"", Request("Gaming.GameDetect", "Get-RunningGamelist"));
                    Assert.Equal(2, MachineValue(@"Event\FanManagerPlugin\SmartFanModeEvent", "SmartFanMode"));
                    Assert.True(Eventually(() => Request("Gaming.Locker", "Get-LockStatus").Contains("<TPstatus>On</TPstatus>")));
                }
                finally
                {
                    game.Kill();
                }
                Assert.True(Eventually(() => Request("Gaming.FanCooling", "Get-SmartFanMode").Contains("<Value>2</Value>")));
                Assert.True(Eventually(() => Request("Gaming.Locker", "Get-LockStatus").Contains("<TPstatus>Off</TPstatus>")));
            }
            finally
            {
                Registry.Users.DeleteSubKey(storage, false);
                File.Delete(Environment.GetEnvironmentVariable("GAME_LIST"));
            }
        }

        [Fact]
        public void HostEventsAreHandledAndTheRecordHotkeyReachesTheUserPlugin()
        {
            Assert.DoesNotContain("not handled", Host.Run("event", "PelsaVex.dll", "SystemEventMonitor", "UserLogin"));
            Assert.DoesNotContain("not handled", Host.Run("event", "PelsaVex.dll", "WindowMessageEventMonitor", "PowerChange"));
            Assert.DoesNotContain("not handled", Host.Run("event", "PelsaVex.dll", "WindowMessageEventMonitor", "DeviceChange",
                "<DeviceChangeEventReaction><DbtEventValue>32768</DbtEventValue><DevInterfaceClassGuid>378de44c-56ef-11d1-bc8c-00a0c91405dd</DevInterfaceClassGuid></DeviceChangeEventReaction>"));
            Assert.DoesNotContain("not handled", Host.Run("event", "PelsaVex.dll", "WindowMessageEventMonitor", "SessionChange",
                "<SessionChangeEventReaction><WtsSessionValue>6</WtsSessionValue><SessionId>1</SessionId></SessionChangeEventReaction>"));
            Assert.True(Eventually(() => File.Exists(Environment.GetEnvironmentVariable("RUNDLL32_LOG"))
                && File.ReadAllText(Environment.GetEnvironmentVariable("RUNDLL32_LOG")).Contains("HotkeyMonitor.dll,HotkeyMonitorEntry")));

            var recording = Request("Gaming.GameRecorder", "Get-Status");
            EventWaitHandle.OpenExisting(@"Global\GamingRecorderEvent").Set();
            Assert.True(Eventually(() => Request("Gaming.GameRecorder", "Get-Status") != recording));
        }

        [Fact]
        public void StartupDefaultsAreWrittenWhereMissingOnly()
        {
            using (var setting = Registry.Users.CreateSubKey(Sid + @"\" + GamingReg + @"\Setting"))
            {
                setting.DeleteValue("OptimizerStatus", false);
                setting.SetValue("IntelligenceAutoGameStatus", "on");
            }
            using (var acdc = Registry.LocalMachine.CreateSubKey(GamingReg + @"\Event\Common\ACDCModeChangeEvent"))
                acdc.DeleteValue("ACDCMode", false);

            var plugin = PluginBroker.GetPlugin(PluginBroker.FindAssembly("Gaming.OverClock"));
            plugin.GetType().GetMethod("InitReg").Invoke(plugin, null);

            Assert.Equal("off", UserValue("Setting", "OptimizerStatus"));
            Assert.Equal("on", UserValue("Setting", "IntelligenceAutoGameStatus"));
            using (var acdc = Registry.LocalMachine.OpenSubKey(GamingReg + @"\Event\Common\ACDCModeChangeEvent"))
                Assert.Equal(RegistryValueKind.DWord, acdc.GetValueKind("ACDCMode"));
        }
    }
}
