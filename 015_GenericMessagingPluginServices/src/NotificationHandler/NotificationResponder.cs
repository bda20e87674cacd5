/*
 * Handles a user's response to a shown notification. HandleNotificationAsync deserializes the
 * invoked-details request and parses its query-string arguments into a notification action plus
 * the clicked button. It then logs a clicked telemetry event for the matching message, forwards
 * the action to the named plugin through the broker, and finally fires an EventHub event through
 * an RPC client. Each of the three steps skips itself when the parse gave no action, no
 * notification id or no plugin name. Each also catches and logs its own failures, so one failing
 * step does not stop the next.
 */
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Cloud;
using GenericMessagingPlugin.Services.Repositories.Messages;
using GenericMessagingPlugin.Shared.Telemetry;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2;
using Evritra.Modern.Utilities.Patterns.Ioc;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services;
using Evritra.VantageService.Utilities.Contract;
using Evritra.VantageService.Utilities.EventHub.EventArgs;
using System;
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using EvritraAppsApi;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Vantage;
using CoreTypesUtilities = Evritra.Modern.CoreTypes.Utilities;
namespace GenericMessagingPlugin.Services.NotificationHandler
{
    public class NotificationResponder
    {
        /// <summary>
        /// Created on the first GetInstance call; the class keeps no other state.
        /// </summary>
        static NotificationResponder _instance = null;

        private NotificationResponder() { }

        /// <summary>
        /// To get singleton instance of the notification responder
        /// </summary>
        /// <returns></returns>
        public static NotificationResponder GetInstance()
        {
            return _instance ?? (_instance = new NotificationResponder());
        }

        /// <summary>
        /// Method to handle the message response
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        public async Task HandleNotificationAsync(ContractRequest request)
        {
            try
            {
                // Parameter holds the serialized NotificationInvokedDetailsRequest. A deserialize
                // failure or a null Command throws, the catch below logs it, and nothing is
                // dispatched.
                var messageRequest =  Serializer.Deserialize<NotificationInvokedDetailsRequest>(request.Command.Parameter);

                if (messageRequest != null)
                {
                    // The result is null when the arguments have no query parameters, which is why
                    // every use below goes through null-conditional access.
                    var responseArguments = ParseNotification(messageRequest);

                    // Dispatch the notification allowing the plugin to perform the desired action.
                    await LogClickedActionMetricAsync(responseArguments?.Item1?.NotificationID, responseArguments?.Item2);
                    // Awaited in sequence, so the plugin gets the action only after the clicked
                    // metric has been looked up and logged.
                    await DispatchNotificationToPluginAsync(responseArguments?.Item1);

                    // Calling the native modifier/campaign metrics API should be last since the API is blocking.
                    // Send Message action and exit
                    DispatchNotificationToAddin(responseArguments?.Item1);
                }
            }
            catch (Exception excep)
            {
                Logger.Log(Logger.LogSeverity.Error, excep.Message);
            }
        }

