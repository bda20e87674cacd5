/*
 * Shows up to two toast messages when a daily event arrives, by asking a broker to queue a message
 * for an app package. The first toast is always requested. The second is requested only when
 * DeviceMetricsAgent reports device metrics as supported, and it starts after the first request
 * finishes. Each request serializes a MessageQueueRequest into the parameter of a ContractRequest,
 * sends it with a 30 second token and waits for the broker's response. Any failure inside the
 * request is logged and returned as false rather than thrown.
 */
using System;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Services;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace ElbeDex
{
    public class MetricsToastResponder
    {
        public static string VantageMetricsToastMsgId = "3E18AB9F-EE0A-444F-AAF1-3F1345BE5FC1";
        public static string DeviceMetricsToastMsgId = "14FC87F9-2D78-428E-8B25-302B40E5F40A";
        /// <summary>
        /// Sent as RequestingComponent on every toast request made by this class.
        /// </summary>
        private readonly string RequestComponent = "ElbeDex";

        public async Task RespondToDailyEventAsync(EventReaction reaction)
        {
            // The first call turns any failure into false, so the second toast is still attempted.
            await ShowVantageMetricsToastAsync();
            await ShowDeviceMetricsToastAsync();
        }

        private async Task<bool> ShowVantageMetricsToastAsync()
        {
            bool ret = await ShowToastMessageAsync(VantageMetricsToastMsgId, RequestComponent);
            return ret;
        }

        private async Task<bool> ShowDeviceMetricsToastAsync()
        {
            var deviceMetricsAgent = new Utilities.DeviceMetricsAgent();
            // The support check runs before any request. A false result skips the broker entirely
            // and returns false.
            var isMetricsSupport = await deviceMetricsAgent.IsDeviceMetricsSupported();
            if (isMetricsSupport)
            {
                Logger.Log(Logger.LogSeverity.Info, $"ShowDeviceMetricsToastAsync: Device metrics is supported for this system. Try to show device metrics toast message.");
                var ret = await ShowToastMessageAsync(DeviceMetricsToastMsgId, RequestComponent);
                return ret;
            }

            Logger.Log(Logger.LogSeverity.Info, $"ShowDeviceMetricsToastAsync: Device metrics is not supported for this system.");
            return false;
        }

        private async Task<bool> ShowToastMessageAsync(string msgId, string reqComponent)
        {
            try
            {
                var message = new MessageQueueRequest()
                {
                    AssociatedApp = @"E046963F.EvritraCompanion_k1h2ywk1493x8",
                    Id = msgId,
                    RequestingComponent = reqComponent
                };
                // The message travels as serialized text in Parameter, so the receiver must
                // deserialize the same MessageQueueRequest shape.
                ContractRequest notification = new ContractRequest()
                {
                    Name = ContractConstants.Get.ContractName,
                    Command = new ContractCommandRequest()
                    {
                        Name = ContractConstants.Get.CommandNameQueueMessageAction,
                        Parameter = Serializer.Serialize(message),
                        RequestType = string.Empty
                    }
                };

                // Create a new broker request.
                IBrokerRequestAgent requestAgent = new BrokerRequestAgent();

                // Make broker request with no response action.
                using (var cancellationTokenSource = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)))
                {
                    var requestTask = await requestAgent.MakeRequestAsync(notification, null, cancellationTokenSource.Token);

                    // A null task returns at once, so the generic failure log at the end is not
                    // written on this path.
                    if (requestTask == null)
                    {
                        Logger.Log(Logger.LogSeverity.Error, "ShowToastMessageAsync: Null request task received!");
                        return false;
                    }
                    else
                    {
                        // Waits for the broker's response. Success requires a response with a
                        // non-null Task; a response without one falls through to the failure log
                        // below.
                        var response = await requestTask.ResponseRetreivalTask;
                        if (response?.Task != null)
                        {
                            Logger.Log(Logger.LogSeverity.Info, "ShowToastMessageAsync: Succeed. ResponseData: " + response.Task?.ContractResponse?.Response?.Data);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception is logged at Debug level only, then flows on to the Info failure
                // log and a false result.
                Logger.Log(Logger.LogSeverity.Debug, "Exception while ShowToastMessageAsync(" + msgId + ", " + reqComponent + "). ErrMsg: " + ex.Message);
            }

            Logger.Log(Logger.LogSeverity.Info, "ShowToastMessageAsync: failed.");
            return false;
        }
    }
}
