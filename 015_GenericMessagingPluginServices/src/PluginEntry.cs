using System;
using System.Threading;
using System.Threading.Tasks;
using GenericMessagingPlugin.Services;
using GenericMessagingPlugin.Services.NotificationHandler;
using GenericMessagingPlugin.Services.Preferences;
using GenericMessagingPlugin.Services.Repositories;
using GenericMessagingPlugin.Services.Repositories.Config;
using GenericMessagingPlugin.Services.Repositories.Preference;
using GenericMessagingPlugin.Shared;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences;
using Evritra.Modern.CoreTypes.Events.SystemEvent;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.Utilities.Patterns.Ioc;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace GenericMessagingPlugin
{
    /// <summary>
    /// The messaging plug-in: serves the Messaging.v2 contract (queue a message, messaging preferences, a clicked
    /// notification, the recommendations UI status) and, at user login, collects and displays all applicable messages.
    /// </summary>
    public class PluginEntry : IPlugin
    {
        private readonly PluginEntryWrapper _wrapper;
        private readonly MessagingEngine _engine;
        private readonly PreferencesManager _preferences;
        private readonly NotificationResponder _notificationResponder;

        public PluginEntry()
        {
            Logger.Setup(Constants.PluginName);
            PluginManager.GetInstance().Setup(Constants.PluginName);
            PluginConfiguration.EnsureConfigured();
            var container = InstanceContainer.GetInstance();
            var preferenceStore = new MessagePreferenceRepository();
            _engine = MessagingEngine.GetInstance();
            _preferences = new PreferencesManager(container.Resolve<IPolicyAgent>(), new UserPreferenceAgent(preferenceStore),
                container.Resolve<IMachineInformationAgent>(), container.Resolve<IConfigAgent>(), preferenceStore);
            _notificationResponder = NotificationResponder.GetInstance();

            var contract = ContractConstants.Get;
            var mapper = new CommandMapper();
            mapper.RegisterRequestCommandHandler(contract.ContractName, contract.CommandNameQueueMessageAction, async (request, respond, token) =>
                Respond(contract.DataTypeMessageRequestResult, await _engine.CollectAndDisplayMessageAsync(Serializer.Deserialize<MessageQueueRequest>(request.Command.Parameter), token)));
            mapper.RegisterRequestCommandHandler(contract.ContractName, contract.CommandNameGetMessagingPreference, async (request, respond, token) =>
                Respond(contract.DataTypeMessagingPreferenceGetResponse, await _preferences.GetMessagingPreferenceAsync(Serializer.Deserialize<MessagingPreferenceGetRequest>(request.Command.Parameter))));
            mapper.RegisterRequestCommandHandler(contract.ContractName, contract.CommandNameSetMessagingPreference, async (request, respond, token) =>
                Respond(contract.DataTypeMessageRequestResult, await _preferences.SetPreferenceAsync(Serializer.Deserialize<MessagingPreferenceSetRequest>(request.Command.Parameter))));
            mapper.RegisterRequestCommandHandler(contract.ContractName, contract.CommandNameNotificationInvoked, async (request, respond, token) =>
            {
                await _notificationResponder.HandleNotificationAsync(request);
                return new BrokerResponseTask { IsComplete = true, PercentageComplete = 100 };
            });
            mapper.RegisterRequestCommandHandler(contract.ContractName, contract.CommandNameSLRecsUIStatus, (request, respond, token) =>
                Task.FromResult(new BrokerResponseTask
                {
                    IsComplete = true,
                    PercentageComplete = 100,
                    ContractResponse = new ContractResponse { ContractVersion = contract.ContractVersion, Response = new ResponseData { DataType = "string", Data = global::SLRecs.SLRecsRequestResponder.GetInstance().HandleRequest(request.Command.Parameter) } }
                }));
            mapper.RegisterEventHandler(SystemEventConstants.Get.SystemEventMonitorName, SystemEventConstants.Get.UserLoginTriggerName, async reaction =>
            {
                await _engine.CollectAndDisplayMessagesAsync(CancellationToken.None);
                return new EventResponse { Data = "Messages collected and displayed" };
            });
            _wrapper = new PluginEntryWrapper(mapper);
        }

        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            return _wrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
        }

        public string HandleEvent(string eventReaction)
        {
            return _wrapper.HandleEvent(eventReaction);
        }

        private static BrokerResponseTask Respond<T>(string dataType, T data)
        {
            return new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = new ContractResponse { ContractVersion = ContractConstants.Get.ContractVersion, Response = new ResponseData { DataType = dataType, Data = Serializer.Serialize(data) } }
            };
        }
    }
}
