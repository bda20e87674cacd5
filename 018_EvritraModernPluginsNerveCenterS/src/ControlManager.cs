/*
 * Coordinates the gaming plugin's feature controls: a singleton builds a list of controls, fills
 * most of it after a delayed background init, and sends incoming events, game enter and exit, and
 * hotkey signals to them. Three inputs drive it: a WMI power-mode event subscription, callbacks
 * routed through HandleEvent, and a listener thread on four named global events. HandleEventAsync
 * and DelayInit share _lockObj, so event handling waits until all controls have been added. A
 * timer guarded by _lockTimer reports every supported control's status once at start and then
 * daily just after midnight.
 */
using System;
using Microsoft.Win32;
using System.Management;
using System.Threading;
using System.Reflection;
using System.IO.Ports;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Collections.Generic;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Contracts.GameDetect;
using Evritra.Modern.Plugins.GamingUtilities;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    /// <summary>
    /// Reached through getInstance; the constructor is private, and the first call starts the WMI
    /// subscription and the delayed init.
    /// </summary>
    class ControlManager 
    {
        /// <summary>
        /// Created by the first getInstance call; getInstance itself takes no lock.
        /// </summary>
        private static ControlManager _instance = null;
        /// <summary>
        /// Serializes HandleEventAsync calls with each other and with DelayInit adding controls to
        /// pluginControl.
        /// </summary>
        private static object _lockObj = new Object();
        /// <summary>
        /// Guards creation and disposal of DataTimer between DataCollectionTimer and StopTimer.
        /// </summary>
        private static object _lockTimer = new Object();
        
        /// <summary>
        /// Cancelled by StopHotkeyEventThread; its token's wait handle is slot 0 in the hotkey
        /// listener's WaitAny.
        /// </summary>
        private CancellationTokenSource _stoppedSource;
        private CancellationToken _cancellationToken;
        /// <summary>
        /// Assigned from inside LaunchHotkey's background task, so it stays null until that task
        /// has checked the hotkey feature.
        /// </summary>
        private Task _hotkeyEventThread = null;
        /// <summary>
        /// Set at the end of DelayInit even when init threw, so waiters on it never block forever.
        /// </summary>
        private bool _isinitdone = false;
        private System.Threading.Timer DataTimer = null; //Timer for 24 hours collection
        /// <summary>
        /// 24 h × 60 min × 60 s × 1000 ms = 86,400,000, the timer's repeat period.
        /// </summary>
        const int OneDay = 86400000; //One day (ms)
        private HardwareInfoFromWMI.WMIEvent powerchange_event;

        /// <summary>
        /// HotkeyMonitorControl is added by the constructor; the rest are added by DelayInit, so
        /// early lookups find only that one entry.
        /// </summary>
        List<PluginControl.BaseControl> pluginControl;

        private ControlManager()
        {
            // Subscribes to the power charge mode WMI event so that PowerChange_Event receives the
            // "mode" property on each change.
            powerchange_event = new HardwareInfoFromWMI.WMIEvent();
            powerchange_event.Start("ROOT\\WMI", "SELECT * FROM EVRITRA_GAMEZONE_POWER_CHARGE_MODE_EVENT", "mode", PowerChange_Event);

            // HotkeyMonitorControl is added here, before DelayInit, because LaunchHotkey looks it
            // up by name.
            pluginControl = new List<PluginControl.BaseControl>();
            //First add HotkeyMonitorControl.
            pluginControl.Add(new PluginControl.HotkeyMonitorControl(false));

            _stoppedSource = new CancellationTokenSource();
            _cancellationToken = _stoppedSource.Token;

            // Runs before DelayInit is queued, so later install and uninstall events update an
            // already-initialized value.
            VersionCheck.GetInstance().InitInstallValue();

            // The heavy setup runs on a long-running task so getInstance returns without waiting
            // for the 5 second delay.
            Task.Factory.StartNew(() => {
                DelayInit(); //Delay init.
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }

        /// <summary>
        /// Releases the WMI subscription and the daily timer when the instance is finalized.
        /// </summary>
        ~ControlManager()
        {
            powerchange_event.Stop();
            StopTimer();
        }

        /// <summary>
        /// Returns true once DelayInit has finished, whether or not it succeeded.
        /// </summary>
        public bool IsFinished()
        {
            return _isinitdone;
        }

        /// <summary>
        /// Sleeps, tags lite-gaming systems in the registry with the assembly version, and reports
        /// plugin start in the background. It then adds the remaining controls under _lockObj,
        /// starts the hotkey listener, and arms the daily status timer.
        /// </summary>
        void DelayInit()
        {
            try
            {
                Logger.Log(Logger.LogSeverity.Info, "Init plugin control item, sleep for a while");

                System.Threading.Thread.Sleep(5000);

                var assmbly = Assembly.GetExecutingAssembly();
                var appVersion = assmbly.GetName().Version.ToString();
                // The registry tag is written only on lite-gaming hardware; its value is this
                // assembly's version string.
                if (HardwareInfoFromWMI.IsLiteGaming() == true)
                {
                    GamingUtilities.RegistryHelper.GetInstance().SetRegistryData(Registry.LocalMachine,
                        @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", "System.Profile.LiteGaming", appVersion);
                }

                Task.Factory.StartNew(() => {
                    GamingUtilities.MetricCollection.GetInstance().PluginStart(appVersion);
                }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                
                // Holding _lockObj keeps HandleEventAsync from walking the list while these
                // controls are being added.
                lock (_lockObj)
                {
                // FanControl gets HandleEvent as a callback, so its events come back through the
                // same queued, locked path.
                pluginControl.Add(new PluginControl.FanControl(true, HandleEvent));
                pluginControl.Add(new PluginControl.LockerControl(true));
                pluginControl.Add(new PluginControl.OverClockControl(true));
                pluginControl.Add(new PluginControl.LedSettingControl(false));
                pluginControl.Add(new PluginControl.NetworkProtectControl(true));
                pluginControl.Add(new PluginControl.GameRecorderControl(false));
                pluginControl.Add(new PluginControl.MagicYKeyControl(false));
                pluginControl.Add(new PluginControl.OptimizationControl(true));
                pluginControl.Add(new PluginControl.GSyncControl(false));
                pluginControl.Add(new PluginControl.ToastControl(true));
                pluginControl.Add(new PluginControl.HardwareInfoControl(false));
                }

                //Last to launch hotkey
                LaunchHotkey();

                // Sends one status report immediately, tagged "PluginStart", and then schedules
                // the daily reports.
                DataCollectionTimer("PluginStart");
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "DelayInit " + ex.Message);
            }
            // Outside the try, so a failed init still releases the hotkey thread's wait loop.
            _isinitdone = true;
        }

        /// <summary>
        /// Idempotent: a second call finds DataTimer null and does nothing.
        /// </summary>
        public void StopTimer()
        {
            try
            {
                lock (_lockTimer)
                {
                    if (DataTimer != null)
                    {
                        DataTimer.Dispose();
                        DataTimer = null;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "StopTimer " + ex.Message);
            }
        }
  
        /// <summary>
        /// Replaces any existing timer, sends a report tagged with triger, then arms a timer that
        /// first fires at 00:01 tomorrow and every 24 hours after that.
        /// </summary>
        public void DataCollectionTimer(string triger)
        {
            lock (_lockTimer)
            {
                if (DataTimer != null)
                {
                    DataTimer.Dispose();
                    DataTimer = null;
                }

                // Example: at 22:30:00 the next run is 00:01 tomorrow, so the gap is 1 h 31 min =
                // 5,460,000 ms. Duration() makes the result positive, and the gap is never above
                // about 86,460,000 ms, which fits in an int.
                var currenttime = new TimeSpan(DateTime.Now.Ticks);
                var nextT = DateTime.Now.AddDays(1).Date.AddMinutes(1); //Timer set tomorrow date.
                var runtime = new TimeSpan(nextT.Ticks);
                var difftime = currenttime.Subtract(runtime).Duration();
                var sTime = (int)(difftime.TotalMilliseconds);
                Logger.Log(Logger.LogSeverity.Info, "DataCollectionTimer timeInterval={0}", sTime);

                // Reports synchronously before the timer exists, so each call sends exactly one
                // immediate report.
                SendButtonStatus(triger);
                DataTimer = new System.Threading.Timer((obj) =>
                {
                    SendButtonStatus("Timer");
                },
                null,
                sTime,
                OneDay);
            }
        }


        /// <summary>
        /// Collects the data-collection strings of every supported control and posts them as one
        /// metric event in the background. Returns false and sends nothing when no control
        /// contributes a string.
        /// </summary>
        public bool SendButtonStatus(string triger)
        {
            List<string> strModulesStatus = new List<string>();
            // Reads pluginControl without _lockObj; before DelayInit finishes it holds only the
            // hotkey monitor.
            foreach (PluginControl.BaseControl item in pluginControl)
            {
                if (item.isSupport())
                    item.GetDataCollectionString(ref strModulesStatus);
            }
            Logger.Log(Logger.LogSeverity.Info, "ControlManager SendButtonStatus Count={0} triger={1}", strModulesStatus.Count, triger);
            if (strModulesStatus.Count >0)
            {
                Task.Factory.StartNew(() => {
                    GamingUtilities.MetricCollection.GetInstance().AllModuleFeatureStatusEvent(strModulesStatus, triger);
                }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs until cancelled, blocking on four named auto-reset events plus the cancellation
        /// handle. Each signal toggles, or for the locker closes, the matching control.
        /// </summary>
        void WaitForHotkeyEventThread()
        {
            try
            {
                // The chained usings keep all four handles open for the whole while loop, which
                // forms the body of the last using.
                using (EventWaitHandle eventWaitHandleRecorder = new EventWaitHandle(false, EventResetMode.AutoReset, "Global\\GamingRecorderEvent"))
                using (EventWaitHandle eventWaitHandleFanControl = new EventWaitHandle(false, EventResetMode.AutoReset, "Global\\GamingExtremeCoolEvent"))
                using (EventWaitHandle eventWaitHandleLockerControl = new EventWaitHandle(false, EventResetMode.AutoReset, "Global\\GamingFasleTouchEvent"))
                using (EventWaitHandle eventWaitHandleMagicYKey = new EventWaitHandle(false, EventResetMode.AutoReset, "Global\\GamingMagicYKeyEvent"))

                while (true)
                {
                    // WaitAny returns the index of the signalled handle, so 0 means cancel and 1
                    // to 4 follow the array order recorder, fan, locker, magic key.
                    int ret = WaitHandle.WaitAny(new WaitHandle[] { _cancellationToken.WaitHandle, eventWaitHandleRecorder, eventWaitHandleFanControl, eventWaitHandleLockerControl, eventWaitHandleMagicYKey });
                    Logger.Log(Logger.LogSeverity.Info, "ControlManager WaitForHotkeyEventThread waitIdx={0}", ret);
                    if (ret == 0)
                    {
                        //Cancel!
                        break;
                    }

                    //Wait plugin init complete;
                    if (_isinitdone == false)
                    {
                        // A hotkey pressed during init sets ModeControl's manualset flag, then
                        // polls every 3 s until DelayInit completes.
                        ModeControl.Instance.manualset = true;
                        while (_isinitdone == false)
                        {
                            Logger.Log(Logger.LogSeverity.Info, "Wait for plugin init complete");
                            System.Threading.Thread.Sleep(3000);
                        }
                        Logger.Log(Logger.LogSeverity.Info, "Plugin init complete");
                    }
                    PluginControl.BaseControl operateControl = null;
                    // Recorder and fan hotkeys also send a metric event on a background task;
                    // locker and magic key hotkeys do not.
                    if (ret == 1) //GamingRecorder
                    {
                        Task.Factory.StartNew(() => {
                            GamingUtilities.MetricCollection.GetInstance().RecorderHotkey();
                        }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                        operateControl = getPluginControl("GameRecorderControl");
                    }
                    else if (ret == 2) //FanControl
                    {
                        Task.Factory.StartNew(() => {
                            GamingUtilities.MetricCollection.GetInstance().CoolingHotKey();
                        }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                        
                        operateControl = getPluginControl("FanControl");
                    }
                    else if (ret == 3) //LockerControl
                    {
                        operateControl = getPluginControl("LockerControl");
                    }
                    else if (ret == 4) //MagicKey
                    {
                        operateControl = getPluginControl("MagicYKey");
                    }
                    
                    // A name with no matching control, or an unsupported control, leaves the
                    // signal without effect.
                    if (operateControl != null)
                    {
                        if (operateControl.isSupport())
                        {
                            // The locker hotkey only closes the locker; every other control flips
                            // between Open and Close from its current status.
                            if (operateControl.getName() == "LockerControl")
                                operateControl.setStatus(PluginControl.OP_TYPE.Close);
                            else
                            {
                                PluginControl.OP_TYPE status = operateControl.getStatus();
                                operateControl.setStatus(status == PluginControl.OP_TYPE.Close ? PluginControl.OP_TYPE.Open : PluginControl.OP_TYPE.Close);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "Exception in WaitForHotkeyEventThread");
            }
        }

        /// <summary>
        /// Cancels the listener and blocks until it exits; if the listener was never started, only
        /// the cancellation happens.
        /// </summary>
        public void StopHotkeyEventThread()
        {
            _stoppedSource.Cancel();
            if (_hotkeyEventThread != null)
              _hotkeyEventThread.Wait();
        }

        /// <summary>
        /// Creates the instance on first call, which also starts the WMI subscription and the
        /// delayed init.
        /// </summary>
        public static ControlManager getInstance()
        {
            if (_instance == null)
            {
                _instance = new ControlManager();
            }
            return _instance;
        }

        /// <summary>
        /// Linear search with no break, so if two controls share a name the last one wins; returns
        /// null when none matches.
        /// </summary>
        public PluginControl.BaseControl getPluginControl(string pluginControlName)
        {
            PluginControl.BaseControl retControl = null;
            foreach (PluginControl.BaseControl item in pluginControl)
            {
                if (item.getName() == pluginControlName)
                {
                    retControl = item;
                }
            }
            return retControl;
        }

        /// <summary>
        /// Applies optype and then the game list to each supported control that takes part in game
        /// mode. An exception in one control is logged and the loop moves on, and the method always
        /// returns true.
        /// </summary>
        private bool ProcessGameEvent(PluginControl.OP_TYPE optype, GetRunningGamelistResponse gamelist)
		{
            Logger.Log(Logger.LogSeverity.Info, "ProcessGameEvent {0}", optype);
            foreach (PluginControl.BaseControl item in pluginControl)
            {
                try
                {
                    if (!item.isSupport()) continue;
                    if (item.getGameModeSupport())
                    {
                        item.setStatus(optype);
                        item.setStatusWithGamelist(optype, gamelist);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(Logger.LogSeverity.Error, "ProcessGameEvent optype={0} exception {1}", optype, ex.Message);
                }
            }
            return true;
        }

        /// <summary>
        /// Runs under _lockObj, so events are processed one at a time and only after DelayInit has
        /// added its controls.
        /// </summary>
        public void HandleEventAsync(PluginControl.EventType evtType)
        {
            lock (_lockObj)
            {
                try
                {
                    Logger.Log(Logger.LogSeverity.Info, "HandleEventAsync evtType {0}", evtType);
                    // Game enter records the first running game's path as a launch metric when a
                    // list exists, then opens game-mode features; the list may be null when passed
                    // on.
                    if (PluginControl.EventType.GameEnter == evtType)
                    {
                        GetRunningGamelistResponse gamelist = GameDetectAgent.GetInstance().GetRunningGamelist();
                        if (gamelist != null && gamelist.gameitem != null)
                        {
                            var GameName = gamelist.gameitem[0].AppPath;
                            Task.Factory.StartNew(() => {
                                GamingUtilities.MetricCollection.GetInstance().GameLaunch(GameName);
                            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                        }

                        ProcessGameEvent(PluginControl.OP_TYPE.Open, gamelist);
                    }
                    else if (PluginControl.EventType.GameExit == evtType)
                    {
                        GetRunningGamelistResponse gamelist = GameDetectAgent.GetInstance().GetRunningGamelist();
                        ProcessGameEvent(PluginControl.OP_TYPE.Close, gamelist);
                    }
                    else if (PluginControl.EventType.ToastGameEnter == evtType)
                    {
                        GetRunningGamelistResponse gamelist = GameDetectAgent.GetInstance().GetRunningGamelist();
                        if (gamelist != null && gamelist.gameitem != null)
                        {
                            var GameName = gamelist.gameitem[0].AppPath;
                            Task.Factory.StartNew(() => {
                                GamingUtilities.MetricCollection.GetInstance().GameLaunch(GameName);
                            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                        }
                        ProcessGameEvent(PluginControl.OP_TYPE.Open, gamelist);
                    }
                    else
                    {
                        // Any other event type is offered to every supported control in list
                        // order.
                        if (PluginControl.EventType.SystemSuspend == evtType)
                        {
                            GamingUtilities.RegistryHelper.GetInstance().SetRegistryData(Registry.CurrentUser,
                                @"Software\Evritra\ImController\PluginData\GamingPlugin\Setting", "suspend", 1);
                        }

                        // Install is recorded before the controls see the event, so they observe
                        // the new value.
                        if (PluginControl.EventType.VangtageInstall == evtType)
                        {
                            VersionCheck.GetInstance().SetInstallValue(true);
                        }
                        foreach (PluginControl.BaseControl item in pluginControl)
                        {
                            if (item.isSupport())
                            {
                                // A control returning false stops delivery to the rest, and it
                                // also skips the uninstall step below.
                                if (!item.HandleEvent(evtType))
                                {
                                    return;
                                }
                            }
                        }

                        // Uninstall is recorded only after every control has handled the event.
                        if (PluginControl.EventType.VangtageUninstall == evtType)
                        {
                            VersionCheck.GetInstance().SetInstallValue(false);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(Logger.LogSeverity.Error, "HandleEventAsync exception {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Queues HandleEventAsync on a long-running task and returns true immediately, so callers
        /// such as FanControl never block on _lockObj.
        /// </summary>
        public bool HandleEvent(PluginControl.EventType evtType)
        {
            Task.Factory.StartNew(() => {
                HandleEventAsync(evtType);
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);

            return true;
        }

        /// <summary>
        /// On a background task, starts the hotkey monitor if it is not running. The listener
        /// thread is started only when the monitor reports a hotkey feature.
        /// </summary>
        public void LaunchHotkey()
        {
            Task.Factory.StartNew(() =>
            {
                PluginControl.HotkeyMonitorControl control = (PluginControl.HotkeyMonitorControl)getPluginControl("HotkeyMonitorControl");
                if (control != null)
                {
                    control.LaunchHotKeyIfNotRunning();

                    if (control.IsHasHotkeyFeature())
                    {
                        //Wait for hotkey events
                        _hotkeyEventThread = Task.Factory.StartNew(() => { WaitForHotkeyEventThread(); }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
                    }
                }
            }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
        /// <summary>
        /// WMI mode 1 maps to PowerACDC and any other value maps to PowerACDCFromBackgroud. A
        /// missing or unconvertible property is caught and logged.
        /// </summary>
        public void PowerChange_Event(object sender, EventArrivedEventArgs e)
        {
            try
            {
                int mode = Convert.ToInt32(e.NewEvent.Properties["mode"].Value);
                Logger.Log(Logger.LogSeverity.Info, "PowerChange_Event mode={0}", mode);
                HandleEvent(mode == 1 ? PluginControl.EventType.PowerACDC : PluginControl.EventType.PowerACDCFromBackgroud);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Info, "PowerChange_Event failed! " + ex.Message);
            }
        }
    }
}
