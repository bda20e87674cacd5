/*
 * Ties the fan agent's setting status to the Windows power plan, the overclock state and, in
 * GAMING mode, an intelligent submode chosen for the running game. Game detection passes its
 * running game list through setStatusWithGamelist, which keeps it for OpenGameSubmode. The submode
 * is chosen from the earliest-started game process. Handle sends most events into
 * ResetThermalMode, which reapplies overclock and the submode from the current setting. It also
 * maps power scheme changes back to a setting with reason POWERCHANGE.
 */
using Evritra.Modern.Contracts.FanCooling;
using Evritra.Modern.Contracts.GameDetect;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.PluginControl
{
    class Thermal4 : BaseThermal
    {
        private PowerPlan mPowerPlanHelper = new PowerPlan();
        /// <summary>
        /// Last running game list from game detection. It is null until setStatusWithGamelist
        /// stores one, and null again after a Close.
        /// </summary>
        private GetRunningGamelistResponse mGameList = null;
        public override bool setStatusWithGamelist(OP_TYPE optype, GetRunningGamelistResponse gamelist)
        {

            // The list is stored before the checks, so even a refused call changes what
            // CheckGamingStatus and later ResetThermalMode calls see.
            mGameList = gamelist;
            ThermalStatus currentStatus = FanAgent.GetInstance().GetSettingStatus();
            Logger.Log(Logger.LogSeverity.Info, "setStatusWithGamelist currentStatus={0} switch={1} optype={2}", currentStatus, FanAgent.GetInstance().GetIntelligenceAutoSwitch(), optype);
            // Outside GAMING mode, or with the intelligence switch "off", nothing changes, and
            // false tells the caller the list was not applied.
            if (currentStatus != ThermalStatus.GAMING || FanAgent.GetInstance().GetIntelligenceAutoSwitch() == "off")
            {
                return false;
            }

            if (OP_TYPE.Open == optype)
            {
                OpenGameSubmode();
            }
            else
            {
                mGameList = null;
                CloseGameSubMode();
            }
            return true;
        }

        public bool CheckGamingStatus()
        {
            // True only with the switch "on" and at least one item in the stored list. Items are
            // not checked for being game processes here.
            if (FanAgent.GetInstance().GetIntelligenceAutoSwitch() == "on" && mGameList != null && mGameList.gameitem != null && mGameList.gameitem.Count() > 0)
            {
                return true;
            }
            return false;
        }
        public override void Init()
        {
            ThermalStatus currentStatus = FanAgent.GetInstance().GetSettingStatus();
            // In GAMING mode the submode is reset to 0 first. ResetThermalMode then changes it
            // only if a non-empty game list is already stored.
            if (currentStatus == ThermalStatus.GAMING)
            {
                FanAgent.GetInstance().SetIntelligentSubMode(0);
            }
            ResetThermalMode(currentStatus);
            ThermalStatus settingStatus = FanAgent.GetInstance().GetSettingStatus();
            // The power plan is set only for a known setting, so a Notfound setting keeps the
            // current plan.
            if (settingStatus != ThermalStatus.Notfound)
            {
                mPowerPlanHelper.SetPowerPlan(settingStatus);
            }
            GPUThermalHandleRequest((int)(FanAgent.GetInstance().GetRealStatus()));
        }
        private void OpenOC(bool isAc)
        {
            // Overclock turns on only on AC power and when HardwareInfoFromWMI.IsACFitForOC also
            // returns true. Every other case turns it off explicitly.
            if ((true == isAc) && (HardwareInfoFromWMI.IsACFitForOC()))
            {
                SetOCStatus(true);
                return;
            }
            SetOCStatus(false);
        }
        private void CloseOC()
        {
            SetOCStatus(false);
        }
        public void OpenGameSubmode()
        {
            if (CheckGamingStatus())
            {
                string path = null;
                // Starts at now, so any readable game process qualifies. Each earlier or equal
                // start time replaces the choice: games started at 10:00 and 10:05 give the 10:00
                // path, and ties go to the later list item.
                DateTime time = DateTime.Now;
                for (int i = 0; i < mGameList.gameitem.Count(); ++i)
                {
                    if (mGameList.gameitem[i].isGameProcess == 1)
                    {
                        try
                        {
                            // If the process has exited or its start time cannot be read, the
                            // exception is logged and that item is skipped without ending the
                            // search.
                            using (var process = System.Diagnostics.Process.GetProcessById(mGameList.gameitem[i].processid))
                            {
                                Logger.Log(Logger.LogSeverity.Info, "Theraml4 OpenGameSubmode game name {0} start time {1}:{2}:{3}", mGameList.gameitem[i].AppPath, process.StartTime.Hour, process.StartTime.Minute, process.StartTime.Second);
                                if (DateTime.Compare(time, process.StartTime) >= 0)
                                {
                                    path = mGameList.gameitem[i].AppPath;
                                    time = process.StartTime;
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(Logger.LogSeverity.Info, "Theraml4 OpenGameSubmode cannot read process {0}: {1}", mGameList.gameitem[i].processid, ex.Message);
                        }
                    }
                }
                // -1 means no game was found. It, like any negative submode from GetGameSubmode,
                // falls back to submode 1.
                int gameMode = -1;
                if (path != null)
                {
                    gameMode = FanAgent.GetInstance().GetGameSubmode(path);
                }
                Logger.Log(Logger.LogSeverity.Info, "Theraml4 OpenGameSubmode gameMode={0} gameName={1}", gameMode, path);
                if (gameMode >= 0)
                {
                    FanAgent.GetInstance().SetIntelligentSubMode(gameMode);
                }
                else
                {
                    FanAgent.GetInstance().SetIntelligentSubMode(1);
                }
            }
            else
            {
                // With no usable game list, the game submode is set back to 0.
                CloseGameSubMode();
            }
        }
        void CloseGameSubMode()
        {
            FanAgent.GetInstance().SetIntelligentSubMode(0);
        }
        public void ResetThermalMode(ThermalStatus settingStatus)
        {
            bool isAc = IsAC();
            Logger.Log(Logger.LogSeverity.Info, "Theraml4 ResetThermalMode settingStatus={0} isAC={1}", settingStatus, isAc);
            // Smart always turns overclock off, Performance and GAMING try to turn it on, and any
            // other setting, including Notfound, leaves overclock untouched.
            if (settingStatus == ThermalStatus.Smart)
            {
                CloseOC();
            }
            else if (settingStatus == ThermalStatus.Performance)
            {
                OpenOC(isAc);
            }
            else if (settingStatus == ThermalStatus.GAMING)
            {
                // GAMING sets the submode before the overclock check.
                OpenGameSubmode();
                OpenOC(isAc);
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Info, "Theraml4 ResetThermalMode SettingStatus is unknown");
            }
        }
        public override void Handle(EventType evtype)
        {
            switch (evtype)
            {
                case EventType.ThermalRealStatusChange:
                case EventType.SystemResume:
                case EventType.SmartFanModeChange:
                case EventType.VangtageInstall:
                case EventType.ResetThermalMode:
                case EventType.AC:
                case EventType.DC:
                    {
                        // Real status and resume events refresh listeners and the GPU thermal
                        // state before the shared reset below.
                        if (evtype == EventType.ThermalRealStatusChange || evtype == EventType.SystemResume)
                        {
                            FanAgent.GetInstance().TriggerRealStatusEvent();
                            GPUThermalHandleRequest((int)FanAgent.GetInstance().GetRealStatus());
                        }
                        if (evtype == EventType.SmartFanModeChange)
                        {
                            // In this class only the PowerScheme case uses POWERCHANGE, and it
                            // derives the setting from the active plan. The plan is therefore
                            // written only for other reasons.
                            if (FanAgent.GetInstance().GetCaller() != TriggerReason.POWERCHANGE)
                            {
                                if (!mPowerPlanHelper.SetPowerPlan(FanAgent.GetInstance().GetSettingStatus()))
                                {
                                    Logger.Log(Logger.LogSeverity.Info, "Set power plan failed.");
                                }
                            }
                            // Setting events and metrics go out for app and power plan changes.
                            // Metrics run on a long-running task so this handler does not wait for
                            // them.
                            if (FanAgent.GetInstance().GetCaller() == TriggerReason.APP ||
                                 FanAgent.GetInstance().GetCaller() == TriggerReason.POWERCHANGE)
                            {
                                FanAgent.GetInstance().TriggerSettingStatusEvent();
                                Task.Factory.StartNew(() =>
                                {
                                    MetricCollection.GetInstance().SmartFanDataEvent();
                                }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                            }
                        }
                        // Every event in this group ends by reapplying overclock and the game
                        // submode for the current setting, read again after any change above.
                        ResetThermalMode(FanAgent.GetInstance().GetSettingStatus());
                        break;
                    }
                case EventType.PowerScheme:
                    {
                        // Maps the active power plan back to a thermal mode. A plan with no
                        // matching mode gives Notfound and leaves the setting unchanged.
                        ThermalStatus thermalMode = mPowerPlanHelper.GetThermalModeByActivePowPlan();
                        if (thermalMode != ThermalStatus.Notfound)
                        {
                            FanAgent.GetInstance().SetSettingStatus(thermalMode, TriggerReason.POWERCHANGE);
                        }
                        break;
                    }
                case EventType.IntelligenceAutoSwitch:
                    // Switch changes matter only in GAMING mode. In other modes the submode is
                    // left alone.
                    if (FanAgent.GetInstance().GetSettingStatus() == ThermalStatus.GAMING)
                    {
                        if (FanAgent.GetInstance().GetIntelligenceAutoSwitch() == "on")
                        {
                            OpenGameSubmode();
                        }
                        else
                        {
                            CloseGameSubMode();
                        }
                    }
                    break;
                case EventType.VangtageUninstall:
                    FanAgent.GetInstance().SetIntelligenceAutoSwitch("off");
                    break;
                case EventType.LockerWinKeyStatusChange:
                case EventType.LockerTouchpadStatusChange:
                case EventType.PerFormanceOC:
                case EventType.ToastGameEnter:
                default:
                    break;
            }
        }
    }
}
