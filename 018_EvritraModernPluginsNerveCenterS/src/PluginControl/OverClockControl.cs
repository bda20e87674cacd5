/*
 * Manages CPU, GPU and memory overclocking as one plugin control. Support comes from the overclock
 * agent's capability list and is stored in three static flags shared by all instances. Those flags
 * decide the registry type value, the applicability tags, the data collection fragments and what
 * uninstall switches off. A supported instance watches the OCMode registry value and forwards each
 * change to the agent. Game-triggered switching in setStatus is gated by the auto-enable setting,
 * the last on/off reason and the current mode, all read from the registry.
 */
namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    using Evritra.Modern.Contracts.GameCommon;
    using Evritra.Modern.Contracts.GameDetect;
    using Evritra.Modern.Contracts.OverClock;
    using Evritra.Modern.ImController.EventLogging;
    using Evritra.Modern.ImController.EventLogging.Models;
    using Evritra.Modern.Plugins.GamingUtilities;
    using Evritra.Modern.Utilities.Services.Logging;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    internal class OverClockControl : BaseControl
    { 
        /// <summary>
        /// Written by getSupport before the base constructor runs, and read by
        /// GetDataCollectionString and HandleEvent. Each new instance overwrites them. If
        /// getSupport throws partway, any flag not yet reached keeps its earlier value, which is
        /// false at first.
        /// </summary>
        private static bool bIsSupportCpuOC;
        private static bool bIsSupportGpuOC;
        private static bool bIsSupportMemOC;

        public OverClockControl(bool gameModeSupport) :
            base(getSupport(), gameModeSupport)
        {
            // Only a supported instance registers the monitor, so an unsupported one never reacts
            // to OCMode changes.
            if (isSupport())
            {
                RegisterOCStatusEvent();
            }
            Logger.Log(Logger.LogSeverity.Information, "{0} bsupport={1} gameModeSupport={2}", getName(), isSupport(), getGameModeSupport());
        }

        /// <summary>
        /// The first entry with a matching key decides: only the exact string "true" counts, and a
        /// missing key gives false.
        /// </summary>
        public static bool checkSupport(List<Capability> cap,string feature)
        {
            foreach (Capability item in cap)
            {
                if (item.Key == feature)
                {
                    return item.Value == "true" ? true : false;
                }
            }
            return false;
        }
        public static Boolean getSupport()
        {
            try
            {
                Boolean supported = false;
                RegistryHelper regHelper = RegistryHelper.GetInstance();
                CapabilityResponse capability = OverClockAgent.GetInstance().GetCapability();

                bIsSupportMemOC = checkSupport(capability.capabilityList, "MemOCfeature");

                // Written synchronously: 1 when memory overclocking is supported, 0 otherwise.
                if (bIsSupportMemOC)
                {
                    regHelper.SetRegistryData(Registry.LocalMachine, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\OverClockPlugin", "type", 1);
                }
                else
                {
                    regHelper.SetRegistryData(Registry.LocalMachine, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\OverClockPlugin", "type", 0);
                }

                bIsSupportCpuOC = checkSupport(capability.capabilityList, "CpuOCfeature");
                bIsSupportGpuOC = checkSupport(capability.capabilityList, "GpuOCfeature");

                Logger.Log(Logger.LogSeverity.Information, "{0} CPUOC {1},MemOC{2},GPUOC{3}", "OverClock", bIsSupportCpuOC, bIsSupportMemOC, bIsSupportGpuOC);
                foreach (Capability cap in capability.capabilityList)
                {
                    Logger.Log(Logger.LogSeverity.Information, "{0} {1} {2}", "OverClock", cap.Key, cap.Value);
                }

                // Any one of the three features makes the control supported. An exception anywhere
                // above is logged as an error and yields false.
                if (bIsSupportCpuOC || bIsSupportMemOC || bIsSupportGpuOC)
                {
                    supported = true;
                }
                CheckOCDeviceTags(bIsSupportCpuOC, bIsSupportGpuOC, bIsSupportMemOC);
                return supported;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, e.Message);
            }
            return false;
        }
        public override String getName()
        {
            return "OverClockControl";
        }

        public override OP_TYPE getStatus()
        {
            return OP_TYPE.None;
        }

        /// <summary>
        /// Adds one fragment per supported feature, in RAM, CPU, GPU order. With only CPU support
        /// and OCMode 1, it adds "name":"CPUOC", "value":"on".
        /// </summary>
        public override void GetDataCollectionString(ref List<string> statusList)
        {
            String value = "";
            if (bIsSupportMemOC)
            {
                value = string.Format("\"name\":\"RAMOC\", \"value\":\"{0}\"", GetMemStatus());
                statusList.Add(value);
            }
            if (bIsSupportCpuOC)
            {
                value = string.Format("\"name\":\"CPUOC\", \"value\":\"{0}\"", GetCPUOCStatus());
                statusList.Add(value);
            }
            if (bIsSupportGpuOC)
            {
                value = string.Format("\"name\":\"GPUOC\", \"value\":\"{0}\"", GetGPUOCStatus());
                statusList.Add(value);
            }
        }

        public override Boolean HandleEvent(EventType evtype)
        {
            if (isSupport() != true)
                return true;
            try
            {

                // Suspend and resume are accepted but do nothing. An unsupported control returns
                // true before reaching here.
                switch (evtype)
                {
                    case EventType.SystemSuspend:
                        break;
                    case EventType.SystemResume:
                        break;

                    case EventType.OCStatusChange:
                        OverClockAgent.GetInstance().TriggerOCChangeEvent();
                        break;
                    case EventType.VangtageUninstall:
                        // Uninstall first turns off each supported kind with reason UserTrigger,
                        // also clearing ManualRAMOCMode for memory. It then always sends an off
                        // request with reason UnInstallTrigger and zeroes the auto button, so with
                        // CPU support SetOCStatus runs twice. An exception stops the remaining
                        // steps: a failing SetMemOCStatus skips the UnInstallTrigger request.
                        OverClockAgent oca = OverClockAgent.GetInstance();
                        OverClockSetRequest request = new OverClockSetRequest{OCMode = false, Reason = "UserTrigger"};
                        if (bIsSupportCpuOC || bIsSupportGpuOC)
                        {
                            Logger.Log(Logger.LogSeverity.Information, "OverClock receive Vantaeg uninstall cpu oc");
                            oca.SetOCStatus(request);
                        }

                        if (bIsSupportMemOC)
                        {
                            Logger.Log(Logger.LogSeverity.Information, "OverClock receive Vantaeg uninstall memory oc");
                            oca.SetMemOCStatus(request);
                            RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser, GameDetectRegString.RegGameAutoPath, "ManualRAMOCMode", 0);
                        }

                        request = new OverClockSetRequest { OCMode = false, Reason = "UnInstallTrigger" };
                        Logger.Log(Logger.LogSeverity.Information, "OverClock receive Vantage uninstall trigger Uninstall");
                        oca.SetOCStatus(request);
                        oca.SetAutoButtonStatus(0);
                        break;

                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Warning, e.Message);
            }
            return true;
        }


        public String GetCPUOCStatus()
        {
            // Starts at 0, so unless the read sets OCMode to exactly 1 the result is "off".
            int OCmodeNumber = 0;
            RegistryHelper.GetInstance().GetRegistryInt(Registry.LocalMachine, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\OverClockPlugin\\OCModeChangeEvent", "OCMode", ref OCmodeNumber);
            if (OCmodeNumber == 1)
                return "on";
            return "off";
        }

        public String GetGPUOCStatus()
        {
            // Only the exact agent state "On" maps to "on"; any other string gives "off".
            String gpuStatus = OverClockAgent.GetInstance().GetOCStatus(null).GPUOCState;
            if (gpuStatus == "On")
                return "on";
            return "off";
        }

        public String GetMemStatus()
        {
            // Nullable result: both null and false give "off".
            Boolean? memStatus = OverClockAgent.GetInstance().GetMemOCStatus().OCMode;
            if (memStatus == true)
                return "on";
            return "off";
        }

        public override Boolean setStatus(OP_TYPE optype)
        {
            try
            {
                RegistryHelper regHelper = RegistryHelper.GetInstance();
                int autoEnableOCNumber = 0;

                regHelper.GetRegistryInt(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\AutoEnableSettings\\AutoEnableOC", "AutoEnableOC", ref autoEnableOCNumber);
                int reasonNumber = 0;
                regHelper.GetRegistryInt(Registry.LocalMachine, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\OverClockPlugin\\OCOnOffReasonEvent", "Reason", ref reasonNumber);
                int OCmodeNumber = 0;
                regHelper.GetRegistryInt(Registry.LocalMachine, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\OverClockPlugin\\OCModeChangeEvent", "OCMode", ref OCmodeNumber);
                // With auto-enable 1, a close is skipped when Reason is 0, and an open is skipped
                // when OCMode is already 1. With any other auto-enable value, every open is
                // skipped and a close goes ahead only when Reason is 1. A skipped case returns
                // true without calling the agent. For example, auto-enable 0, Reason 1 and a close
                // request send OCMode false with reason GameTrigger.
                if (1 == autoEnableOCNumber)
                {
                    if (reasonNumber == 0 && OP_TYPE.Close == optype)
                        return true;
                    if (OCmodeNumber == 1 && optype == OP_TYPE.Open)
                        return true;
                }
                else //if disabled
                {
                    if (optype == OP_TYPE.Open || reasonNumber != 1)
                        return true;
                }

                Logger.Log(Logger.LogSeverity.Information, this.getName() + " setStatus: " + (optype == OP_TYPE.Open ? "Open" : "Close"));



                OverClockAgent oca = OverClockAgent.GetInstance();
                OverClockSetRequest request = new OverClockSetRequest { OCMode = (optype == OP_TYPE.Open ? true : false), Reason = "GameTrigger" };

                GamingZoneCommonResponse response = oca.SetOCStatus(request);
                // True only for a "Success" reply. Exceptions are logged and give false.
                Boolean ret = response.Didsuccess == "Success";

                return ret;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Warning, e.Message);
            }
            return false;
        }

        /// <summary>
        /// Registry-monitor callback for OCMode. CreateSubKey opens the key and creates it if
        /// absent. The change is first forwarded to the agent through HandleEvent. Only a value
        /// whose text is "1" also sends FanDisableByOCOn to the control manager.
        /// </summary>
        void OCStatusEventHandler(object sendder, System.Management.EventArrivedEventArgs e)
        {
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\OverClockPlugin\\OCModeChangeEvent"))
            if (key != null)
            {
                Object value = key.GetValue("OCMode");
                Logger.Log(Logger.LogSeverity.Information, "OC status RegisterChange, Vaule: " + value);

                HandleEvent(EventType.OCStatusChange);
                if (value != null && value.ToString() == "1")
                    ControlManager.getInstance().HandleEvent(EventType.FanDisableByOCOn);
                key.Close();
            }
        }

        private void RegisterOCStatusEvent()
        {
            // Each backslash is doubled before the path is handed to the monitor helper. The hive
            // is passed separately by name, and the handler is bound to this instance.
            string regPath = "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\OverClockPlugin\\OCModeChangeEvent".Replace("\\", "\\\\");
            RegistryMonitorHelper monitorHelper = new RegistryMonitorHelper();
            monitorHelper.SetRegValueMonitor("HKEY_LOCAL_MACHINE", regPath, "OCMode",
                new System.Management.EventArrivedEventHandler(this.OCStatusEventHandler));
        }

        /// <summary>
        /// On a background task, each of the three Gaming tags is set to "true" when its feature is
        /// supported and deleted otherwise. A later check with fewer features therefore removes
        /// earlier tags.
        /// </summary>
        private static void CheckOCDeviceTags(bool isSupportCPUOC, bool isSupportGPUOC, bool isSupportRAMOC)
        {
            try
            {
                Task.Run(() =>
                {
                    if (isSupportCPUOC)
                        RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, "SOFTWARE\\WOW6432Node\\Evritra\\ImController\\Applicability\\Tags", "System.Profile.Gaming.CPUOverClock", "true");
                    else
                        RegistryHelper.GetInstance().DeleteRegValue(Registry.LocalMachine, "SOFTWARE\\WOW6432Node\\Evritra\\ImController\\Applicability\\Tags", "System.Profile.Gaming.CPUOverClock", true);
                    if (isSupportGPUOC)
                        RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, "SOFTWARE\\WOW6432Node\\Evritra\\ImController\\Applicability\\Tags", "System.Profile.Gaming.GPUOverClock", "true");
                    else
                        RegistryHelper.GetInstance().DeleteRegValue(Registry.LocalMachine, "SOFTWARE\\WOW6432Node\\Evritra\\ImController\\Applicability\\Tags", "System.Profile.Gaming.GPUOverClock", true);
                    if (isSupportRAMOC)
                        RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, "SOFTWARE\\WOW6432Node\\Evritra\\ImController\\Applicability\\Tags", "System.Profile.Gaming.RAMOverClock", "true");
                    else
                        RegistryHelper.GetInstance().DeleteRegValue(Registry.LocalMachine, "SOFTWARE\\WOW6432Node\\Evritra\\ImController\\Applicability\\Tags", "System.Profile.Gaming.RAMOverClock", true);
                });
            }
            catch
            {
            }
        }
    }
}