        /// <summary>
        /// Sends the serialized action to the plugin it names as a receive-message-action command;
        /// a null action or a blank plugin name sends nothing.
        /// </summary>
        private async Task DispatchNotificationToPluginAsync(NotificationAction notificationAction)
        {
            try
            {
                //if the Plugin name is not null or empty, sending the Notification to that plugin.
                if ((notificationAction != null) && !string.IsNullOrWhiteSpace(notificationAction.PluginName))
                {
                    Logger.Log(Logger.LogSeverity.Debug, " Started dispatching the Notification to the plugin: " + notificationAction.PluginName);

                    //Creating the NotificationAction Request to send to the Plugin
                    var NotificationToPluginRequest = CoreTypesUtilities.Serializer.Serialize<NotificationAction>(notificationAction);

                    //creating the Contract request to send the details to plugin.
                    ContractRequest request = new ContractRequest
                    {

                        //The Name of the PluginName needs to be added here (To which you want to send notification)  
                        PluginName = notificationAction.PluginName,
                        Name = ContractConstants.Get.ContractName,
                        Command = new ContractCommandRequest()
                        {
                            Name = ContractConstants.Get.CommandNameReceiveMessageAction,
                            Parameter = NotificationToPluginRequest,
                            RequestType = string.Empty
                        }
                    };

                    //sending the notification to the plugin
                    var broker = new Evritra.Modern.ImController.ImClient.Services.BrokerRequestAgent();
                    // The broker call gets a seven-second token; any exception from it is caught
                    // below, and only its message is logged.
                    using (var cts = new CancellationTokenSource(TimeSpan.FromSeconds(7)))
                    {
                        await broker.MakeRequestAsync(request, null, cts.Token);

                        //was successfully dispatched
                        Logger.Log(Logger.LogSeverity.Debug, "Notification dispatched to the plugin: " + notificationAction.PluginName);
                    }

                }
            }
            catch (Exception excep)
            {
                Logger.Log(Logger.LogSeverity.Error, excep.Message);
            }
        }

