using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Events.AppMonitor;
using Evritra.Modern.CoreTypes.Events.SystemEvent;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using SecurityCenterContractConstants = SecurityCenterContract.ContractConstants;
using SupportDocumentsContractConstants = SupportDocumentsContract.ContractConstants;

namespace ElbeDex
{
    public class PluginEntry : IPlugin
    {
        private readonly CommandMapper _commandMapper = new CommandMapper();
        private readonly PluginEntryWrapper _pluginEntryWrapper;
        private readonly SecurityCenterResponder _securityCenterResponder = new SecurityCenterResponder();
        private readonly SupportDocumentsResponder _supportDocumentsResponder = new SupportDocumentsResponder();
        private readonly AppStatusAgent _appStatusAgent = new AppStatusAgent();
        private readonly MetricsToastResponder _metricsToastResponder = new MetricsToastResponder();

        public PluginEntry()
        {
            Logger.Setup(new Logger.Configuration() { LogIdentifier = "Plugins.ElbeDex", IsEnabled = true });
            ExternalSignatureVerifierWrapper.ConfigureIfNecessary();
            _pluginEntryWrapper = new PluginEntryWrapper(_commandMapper);

            var securityCenter = SecurityCenterContractConstants.SecurityCenterContractName;
            _commandMapper.RegisterRequestCommandHandler(securityCenter, SecurityCenterContractConstants.GetSecurityInformationCommandName, _securityCenterResponder.GetSecurityInformationAsync);
            _commandMapper.RegisterRequestCommandHandler(securityCenter, SecurityCenterContractConstants.DoMcAfeeActionsCommandName, _securityCenterResponder.DoMcAfeeActionsAsync);
            foreach (var launchCommand in SecurityCenterResponder.LaunchCommands)
                _commandMapper.RegisterRequestCommandHandler(securityCenter, launchCommand, _securityCenterResponder.LaunchApplicationAsync);

            var supportDocuments = SupportDocumentsContractConstants.SupportDocumentsContractName;
            _commandMapper.RegisterRequestCommandHandler(supportDocuments, SupportDocumentsContractConstants.GetSupportDocumentsCommandName, _supportDocumentsResponder.GetSupportDocumentsAsync);
            _commandMapper.RegisterRequestCommandHandler(supportDocuments, SupportDocumentsContractConstants.LaunchSupportDocumentCommandName, _supportDocumentsResponder.LaunchSupportDocumentAsync);

            _commandMapper.RegisterEventHandler(AppMonitorEventConstants.Get.AppMonitorEventMonitorName, AppMonitorEventConstants.Get.AppMonitorInstallUninstallTrigger, OnInstallUninstallAsync);
            _commandMapper.RegisterEventHandler(SystemEventConstants.Get.SystemEventMonitorName, SystemEventConstants.Get.DailyTriggerName, OnDailyEventAsync);
        }

        public string HandleEvent(string eventReaction)
        {
            return _pluginEntryWrapper.HandleEvent(eventReaction);
        }

        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            return _pluginEntryWrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
        }

        private async Task<EventResponse> OnInstallUninstallAsync(EventReaction reaction)
        {
            var appEvent = Serializer.Deserialize<AppMonitorEventReaction>(reaction.Parameter)?.Event;
            AppStatusAgent.AppStatus status;
            if (appEvent == AppMonitorEventConstants.Get.AppMonitorEventInstall)
                status = AppStatusAgent.AppStatus.Installed;
            else if (appEvent == AppMonitorEventConstants.Get.AppMonitorEventUninstall)
                status = AppStatusAgent.AppStatus.Uninstalled;
            else
                return new EventResponse { Data = $"Unknown app event '{appEvent}'" };

            await _appStatusAgent.ReactToAppStatusChangeAsync(status);
            return new EventResponse { Data = status.ToString() };
        }

        private async Task<EventResponse> OnDailyEventAsync(EventReaction reaction)
        {
            await _metricsToastResponder.RespondToDailyEventAsync(reaction);
            return new EventResponse();
        }

        /// <summary>
        /// The final response carrying one contract object.
        /// </summary>
        internal static BrokerResponseTask Respond<T>(T data)
        {
            return new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = new ContractResponse
                {
                    Response = new ResponseData { DataType = typeof(T).Name, Data = Serializer.Serialize(data) }
                }
            };
        }

        internal static T Read<T>(ContractRequest request) where T : class
        {
            return Serializer.Deserialize<T>(request.Command.Parameter)
                ?? throw new ArgumentException($"{request.Command.Name} needs a {typeof(T).Name} parameter.");
        }
    }
}
