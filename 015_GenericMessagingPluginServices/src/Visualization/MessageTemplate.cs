using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Newtonsoft.Json;

namespace GenericMessagingPlugin.Visualization
{
    public static class MessageTemplate
    {
        /// <summary>Fills a display model from the message's template data (JSON).</summary>
        public static T Fill<T>(T target, string templateData)
        {
            if (!string.IsNullOrWhiteSpace(templateData))
                JsonConvert.PopulateObject(templateData, target);
            return target;
        }

        /// <summary>Tells a plug-in (through the broker) that one of its messages' buttons was used.</summary>
        public static async Task NotifyPluginAsync(string pluginName, string notificationId, string arguments)
        {
            if (string.IsNullOrWhiteSpace(pluginName))
                return;
            try
            {
                var action = Evritra.Modern.CoreTypes.Utilities.Serializer.Serialize(new NotificationAction { NotificationID = notificationId, PluginName = pluginName, NotificationArguments = arguments });
                var request = new ContractRequest(ContractConstants.Get.ContractName, ContractConstants.Get.CommandNameReceiveMessageAction, action) { PluginName = pluginName };
                using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(7)))
                {
                    var task = await new BrokerRequestAgent().MakeRequestAsync(request, null, cts.Token).ConfigureAwait(false);
                    await task.ResponseRetreivalTask.ConfigureAwait(false);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "MessageTemplate: failed to notify plug-in " + pluginName);
            }
        }
    }
}
