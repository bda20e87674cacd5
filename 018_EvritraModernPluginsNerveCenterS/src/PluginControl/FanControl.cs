/*
 * Handles fan and thermal modes. FanControl learns during construction whether the fan agent
 * reports a ThermalModeVersion capability and stores that version in static fields. It then picks
 * a thermal strategy object (Thermal3, Thermal4 or the default BaseThermal), and setStatus,
 * setStatusWithGamelist and HandleEvent delegate to that object. On the supported path it watches
 * two registry values through RegistryMonitorHelper and forwards changes to the owner's callback.
 * It also publishes the version as an applicability tag on a background task; without the
 * capability it deletes the tag instead.
 */
using Evritra.Modern.Contracts.OverClock;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    /// <summary>
    /// Default thermal strategy. Handle does nothing and both status setters report success without
    /// acting, so subclasses override whatever their version supports.
    /// </summary>
    internal class BaseThermal
    {
        [DllImport("GpuThermalSetting.dll", EntryPoint = "HandleRequest", CallingConvention = CallingConvention.Cdecl)]
        public static extern int GPUThermalHandleRequest(int nModule);

        public virtual void Init()
        {
            // Logged at Error severity, so a machine that falls back to this default class leaves
            // a visible trace in the log.
            Logger.Log(Logger.LogSeverity.Error, "BaseThermal Init()");
        }
        public virtual void Handle(EventType evtype)
        {}

        public virtual bool SetStatus(OP_TYPE optype)
        {
            return true;
        }

        public virtual bool setStatusWithGamelist(OP_TYPE optype, Contracts.GameDetect.GetRunningGamelistResponse gamelist)
        {
            return true;
        }

        /// <summary>
        /// Sends an overclock on/off request through the shared OverClockAgent instance, always
        /// with the reason "UserTrigger".
        /// </summary>
        public void SetOCStatus(bool bOpen)
        {
            OverClockSetRequest request = new OverClockSetRequest
            {
                OCMode = bOpen,
                Reason = "UserTrigger"
            };
            OverClockAgent.GetInstance().SetOCStatus(request);
        }

        /// <summary>
        /// Returns true only when GetSystemPowerStatus reports the AC line as Online. Offline,
        /// unknown, or an exception (which is logged) all give false.
        /// </summary>
        public bool IsAC()
        {
            try
            {
                if (Win32.GetSystemPowerStatus()._ACLineStatus == Win32.ACLineStatus.Online)
                {
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "BaseTheraml IsAC GetSystemPowerStatus throw {0}", e.Message);
            }
            return false;
        }
    }

    /// <summary>
    /// Smart Fan and Fn-E keyboard fanmode feature
    /// </summary>
    internal class FanControl : BaseControl
    {
        /// <summary>
        /// Assigned only on the smart-fan path of the constructor; otherwise it remains null.
        /// </summary>
        private BaseThermal thermal;

        /// <summary>
        /// Written by getSupport from the capability value. Values 1 to 3 select Thermal3, 4
        /// selects Thermal4, and anything else selects BaseThermal.
        /// </summary>
        static private Int32 m_TheramalModeVer;
        /// <summary>
        /// Static and set only by getSupport, so once any instance has found the capability the
        /// flag stays true.
        /// </summary>
        static private bool m_IsSupportSmartFan;


        /// <summary>
        /// Static map from the numeric setting status, as a string, to a display name. It is
        /// rebuilt by every constructor, so GetSmartFanModule needs at least one FanControl to have
        /// been created first.
        /// </summary>
        static private Dictionary<String, String> m_SmartFanModeMap;

        /// <summary>
        /// Owner-supplied callback that receives the registry-driven events. It may be null, which
        /// is why the handlers call it with ?.Invoke.
        /// </summary>
        private Func<EventType, bool> m_FuncHandleEvent;

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="gameModeSupport">support game mode or not</param>
        public FanControl(bool gameModeSupport, Func<EventType, bool> handleEvent) : base(getSupport(), gameModeSupport)
        {
            m_FuncHandleEvent = handleEvent;
            m_SmartFanModeMap = new Dictionary<string, string>();
            m_SmartFanModeMap.Add("1", "Silence");
            m_SmartFanModeMap.Add("2", "Balance");
            m_SmartFanModeMap.Add("3", "Performance");
            // isSupportSmart reads the static flag that getSupport set while the base constructor
            // ran, just before this body.
            if (isSupportSmart())
            {
                // Both registry monitors are registered only when the capability exists.
                RegisterSettingStatusEven();
                RegisterRealStatusEven();

                // For example, a reported version of 2 creates Thermal3(2) and 4 creates Thermal4,
                // while 0, 5 or a negative value fall back to BaseThermal.
                if (m_TheramalModeVer > 0 && m_TheramalModeVer <= 3)
                {
                    thermal = new Thermal3(m_TheramalModeVer);
                }
                else if (m_TheramalModeVer == 4)
                {
                    thermal = new Thermal4();
                }
                else
                {
                    thermal = new BaseThermal();
                }
                thermal.Init();

                // The registry write runs on a thread-pool task so construction does not wait for
                // it, and failures there are not seen by the constructor.
                System.Threading.Tasks.Task.Run(
                    () =>
                    {
                        
                            // Version 1 gives "2.0", 2 and 3 give "3.0", and 4 gives "4.0". Any
                            // other value gives the marker "false", and then no tag is written.
                            string sTheramalModeVer = (m_TheramalModeVer == 1) ? "2.0" : (m_TheramalModeVer == 2) || (m_TheramalModeVer == 3) ? "3.0" : (m_TheramalModeVer == 4) ? "4.0" : "false";
                        if(sTheramalModeVer != "false")
                        {
                            RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", "System.Profile.Gaming.ThermalMode", sTheramalModeVer);
                        }
                    }
                );
            }
            else
            {
                // Without the capability the ThermalMode tag is removed synchronously, on the
                // constructor's own thread.
                RegistryHelper.GetInstance().DeleteRegValue(Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", "System.Profile.Gaming.ThermalMode", true);
            }
        }

        /// <summary>
        /// Looks for the first capability entry keyed ThermalModeVersion; the ?. test skips null
        /// list items. A missing entry or any exception, such as a null list or an unparsable
        /// value, is logged and gives false.
        /// </summary>
        public static bool getSupport()
        {
            try
            {
                var requestFan = FanAgent.GetInstance().GetCapability().capabilityList.FirstOrDefault(
                            p => p?.Key == "ThermalModeVersion");
                if (requestFan != null)
                {
                    m_IsSupportSmartFan = true;
                    m_TheramalModeVer = Int32.Parse(requestFan.Value);
                    return true;
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "fan getSupport " + e.Message);
            }
            return false;
        }

        /// <summary>
        /// Is support SMART feature
        /// </summary>
        /// <returns></returns>
        public static bool isSupportSmart()
        {
            return m_IsSupportSmartFan;
        }

        /// <summary>
        /// Get Thermal status
        /// </summary>
        /// <returns></returns>
        public static String GetSmartFanModule()
        {
            // Casts the agent's current setting to an integer and looks up its string form. For
            // example, 2 gives "Balance", while 0 or any unmapped value gives an empty string.
            Int32 SmartFanMode = (Int32)FanAgent.GetInstance().GetSettingStatus();
            if (m_SmartFanModeMap.ContainsKey(SmartFanMode.ToString()))
            {
                return m_SmartFanModeMap[SmartFanMode.ToString()];
            }
            return "";
        }

        /// <summary>
        /// Get feature name. FanControl
        /// </summary>
        /// <returns></returns>
        public override string getName()
        {
            return "FanControl";
        }

        /// <summary>
        /// Not in use
        /// </summary>
        /// <returns></returns>
        public override OP_TYPE getStatus()
        {
            return OP_TYPE.None ;
        }

        /// <summary>
        /// Forwards to the chosen thermal strategy; the BaseThermal default returns true without
        /// acting.
        /// </summary>
        public override bool setStatusWithGamelist(OP_TYPE optype, Contracts.GameDetect.GetRunningGamelistResponse gamelist)
        {
            return thermal.setStatusWithGamelist(optype, gamelist);
        }

        /// <summary>
        /// Handle system event
        /// </summary>
        /// <param name="evtype">event type</param>
        /// <returns></returns>
        public override bool HandleEvent(EventType evtype)
        {
            // Always returns true, because the thermal object's Handle returns nothing.
            Logger.Log(Logger.LogSeverity.Info, getName() + " HandleEvent: {0}", evtype);
            thermal.Handle(evtype);
          
           return true;
        }

        /// <summary>
        /// Not in use
        /// </summary>
        /// <param name="optype"></param>
        /// <returns></returns>
        public override bool setStatus(OP_TYPE optype)
        {
            // Delegates to the thermal strategy and returns its result.
            return thermal.SetStatus(optype);
        }

        /// <summary>
        /// Collect Current SmartFan status
        /// </summary>
        /// <param name="statusList"></param>
        public override void GetDataCollectionString(ref List<string> statusList)
        {
            if (isSupportSmart())
            {
                // Appends a name/value fragment in JSON style; for example, setting 3 gives
                // "name":"ThermalMode", "value":"Performance". Nothing is added when smart fan is
                // unsupported.
                string sThermalMode = string.Format("\"name\":\"ThermalMode\", \"value\":\"{0}\"", GetSmartFanModule());
                statusList.Add(sThermalMode);
            }
            return;
        }

        /// <summary>
        /// Handle smart fan mode change event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SettingStatusEventHandler(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // CreateSubKey opens the key, creating it if it is absent. The owner is then sent
                // SmartFanModeChange whenever the key opens, whatever value it holds.
                RegistryKey keyStatus = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\FanManagerPlugin\SmartFanModeEvent");
                if (keyStatus != null)
                {
                    Object obj = keyStatus.GetValue("SmartFanMode");
                    m_FuncHandleEvent?.Invoke(EventType.SmartFanModeChange);
                    keyStatus.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "SettingStatusEventHandler " + ex.Message);
            }
        }

        /// <summary>
        /// SettingStatus Handler register
        /// </summary>
        private void RegisterSettingStatusEven()
        {
            // Backslashes are doubled before the path is handed to the monitor, whose handlers
            // receive WMI EventArrivedEventArgs.
            string regPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\FanManagerPlugin\SmartFanModeEvent".Replace(@"\", @"\\");
            var registrymonitoring = new RegistryMonitorHelper();
            registrymonitoring.SetRegValueMonitor("HKEY_LOCAL_MACHINE", regPath, "SmartFanMode", SettingStatusEventHandler);
        }

        /// <summary>
        /// Handle thermal real status change event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RealStatusEventHandler(object sender, EventArrivedEventArgs e)
        {
            try
            {
                // Follows the same pattern as the setting handler, but for the RealStatusEvent
                // key, and raises ThermalRealStatusChange.
                RegistryKey keyStatus = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\FanManagerPlugin\RealStatusEvent");
                if (keyStatus != null)
                {
                    Object obj = keyStatus.GetValue("SmartFanMode");
                    m_FuncHandleEvent?.Invoke(EventType.ThermalRealStatusChange);

                    keyStatus.Close();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "RealStatusEventHandler " + ex.Message);
            }
        }

        /// <summary>
        /// RealStatus Handler register
        /// </summary>
        private void RegisterRealStatusEven()
        {
            // Watches the SmartFanMode value under the RealStatusEvent key, so both monitors track
            // a value with the same name under different keys.
            var registrymonitoring = new RegistryMonitorHelper();
            string regPath = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\FanManagerPlugin\RealStatusEvent".Replace(@"\", @"\\");
            registrymonitoring.SetRegValueMonitor("HKEY_LOCAL_MACHINE", regPath, "SmartFanMode", RealStatusEventHandler);
        }
    }
}
