/*
 * Serves as the plugin's entry point, taking requests and event notifications from its host as XML
 * strings. Construction first checks the mode, sets up logging and prepares registry values, then
 * creates one responder per feature area. It then binds each contract name and command name pair,
 * or each event monitor and trigger pair, to a responder method on one CommandMapper. HandleEvent
 * and HandleAppRequest each run ModeControl.Instance.CheckMode and then pass their input to a
 * PluginEntryWrapper built around that mapper. All registration happens in the constructor, so the
 * handler table is complete before either public method can be called on the instance.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using System.Threading;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.CoreTypes.Events.AppMonitor;
using Evritra.Modern.CoreTypes.Events.SystemEvent;
using Evritra.Modern.CoreTypes.Events.WindowMessage;
using Evritra.Modern.Contracts.GameDetect;
using Evritra.Modern.Contracts.GSync;
using Evritra.Modern.Contracts.OverDrive;
using Evritra.Modern.Contracts.FanCooling;
using Evritra.Modern.Contracts.Locker;
using Evritra.Modern.Contracts.OverClock;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Plugins.GamingUtilities;
using System.ServiceProcess;
using Evritra.Modern.Contracts.LedSet;
using Microsoft.Win32;
using Evritra.ImController.EventLogging.EventManager;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2;
using Evritra.Modern.Contracts;
using Evritra.Modern.Contracts.GameSystemCommon;
using Evritra.Modern.Contracts.QuickSetting;
using Evritra.Modern.Contracts.NetworkBoost;
using Evritra.Modern.Plugins.NerveCenterSPlugin.QuickSetting;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    /// <summary>
    /// Implements IPlugin. The only state is the responder, mapper and wrapper fields, all assigned
    /// in the constructor and not reassigned afterwards. The two public methods read only the
    /// wrapper.
    /// </summary>
    public class PluginEntry : IPlugin
    {
        /// <summary>
        /// Each responder object owns the methods handed to the mapper as handlers. The fields keep
        /// those objects referenced for the life of the plugin. All are null only until the
        /// constructor assigns them.
        /// </summary>
        SysToastResponder _toastResponder = null;
        GroupResponder _groupResponder = null;
        /// <summary>
        /// Unlike the other responders, this one comes from EventControlResponder.Instance instead
        /// of being created here. It backs all five RegisterEventHandler entries and the two
        /// AppEvents request commands.
        /// </summary>
        EventControlResponder _eventcontrolResponder = null;
        GameDetectRequestResponder _gamedetectrequestResponder = null;
        FanRequestResponder _fanrequestResponder = null;
        LockerRequestResponder _lockerrequestResponder = null;
        GSyncRequestResponder _gsyncrequestResponder = null;
        OverDriveRequestResponder _overDriverequestResponder = null;
        OverclockRequestResponder _overclockrequestResponder = null;
        LedSettingsRequestResponder _ledrequestResponder = null;
        NetworkSettingsRequestResponder _networksettingsResponder = null;
        QuickSettingRequestResponder _quickSettingResponder = null;
        /// <summary>
        /// Table of handlers keyed by contract name and command name for requests, or by monitor
        /// name and trigger name for events. It is filled entirely inside the constructor.
        /// </summary>
        CommandMapper _commandMapper = null;
        /// <summary>
        /// Built around _commandMapper. HandleEvent and HandleAppRequest hand all their work to it.
        /// </summary>
        PluginEntryWrapper _pluginEntryWrapper = null;
        /// <summary>
        /// Order matters here. InitReg runs first, so its logger setup and registry writes finish
        /// before the search path is set and before any responder is constructed. An exception
        /// escaping InitReg, such as one from the direct registry calls in its fallback branch,
        /// leaves this constructor before any handler is registered. Failures while seeding
        /// defaults are caught inside InitReg and do not stop registration.
        /// </summary>
        public PluginEntry()
        {
            InitReg();
            // Runs after InitReg and before any responder is created. Whatever search path it sets
            // is therefore in place while the responder constructors run.
            PathConstants.Get.SetSearchPath();
            _eventcontrolResponder = EventControlResponder.Instance;
            _toastResponder = new SysToastResponder();
            _gamedetectrequestResponder = new GameDetectRequestResponder();
            _fanrequestResponder = new FanRequestResponder();
            _lockerrequestResponder = new LockerRequestResponder();
            _gsyncrequestResponder = new GSyncRequestResponder();
            _overDriverequestResponder = new OverDriveRequestResponder();
            _overclockrequestResponder = new OverclockRequestResponder();
            _ledrequestResponder = new LedSettingsRequestResponder();
            _networksettingsResponder = new NetworkSettingsRequestResponder();
            _quickSettingResponder = new QuickSettingRequestResponder();
            _groupResponder = new GroupResponder();
            _commandMapper = new CommandMapper();
            // The wrapper receives the mapper before any handler is registered. Every registration
            // below is made afterwards on this same _commandMapper instance.
            _pluginEntryWrapper = new PluginEntryWrapper(_commandMapper);

            // Overclock contract commands. Each call binds the contract name plus one command name
            // to a responder method group, so a request naming that command is routed to that
            // method. Capability, status, memory status, auto status, parameter getters and
            // setters, and the change-event registration are all wired the same way.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameGetCapability,
                                                         _overclockrequestResponder.OverClockGetCapabilityAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameGetXtuServiceStatus,
                                                         _overclockrequestResponder.OverClockGetXtuInfoAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameGetOCStatus,
                                                         _overclockrequestResponder.OverClockGetOCStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameSetOCStatus,
                                                         _overclockrequestResponder.OverClockSetOCStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameRegOCChangeEvent,
                                                         _overclockrequestResponder.OverClockRegisterOCStatusChangeEventAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameSetMemOCStatus,
                                                         _overclockrequestResponder.OverClockSetMemOCStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameGetMemOCStatus,
                                                         _overclockrequestResponder.OverClockGetMemOCStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameGetAutoStatus,
                                                         _overclockrequestResponder.GetAutoStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameSetAutoStatus,
                                                         _overclockrequestResponder.SetAutoStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameSetOverClockParameters,
                                                         _overclockrequestResponder.OverClockSetOCParametersAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverClock.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.OverClock.ContractConstants.Get.CommandNameGetOverClockParameters,
                                                         _overclockrequestResponder.OverClockGetOCParametersAsync);

            // Fan and thermal commands. The two change-event subscriptions (smart fan mode and
            // real thermal mode) are registered through RegisterRequestCommandHandler like the
            // plain getters and setters, not through RegisterEventHandler.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CommandNameGetCapability,
                                                         _fanrequestResponder.GetCapabilityAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CommandNameSmartFanModeEvent,
                                                         _fanrequestResponder.RegisterSettingStatusChangeEventAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CommandNameThermalRealModeEvent,
                                                         _fanrequestResponder.RegisterRealStatusChangeEventAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CommandNameSetSmartFanMode,
                                                         _fanrequestResponder.SetSmartFanStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CommandNameGetSmartFanMode,
                                                         _fanrequestResponder.GetSmartFanStatusAsync);
            // The performance, thermal auto-switch and intelligence auto-switch names use
            // constants with a Cmd prefix. They still come from the same FanCooling
            // ContractConstants as the CommandName ones above.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CmdNameGetPerformanceOCSwitch,
                                                        _fanrequestResponder.GetPerformanceOCAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CmdNameSetPerformanceOCSwitch,
                                                         _fanrequestResponder.SetPerformanceOCAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CmdNameGetThermalModeAutoSwitch,
                                                        _fanrequestResponder.GetThermalModeSwitchAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CmdNameSetThermalModeAutoSwitch,
                                                         _fanrequestResponder.SetThermalModeSwitchAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CommandNameGetRealStatus,
                                                        _fanrequestResponder.GetRealatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CmdNameGetIntelligenceAutoSwitch,
                                                         _fanrequestResponder.GetIntellAutoSwitchAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.FanCooling.ContractConstants.Get.CmdNameSetIntelligenceAutoSwitch,
                                                         _fanrequestResponder.SetIntellAutoSwitchAsync);

            // Key-locker commands: capability, lock status, auto status get and set, change-event
            // registration, and lock-all and unlock-all.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.Locker.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.Locker.ContractConstants.Get.CommandNameGetCapability,
                                                         _lockerrequestResponder.GetCapabilityAsync);

            // GetLockStatus is passed without an Async suffix, unlike its neighbours, but it is
            // bound in the same way.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.Locker.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.Locker.ContractConstants.Get.CommandNameGetLockStatus,
                                                         _lockerrequestResponder.GetLockStatus);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.Locker.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.Locker.ContractConstants.Get.CommandNameGetAutoStatus,
                                                         _lockerrequestResponder.GetAutoStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.Locker.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.Locker.ContractConstants.Get.CommandNameSetAutoStatus,
                                                         _lockerrequestResponder.SetAutoStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.Locker.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.Locker.ContractConstants.Get.CommandNameRegLockerChangeEvent,
                                                         _lockerrequestResponder.RegisterLockerStatusChangeEventAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.Locker.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.Locker.ContractConstants.Get.CommandNameLockAllKey,
                                                         _lockerrequestResponder.LockAllKeyAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.Locker.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.Locker.ContractConstants.Get.CommandNameUnLockAllKey,
                                                         _lockerrequestResponder.UnLockAllKeyAsync);
            // Game detection commands: capability, the list of running games, and switching
            // detection state.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GameDetect.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GameDetect.ContractConstants.Get.CommandNameGetCapability,
                                                         _gamedetectrequestResponder.GameDetectGetCapabilityAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GameDetect.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GameDetect.ContractConstants.Get.CommandNameGetRunningGamelist,
                                                         _gamedetectrequestResponder.GameDetectGetRunningGamelistAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GameDetect.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GameDetect.ContractConstants.Get.CommandNameSetGameDetectState,
                                                         _gamedetectrequestResponder.GameDetectSetGameDetectStateAsync);
            // LED commands. Capability has two separate commands, one named for WMI, and each is
            // bound to its own responder method.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.LedSet.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.LedSet.ContractConstants.Get.CommandNameGetCapability,
                                                     _ledrequestResponder.LedSettingsGetCapabilityAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.LedSet.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.LedSet.ContractConstants.Get.CommandNameGetCapabilityByWMI,
                                                          _ledrequestResponder.LedSettingsGetCapabilityByWMIAsync);
            // Profile handling spans set-and-save, set profile ID, read by ID, set default by ID,
            // brightness and the profile-switch event registration.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.LedSet.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.LedSet.ContractConstants.Get.CommandNameSetAndSaveLedStatus,
                                                         _ledrequestResponder.LedSettingsSetandSaveLedStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.LedSet.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.LedSet.ContractConstants.Get.CommandNameSetLedProfileID,
                                                         _ledrequestResponder.LedSettingsSetLedProfileIDAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.LedSet.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.LedSet.ContractConstants.Get.CommandNameReadLedProfileByID,
                                                         _ledrequestResponder.LedSettingsReadLedProfileByIDAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.LedSet.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.LedSet.ContractConstants.Get.CommandNameSetLedDefaultProfileByID,
                                                         _ledrequestResponder.LedSettingsSetLedDefaultProfileByIDAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.LedSet.ContractConstants.Get.ContractName,
                                                        Evritra.Modern.Contracts.LedSet.ContractConstants.Get.CommandNameSetBrightnessStatus,
                                                        _ledrequestResponder.LedSettingsSetLedBrightnessStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.LedSet.ContractConstants.Get.ContractName,
                                                        Evritra.Modern.Contracts.LedSet.ContractConstants.Get.CommandNameRegLedProfileSwithEvent,
                                                        _ledrequestResponder.LedSettingRegisterProfileChangeEventAsync);
            // Network boost commands: capability, driver status, processes using the network, and
            // reading, adding to and deleting from the boost list.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.CommandNameGetCapability,
                                                        _networksettingsResponder.NetworkSettingsGetCapabilityAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.CommandNameGetDriverStatus,
                                                         _networksettingsResponder.NetworkSettingsGetDriverStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.CommandNameGetNetUsingProcess,
                                                         _networksettingsResponder.GetNetUsingProcessListAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.CommandNameGetProcessInNetBoostList,
                                                         _networksettingsResponder.GetProcessInNetBoostListAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.CommandNameAddNetBoostList,
                                                         _networksettingsResponder.AddNetBoostListAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.CommandNameDeleteNetBoostList,
                                                         _networksettingsResponder.DeleteNetBoostListAsync);

            // From here, event handlers are keyed by event monitor name and trigger name instead
            // of contract and command. These four route user login or logoff, power, device and
            // session notifications to the shared event-control responder.
            _commandMapper.RegisterEventHandler(SystemEventConstants.Get.SystemEventMonitorName,
                                                SystemEventConstants.Get.UserLoginTriggerName, _eventcontrolResponder.OnUserLoginOrLogoff);
            _commandMapper.RegisterEventHandler(WindowMessageEventConstants.Get.WindowMessageEventMonitorName,
                                                WindowMessageEventConstants.Get.WindowMessagePowerTriggerName,
                                                _eventcontrolResponder.OnPowerChangeEvent);
            _commandMapper.RegisterEventHandler(WindowMessageEventConstants.Get.WindowMessageEventMonitorName,
                                                WindowMessageEventConstants.Get.WindowMessageDeviceTriggerName,
                                                _eventcontrolResponder.OnDeviceChanged);
            _commandMapper.RegisterEventHandler(WindowMessageEventConstants.Get.WindowMessageEventMonitorName,
                                                WindowMessageEventConstants.Get.WindowMessageSessionTriggerName,
                                                _eventcontrolResponder.OnSessionChanged);

            // GSync contract: status get and set, plus a capability command that maps to
            // IsSupportGSyncAsync.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GSync.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GSync.ContractConstants.Get.CommandNameGetGSyncStatus,
                                                        _gsyncrequestResponder.GSyncGetStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GSync.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GSync.ContractConstants.Get.CommandNameSetGSyncStatus,
                                                         _gsyncrequestResponder.GSyncSetStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GSync.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GSync.ContractConstants.Get.CommandNameGetCapability,
                                                         _gsyncrequestResponder.IsSupportGSyncAsync);

            // OverDrive contract: capability maps to IsSupportOverDriveAsync, alongside the status
            // setter and getter.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverDrive.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.OverDrive.ContractConstants.Get.CommandNameGetCapability,
                                                         _overDriverequestResponder.IsSupportOverDriveAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverDrive.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.OverDrive.ContractConstants.Get.CommandNameSetOverDriveStatus,
                                                         _overDriverequestResponder.OverDriveSetStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.OverDrive.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.OverDrive.ContractConstants.Get.CommandNameGetOverDriveStatus,
                                                         _overDriverequestResponder.OverDriveGetStatusAsync);


            // The single aggregate capability command on the GameSystemCommon contract goes to the
            // group responder.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GameSystemCommon.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GameSystemCommon.ContractConstants.Get.CommandNameGetAllCapability,
                                                         _groupResponder.GetAllSystemCapabilityAsync);

            // Quick-setting commands: the status change-event registration, a status getter and a
            // status setter.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.QuickSetting.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.QuickSetting.ContractConstants.Get.CommandnameRegQuickSettingStatusChangeEvent,
                                                         _quickSettingResponder.RegisterQuickSettingStatusChangeEventAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.QuickSetting.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.QuickSetting.ContractConstants.Get.CommandNameGetStatus,
                                                         _quickSettingResponder.QuickSettingGetStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.QuickSetting.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.Contracts.QuickSetting.ContractConstants.Get.CommandNameSetStatus,
                                                         _quickSettingResponder.QuickSettingSetStatusAsync);

            // These two use string literals for the contract and command names instead of
            // ContractConstants. A request must carry exactly "AppEvents" with "Handle-AppInstall"
            // or "Handle-AppUninstall" to match.
            _commandMapper.RegisterRequestCommandHandler("AppEvents", "Handle-AppInstall",
                                                         _eventcontrolResponder.HandleInstallAppAsync);
            _commandMapper.RegisterRequestCommandHandler("AppEvents", "Handle-AppUninstall",
                                                         _eventcontrolResponder.HandleUninstallAppAsync);
            // The app monitor's install/uninstall trigger is registered as an event. It is
            // separate from the two AppEvents request commands above, although the same responder
            // handles both.
            _commandMapper.RegisterEventHandler(AppMonitorEventConstants.Get.AppMonitorEventMonitorName,
                                                AppMonitorEventConstants.Get.AppMonitorInstallUninstallTrigger, _eventcontrolResponder.OnVantageUAPInstallUninstall);

            // The messaging v2 receive-message action is the only command bound to the toast
            // responder.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.CoreTypes.Contracts.Messaging.v2.ContractConstants.Get.ContractName,
                                                         Evritra.Modern.CoreTypes.Contracts.Messaging.v2.ContractConstants.Get.CommandNameReceiveMessageAction,
                                                         _toastResponder.ReceiveMessageAsync);
        }

        /// <summary>
        /// wait for service start, registry data may not exist in some scenarios. So wait and try a few times.
        /// </summary>
        public void InitReg()
        {
            // CheckMode runs before Logger.Setup, so anything it does happens before this plugin's
            // logger is configured.
            ModeControl.Instance.CheckMode();
            // Logging is switched on with a roll-over size of 3 * 1024 = 3072 KB, i.e. 3 MB per
            // file.
            Logger.Setup(new Logger.Configuration()
            {
                IsEnabled = true,
                LogIdentifier = "Plugins.PelsaVex",
                FileSizeRollOverKb = 3 * 1024
            });
            // mReg stays null unless GetInstance returns without throwing. bExcp records whether
            // the current pass failed.
            RegistryHelper mReg = null;
            int retry = 0;
            bool bExcp = false;
            // Trace: retry becomes 1, 2, 3, 4, 5 on successive passes. Success on any pass breaks
            // out. A failure on passes 1–4 sleeps 2000 ms and loops. A failure on pass 5 also
            // sleeps, then takes the fallback and returns. A sixth pass is therefore never
            // reached, and the worst case blocks for 5 × 2 s = 10 s.
            while (retry <= 5)
            {
                // Reset at the top of each pass so that an earlier failure cannot keep a later
                // successful pass from breaking out.
                bExcp = false;
                retry++;
                try
                {
                    mReg = RegistryHelper.GetInstance();
                }
                catch (Exception e)
                {
                    bExcp = true;
                    // The sleep happens on every failed attempt, including the fifth. It blocks
                    // whichever thread is constructing the plugin.
                    System.Threading.Thread.Sleep(2000);
                    Logger.Log(Logger.LogSeverity.Debug, "InitReg Exception");
                    Logger.Log(Logger.LogSeverity.Error, e.Message);
                    // After the fifth failure the helper is abandoned. The Applicability\Tags key
                    // is opened for writing directly through Microsoft.Win32, the version is
                    // written there, and the method returns without seeding any of the defaults
                    // below. Nothing in this branch is inside a try, so a registry exception here
                    // propagates to the constructor.
                    if (5 == retry)
                    {
                        RegistryKey mRegLocalMachineApp = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", true);
                        // If Tags is missing, the parent key and then Tags are created. Each using
                        // block disposes the key CreateSubKey returns, and Tags is then reopened
                        // writable.
                        if (mRegLocalMachineApp == null)
                        {
                            using (Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability")) { }
                            using (Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags")) { }
                            Microsoft.Win32.Registry.LocalMachine.Close();
                            mRegLocalMachineApp = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", true);
                        }
                        // A null here means the reopen also failed. The version write is skipped
                        // and the method still returns.
                        if (mRegLocalMachineApp != null)
                        {
                            String gamingVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                            mRegLocalMachineApp.SetValue(@"System.Profile.Gaming", gamingVersion);
                            mRegLocalMachineApp.Close();
                        }
                        return;
                    }
                }
                // Reached only on a pass that did not throw. A failed pass has either slept and
                // will loop, or has already returned.
                if (!bExcp)
                {
                    break;
                }
            }
            try
            {
                // After the loop mReg is null only if GetInstance returned null without throwing.
                // In that case nothing is written, not even the version.
                if (mReg == null)
                {
                    return;
                }
                mReg.SetFindString(@"Software\");
                String gamingVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                // Same value name, key path and version string as the fallback branch, but written
                // through the helper with LocalMachine passed explicitly. Either path therefore
                // leaves the same tag.
                mReg.SetRegistryData(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\WOW6432Node\Evritra\ImController\Applicability\Tags", @"System.Profile.Gaming", gamingVersion);

                //set default value
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\LedSettingsPlugin\Profile", @"LedProfileID", 0);
                // Default seeding: each call gives a hive, a subkey path, a value name and a
                // default, either an int or an "on"/"off" string. CurrentUser entries go to the
                // hive of the account running this process, while LocalMachine entries are
                // machine-wide. The calls run in order inside one try, so an exception from any of
                // them skips every later one.
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\AntiMisoperationTouch", @"HotkeyValue", 50);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\ExtremeHeat", @"HotkeyValue", 49);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\VideoCapture", @"HotkeyValue", 133);
                // MagicYKey gets the pair HotkeyValue 0 and Valid 1. AntiMisoperationTouch,
                // ExtremeHeat and VideoCapture get the same two value names, seeded in separate
                // calls above and below.
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\MagicYKey", @"HotkeyValue", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\MagicYKey", @"Valid", 1);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\AntiMisoperationTouch", @"Valid", 1);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\ExtremeHeat", @"Valid", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\HotKey\VideoCapture", @"Valid", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\AutoEnableSettings\AutoEnableKeyLock", @"AutoEnableKeyLock", 0);
                // Key-locker event values (touchpad and Windows key) live under Event. The lock
                // status and the two lock-reason flags live under Data, all starting at 0.
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\KeyLockerPlugin\TouchpadStatusEvent", @"TouchpadStatus", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\KeyLockerPlugin\WinKeyStatusEvent", @"WinKeyStatus", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\KeyLockerPlugin", @"keylockStatus", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\KeyLockerPluginLockReason", @"Touchpadlockflag", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\KeyLockerPluginLockReason", @"Winkeylockflag", 0);
                // Fan manager values: a caller reason, plus a value named SmartFanMode under both
                // the SmartFanModeEvent and RealStatusEvent subkeys.
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\FanManagerPlugin\ThermalModeReason", @"Caller", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\FanManagerPlugin\SmartFanModeEvent", @"SmartFanMode", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\FanManagerPlugin\RealStatusEvent", @"SmartFanMode", 0);
                // Stored as the string "off", unlike the integer values around it. Readers of this
                // value must expect a string.
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting", @"IntelligenceAutoGameStatus", "off");
                // Game-detection paths and value names come from GameDetectRegString. The event
                // value goes under LocalMachine with 0, and the auto setting under CurrentUser
                // with 1.
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, GameDetectRegString.RegGameEventPath, GameDetectRegString.RegGameEventValue, 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, GameDetectRegString.RegGameAutoPath, GameDetectRegString.RegGameAutoValue, 1);

                // Overclock defaults: mode and on/off reason event values, the per-user
                // auto-enable flag, and a type value. MagicYKeyPlugin also gets a type value.
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\OverClockPlugin\OCModeChangeEvent", @"OCMode", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\OverClockPlugin\OCOnOffReasonEvent", @"Reason", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\AutoEnableSettings\AutoEnableOC", @"AutoEnableOC", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\OverClockPlugin", @"type", 0);
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\MagicYKeyPlugin", @"type", 0);
                // Per-user Setting key: MacroApplyStatus defaults to "on" and DataCollection to
                // the integer 1. Both share the Setting key with the earlier
                // IntelligenceAutoGameStatus.
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting", @"MacroApplyStatus", "on");
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting", @"DataCollection", 1);
                // Stored as the integer value of ACDC_STATE.AC_MODE, so readers must cast it back
                // to that enum.
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.LocalMachine, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Event\Common\ACDCModeChangeEvent", @"ACDCMode", (int)Evritra.Modern.Contracts.GameDetect.ACDC_STATE.AC_MODE);
                // OptimizerStatus and NetworkBoostStatus both default to the string "off" under
                // the same per-user Setting key.
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting", @"OptimizerStatus", "off");
                mReg.SetRegistryIfNotExist(Microsoft.Win32.Registry.CurrentUser, @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Setting", @"NetworkBoostStatus", "off");

            }
            catch (Exception e)
            {
                // Write failures are logged at Debug and Error and then swallowed. Control returns
                // to the constructor, which goes on to register every handler even if some
                // defaults were not written.
                Logger.Log(Logger.LogSeverity.Debug, "InitReg write value Exception");
                Logger.Log(Logger.LogSeverity.Error, e.Message);
            }
        }

        /// <summary>
        /// Invoked when an Event has been Triggered and this Plug-in handles the Promotion of the Event.
        /// </summary>
        /// <param name="eventReaction">
        ///     Associated Plug-in Data as an XML String that has the following format:
        ///     <PluginEventManagerData>
        ///     <PluginData>
        ///     Any Information Needed by the Plug-in.
        ///     </PluginData>
        ///     <EventData>
        ///     <Event>
        ///     <EventName>
        ///     Any Event Name. Can be an Empty String.
        ///     </EventName>
        ///     <EventData>
        ///     Any Event Data. Can be an Empty String.
        ///     </EventData>
        ///     <EventDataFormat>
        ///     Event Data Format. Can be an Empty String.
        ///     </EventDataFormat>
        ///     </Event>
        ///     ... Multiple Event Tags can occur here.
        ///     </EventData>
        ///     </PluginEventManagerData>
        /// </param>
        /// <returns>
        ///     The promoted EventData as an XML String with the following format:
        ///     <PluginEventManagerData>
        ///     <PluginData>
        ///     Any Changes to this Information by the Plug-in.
        ///     </PluginData>
        ///     <EventData>
        ///     <Event>
        ///     <EventName>
        ///     Any Event Name.
        ///     </EventName>
        ///     <EventData>
        ///     Any Event Data.
        ///     </EventData>
        ///     <EventDataFormat>
        ///     Event Data Format.
        ///     </EventDataFormat>
        ///     </Event>
        ///     ... Multiple Event Tags can occur here.
        ///     </EventData>
        ///     </PluginEventManagerData>
        /// </returns>
        public string HandleEvent(string eventReaction)
        {
            // Each public entry point calls CheckMode first, before any logging or delegation.
            ModeControl.Instance.CheckMode();
            // The full incoming XML is logged at Debug. Large event payloads are written into the
            // log file as-is.
            Logger.Log(Logger.LogSeverity.Debug, "HandleEvent received event with parameter:\n{0}", eventReaction);

            string result = null;
            // The wrapper produces the promoted XML. Its string is returned unchanged, including
            // null.
            result = _pluginEntryWrapper.HandleEvent(eventReaction);

            // The result is logged at Debug before returning, so each event leaves an input entry
            // and an output entry.
            Logger.Log(Logger.LogSeverity.Debug, "HandleEvent return value::\n{0}", result);

            return result;
        }

        /// <summary>
        /// The request XML, the response callback and the cancellation wait handle go straight to
        /// the wrapper built on the mapper filled in the constructor. Its return value is passed
        /// back unchanged. Unlike HandleEvent, nothing is logged here.
        /// </summary>
        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            ModeControl.Instance.CheckMode();
            return _pluginEntryWrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
        }
    }
}
