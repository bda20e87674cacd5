using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Win32;
using Xunit;

namespace Backend.Tests
{
    /// <summary>
    /// 009's jobs through the host stand-in and PluginEntry. Each test starts from a fresh machine: the power schemes and
    /// the USB-charging device of the native stand-ins (files beside the tests), no agenda file, no scheduled task.
    /// </summary>
    public class PowerPlanTests
    {
        private const string Contract = "SystemManagement.PowerProfile";
        private const string Plugin = "Evritra.Modern.Plugins.ThinkDPMPlugin.dll";
        private static readonly string Here = Path.GetDirectoryName(typeof(PowerPlanTests).Assembly.Location);
        private static readonly string AgendaFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Evritra", "ImController", "SystemPluginData", "ThinkDPMPlugin", "PowerAgenda");
        private static readonly string TaskFolder = Path.Combine(Path.GetTempPath(), "Tasks", "DPMPlugin");

        public PowerPlanTests()
        {
            File.Delete(Path.Combine(Here, "powrprof.store"));
            File.Delete(Path.Combine(Here, "usbcharge.store"));
            foreach (var folder in new[] { AgendaFolder, TaskFolder })
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            Registry.CurrentUser.DeleteSubKeyTree(@"SOFTWARE\Evritra\PWRMGRV", false);
        }

        /// <summary>The data of the final response.</summary>
        private static XElement Request(string command, string payload = "")
        {
            var output = Host.Run("request", Contract, command, payload);
            var line = output.Split('\n').Last(l => l.StartsWith("response: "));
            var data = XElement.Parse(line.Substring("response: ".Length)).Descendants("Data").SingleOrDefault();
            Assert.True(data != null, output);
            return XElement.Parse(data.Value);
        }

        private static XElement SetPlan(string fields) => Request("Set-PowerPlan", "<PowerProfileRequest>" + fields + "</PowerProfileRequest>");

        private static string Plan(XElement all, string name) =>
            string.Join(",", all.Descendants("PowerPlan").Single(p => (string)p.Element("Name") == name).Elements().Skip(1).Select(e => e.Value));

        private static string Active() => (string)Request("Get-PowerPlan").Element("ActivePowerPlanName");

        private static void Event(string monitor, string trigger, string payload) => Host.Run("event", Plugin, monitor, trigger, payload);

        private static void Scheduler(string id, string phase) => Registry.SetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Evritra\DPMPlugin\Scheduler", id, phase);

        private static void RunAgenda(string id) => Event("RegistryEventMonitor", "RegistryChange",
            $@"<RegistryEventReaction><KeyPath>SOFTWARE\Evritra\DPMPlugin\Scheduler</KeyPath><ValueName>{id}</ValueName></RegistryEventReaction>");

        private static XElement SetAgendas(string agendas) => Request("Set-PowerAgenda", "<PowerAgendaTaskList><TaskList>" + agendas + "</TaskList></PowerAgendaTaskList>");

        private static string Agenda(string id, string operation, string fields) =>
            $"<PowerAgenda><ID>{id}</ID><Operation>{operation}</Operation>{fields}</PowerAgenda>";

        private const string Timeouts = "<HDDTimeoutMinutesAC>10</HDDTimeoutMinutesAC><HiberTimeoutMinutesAC>60</HiberTimeoutMinutesAC><SuspendTimeoutMinutesAC>30</SuspendTimeoutMinutesAC><VideoTimeoutMinutesAC>5</VideoTimeoutMinutesAC>";

        [Fact]
        public void CapabilitiesListPlansAgendasAndTheChargingTheDeviceSupports()
        {
            var keys = Request("Get-Capability").Descendants("Capability").Where(c => c.Value == "True").Select(c => (string)c.Attribute("key"));
            Assert.Equal("IsPowerAgendaCapable,IsPowerPlanCapable,IsUSBChargingCapable,IsUSBRapidChargingCapable", string.Join(",", keys));
        }

        [Fact]
        public void UsbChargingModesAreSetAndReadBack()
        {
            string Modes(XElement r) => r.Element("USBChargingModeStatus").Value + "," + r.Element("USBRapidChargingModeStatus").Value;
            Assert.Equal("Disable,Disable", Modes(Request("Get-USBChargingMode")));
            Request("Set-USBChargingMode", "<PowerProfileRequest><USBChargingModeStatus>Enable</USBChargingModeStatus><USBRapidChargingModeStatus>Enable</USBRapidChargingModeStatus></PowerProfileRequest>");
            Assert.Equal("Enable,Enable", Modes(Request("Get-USBChargingMode")));
            Assert.Equal("Enable,Disable", Modes(Request("Set-USBChargingMode", "<PowerProfileRequest><USBRapidChargingModeStatus>Disable</USBRapidChargingModeStatus></PowerProfileRequest>")));
        }

