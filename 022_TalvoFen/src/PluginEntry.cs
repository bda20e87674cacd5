/*
 * Serves as the plugin entry point that routes broker requests and events to camera operations.
 * The constructor sets up logging, takes the shared CameraAccess instance and registers handlers
 * in a CommandMapper, keyed by contract and command name. A PluginEntryWrapper built on that
 * mapper does the actual dispatch. HandleAppRequest logs the request and response around the
 * wrapper, while HandleEvent passes events straight through. The remaining methods build fixed
 * sample or diagnostic responses.
 */
using System;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Events.WindowMessage;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Multimedia.CoreTypes;
using Evritra.Multimedia.Core;
using System.Threading;
using Evritra.Multimedia.Core.CoreCamera;
using Microsoft.Win32;
using Windows.Management.Deployment;
using System.Configuration;

namespace TalvoFen
{
    public class PluginEntry : IPlugin
    {
        /// <summary>
        /// Holds the table of contract and command names mapped to handlers; it is filled in the
        /// constructor and read through the wrapper.
        /// </summary>
        private readonly CommandMapper _cmdMapper;

        private readonly PluginEntryWrapper _entryWrapper;
        private CameraAccess _cameraAccess;

        /// <summary>
        /// Standard constructor. It gets the CameraAccess object and registers
        /// handler for the list of commands supported by that AccessModule
        /// </summary>
        public PluginEntry()
        {
            //Setup logger
            Logger.Setup(new Logger.Configuration()
            {
                IsEnabled = true,
                LogIdentifier = "Plugins." + "TalvoFen",
                FileSizeRollOverKb = 3 * 1024
            });
            // All camera commands below are bound to methods of this one shared instance.
            _cameraAccess = CameraAccess.Instannce;

            _cmdMapper = new CommandMapper();
            // The wrapper is created from the mapper before any handler is registered.
            _entryWrapper = new PluginEntryWrapper(_cmdMapper);

            // GenericControl2 is served by the CoreCommon singleton rather than by the camera
            // access object.
            _cmdMapper.RegisterRequestCommandHandler("SystemManagement.Camera", "GenericControl2", CoreCommon.Instance.GenericControl2);
            // The following commands under the same contract form get/set pairs for privacy,
            // background blur, quickshot and control settings, plus a capability read.
            _cmdMapper.RegisterRequestCommandHandler("SystemManagement.Camera", "Get-Camera-Privacy", _cameraAccess.GetCameraPrivacy);
            _cmdMapper.RegisterRequestCommandHandler("SystemManagement.Camera", "Set-Camera-Privacy", _cameraAccess.SetCameraPrivacy);
            _cmdMapper.RegisterRequestCommandHandler("SystemManagement.Camera", "Get-CameraBGBlurSettings", _cameraAccess.GetCameraBGBlur);
            _cmdMapper.RegisterRequestCommandHandler("SystemManagement.Camera", "Set-CameraBGBlurSettings", _cameraAccess.SetCameraBGBlur);
            _cmdMapper.RegisterRequestCommandHandler("SystemManagement.Camera", "Get-Camera-Quickshot", _cameraAccess.GetCameraQuickshot);
            _cmdMapper.RegisterRequestCommandHandler("SystemManagement.Camera", "Set-Camera-Quickshot", _cameraAccess.SetCameraQuickshot);
            _cmdMapper.RegisterRequestCommandHandler("SystemManagement.Camera", "Get-Capability", _cameraAccess.GetCameraCapabilities);
            _cmdMapper.RegisterRequestCommandHandler("SystemManagement.Camera", "Get-CameraControlSettings", _cameraAccess.GetCameraControls);
            _cmdMapper.RegisterRequestCommandHandler("SystemManagement.Camera", "Set-CameraControlSettings", _cameraAccess.SetCameraControls);

            // The session and power triggers of the window-message monitor both go to the same
            // RespondToEventAsync handler.
            _cmdMapper.RegisterEventHandler(WindowMessageEventConstants.Get.WindowMessageEventMonitorName, WindowMessageEventConstants.Get.WindowMessageSessionTriggerName,
                                                    _cameraAccess.RespondToEventAsync);
            _cmdMapper.RegisterEventHandler(WindowMessageEventConstants.Get.WindowMessageEventMonitorName, WindowMessageEventConstants.Get.WindowMessagePowerTriggerName,
                                                    _cameraAccess.RespondToEventAsync);
            // An app-uninstall notification from the AppEvents contract is routed to
            // RestoreDefaultAsync.
            _cmdMapper.RegisterRequestCommandHandler("AppEvents", "Handle-AppUninstall", _cameraAccess.RestoreDefaultAsync);
        }        
        #region Implementation of IPlugin
        /// <summary>
        /// Logs the raw request XML and the wrapper's reply at level 0 and returns the reply
        /// unchanged, even when it is null.
        /// </summary>
        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            string retStr = null;
            Logger.Log(0, "plugin receive request:" + contractRequestXml);
            retStr = _entryWrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
            Logger.Log(0, "plugin send response:" + retStr);
            return retStr;
        }

        public string HandleEvent(string eventXml)
        {
            // Events are not logged here, unlike requests.
            return _entryWrapper.HandleEvent(eventXml);
        }

        #endregion Implementation of IPlugin

        /// <summary>
        /// Builds a finished broker response with fixed data, 100 percent progress and a "Finished"
        /// status, then serializes it to a string.
        /// </summary>
        private string GetSampleBrokerResponse()
        {
            BrokerResponseTask brokerResponseTask = new BrokerResponseTask()
            {
                ContractResponse = new Evritra.Modern.ImController.ImClient.Models.ContractResponse()
                {
                    ContractVersion = "1.0.0.0",
                    Response = new Evritra.Modern.ImController.ImClient.Models.ResponseData() { Data = "Sample response", DataType = "string" }
                },
                IsComplete = true,
                PercentageComplete = 100,
                StatusComment = "Finished"
            };

            return Evritra.Modern.Utilities.Services.Serializer.Serialize(brokerResponseTask);
        }

        /// <summary>
        /// When IsSystem returns true, the data is "SYSTEM " followed by the front internal camera
        /// name; otherwise it is the literal text "NULL".
        /// </summary>
        public Evritra.Modern.ImController.ImClient.Models.ContractResponse TestContract(Evritra.Modern.ImController.ImClient.Models.ContractRequest request)
        {
           return new Evritra.Modern.ImController.ImClient.Models.ContractResponse()
                {
                    ContractVersion = "0.0.0.0",
                    Response = new Evritra.Modern.ImController.ImClient.Models.ResponseData() { Data = CoreCommon.Instance.IsSystem() ? "SYSTEM " + CameraDS.Instance.GetFrontInternalCameraName() : "NULL", DataType = "string" }
                };
        }

        /// <summary>
        /// Ignores the request, the callback and the token, and returns an already completed task
        /// holding a fixed sample response.
        /// </summary>
        private Task<BrokerResponseTask> TestEntry(Evritra.Modern.ImController.ImClient.Models.ContractRequest request,
            Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
           return Task.FromResult<BrokerResponseTask>(new BrokerResponseTask()
           {
               ContractResponse = new Evritra.Modern.ImController.ImClient.Models.ContractResponse()
               {
                   ContractVersion = "1.0.0.0",
                   Response = new Evritra.Modern.ImController.ImClient.Models.ResponseData() { Data = "Sample response", DataType = "string" }
               },
               IsComplete = true,
               PercentageComplete = 100,
               StatusComment = "Finished"
           });
        }
    }
}
