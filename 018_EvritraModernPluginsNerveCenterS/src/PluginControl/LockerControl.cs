/*
 * Provides touchpad and Windows-key lock control when the locker agent reports either capability,
 * and relays lock-state changes published in registry values back to that agent. On supported
 * machines the constructor registers two WMI registry monitors and then requests Close through
 * setStatus. The monitor handlers feed HandleEvent, which forwards each event type to the
 * LockerAgent singleton and fires its change notification for status events. The per-user
 * AutoEnableKeyLock value decides whether Open takes effect and what data collection reports.
 */
namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    using System;
    using System.Collections.Generic;
    using System.Management;
    using Microsoft.Win32;
    using Utilities.Services;
    using Evritra.Modern.Plugins.GamingUtilities;

    using static Utilities.Services.Logging.Logger;

    class LockerControl : BaseControl
    {
        public LockerControl(bool gameModeSupport) : base(getSupportAsync(), gameModeSupport)
        {
            RegistryHelper helper = RegistryHelper.GetInstance();

            if (isSupport())
            {
                // The monitors are registered before the forced Close. Because Close goes through
                // setStatus, it still depends on CheckVantage passing.
                RegisterLockerKeyStatusEven();
                //3.8 change:workarond for the touckpad status will reset after update driver
                setStatus(OP_TYPE.Close);
            }
            Log(LogSeverity.Info, "{0} bsupport={1} gameModeSupport={2}", getName(), isSupport(), getGameModeSupport());
        }

        public static bool getSupportAsync()
        {
            try
            {
                // Either capability flag is enough. The mask test returns true when one or both
                // bits are set.
                Contracts.GameCommon.CapabilityResponse response = LockerAgent.GetInstance().GetCapability();
                if ((response.Capabilities & (Contracts.GameCommon.CapabilityType.Touchpadlockfeature | Contracts.GameCommon.CapabilityType.WinKeyLockfeature)) != 0)
                {
                    return true;
                }

                return false;

            }
            catch (Exception e)
            {
                Log(LogSeverity.Error, e.Message);
            }
            return false;
        }
        public override string getName()
        {
            return "LockerControl";
        }
        public override OP_TYPE getStatus()
        {
            return OP_TYPE.None;
        }

        /// <summary>
        /// Every event is logged and true is always returned. Unlike the support gate on the other
        /// paths, no isSupport check is made here. Uninstall unlocks with SetLock(0) and writes 0
        /// to AutoEnableKeyLock, so GetLockOpenStatus then reports "off".
        /// </summary>
        public override bool HandleEvent(EventType evtype)
        {
            Log(LogSeverity.Info, getName() + " HandleEvent evtype={0}", evtype);
            switch (evtype)
            {
                case EventType.MouseChange:
                    {
                        LockerAgent.GetInstance().AgentEventHandle(EventType.MouseChange);

                        break;
                    }
                case EventType.LockerTouchpadStatusChange:
                    {
                        LockerAgent.GetInstance().AgentEventHandle(EventType.LockerTouchpadStatusChange);
                        // Status changes are forwarded first, and then the agent's change
                        // notification is triggered.
                        LockerAgent.GetInstance().TriggerChangeEvent();
                        break;
                    }
                case EventType.LockerWinKeyStatusChange:
                    {
                        LockerAgent.GetInstance().AgentEventHandle(EventType.LockerWinKeyStatusChange);
                        LockerAgent.GetInstance().TriggerChangeEvent();
                        break;
                    }
                case EventType.SystemResume:
                    {
                        LockerAgent.GetInstance().AgentEventHandle(EventType.SystemResume);
                        break;
                    }
                case EventType.VangtageUninstall:
                    {
                        LockerAgent.GetInstance().SetLock(0);
                        RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser,
                            @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data" +
                            @"\AutoEnableSettings\AutoEnableKeyLock", "AutoEnableKeyLock", 0);
                        break;
                    }
                default:
                    break;
             }
            return true;
        }

        /// <summary>
        /// Reports "on" only when the value is exactly 1. A missing value or failed read leaves 0,
        /// and any other number, such as 2, also gives "off".
        /// </summary>
        public static string GetLockOpenStatus()
        {
            int isEnabledByDefault = 0;
            RegistryHelper regKey = RegistryHelper.GetInstance();
            regKey.GetRegistryInt(Registry.CurrentUser,
                         @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data" +
                         @"\AutoEnableSettings\AutoEnableKeyLock", "AutoEnableKeyLock", ref isEnabledByDefault);
            if (isEnabledByDefault == 1)
            {
                return "on";
            }
            return "off";
        }

        /// <summary>
        /// Returns false without touching the lock when CheckVantage fails. Close is always
        /// applied. Open is applied only when AutoEnableKeyLock is 1; otherwise it returns true
        /// without calling the agent. For example, Open with the setting at 0 gives true and no
        /// SetLock call, while Open with the setting at 1 calls SetLock(1) and returns true only if
        /// Didsuccess equals "Success". Exceptions are logged and give false.
        /// </summary>
        public override bool setStatus(OP_TYPE optype)
        {
            try
            {
                RegistryHelper regKey = RegistryHelper.GetInstance();
              
                if (VersionCheck.GetInstance().CheckVantage() == false)
                    return false;

                int isEnabledByDefault = 0;
                regKey.GetRegistryInt(Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data" +
                    @"\AutoEnableSettings\AutoEnableKeyLock", "AutoEnableKeyLock", ref isEnabledByDefault);

                //lock/unlock key with delay,so only check whether Touchpad lock is enabled.
                if ((1 == isEnabledByDefault) || (OP_TYPE.Close == optype))
                {
                    // Only Open maps to 1. Close, and None when the setting is 1, both send 0.
                    int state = (optype == OP_TYPE.Open) ? 1 : 0;
                    LockerAgent agent = LockerAgent.GetInstance();
                    Log(LogSeverity.Info, getName() +
                        " setStatus: " + (state == 1 ? "Open" : "Close"));
                    return (agent.SetLock(state).Didsuccess == "Success");
                }

                return true;
            }
            catch (Exception e)
            {
                Log(LogSeverity.Error, e.Message);
            }
            return false;
        }

        /// <summary>
        /// Reports the auto-enable setting, not the current lock state read from hardware.
        /// </summary>
        public override void GetDataCollectionString(ref List<string> statusList)
        {
            if (isSupport())
            {
                string msg;

                msg = string.Format(@"""name"":""TouchpadLock""" + @", ""value"":""{0}""", GetLockOpenStatus());
                statusList.Add(msg);
            }
        }
      
        /// <summary>
        /// Opens the key, creating it if needed, and reads TouchpadStatus only for the log. The key
        /// is closed after HandleEvent returns.
        /// </summary>
        private void TouchpadStatusEventHandler(object sendder, EventArrivedEventArgs e)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\KeyLockerPlugin\TouchpadStatusEvent");
            if (key != null)
            {
                object val = key.GetValue(@"TouchpadStatus");


                Log(LogSeverity.Info, "Touchpad status RegisterChange, Vaule: " + val);
                HandleEvent(EventType.LockerTouchpadStatusChange);
                key.Close();
            }
        }
        private void WinkeyStatusEventHandler(object sendder, EventArrivedEventArgs e)
        {
            RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\KeyLockerPlugin\WinKeyStatusEvent");
            if (key != null)
            {
                object val = key.GetValue(@"WinKeyStatus");

                Log(LogSeverity.Info, "Winkey status RegisterChange, Vaule: " + val);
                HandleEvent(EventType.LockerWinKeyStatusChange);
                key.Close();
            }
        }

        /// <summary>
        /// Two separate monitors watch WinKeyStatus and TouchpadStatus, each under its own escaped
        /// key path in HKEY_LOCAL_MACHINE.
        /// </summary>
        private void RegisterLockerKeyStatusEven()
        {
            string strKey = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\KeyLockerPlugin\WinKeyStatusEvent";
            strKey = strKey.Replace("\\", "\\\\");

            //monitor winkey status
            RegistryMonitorHelper winKeySetMonitor = new RegistryMonitorHelper();
            winKeySetMonitor.SetRegValueMonitor("HKEY_LOCAL_MACHINE",
                                            strKey, "WinKeyStatus",
                                            WinkeyStatusEventHandler);

            strKey = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\KeyLockerPlugin\TouchpadStatusEvent";
            strKey = strKey.Replace("\\", "\\\\");

            //monitor touchpad status
            RegistryMonitorHelper TouchpadSetMonitor = new RegistryMonitorHelper();
            TouchpadSetMonitor.SetRegValueMonitor("HKEY_LOCAL_MACHINE",
                                            strKey, "TouchpadStatus",
                                            TouchpadStatusEventHandler);
        }
    }
}
