/*
 * Plugin entry object that, on construction, sets up logging, creates one responder per contract
 * area and registers each responder method with a CommandMapper keyed by contract name and command
 * name. Incoming calls are not routed here directly. HandleEvent and HandleAppRequest hand their
 * input to a PluginEntryWrapper built around that same mapper, so a request reaches a responder
 * only if its contract and command pair was registered in the constructor. The responders are held
 * in read-only fields for the lifetime of this object.
 */
using System;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Plugins.GameRecorder;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.Contracts.GameRecorder;
using Evritra.Modern.Contracts.Hardwareinfo;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    /// <summary>
    /// Plugin entry point that routes contract requests to their responders.
    /// </summary>
    public class PluginEntry : IPlugin
    {
       #region Plugin Members

        /// <summary>
        /// Process event reaction request.
        /// </summary>
        /// <param name="eventReaction">Serialized event reaction request object.</param>
        public string HandleEvent(string eventReaction)
        {
            // The raw event text is logged before it goes to the wrapper and the wrapper's reply
            // after, so every event and its answer appear together in the plugin log.
            Logger.Log(Logger.LogSeverity.Info, "HandleEvent received event with parameter:\n{0}", eventReaction);
            string ret = null;
            ret = _pluginEntryWrapper.HandleEvent(eventReaction);
            Logger.Log(Logger.LogSeverity.Info, "HandleEvent return value::\n{0}", ret);
            // The wrapper's reply is returned to the host unchanged.
            return ret;
        }

        /// <summary>
        /// Unlike HandleEvent, app requests pass through without logging here; the response
        /// callback and wait handle go to the wrapper as given.
        /// </summary>
        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, System.Threading.WaitHandle cancelEvent)
        {
            return _pluginEntryWrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
        }

        #endregion


        #region Private Members
        /// <summary>
        /// Responders are created once in the constructor, and the mapper stores their instance
        /// methods, so these fields keep the objects behind every registration alive with this
        /// entry.
        /// </summary>
        private readonly UserToastResponder _toastResponder;
        private readonly GroupResponder _groupResponder;
        private readonly GameRecorderRequestResponder _gamerecorderrequestresponder;
        /// <summary>
        /// Single mapper shared with the wrapper; every registration in the constructor goes into
        /// this instance.
        /// </summary>
        private readonly CommandMapper _commandMapper;
        private readonly PluginEntryWrapper _pluginEntryWrapper;
        private readonly HardwareRequestResponder _hardwarerequestResponder;
        private readonly MacroKeyResonder _macroKeyResponder;
        private readonly OptimizationResonder _optimizationResonder;
        private readonly AccessoryResponder _accessoryResonder;
        #endregion

        #region Constructor
        public PluginEntry()
        {
            // Logging is configured first so that the constructors and registrations that follow
            // can already log; log files roll over at 3072 KB.
            Evritra.Modern.Utilities.Services.Logging.Logger.Setup(new Evritra.Modern.Utilities.Services.Logging.Logger.Configuration() { IsEnabled = true, LogIdentifier = "Plugins.ObdaZo" ,FileSizeRollOverKb = 3072});
            // The search path is set before any responder is constructed.
            Evritra.Modern.Plugins.GamingUtilities.PathConstants.Get.SetSearchPath();

            // The responders are constructed without arguments; none of them is handed the mapper
            // or the wrapper.
            _toastResponder = new UserToastResponder();
            _groupResponder = new GroupResponder();
            _gamerecorderrequestresponder = new GameRecorderRequestResponder();
            _commandMapper = new CommandMapper();
            // The wrapper receives the mapper before any handler is registered. It is given the
            // same instance, so the registrations made afterwards are made on the mapper it was
            // given.
            _pluginEntryWrapper = new PluginEntryWrapper(_commandMapper);
            _hardwarerequestResponder = new HardwareRequestResponder();
            _macroKeyResponder = new MacroKeyResonder();
            _optimizationResonder = new OptimizationResonder();
            _accessoryResonder = new AccessoryResponder();

            //Gaming Recorder Contract Start
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GameRecorder.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GameRecorder.ContractConstants.Get.CommandNameGetCapability, _gamerecorderrequestresponder.GetCapability);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GameRecorder.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GameRecorder.ContractConstants.Get.CommandNameRecordToggle, _gamerecorderrequestresponder.RecordToggle);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GameRecorder.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GameRecorder.ContractConstants.Get.CommandNameGetRecorderSettingsSettings, _gamerecorderrequestresponder.GetRecorderSettingsSettings);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GameRecorder.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GameRecorder.ContractConstants.Get.CommandNameSetRecorderSettingsSettings, _gamerecorderrequestresponder.SetRecorderSettingsSettings);
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GameRecorder.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GameRecorder.ContractConstants.Get.CommandNameGetStatus, _gamerecorderrequestresponder.GetStatus);
            //Gaming Recorder Contract End

            //Hardware Info Contract Start
            var hardwarename = Evritra.Modern.Contracts.Hardwareinfo.ContractConstants.Get.ContractName;
            // The hardware command names are read into locals that only the registrations below
            // use.
            var hardwarecommand1 = Evritra.Modern.Contracts.Hardwareinfo.ContractConstants.Get.CommandNameGetCapability;
            var hardwarecommand2 = Evritra.Modern.Contracts.Hardwareinfo.ContractConstants.Get.CommandNameGetMachineInfomation;
            var hardwarecommand3 = Evritra.Modern.Contracts.Hardwareinfo.ContractConstants.Get.CommandNameGetDynamicInfo2;
            var hardwarecommand4 = Evritra.Modern.Contracts.Hardwareinfo.ContractConstants.Get.CommandNameGetDynamicHardwareUsage;
            var hardwarecommand5 = Evritra.Modern.Contracts.Hardwareinfo.ContractConstants.Get.CommandNameGetHardwareInformation;

            // The capability, machine information and dynamic info 2 commands each have their own
            // handler method.
            _commandMapper.RegisterRequestCommandHandler(hardwarename, hardwarecommand1, _hardwarerequestResponder.HardWareGetCapabilityAsync);
            _commandMapper.RegisterRequestCommandHandler(hardwarename, hardwarecommand2, _hardwarerequestResponder.HardWareGetMachineInfomationAsync);
            _commandMapper.RegisterRequestCommandHandler(hardwarename, hardwarecommand3, _hardwarerequestResponder.HardWareGetDynamicInfo2Async);
            // Two different commands, dynamic hardware usage and hardware information, both go to
            // HardwareHandleRequestAsync. That method receives both, so any difference in handling
            // has to come from the request it is given.
            _commandMapper.RegisterRequestCommandHandler(hardwarename, hardwarecommand4, _hardwarerequestResponder.HardwareHandleRequestAsync);
            _commandMapper.RegisterRequestCommandHandler(hardwarename, hardwarecommand5, _hardwarerequestResponder.HardwareHandleRequestAsync);
            //Hardware Info Contract End

            //MacroKey Contract Start
            var MacroKeyName = Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.ContractName;

            // Macro key contract: twelve commands on one responder. Several handler names differ
            // from their command names (SetMacroKeySwitch to SetRecordSwitch, GetMacroKey to
            // GetMacro, SetKeyMapMacro to KeyMapMacro, LaunchUWP to Launch), so check each pairing
            // when editing.
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameGetCapability, _macroKeyResponder.GetCapabilityAsync);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameGetAllInfo, _macroKeyResponder.GetAllInfo);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameSetMacroKey, _macroKeyResponder.SetMacroKey);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameSetLoop, _macroKeyResponder.SetLoop);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameSetDelay, _macroKeyResponder.SetDelay);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameSetMacroKeySwitch, _macroKeyResponder.SetRecordSwitch);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameStartRecord, _macroKeyResponder.StartRecord);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameStopRecord, _macroKeyResponder.StopRecord);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameGetMacroKey, _macroKeyResponder.GetMacro);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameSetKeyMapMacro, _macroKeyResponder.KeyMapMacro);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameSetClear, _macroKeyResponder.SetClear);
            _commandMapper.RegisterRequestCommandHandler(MacroKeyName, Evritra.Modern.Contracts.MagicYKey.ContractConstants.Get.CommandNameLaunchUWP, _macroKeyResponder.Launch);
            //MacroKey Contract End

            //Optimization Contract Start
            var OptimizationName = Evritra.Modern.Contracts.Optimization.ContractConstants.Get.ContractName;
            // Optimization contract: seven commands. DeleteAutoListFile maps to
            // DelAutoReleaseFile, Release to SetRelease and GetCapability to GetCapabilityAsync;
            // the rest go to same-named methods.
            _commandMapper.RegisterRequestCommandHandler(OptimizationName, Evritra.Modern.Contracts.Optimization.ContractConstants.Get.CommandNameGetCapability, _optimizationResonder.GetCapabilityAsync);
            _commandMapper.RegisterRequestCommandHandler(OptimizationName, Evritra.Modern.Contracts.Optimization.ContractConstants.Get.CommandNameDeleteAutoListFile, _optimizationResonder.DelAutoReleaseFile);
            _commandMapper.RegisterRequestCommandHandler(OptimizationName, Evritra.Modern.Contracts.Optimization.ContractConstants.Get.CommandNameGetProcessRunning, _optimizationResonder.GetProcessRunning);
            _commandMapper.RegisterRequestCommandHandler(OptimizationName, Evritra.Modern.Contracts.Optimization.ContractConstants.Get.CommandNameGetProcessInAutoList, _optimizationResonder.GetProcessInAutoList);
            _commandMapper.RegisterRequestCommandHandler(OptimizationName, Evritra.Modern.Contracts.Optimization.ContractConstants.Get.CommandNameRelease, _optimizationResonder.SetRelease);
            _commandMapper.RegisterRequestCommandHandler(OptimizationName, Evritra.Modern.Contracts.Optimization.ContractConstants.Get.CommandNameAddAutoList, _optimizationResonder.AddAutoList);
            _commandMapper.RegisterRequestCommandHandler(OptimizationName, Evritra.Modern.Contracts.Optimization.ContractConstants.Get.CommandNameDeleteAutoList, _optimizationResonder.DeleteAutoList);
            //Optimization Contract End

            //Group contract
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.GameUserCommon.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.GameUserCommon.ContractConstants.Get.CommandNameGetAllCapability, _groupResponder.GetAllUserCapabilityAsync);
            // The accessory contract registers only its capability query, a single command for
            // that contract, like the group registration above.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.Contracts.Accessory.ContractConstants.Get.ContractName, Evritra.Modern.Contracts.Accessory.ContractConstants.Get.CommandNameGetCapability, _accessoryResonder.IsSupportAccessoryAsync);

            // Toast clicks arrive as the messaging v2 ReceiveMessageAction command and go to
            // UserToastResponder, which runs the toast handler chain.
            _commandMapper.RegisterRequestCommandHandler(Evritra.Modern.CoreTypes.Contracts.Messaging.v2.ContractConstants.Get.ContractName,
                Evritra.Modern.CoreTypes.Contracts.Messaging.v2.ContractConstants.Get.CommandNameReceiveMessageAction, _toastResponder.ReceiveMessageAsync);
        }
    }
    #endregion
}
