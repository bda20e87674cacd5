/*
 * Answers the messaging v2 ReceiveMessageAction request. The command parameter is deserialized
 * into a NotificationAction and passed through a two-link toast chain. The chain's label becomes a
 * MessageRequestResult, which is serialized into a completed BrokerResponseTask. A non-empty label
 * gives Success; an empty one leaves the default UnexpectedInput.
 */
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.Plugins.GamingToast;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    /// <summary>
    /// Handles actions the user took on toast notifications.
    /// </summary>
    class UserToastResponder
    {
        /// <summary>
        /// Handles a received message action and returns the completed contract response.
        /// </summary>
        public async Task<BrokerResponseTask> ReceiveMessageAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            // The intermediate response callback and cancellation token are not passed on; the
            // whole reply is produced in one step.
            return await HandleReceiveMessageAsync(request);
        }

        /// <summary>
        /// Deserializes the notification action, processes it and wraps the result in a contract response.
        /// </summary>
        private async Task<BrokerResponseTask> HandleReceiveMessageAsync(ContractRequest request)
        {
            Logger.Log(Logger.LogSeverity.Info, "Receive-MessageAction");
            var req = Serializer.Deserialize<Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction>(request.Command.Parameter);
            var result = await OnReceiveMessageActionAsync(req);

            var rsp = new ContractResponse()
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData() { Data = Serializer.Serialize(result), DataType = CoreTypes.Contracts.Messaging.v2.ContractConstants.Get.DataTypeMessageRequestResult}
            };

            // Reported as complete at 100 percent in a single response, with no intermediate
            // progress.
            return new BrokerResponseTask()
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = rsp,
                KeepAliveMinutes = Int32.MaxValue
            };
        }

        public Task<CoreTypes.Contracts.Messaging.v2.Commands.MessageRequestResult> OnReceiveMessageActionAsync(CoreTypes.Contracts.Messaging.v2.Commands.NotificationAction action)
        {
            var messageRequestResult = new CoreTypes.Contracts.Messaging.v2.Commands.MessageRequestResult
            {
                Result = CoreTypes.Contracts.Messaging.v2.Commands.Result.UnexpectedInput,
                Description = "Not expected message!",
            };


            Logger.Log(Logger.LogSeverity.Info, "Received message id = [{0}] plugin = [{1}] arg = [{2}]", action.NotificationID, action.PluginName, action.NotificationArguments);

            // Only NotificationID and LearnMore are linked. A click on a known toast with
            // choice=Learnmore succeeds. Turnon, Ignore or Close choices reach the end of the
            // chain, return empty and are answered with UnexpectedInput. Learnmore still opens the
            // page and blocks the toast as a side effect.
            var chainToast = new NotificationID();
            chainToast.Next(new LearnMore());
            var rt = chainToast.ProcessRequest(action);
            if (rt != string.Empty)
            {
                messageRequestResult.Result = CoreTypes.Contracts.Messaging.v2.Commands.Result.Success;
                messageRequestResult.Description = "successfully record toast clicked metrics!";
            }

            // The work is synchronous; Task.FromResult wraps the finished result so the async
            // caller can await it.
            return Task.FromResult(messageRequestResult);
        }
    }
}
