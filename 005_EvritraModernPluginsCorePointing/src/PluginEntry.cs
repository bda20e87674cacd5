/*
 * Sets up a pointing-device plugin: the constructor turns on logging, builds a responder that
 * holds the handler methods, and fills a command mapper with two kinds of routes. Request routes
 * key a responder method by contract name and command name, and event routes key one by monitor
 * name and trigger name. The wrapper is given that mapper, and both public methods pass their
 * input to the wrapper unchanged and return whatever it returns. All registration finishes inside
 * the constructor, so every route is in place before either public method can be called.
 */
using Evritra.Modern.CoreTypes.Events.Registry;
using Evritra.Modern.CoreTypes.Events.SystemEvent;
using Evritra.Modern.CoreTypes.Events.WindowMessage;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.Plugins.Core.PointingDeviceContracts;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Threading;

namespace Evritra.Modern.Plugins.Core.PointingDevicesPlugin
{
    /// <summary>
    /// Plugin Entry for Touch Pad
    /// </summary>
    public class PluginEntry : IPlugin
    {
        /// <summary>
        /// Every registered handler is a method of this single responder instance, so any state it
        /// keeps is shared by all commands and events.
        /// </summary>
        private readonly RequestResponder _requestResponder;
        private readonly CommandMapper _commandMapper;
        /// <summary>
        /// Both public entry points forward to this wrapper, which is built around the same mapper
        /// that the registrations below fill.
        /// </summary>
        private readonly PluginEntryWrapper _pluginEntryWrapper;

        /// <summary>
        /// Initializes Touch Pad Plugin
        /// </summary>
        public PluginEntry()
        {
            // Logging is switched on and given its name before any other object is created, so
            // anything logged after this point goes under this plugin's log name.
            Logger.IsLoggingEnabled = true;
            Logger.Setup("ThinkTouchPadPlugin");
            _requestResponder = new RequestResponder();
            _commandMapper = new CommandMapper();
            // The wrapper receives the mapper before any handler is registered, but nothing can
            // reach the wrapper until this constructor has finished all of the registrations.
            _pluginEntryWrapper = new PluginEntryWrapper(_commandMapper);

            #region PointingDevice

            //register API the UEM client is able to invoke
            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameGetCapability,
                _requestResponder.GetCapability);

            // Every request route in this region uses the same contract name, so within this
            // plugin only the command name tells one route from another.
            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameGetTouchpadSettings,
                _requestResponder.GetTouchpadSettings);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetTouchpadSettings,
                _requestResponder.SetTouchpadSettings);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameGetTrackPointSettings,
                _requestResponder.GetTrackPointSettings);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetTrackPointSettings,
                _requestResponder.SetTrackPointSettings);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameGetAllPointingDeviceProperties,
                _requestResponder.GetAllPointingDeviceProperties);

            // The command constant and the handler name differ here, so searching the code for one
            // of them will not turn up the other.
            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameGetTouchpad,
                _requestResponder.GetTouchpadAndBIOSStatus);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetTouchpad,
                _requestResponder.SetTouchpad);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetTouchpadSpeed,
                _requestResponder.SetTouchpadSpeed);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetTopButton,
                _requestResponder.SetTopButton);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetBottomButton,
                _requestResponder.SetBottomButton);

            // The handler is wired under its name exactly as written, and renaming it means
            // changing this reference as well.
            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetTouchpadLargeZone,
                _requestResponder.SetToucpadLargeZone);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetTrackPoint,
                _requestResponder.SetTrackPoint);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetTrackPointSpeed,
                _requestResponder.SetTrackPointSpeed);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetMiddleButton,
                _requestResponder.SetMiddleButton);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetMiddleButtonAction,
                _requestResponder.SetMiddleButtonAction);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetTrackPointLargeZone,
                _requestResponder.SetTrackPointLargeZone);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetFullMode,
                _requestResponder.SetFullMode);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetClassicMode,
                _requestResponder.SetClassicMode);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameSetReverseClickZone,
                _requestResponder.SetClickZoneReverse);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameResetToDefault,
                _requestResponder.ResetToDefault);

            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameLaunchAdvancedSettings,
                _requestResponder.LaunchAdvancedSettings);

            // This command and the next one are both routed to GetTouchpadStatusAsync, so a change
            // to that method changes the response to both requests.
            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameGetTouchPadOnSystemChange,
                _requestResponder.GetTouchpadStatusAsync);
            _commandMapper.RegisterRequestCommandHandler(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameGetTouchPadSettingsOnSystemChange,
                _requestResponder.GetTouchpadStatusAsync);
            #endregion

            #region EventHandler

            //register event handlers the UEM client is able to invoke
            _commandMapper.RegisterEventHandler(RegistryEventConstants.Get.RegistryEventMonitorName, RegistryEventConstants.Get.RegistryEventTriggerName, _requestResponder.RegistryChanged);
            // Event routes pair a monitor name with a trigger name, each taken from the constants
            // of its own event type: registry changes above, session window messages here, and
            // user login below.
            _commandMapper.RegisterEventHandler(WindowMessageEventConstants.Get.WindowMessageEventMonitorName, WindowMessageEventConstants.Get.WindowMessageSessionTriggerName, _requestResponder.OnSessionChangeUser);
            // The logon trigger comes from the system event monitor, not from the window-message
            // monitor that reports session changes.
            _commandMapper.RegisterEventHandler(SystemEventConstants.Get.SystemEventMonitorName, SystemEventConstants.Get.UserLoginTriggerName, _requestResponder.OnUserLogon);
            #endregion EventHandler
        }

        /// <summary>
        /// The event reaction string is passed to the wrapper as it arrives, and its result is
        /// returned without change.
        /// </summary>
        public string HandleEvent(string eventReaction)
        {
            // Dispatch depends on the event routes registered in the constructor.
            return _pluginEntryWrapper.HandleEvent(eventReaction);
        }

        /// <summary>
        /// The request XML, the response callback and the cancel handle all go to the wrapper
        /// untouched, so any streaming of responses or cancellation is handled there.
        /// </summary>
        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            // The wrapper resolves the request through the mapper's contract and command routes.
            return _pluginEntryWrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
        }
    }
}