        [Fact]
        public void NewPlanBecomesActiveAndModifyRenamesIt()
        {
            SetPlan("<PowerPlanAction>NewPowerPlan</PowerPlanAction><NewPowerPlanName>Quiet</NewPowerPlanName><CpuSpeed>Medium</CpuSpeed><BrightNess>40</BrightNess>" + Timeouts);
            var plan = Request("Get-PowerPlan");
            Assert.Equal("Quiet,10,60,30,5", string.Join(",", new[] { "ActivePowerPlanName", "HDDTimeoutMinutesAC", "HiberTimeoutMinutesAC", "SuspendTimeoutMinutesAC", "VideoTimeoutMinutesAC" }.Select(n => plan.Element(n).Value)));
            var all = SetPlan("<PowerPlanAction>ModifyPowerPlan</PowerPlanAction><PowerPlanName>Quiet</PowerPlanName><NewPowerPlanName>Silent</NewPowerPlanName><CpuSpeed>Low</CpuSpeed><BrightNess>30</BrightNess>" + Timeouts);
            Assert.Equal("30,60,10,5,3,30", Plan(all, "Silent"));
            Assert.Equal("Silent", (string)Request("Get-AllPowerPlans").Element("ActivePowerPlan"));
        }

        [Fact]
        public void GivenTimeoutsGoToTheActivePlanBeforeItChangesAndTheOthersStay()
        {
            SetPlan(Timeouts);
            var all = SetPlan("<HDDTimeoutMinutesAC>7</HDDTimeoutMinutesAC><VideoTimeoutMinutesAC>4</VideoTimeoutMinutesAC><ActivePowerPlanName>Power saver</ActivePowerPlanName>");
            Assert.Equal("Power saver", (string)all.Element("ActivePowerPlan"));
            Assert.Equal("30,60,7,4,0,0", Plan(all, "Balanced"));
        }

        [Fact]
        public void ExportedPlansComeBackOnImportAndTheActivePlanIsNotDeleted()
        {
            var file = Path.Combine(Here, "plans.xml");
            SetPlan("<PowerPlanAction>NewPowerPlan</PowerPlanAction><NewPowerPlanName>Quiet</NewPowerPlanName><CpuSpeed>High</CpuSpeed><BrightNess>40</BrightNess>" + Timeouts);
            SetPlan($"<PowerPlanAction>ExportPowerPlan</PowerPlanAction><FilePath>{file}</FilePath>");
            var kept = SetPlan("<PowerPlanAction>DeletePowerPlan</PowerPlanAction><PowerPlanName>Quiet</PowerPlanName>");
            Assert.Single(kept.Descendants("Name"), n => n.Value == "Quiet");
            SetPlan("<ActivePowerPlanName>Balanced</ActivePowerPlanName>" + Timeouts);
            var deleted = SetPlan("<PowerPlanAction>DeletePowerPlan</PowerPlanAction><PowerPlanName>Quiet</PowerPlanName>");
            Assert.DoesNotContain(deleted.Descendants("Name"), n => n.Value == "Quiet");
            var imported = SetPlan($"<PowerPlanAction>ImportPowerPlan</PowerPlanAction><FilePath>{file}</FilePath>");
            Assert.Equal("30,60,10,5,1,40", Plan(imported, "Quiet"));
            Assert.Equal("0,0,0,0,0,0", Plan(SetPlan("<PowerPlanAction>RestorePowerPlan</PowerPlanAction><PowerPlanName>Balanced</PowerPlanName>"), "Balanced"));
        }

        [Fact]
        public void ButtonActionPasswordAndDimOnLockAreSetAndPerformanceIsComputed()
        {
            var all = SetPlan("<PowerPlanAction>SettingPowerButtonAction</PowerPlanAction><PowerButtonAction>Hibernate</PowerButtonAction><PasswordOnStandby>Yes</PasswordOnStandby><DbcOnLockEvent>Yes</DbcOnLockEvent>");
            Assert.Equal("Hibernate,Yes,Yes", string.Join(",", new[] { "PowerButtonAction", "PasswordOnStandby", "DbcOnLockEvent" }.Select(n => all.Element(n).Value)));
            var usage = SetPlan("<PowerPlanAction>ComputePowerPerformance</PowerPlanAction><CpuSpeed>Maximum</CpuSpeed><BrightNess>50</BrightNess>");
            Assert.Equal("100,95,85", string.Join(",", new[] { "Performance", "Temperature", "PowerUsage" }.Select(n => usage.Element(n).Value)));
        }

        [Fact]
        public void ARequestWithoutItsValuesIsRefused()
        {
            var output = Host.Run("request", Contract, "Set-PowerPlan", "<PowerProfileRequest><PowerPlanAction>NewPowerPlan</PowerPlanAction><NewPowerPlanName>Bad</NewPowerPlanName></PowerProfileRequest>");
            Assert.Contains("<Error>", output);
            Assert.DoesNotContain(Request("Get-AllPowerPlans").Descendants("Name"), n => n.Value == "Bad");
        }

