/*
 * Turns operating-system notifications and broker events into calls on the shared ControlManager,
 * mainly HandleEvent, plus timer stop and restart around sleep and wake. A lazily created
 * singleton sets up three native sources in its constructor. The first is a background thread that
 * reads a game-detect registry value each time m_gamedetecthandle is signalled. The second is a
 * suspend/resume callback registered with the power API, and the third is a window message pump
 * whose messages go through WindowsMesasge. The async broker handlers decode the EventReaction
 * trigger and parameter, raise the matching event, and every one of them replies with
 * KeepAliveMinutes set to int.MaxValue.
 */
using System;
using System.Linq;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Contracts.GameDetect;
using Evritra.Modern.CoreTypes.Events.SystemEvent;
using Evritra.Modern.CoreTypes.Events.AppMonitor;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.CoreTypes.Events.WindowMessage;
using System.ServiceProcess;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities;
using Microsoft.Win32;
using System.Management;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Evritra.ImController.EventLogging;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    /// <summary>
    /// One process-wide instance, reached only through Instance because the constructor is private;
    /// all event routing funnels into the same ControlManager object.
    /// </summary>
    class EventControlResponder
    {
        /// <summary>
        /// Cached ControlManager singleton; the static PowerNotifyCallback cannot use it and calls
        /// ControlManager.getInstance() instead.
        /// </summary>
        private ControlManager _controlManageInstance;

        /// <summary>
        /// Held in a field so the watcher, and the message pump it runs, stays referenced for the
        /// lifetime of this object.
        /// </summary>
        private WindowsMessageWatcher msgWatcher = null;

        /// <summary>
        /// Lock object guarding the lazy creation in Instance, so two threads asking at once still
        /// build only one instance.
        /// </summary>
        static readonly object SynObject = new object();

        // 单例对象
        static EventControlResponder _instance = null;

        /// <summary>
        /// Kept as a field so the callback delegate inside it stays reachable while the native
        /// power registration holds only a function pointer to it.
        /// </summary>
        private Win32.DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS _recipient;

        /// <summary>
        /// Wraps the native registration handle; its release callback unregisters the
        /// suspend/resume notification and reports success unconditionally.
        /// </summary>
        private AutoRelease _registrationHandle = new AutoRelease(h =>
        {
            Win32.PowerUnregisterSuspendResumeNotification(h);
            return true;
        });

        /// <summary>
        /// Source of the token whose wait handle ends the game-detect loop when signalled; it is
        /// created in RegisterGameDetectEvent.
        /// </summary>
        private CancellationTokenSource _stoppedSource;

        /// <summary>
        /// Token taken from _stoppedSource; ThreadGameDetectEvent waits on its WaitHandle alongside
        /// m_gamedetecthandle.
        /// </summary>
        private CancellationToken _cancellationToken;

        /// <summary>
        /// Auto-reset event that wakes ThreadGameDetectEvent once per Set; WindowsMesasge sets it
        /// when the display turns back on.
        /// </summary>
        public EventWaitHandle m_gamedetecthandle;

        /// <summary>
        /// The order matters: the game-detect thread and its wait handle are created before the
        /// message pump starts, so a display-on message can never reach m_gamedetecthandle.Set()
        /// while the handle is still null.
        /// </summary>
        private EventControlResponder()
        {
            _controlManageInstance = ControlManager.getInstance();

            RegisterGameDetectEvent();

            RegisterAutoSettingsStatusEvent();

            _recipient = new Win32.DEVICE_NOTIFY_SUBSCRIBE_PARAMETERS();
            // The static method is passed as the native callback, so it has no access to instance
            // fields and context is left as IntPtr.Zero.
            _recipient.Callback = PowerNotifyCallback;
            _recipient.Context = IntPtr.Zero;
            IntPtr handle = IntPtr.Zero;

            // A nonzero return only gets logged; construction carries on and the message-pump
            // handlers still work without the suspend/resume callback.
            uint ret = Win32.PowerRegisterSuspendResumeNotification(Win32.PowerConstants.DEVICE_NOTIFY_CALLBACK, ref _recipient, ref handle);
            // The handle is stored even when registration failed, so the finalizer's release path
            // runs with whatever value came back.
            _registrationHandle.Handle = handle;

            if (ret != 0)
            {
                Logger.Log(Logger.LogSeverity.Debug, "EventControlResponder PowerRegisterSuspendResumeNotification false {0}", ret);
            }

            //windows message listen
            msgWatcher = new WindowsMessageWatcher((msg, wparam, lparam) => WindowsMesasge(msg, wparam, new IntPtr(lparam)));
            // From here on, window messages arrive through the lambda above, which wraps the
            // integer lparam into an IntPtr for WindowsMesasge.
            msgWatcher.StartMessagePump();
        }
        /// <summary>
        /// Runs at garbage collection and unregisters the power notification through the
        /// AutoRelease callback.
        /// </summary>
        ~EventControlResponder()
        {
            _registrationHandle.Release();
        }
        public static EventControlResponder Instance
        {
            get
            {
                // Check and create happen inside the same lock, so the expensive constructor with
                // its thread, pump and native registration runs only once.
                lock (SynObject)
                {
                    return _instance ?? (_instance = new EventControlResponder());
                }
            }
        }
        /// <summary>
        /// Maps power broadcast types to manager calls and always returns 0; type values outside
        /// the three handled cases are only logged. WindowsMesasge also calls it directly with
        /// IntPtr.Zero to replay resume or suspend on display changes.
        /// </summary>
        private static Int32 PowerNotifyCallback(IntPtr context, Int32 type, IntPtr setting)
        {
            Logger.Log(Logger.LogSeverity.Debug, "Device notify callback called: {0}", type);
            switch (type)
            {
                case Win32.PowerConstants.PBT_APMRESUMEAUTOMATIC:
                case Win32.PowerConstants.PBT_APMRESUMESUSPEND:
                    // Both resume types raise SystemResume, but only PBT_APMRESUMEAUTOMATIC first
                    // restarts the data-collection timer with the "Resume" tag.
                    if (type == Win32.PowerConstants.PBT_APMRESUMEAUTOMATIC)
                    {
                        ControlManager.getInstance().DataCollectionTimer("Resume");
                    }
                    ControlManager.getInstance().HandleEvent(PluginControl.EventType.SystemResume);
                    break;
                case Win32.PowerConstants.PBT_APMSUSPEND:
                    // The timer is stopped before SystemSuspend is raised, so no collection tick
                    // fires while the suspend handling runs.
                    ControlManager.getInstance().StopTimer();

                    ControlManager.getInstance().HandleEvent(PluginControl.EventType.SystemSuspend);
                    break;
            }
            return 0;
        }

        /// <summary>
        /// Returns true for messages it does not handle and false for the three it handles (power
        /// broadcast, device change, session change), logging a closing line in the false case.
        /// </summary>
        public bool WindowsMesasge(int msg, int wparam, IntPtr lparam)
        {
            bool retHandledOrNot = true;
            switch (msg)
            {
                case Evritra.Modern.Plugins.GamingUtilities.Win32.WindowMessage.WM_POWERBROADCAST:
                    try
                    {
                        Logger.Log(Logger.LogSeverity.Debug, "WindowsMesasge WM_POWERBROADCAST {0:X}", wparam);
                        // Only PBT_POWERSETTINGCHANGE carries a POWERBROADCAST_SETTING in lparam;
                        // other power broadcast wparams are logged and still reported as handled.
                        if (wparam == Win32.WindowMessage.PBT_POWERSETTINGCHANGE)
                        {
                            Win32.POWERBROADCAST_SETTING ps = Win32.ConvertUnmanagedPtrtoPwrBroadcastSetting(lparam);
                            Logger.Log(Logger.LogSeverity.Debug, "WindowsMesasge PBT_POWERSETTINGCHANGE GUID {0}", ps.PowerSetting);
                            if (ps.PowerSetting.Equals(Win32.GUID_ACDC_POWER_SOURCE))
                            {
                                // Reads the first four setting bytes as a little-endian uint; for
                                // example, bytes 01 00 00 00 give 1.
                                uint powcondition = System.BitConverter.ToUInt32(ps.Data, 0);
                                Logger.Log(Logger.LogSeverity.Debug, "WindowsMesasge GUID_ACDC_POWER_SOURCE powcondition {0}", powcondition);
                                switch (powcondition)
                                {
                                    case Win32.POWER_CONDITION.PoAc:
                                        {
                                            // CreateSubKey opens the key or creates it, and the AC
                                            // state is written under HKLM before AC is raised, so
                                            // a reader of ACDCMode sees the new mode by the time
                                            // the event is handled. Values other than PoAc and
                                            // PoDc skip both the write and the event.
                                            RegistryKey RootKey1a = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\Common\\ACDCModeChangeEvent");

                                            if (RootKey1a != null)
                                            {
                                                RootKey1a.SetValue("ACDCMode", (int)ACDC_STATE.AC_MODE, RegistryValueKind.DWord); //表示AC
                                                RootKey1a.Close();
                                            }
                                            _controlManageInstance.HandleEvent(PluginControl.EventType.AC);
                                        }
                                        break;
                                    case Win32.POWER_CONDITION.PoDc:
                                        {
                                            RegistryKey RootKey1 = Registry.LocalMachine.CreateSubKey("SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Event\\Common\\ACDCModeChangeEvent");

                                            if (RootKey1 != null)
                                            {
                                                RootKey1.SetValue("ACDCMode", (int)ACDC_STATE.DC_MODE, RegistryValueKind.DWord); //表示DC
                                                RootKey1.Close();
                                            }
                                            _controlManageInstance.HandleEvent(PluginControl.EventType.DC);
                                        }
                                        break;
                                }
                            }
                            else if (ps.PowerSetting.Equals(Win32.GUID_ACTIVE_POWERSCHEME))
                            {
                                // The Guid constructor needs exactly 16 bytes; any other data
                                // length throws and ends up in the catch below, so no event is
                                // raised.
                                Guid value = new Guid(ps.Data);
                                Logger.Log(Logger.LogSeverity.Debug, "WindowsMesasge GUID_ACTIVE_POWERSCHEME Active GUID {0}", value.ToString());
                                // Scheme changes are forwarded only once the manager reports
                                // IsFinished; earlier ones are only logged.
                                if (_controlManageInstance.IsFinished() == true)
                                {
                                    _controlManageInstance.HandleEvent(PluginControl.EventType.PowerScheme);
                                }
                            }
                            else if (ps.PowerSetting.Equals(Win32.GUID_MONITOR_POWER_ON))
                            {
                                uint powcondition = System.BitConverter.ToUInt32(ps.Data, 0);
                                Logger.Log(Logger.LogSeverity.Debug, "WindowsMesasge GUID_MONITOR_POWER_ON powcondition={0} IsFinished={1}", powcondition, _controlManageInstance.IsFinished());
                                //value对应显示器FlowStatus的值(0:关屏锁定session，1:开屏解锁)
                                if (_controlManageInstance.IsFinished() == true)
                                {
                                    // 1 replays the automatic-resume path (timer restart plus
                                    // SystemResume) and then wakes the game-detect thread to
                                    // re-read the registry; 0 replays the suspend path. Other
                                    // values and an unfinished manager do nothing.
                                    if (powcondition == 1)
                                    {
                                        PowerNotifyCallback(IntPtr.Zero, Win32.PowerConstants.PBT_APMRESUMEAUTOMATIC, IntPtr.Zero);
                                        m_gamedetecthandle.Set();
                                    }
                                    else if (powcondition == 0)
                                    {
                                        PowerNotifyCallback(IntPtr.Zero, Win32.PowerConstants.PBT_APMSUSPEND, IntPtr.Zero);
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(Logger.LogSeverity.Error, "WindowsMesasge:" + ex.Message);
                    }
                    // Set after the try, so the message counts as handled even when parsing or a
                    // handler threw.
                    retHandledOrNot = false;
                    break;
                case Evritra.Modern.Plugins.GamingUtilities.Win32.WindowMessage.WM_DEVICECHANGE:
                    Logger.Log(Logger.LogSeverity.Debug, "WindowsMesasge WM_DEVICECHANGE");
                    // A null lparam skips parsing; the message is still reported as handled.
                    if (lparam != IntPtr.Zero)
                    {
                        try
                        {
                            Guid guid = Guid.Empty;
                            // Only the common header is read first, because the size of the rest
                            // of the structure depends on dbch_DeviceType.
                            Win32.DEV_BROADCAST_HDR pHdr = (Win32.DEV_BROADCAST_HDR)Marshal.PtrToStructure(lparam, typeof(Win32.DEV_BROADCAST_HDR));
                            // Only device-interface broadcasts can be read as
                            // DEV_BROADCAST_DEVICEINTERFACE; those whose class GUID matches
                            // GUID_DEVCLASS_MOUSE raise MouseChange, and any failure while reading
                            // is dropped.
                            if (pHdr.dbch_DeviceType == Win32.DBCS.DBT_DEVTYP_DEVICEINTERFACE)
                            {
                                Win32.DEV_BROADCAST_DEVICEINTERFACE pDev = (Win32.DEV_BROADCAST_DEVICEINTERFACE)Marshal.PtrToStructure(lparam, typeof(Win32.DEV_BROADCAST_DEVICEINTERFACE));
                                guid = pDev.dbcc_classguid;
                                if (guid.Equals(Win32.GUID_DEVCLASS_MOUSE))
                                {
                                    _controlManageInstance.HandleEvent(PluginControl.EventType.MouseChange);
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                        }
                    }
                    retHandledOrNot = false;
                    break;
                case Evritra.Modern.Plugins.GamingUtilities.Win32.WindowMessage.WM_WTSSESSION_CHANGE:
                    Logger.Log(Logger.LogSeverity.Debug, "WindowsMesasge WM_WTSSESSION_CHANGE {0}", wparam.ToString());
                    // Logon is handled like an automatic resume: the data-collection timer is
                    // restarted and then SystemResume is raised. Other session-change reasons are
                    // only logged.
                    if (wparam == (int)SessionChangeReason.SessionLogon)
                    {
                        _controlManageInstance.DataCollectionTimer("Resume");
                        _controlManageInstance.HandleEvent(PluginControl.EventType.SystemResume);
                    }
                    retHandledOrNot = false;
                    break;
            }
            if (retHandledOrNot == false)
            {
                Logger.Log(Logger.LogSeverity.Debug, "WindowsMesasge handled message end");
            }
            return retHandledOrNot;
        }
        #region Implementation of Broker

        /// <summary>
        /// Handles a remote uninstall request.
        /// Implementation of Broker.HandleUninstallAsync.
        /// </summary>
        /// <param name="request">The request from Agent.</param>
        /// <param name="intermediateResponseFunction">A function for sending updates to Agent.</param>
        /// <param name="cancellationToken">The request cancellation token.</param>
        /// <returns>The final response that is returned to Agent.</returns>
        public Task<BrokerResponseTask> HandleUninstallAppAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            // The uninstall event is raised synchronously, then an already completed result is
            // returned; request, callback and token are not read.
            Logger.Log(Logger.LogSeverity.Debug, "HandleUninstallAppAsync");
            _controlManageInstance.HandleEvent(PluginControl.EventType.VangtageUninstall);
            BrokerResponseTask task = new BrokerResponseTask();
            task.IsComplete = true;
            task.PercentageComplete = 100;
            // Same completed-response shape as HandleInstallAppAsync: IsComplete true, 100
            // percent, and KeepAliveMinutes of int.MaxValue.
            task.KeepAliveMinutes = int.MaxValue;
            return Task.FromResult(task);
        }

        /// <summary>
        /// Handles a remote install request.
        /// Implementation of Broker.HandleInstallAsync.
        /// </summary>
        /// <param name="request">The request from Agent.</param>
        /// <param name="intermediateResponseFunction">A function for sending updates to Agent.</param>
        /// <param name="cancellationToken">The request cancellation token.</param>
        /// <returns>The final response that is returned to Agent.</returns>
        public Task<BrokerResponseTask> HandleInstallAppAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            Logger.Log(Logger.LogSeverity.Debug, "HandleInstallAppAsync");
            _controlManageInstance.HandleEvent(PluginControl.EventType.VangtageInstall);
            BrokerResponseTask task = new BrokerResponseTask();
            task.IsComplete = true;
            task.PercentageComplete = 100;
            task.KeepAliveMinutes = int.MaxValue;
            return Task.FromResult(task);
        }
        /// <summary>
        /// Event Log On/Off
        /// >implementation of broker.OnUserLoginOrLogoff
        /// </summary> 
        public async Task<EventResponse> OnUserLoginOrLogoff(EventReaction eventDetails)
        {
            Logger.Log(Logger.LogSeverity.Debug, "Event OK Return ");
            Logger.Log(Logger.LogSeverity.Debug, "Event Monitor\t" + eventDetails.Monitor + "\t trigger:" + eventDetails.Trigger +
                "\t dataType:" + eventDetails.DataType + "\t Parameter:" + eventDetails.Parameter);

            // Only the login trigger raises an event (UserLogon); any other trigger is logged and
            // answered with the same empty response.
            if (eventDetails.Trigger == SystemEventConstants.Get.UserLoginTriggerName)
            {
                _controlManageInstance.HandleEvent(PluginControl.EventType.UserLogon);
            }


            // Task.FromResult is already complete, so the await returns at once and the method
            // runs synchronously up to here.
            return await Task.FromResult(new EventResponse()
            {
                KeepAliveMinutes = int.MaxValue,
                DataType = null,
                Parameter = null,
            });
        }

        /// <summary>
        /// Install or Uninstall UAP
        /// >implementation of broker.VantageStatus
        /// </summary> 
        public async Task<EventResponse> OnVantageUAPInstallUninstall(EventReaction eventDetails)
        {
            Logger.Log(Logger.LogSeverity.Debug, "Event OK Return ");
            Logger.Log(Logger.LogSeverity.Debug, "Event Monitor\t" + eventDetails.Monitor + "\t trigger:" + eventDetails.Trigger +
                "\t dataType:" + eventDetails.DataType + "\t Parameter:" + eventDetails.Parameter);

            if (eventDetails.Trigger == AppMonitorEventConstants.Get.AppMonitorInstallUninstallTrigger)
            {
                // Parameter holds a serialized AppMonitorEventReaction; its Event field picks
                // install or uninstall, and other values raise nothing.
                AppMonitorEventReaction appMonitorEventReaction = Serializer.Deserialize<AppMonitorEventReaction>(eventDetails.Parameter);
                if (appMonitorEventReaction.Event == AppMonitorEventConstants.Get.AppMonitorEventUninstall)
                {
                    _controlManageInstance.HandleEvent(PluginControl.EventType.VangtageUninstall);
                }
                else if (appMonitorEventReaction.Event == AppMonitorEventConstants.Get.AppMonitorEventInstall)
                {
                    _controlManageInstance.HandleEvent(PluginControl.EventType.VangtageInstall);
                }
            }
            
            return await Task.FromResult(new EventResponse()
            {
                KeepAliveMinutes = int.MaxValue,
                DataType = null,
                Parameter = null,
            });
        }

        /// <summary>
        /// Power AC/DC Change
        /// </summary> 
        public async Task<EventResponse> OnPowerChangeEvent(EventReaction eventDetails)
        {
            Logger.Log(Logger.LogSeverity.Debug, "OnPowerChangeEvent occured.");
            Logger.Log(Logger.LogSeverity.Debug, "Event Monitor\t" + eventDetails.Monitor + "\t trigger:" + eventDetails.Trigger +
                "\t dataType:" + eventDetails.DataType + "\t Parameter:" + eventDetails.Parameter);

            // A matching power-window-message trigger raises UserLogon; other triggers are only
            // logged.
            if (eventDetails.Trigger == WindowMessageEventConstants.Get.WindowMessagePowerTriggerName)
            {
                _controlManageInstance.HandleEvent(PluginControl.EventType.UserLogon);
            }


            return await Task.FromResult(new EventResponse()
            {
                KeepAliveMinutes = int.MaxValue,
                DataType = null,
                Parameter = null,
            });
        }
        /// <summary>
        /// Logs the reaction and replies, with no manager call.
        /// </summary>
        public async Task<EventResponse> OnPowerChanged(EventReaction eventDetails)
        {
            Logger.Log(Logger.LogSeverity.Debug, "OnPowerChanged Monitor\t" + eventDetails.Monitor + "\t trigger:" + eventDetails.Trigger +
                "\t dataType:" + eventDetails.DataType + "\t Parameter:" + eventDetails.Parameter);

            return await Task.FromResult(new EventResponse()
            {
                KeepAliveMinutes = int.MaxValue,
                DataType = null,
                Parameter = null,
            });
        }
        /// <summary>
        /// Device Changed
        /// implementation of broker.OnDeviceChanged
        /// from DBT_DEVICEARRIVAL or DBT_DEVICEREMOVECOMPLETE, so we can determine USB plug in/off.
        /// </summary>
        public async Task<EventResponse> OnDeviceChanged(EventReaction eventDetails)
        {
            Logger.Log(Logger.LogSeverity.Debug, "OnDeviceChanged Monitor\t" + eventDetails.Monitor + "\t trigger:" + eventDetails.Trigger +
                "\t dataType:" + eventDetails.DataType + "\t Parameter:" + eventDetails.Parameter);
            if (eventDetails.Trigger == WindowMessageEventConstants.Get.WindowMessageDeviceTriggerName)
            {
                // Parameter is deserialized into a DeviceChangeEventReaction that carries the DBT
                // code and the interface class GUID as a string.
                DeviceChangeEventReaction appMonitorEventReaction = Serializer.Deserialize<DeviceChangeEventReaction>(eventDetails.Parameter);
                Logger.Log(Logger.LogSeverity.Debug,
                    "Device Changed EventReaction:" + appMonitorEventReaction.DbtEventValue + " Guid:" + appMonitorEventReaction.DevInterfaceClassGuid);

                int dbtEvent = appMonitorEventReaction.DbtEventValue;
                // Only arrival and remove-complete codes go further; other DBT codes are logged
                // and ignored.
                if (dbtEvent == 0x8000 /* DBT_DEVICEARRIVAL */ ||
                    dbtEvent == Win32.DBT_DEVICEREMOVECOMPLETE)
                {
                    // The GUID text is compared case-insensitively against a fixed class GUID;
                    // when it matches, MouseChange is raised for both plug-in and removal.
                    if(appMonitorEventReaction.DevInterfaceClassGuid.Equals("378de44c-56ef-11d1-bc8c-00a0c91405dd", StringComparison.OrdinalIgnoreCase))
                    {
                        _controlManageInstance.HandleEvent(PluginControl.EventType.MouseChange);
                    }
                }


            }
            return await Task.FromResult(new EventResponse()
            {
                KeepAliveMinutes = int.MaxValue,
                DataType = null,
                Parameter = null,
            });
        }

        /// <summary>
        /// Session Change
        /// from WM_WTSSESSION_CHANGE -> WTS_CONSOLE_DISCONNECT, WTS_SESSION_LOGOFF
        /// >implementation of broker.OnSessionChanged
        /// </summary> 
        public async Task<EventResponse> OnSessionChanged(EventReaction eventDetails)
        {
            Logger.Log(Logger.LogSeverity.Debug, "Event OK Return ");
            Logger.Log(Logger.LogSeverity.Debug, "Event Monitor\t" + eventDetails.Monitor + "\t trigger:" + eventDetails.Trigger +
                "\t dataType:" + eventDetails.DataType + "\t Parameter:" + eventDetails.Parameter);

            if (eventDetails.Trigger == WindowMessageEventConstants.Get.WindowMessageSessionTriggerName)
            {
                // Parameter is deserialized into a SessionChangeEventReaction; its WtsSessionValue
                // is an integer session-change code.
                SessionChangeEventReaction appMonitorEventReaction = Serializer.Deserialize<SessionChangeEventReaction>(eventDetails.Parameter);
                Logger.Log(Logger.LogSeverity.Debug,
                    "Session Changed EventReaction:" + appMonitorEventReaction.SessionId + " WtsValue:" + appMonitorEventReaction.WtsSessionValue);
       
                // The integer is cast straight to SessionChangeReason, so a code outside the
                // enum's named values just fails both comparisons below.
                SessionChangeReason wtsEvent = (SessionChangeReason)appMonitorEventReaction.WtsSessionValue;
                // Console disconnect and logoff both map to UserLogoff; logon and other reasons
                // raise nothing here.
                if (wtsEvent == SessionChangeReason.ConsoleDisconnect ||
                    wtsEvent == SessionChangeReason.SessionLogoff)
                {
                    _controlManageInstance.HandleEvent(PluginControl.EventType.UserLogoff);
                }

            }


            return await Task.FromResult(new EventResponse()
            {
                KeepAliveMinutes = int.MaxValue,
                DataType = null,
                Parameter = null,
            });
        }
        #endregion
        #region GameDetect
        /// <summary>
        /// Creates the cancellation source, the wait handle and the worker in that order, because
        /// the worker's first WaitAny reads both fields.
        /// </summary>
        public void RegisterGameDetectEvent()
        {
            _stoppedSource = new CancellationTokenSource();
            _cancellationToken = _stoppedSource.Token;
            // Starts unsignalled with AutoReset, so each Set wakes exactly one wait and then
            // resets itself.
            m_gamedetecthandle = new EventWaitHandle(false, EventResetMode.AutoReset);
            // LongRunning asks for a dedicated thread, since the loop blocks on WaitAny for its
            // whole life; CancellationToken.None means only the token wait inside the loop can
            // stop it.
            Task.Factory.StartNew(() => { ThreadGameDetectEvent(); }, CancellationToken.None, TaskCreationOptions.LongRunning, TaskScheduler.Default);
        }
        public void ThreadGameDetectEvent()
        {
            try
            {
                while (true)
                {
                    // Built every pass from the current fields; WaitAny returns the lowest
                    // signalled index, so cancellation wins if both are set at once.
                    WaitHandle[] waitArray = new WaitHandle[] { _cancellationToken.WaitHandle, m_gamedetecthandle };
                    int index = WaitHandle.WaitAny(waitArray);
                    // If the cancel token is signaled, drop out of the loop
                    if (index == 0) break;
                    Logger.Log(Logger.LogSeverity.Debug, "Get game detect event!\n");
                    // CreateSubKey opens or creates the HKLM key, so a missing key is created
                    // empty and reading the value then gives null.
                    RegistryKey RootKey1 = Registry.LocalMachine.CreateSubKey(GameDetectRegString.RegGameEventPath);

                    if (RootKey1 != null)
                    {
                        var value = RootKey1.GetValue(GameDetectRegString.RegGameEventValue);
                        Logger.Log(Logger.LogSeverity.Debug, "RegisterChange, Vaule: " + value);
                        // The value must be a DWORD for the int cast: 1 or more raises GameEnter,
                        // 0 raises GameExit, and negative values or a missing value raise nothing.
                        // A non-int value throws.
                        if (value != null && (int)value >= 1)
                        {
                            _controlManageInstance.HandleEvent(PluginControl.EventType.GameEnter);
                        }
                        else if (value != null && (int)value == 0)
                        {
                            _controlManageInstance.HandleEvent(PluginControl.EventType.GameExit);
                        }

                        RootKey1.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // The catch sits outside the while, so any exception, such as a failed cast or
                // registry access, ends the loop for good after logging.
                Logger.Log(Logger.LogSeverity.Debug, "ThreadGameDetectEvent:" + ex.Message);
            }
        }
        #endregion

        #region AutoSettingsStatus

        //watch regedit auto settings statues
        private void AutoSettingsStatusEventHandler(object sendder, EventArrivedEventArgs e)
        {
            // The handler signature matches a WMI EventArrived handler; it syncs game-detect
            // monitoring with a per-user registry switch.
            bool benable = false;
            RegistryHelper registryHelper = RegistryHelper.GetInstance();
            int autoEnableKeyLock = 0;
            // Reads the AutoEnableKeyLock DWORD from HKCU; if the read does not change it, the
            // value stays 0, which counts as disabled.
            registryHelper.GetRegistryInt(Registry.CurrentUser, "SOFTWARE\\Evritra\\ImController\\PluginData\\GamingPlugin\\Data\\AutoEnableSettings\\AutoEnableKeyLock", "AutoEnableKeyLock", ref autoEnableKeyLock);
            if (autoEnableKeyLock != 0)
            {
                benable = true;
            }
            // Sends a request only when the wanted state differs from the agent's current one; for
            // example, a registry value of 1 with detection currently off sends benablemonitor
            // true.
            if (GameDetectAgent.GetInstance().GetGameDetectStatus() != benable)
            {
                SetGameDetectStateRequest req = new SetGameDetectStateRequest();
                req.benablemonitor = benable;
                req.monitorflag = 0;
                GameDetectAgent.GetInstance().SetGameDetectState(req);
            }
        }

        private void RegisterAutoSettingsStatusEvent()
        {
        }
        #endregion

    }
}