        /// <summary>
        /// Synchronous: fires an EventHub FireEvent request over an RPC client carrying the
        /// notification id, arguments and plugin name, and logs a nonzero error code from the
        /// reply.
        /// </summary>
        private void DispatchNotificationToAddin(NotificationAction notificationAction)
        {
            if (notificationAction == null || string.IsNullOrEmpty(notificationAction.PluginName))
            {
                Logger.Log(Logger.LogSeverity.Debug, "Skip DispatchNotificationToAddinAsync since parameter is null or null/empty pluginName");
                return;
            }

            // The event name is the plugin name plus a suffix, so plugin Foo fires
            // Foo_MessagingNotification; the event arguments are a JSON object built by
            // concatenating the three values into text.
            try
            {
                // Call Native API to sink metrics on modifiers
                var adhocNative = new Event
                {
                    Name = notificationAction.PluginName + "_MessagingNotification",
                    EventArgs = @"{""notificationId"":""" + HttpUtility.JavaScriptStringEncode(notificationAction.NotificationID) + @""", ""notificationArguments"":""" + HttpUtility.JavaScriptStringEncode(notificationAction.NotificationArguments) + @""",""plugin"":""" + HttpUtility.JavaScriptStringEncode(notificationAction.PluginName) + @"""}"
                };
                // using EventHub contract since this will be known to all plugins
                var requestContract = new Request
                {
                    Contract = "Evritra.Vantage.EventHub",
                    Command = "FireEvent",
                    Payload = adhocNative.ToJson()
                };

                // The request goes out as JSON text, and the JSON reply is read back into a
                // Response for its error code.
                var response = new RpcClient("8EEFA2E8-D033-4A08-A484-139C0B09371D").MakeRequest(requestContract.ToJson(), null, null);
                var result = Evritra.VantageService.Utilities.SerializeUtil.Serialization<Response>.FromJson(response);
                var errCode = result.ErrorCode;

                // A nonzero code is only logged at Debug level, and the caller is not told.
                if (errCode != 0)
                {
                    Logger.Log(Logger.LogSeverity.Debug,
                        $"Failed to DispatchNotificationToAddinAsync. ErrCode: {errCode}");
                }
            }
            catch (Exception ee)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while DispatchNotificationToAddin. ErrMsg: " + ee.Message);
            }
        }

        /// <summary>
        /// Extracts NotificationID, PluginName and ButtonClicked from the message arguments.
        /// <para>
        ///  returns an instance Notificationaction class contains NotificationID, PluginName
        ///     and ButtonClicked values and notificationArgument (dynamic parameters)
        /// </para>
        /// </summary>
        /// <param name="notificationInvokedRequest"></param>
        /// <returns></returns>
        private Tuple<NotificationAction, string> ParseNotification(NotificationInvokedDetailsRequest notificationInvokedRequest)
        {
            // For example, the arguments "notificationId=42&Plugin=Foo&buttonClicked=ok" give
            // NotificationID "42", PluginName "Foo" and ButtonClicked "ok", and the whole string
            // is kept as NotificationArguments. Keys are matched ignoring case, missing keys stay
            // empty strings, and other keys are ignored.
            Logger.Log(Logger.LogSeverity.Debug, "Started Parsing the notification in ParseNotification()");

            Tuple<NotificationAction, string> t = null;

            //intializing the variables
            var NotificationId = string.Empty;
            var PluginName = string.Empty;
            var ButtonClicked = string.Empty;

            //if notificationInvokedRequest is valid, parsing the values
            if (notificationInvokedRequest != null)
            {
                // ParseQueryString decodes URL escapes in the values and throws on null arguments;
                // that exception reaches the catch in HandleNotificationAsync.
                NameValueCollection queryString = HttpUtility.ParseQueryString(notificationInvokedRequest.arguments);

                //If Queryparameters have values, separating the values and creating an instance of NotificationAction to send ahead
                if (queryString != null && queryString.Count > 0)
                {
                    // If a key repeats, the indexer returns all its values joined by commas.
                    foreach (var key in queryString)
                    {
                        if (key == null)
                        {
                            continue;
                        }
                        if (key.ToString().ToLowerInvariant() == "notificationid")  //In case if we have key value as "notificationId"
                        {
                            NotificationId = queryString[key.ToString()];
                        }
                        else if (key.ToString().ToLowerInvariant() == "plugin")  // In case if we have key value as "plugin"
                        {
                            PluginName = queryString[key.ToString()];
                        }
                        else if (key.ToString().ToLowerInvariant() == "buttonclicked")  // In case if we have key value as "buttonclicked"
                        {
                            ButtonClicked = queryString[key.ToString()];
                        }
                    }

                    // An action is built whenever at least one parameter exists, even if none of
                    // the three known keys was present. In that case its id and plugin name are
                    // empty, and the later steps skip it.
                    t = new Tuple<NotificationAction, string>(new NotificationAction()
                    {
                        NotificationArguments = notificationInvokedRequest.arguments,
                        NotificationID = NotificationId,
                        PluginName = PluginName
                    }, ButtonClicked);
                }
            }  //set null from the flow when notificationInvokedRequest is not valid.


            return t;
        }

        /// <summary>
        /// Log the metric for a clicked a message based on the notification ID.
        /// </summary>
        /// <param name="notificationId">NotificationId associated with the message.</param>
        /// <param name="buttonClicked">Indicates the source of the action (url, dismiss, [button name])</param>
        /// <returns></returns>
        private async Task LogClickedActionMetricAsync(string notificationId, string buttonClicked)
        {
            // Looks up the message first through the campaign digest manager and then in the local
            // repository, and logs telemetry only when one of them returns it. A notification id
            // that is not a GUID makes Guid.Parse throw, which is logged and ends the method.
            try
            {
                if (!string.IsNullOrWhiteSpace(notificationId))
                {
                    // Attempt to get the message remotely
                    Message message = await InstanceContainer.GetInstance()
                        .Resolve<ICampaignDigestManager>()
                        .GetMessageAsync(Guid.Parse(notificationId));

                    // If remote message was not found, attempt to get message from the
                    // local repository.
                    if (message == null)
                    {
                        message = await LocalMessageRespository.GetInstance().GetMessageAsync(Guid.Parse(notificationId));
                    }

                    if (message != null)
                    {
                        // Send event log EventFactory.CreateMessageClickedEvent
                        var telemetryEvent = EventFactory.CreateMessageClickedEvent(message.Association, message.Id.ToString(), 
                                                message.Title, buttonClicked);
                        EventLogger.GetInstance().Log(telemetryEvent);
                    }
                }
            }
            catch (Exception ee)
            {
                Logger.Log(ee, "NotificationResponder: exception trying to log the clicked metric for notificationId: " + notificationId);
            }
        }
    }
}