        [Fact]
        public void AgendasStartWithNoFileAndAreAddedModifiedAndDeletedWithTheirSchedules()
        {
            Assert.Empty(Request("Get-PowerAgenda").Descendants("PowerAgenda"));
            SetAgendas(Agenda("night", "Add", "<AgendaAction>SwitchToPowerPlan</AgendaAction><Frequency>Weekly</Frequency><DaysOfWeek>Monday,Friday</DaysOfWeek><StartTime>2026-12-18T22:00:00</StartTime><EndTime>2026-12-19T06:00:00</EndTime><Param>Power saver</Param>")
                + Agenda("dim", "Add", "<AgendaAction>SetToBrightnessLevel</AgendaAction><Frequency>Daily</Frequency><StartTime>2026-12-18T20:00:00</StartTime><Param>25</Param>"));
            Assert.True(File.Exists(Path.Combine(AgendaFolder, "DPMPlugIn_PowerAgendas.xml")));
            Assert.Equal("dim_Start,night_End,night_Start", string.Join(",", Directory.GetFiles(TaskFolder).Select(Path.GetFileName).OrderBy(n => n)));
            Assert.Contains("<Friday />", File.ReadAllText(Path.Combine(TaskFolder, "night_Start")));

            SetAgendas(Agenda("dim", "Modify", "<Enabled>Disabled</Enabled><Param>35</Param>"));
            var dim = Request("Get-PowerAgenda").Descendants("PowerAgenda").Single(a => (string)a.Element("ID") == "dim");
            Assert.Equal("Disabled,35", dim.Element("Enabled").Value + "," + dim.Element("Param").Value);
            Assert.Contains("<Enabled>false</Enabled>", File.ReadAllText(Path.Combine(TaskFolder, "dim_Start")));

            var left = SetAgendas(Agenda("night", "Delete", ""));
            Assert.Equal("dim", string.Join(",", left.Descendants("ID").Select(i => i.Value)));
            Assert.False(File.Exists(Path.Combine(TaskFolder, "night_Start")));
        }

        [Fact]
        public void AgendaExceptionsAreSetAndReadBack()
        {
            Assert.Empty(Request("Get-PowerAgendaException").Descendants("Program"));
            Request("Set-PowerAgendaException", "<PowerAgendaExceptionRequest><Exceptions><ExceptionList><Program>game.exe</Program><Program>player.exe</Program></ExceptionList></Exceptions></PowerAgendaExceptionRequest>");
            Assert.Equal("game.exe,player.exe", string.Join(",", Request("Get-PowerAgendaException").Descendants("Program").Select(p => p.Value)));
        }

        [Fact]
        public void SchedulerValueRunsTheAgendaAndItsEndRestoresUnlessAnExceptionRuns()
        {
            SetAgendas(Agenda("night", "Add", "<AgendaAction>SwitchToPowerPlan</AgendaAction><Enabled>Enabled</Enabled><StartTime>2026-12-18T22:00:00</StartTime><EndTime>2026-12-19T06:00:00</EndTime><Param>Power saver</Param>"));
            Scheduler("night", "Start");
            Event("RegistryEventMonitor", "RegistryChange", @"<RegistryEventReaction><KeyPath>SOFTWARE\Evritra\Other</KeyPath><ValueName>night</ValueName></RegistryEventReaction>");
            Assert.Equal("Balanced", Active());
            RunAgenda("night");
            Assert.Equal("Power saver", Active());
            Scheduler("night", "End");
            RunAgenda("night");
            Assert.Equal("Balanced", Active());

            Request("Set-PowerAgendaException", $"<PowerAgendaExceptionRequest><Exceptions><ExceptionList><Program>{Process.GetCurrentProcess().ProcessName}.exe</Program></ExceptionList></Exceptions></PowerAgendaExceptionRequest>");
            Scheduler("night", "Start");
            RunAgenda("night");
            Assert.Equal("Balanced", Active());
            Request("Set-PowerAgendaException", "<PowerAgendaExceptionRequest><Exceptions><ExceptionList /></Exceptions></PowerAgendaExceptionRequest>");
        }

        [Fact]
        public void LockDimsTheScreenAndUnlockRestoresWhatLockSaved()
        {
            string BrightnessAndDisk() => string.Join(",", new[] { "Bright_AC", "HDDTimeout_AC" }.Select(n => Request("Get-AllPowerPlans").Descendants("PowerPlan").First().Element(n).Value));
            void Session(int value) => Event("WindowMessageEventMonitor", "SessionChange", $"<SessionChangeEventReaction><WtsSessionValue>{value}</WtsSessionValue></SessionChangeEventReaction>");
            SetPlan("<PowerPlanAction>ModifyPowerPlan</PowerPlanAction><PowerPlanName>Balanced</PowerPlanName><BrightNess>70</BrightNess>" + Timeouts);

            Session(7);
            Assert.Equal("70,10", BrightnessAndDisk());

            SetPlan("<PowerPlanAction>SettingPowerButtonAction</PowerPlanAction><DbcOnLockEvent>Yes</DbcOnLockEvent>");
            Session(7);
            Assert.Equal("0,0", BrightnessAndDisk());
            Session(8);
            Assert.Equal("70,10", BrightnessAndDisk());
        }
    }
}
