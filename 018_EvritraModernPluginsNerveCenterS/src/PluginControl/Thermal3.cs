/*
 * Keeps the overclock and GPU thermal state in line with the fan agent's setting and real thermal
 * status. Init reconciles the stored setting with the last setting once. Handle reacts to plugin
 * events. SetStatus forces Performance mode while the thermal auto switch is on and restores the
 * earlier mode afterwards. Overclock changes and the forcing happen only when the constructor
 * received version 2. Setting changes made by the app are reported through an event, with metrics
 * sent on a background task.
 */
using Evritra.Modern.Contracts.FanCooling;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using System.Threading;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    class Thermal3 : BaseThermal
    {

        /// <summary>
        /// Version passed to the constructor; only the value 2 enables auto thermal switching and
        /// overclock control.
        /// </summary>
        private int m_TheramalModeVer = 0;
        public bool isSupportAutoThermalAndOC()
        {
            if (m_TheramalModeVer != 2)
            {
                return false;
            }
            return true;
        }
        public Thermal3(int ver)
        {
            m_TheramalModeVer = ver;
        }
        /// <summary>
        /// Every overclock change in this class goes through here, so on versions other than 2 none
        /// is made.
        /// </summary>
        private void SetOCWithCheck(bool status)
        {
            if (isSupportAutoThermalAndOC())
            {
                SetOCStatus(status);
            }
        }
        public void HandleRealStatus(ThermalStatus realStatus)
        {
            // Overclock follows the real status only while the performance overclock switch is
            // "on": Performance turns it on and any other status turns it off. With the switch
            // off, overclock is left as it is.
            if (FanAgent.GetInstance().GetPerformanceOCSwitch() == "on")
            {
                if (realStatus == ThermalStatus.Performance)
                {
                    SetOCWithCheck(true);
                }
                else
                {
                    SetOCWithCheck(false);
                }
            }

            // The GPU request runs for every real status regardless of the switch, with the enum
            // value cast to int.
            GPUThermalHandleRequest((int)realStatus);
        }
        public override void Init()
        {
            ThermalStatus settingStatus = FanAgent.GetInstance().GetSettingStatus();
            ThermalStatus lastSettiingStatus = FanAgent.GetInstance().GetLastSettingStatus();
            // When no last setting is recorded, the current setting is written back through
            // SetSettingStatus and used as the last setting from here on.
            if (lastSettiingStatus == ThermalStatus.Notfound)
            {
                FanAgent.GetInstance().SetSettingStatus(settingStatus, TriggerReason.PLUGIN);
                lastSettiingStatus = settingStatus;
            }
            //while OEM change the default value or restore or upgrade, need to correct SW value to make sure it is the same with FW.
            if (lastSettiingStatus != ThermalStatus.Notfound && lastSettiingStatus != settingStatus)
            {
                FanAgent.GetInstance().SetSettingStatus(lastSettiingStatus, TriggerReason.PLUGIN);
                settingStatus = FanAgent.GetInstance().GetSettingStatus();
            }

            if (isSupportAutoThermalAndOC())
            {
                OverClockAgent.GetInstance().SetAutoButtonStatus(0);
                ThermalStatus realStatus = FanAgent.GetInstance().GetRealStatus();
                Logger.Log(Logger.LogSeverity.Info, "lastSettingStatus {0},currentSettingStatus {1} GetRealStatus {2}", lastSettiingStatus, settingStatus, realStatus);
                // Overclock and GPU state are reapplied at startup only when both the stored
                // setting and the last setting are Performance.
                if (lastSettiingStatus == settingStatus && lastSettiingStatus == ThermalStatus.Performance)
                {
                    HandleRealStatus(realStatus);
                }
            }
        }
        public void TriggerSettingStatus()
        {
            FanAgent.GetInstance().TriggerSettingStatusEvent();
            // Metrics run on a long-running task so the event handler returns without waiting for
            // them.
            Task.Factory.StartNew(() =>
            {
                MetricCollection.GetInstance().SmartFanDataEvent();
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        public override void Handle(EventType evtype)
        {
            switch (evtype)
            {
                case EventType.SmartFanModeChange:
                    // Only mode changes reported with the APP caller are announced; changes this
                    // class makes with PLUGIN or FORCE are not re-announced here.
                    if (FanAgent.GetInstance().GetCaller() == TriggerReason.APP)
                    {
                        TriggerSettingStatus();
                    }
                    break;
                case EventType.ThermalRealStatusChange:
                    HandleRealStatus(FanAgent.GetInstance().GetRealStatus());
                    FanAgent.GetInstance().TriggerRealStatusEvent();
                    break;
                case EventType.PerFormanceOC:
                    // Switch changes take effect immediately only while the real status is
                    // Performance. Otherwise the next real status change applies them through
                    // HandleRealStatus.
                    if (FanAgent.GetInstance().GetRealStatus() == ThermalStatus.Performance)
                    {
                        if (FanAgent.GetInstance().GetPerformanceOCSwitch() == "on")
                        {
                            SetOCWithCheck(true);
                        }
                        else
                        {
                            SetOCWithCheck(false);
                        }
                    }
                    break;
                case EventType.SystemResume:
                    // After resume, overclock and GPU state are reapplied only for the Performance
                    // setting, but listeners always get a fresh real status event.
                    if (FanAgent.GetInstance().GetSettingStatus() == ThermalStatus.Performance)
                    {
                        HandleRealStatus(FanAgent.GetInstance().GetRealStatus());
                    }
                    FanAgent.GetInstance().TriggerRealStatusEvent();
                    break;
                case EventType.VangtageUninstall:
                    // Turning both switches off stops HandleRealStatus from changing overclock and
                    // stops SetStatus from forcing Performance.
                    FanAgent.GetInstance().SetPerformanceOCSwitch("off");
                    FanAgent.GetInstance().SetThermalModeAutoSwitch("off");
                    break;
                case EventType.LockerWinKeyStatusChange:
                case EventType.LockerTouchpadStatusChange:
                case EventType.VangtageInstall:
                    break;
                default:
                    break;
            }
        }
        public override bool SetStatus(OP_TYPE optype)
        {
            if (isSupportAutoThermalAndOC())
            {
                if (OP_TYPE.Open == optype)
                {
                    ThermalStatus currentStatus = FanAgent.GetInstance().GetSettingStatus();
                    // Open forces Performance with reason FORCE only when the auto switch is on
                    // and the current setting is a known mode other than Performance. A Notfound
                    // setting is left alone.
                    if (FanAgent.GetInstance().GetThermalModeAutoSwitch() == "on" && currentStatus != ThermalStatus.Performance && currentStatus != ThermalStatus.Notfound)
                    {
                        FanAgent.GetInstance().SetSettingStatus(ThermalStatus.Performance, TriggerReason.FORCE);
                        TriggerSettingStatus();
                    }
                }
                // Close restores the earlier mode only when FanAgent reports FORCE as the caller,
                // the reason the Open branch uses.
                if (OP_TYPE.Close == optype && FanAgent.GetInstance().GetCaller() == TriggerReason.FORCE)
                {
                    ThermalStatus lastSettingStatus = FanAgent.GetInstance().GetLastSettingStatus();

                    // If the last setting is Notfound, the forced Performance mode stays in place.
                    if (lastSettingStatus != ThermalStatus.Notfound)
                    {
                        FanAgent.GetInstance().SetSettingStatus(lastSettingStatus, TriggerReason.PLUGIN);
                        TriggerSettingStatus();
                    }
                }
            }
            // Always returns true, including when the version is not 2 and nothing was done.
            return true;
        }
    }
}
