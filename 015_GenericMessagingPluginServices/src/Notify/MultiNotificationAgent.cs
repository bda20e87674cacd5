/*
 * Shows one message through the right channel and records what happened to it. A single shared
 * instance holds the desktop popup and Windows toast agents and resolves transaction and schedule
 * agents from the container. DisplayItemAsync first refuses CMS messages while offline. It then
 * removes the message from the schedule, picks the channel from the message type, awaits the
 * result and writes transaction records for display, error, click or dismiss. For popups whose
 * template marks an SLRecs variation, a flag read through a handler registered with
 * SLRecsRequestResponder reports that the UI is showing until the call ends.
 */
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Repositories;
using GenericMessagingPlugin.Services.Repositories.Transaction;
using GenericMessagingPlugin.Shared;
using GenericMessagingPlugin.Visualization;
using GenericMessagingPlugin.Visualization.Popup;
using GenericMessagingPlugin.Visualization.WindowsNotifications;
using Evritra.Modern.Utilities.Patterns.Ioc;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Linq;
using GenericMessagingPlugin.Services.Network;
using System.Threading;
using System.Threading.Tasks;
using SLRecs;

namespace GenericMessagingPlugin.Services.Notify
{
    public class MultiNotificationAgent
    {
        private static MultiNotificationAgent _instance = null;

        private DesktopPopupAgent _desktopPopupAgent = null;
        private WindowsNotificationAgent _windowsNotificationAgent = null;

        /// <summary>
        /// Value returned by GetUiDisplayedStatus; it is true only while an SLRecs variation popup
        /// is being awaited in DisplayItemAsync.
        /// </summary>
        private bool? _isUiDisplayed = false;

        private readonly IMessageTransactionAgent _transactionAgent;
        private readonly IMessageScheduleAgent _scheduleAgent;

        public static MultiNotificationAgent GetInstance()
        {
            return _instance ?? (_instance = new MultiNotificationAgent());
        }

        private MultiNotificationAgent()
        {
            var instance = InstanceContainer.GetInstance();

            this._desktopPopupAgent = DesktopPopupAgent.GetInstance();
            this._windowsNotificationAgent = WindowsNotificationAgent.GetInstance();

            this._transactionAgent = instance.Resolve<IMessageTransactionAgent>();
            this._scheduleAgent = instance.Resolve<IMessageScheduleAgent>();
        }

        /// <summary>
        /// Returns the display outcome rather than throwing. A null message gives Unknown, an
        /// offline CMS message or an unsupported type gives Error, and any exception inside the try
        /// becomes Error.
        /// </summary>
        public async Task<DisplayResult> DisplayItemAsync(Message message, CancellationToken cancelToken)
        {
            //Start SLRecs Change: Add check for message.
            if (message == null || message.Id == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "DisplayItemAsync: Unable to get ID as message or message information is null");
                return DisplayResult.Unknown;
            }
            var guid = message.Id;
            var result = DisplayResult.Unknown;

            try
            {
                //Start SLRecs Change: Add check for cms message with no internet.
                var isCmsMessageList = MessagingEngine.GetInstance().CmsMessagesList?.Where((x) => x.Id == message.Id);
                // A message counts as CMS if its id is in the engine's CMS list or the engine
                // flags CMS messages as a whole; the display is skipped only when that holds and
                // the connectivity check fails.
                if (((isCmsMessageList != null && isCmsMessageList.Any()) || MessagingEngine.GetInstance().IsCMSMessage) && !NetworkAgent.CheckInternetConnectivity())
                {
                    Logger.Log(Logger.LogSeverity.Error, "DisplayItemAsync: Message is a CMS message and no Internet is available.Skipping displaying of message");
                    // For SLRecs messages the skip is also reported as a UI display error through
                    // SLRecsNotificationResponder; a failure of that report is only logged, so
                    // Error is still returned.
                    if (SLRecsSettingsAgent.GetInstance().IsSLRecsMessage(message.Id))
                    {
                        try
                        {
                            var notificationResponder = new global::SLRecs.SLRecsNotificationResponder();
                            notificationResponder.ReceiveNotification(SLRecsConstants.ErrorChoice, "uidisplayerror");
                        }
                        catch (Exception ex)
                        {
                            Logger.Log(ex, "Exception while sending UI error status to companion app plugin");
                        }
                    }
                    // This return comes before the schedule removal below, so the schedule agent
                    // is not told about a skipped CMS message.
                    return DisplayResult.Error;
                }
                //End SLRecs Change.
                
                this._scheduleAgent.RemoveFromSchedule(guid);

                // Type names are compared ignoring case, so "windowstoastmessage" also goes to the
                // toast agent; a null MessageType throws here and ends as Error through the catch.
                if (message.MessageType.Equals("WindowsToastMessage", StringComparison.InvariantCultureIgnoreCase))
                {
                    result = await _windowsNotificationAgent.DisplayMessageAsync(message, cancelToken);
                }
                else if (message.MessageType.Equals("DesktopMessage", StringComparison.InvariantCultureIgnoreCase)
                    || message.MessageType.Equals("SLRecsMessage", StringComparison.InvariantCultureIgnoreCase))
                {
                    // DesktopMessage and SLRecsMessage both go to the popup agent. The template
                    // name alone decides whether the SLRecs flags and status handler are set up
                    // first.
                    if (message.TemplateName.ToLower().Contains("slrecsvariation"))
                    {
                        global::SLRecs.SLRecsRequestResponder.GetInstance().UIDispayedHandle -=
                            new global::SLRecs.SLRecsRequestResponder.UIDisplayedHandler(this.GetUiDisplayedStatus);
                        global::SLRecs.SLRecsRequestResponder.GetInstance().UIDispayedHandle +=
                            new global::SLRecs.SLRecsRequestResponder.UIDisplayedHandler(this.GetUiDisplayedStatus);
                        _isUiDisplayed = true;

                        PluginLifetimeManager.HasSLRecsPopupInQueue = true;
                        Logger.Log(Logger.LogSeverity.Debug, 
                            "MultiNotificationAgent: Desktop popup in queue: Set HasSLRecsPopupInQueue to true.");

                        result = await _desktopPopupAgent.DisplayMessageAsync(message, cancelToken);
                    }
                    else
                    {
                        PluginLifetimeManager.HasDesktopPopupInQueue = true;
                        Logger.Log(Logger.LogSeverity.Debug, 
                            "MultiNotificationAgent: Desktop popup in queue: Set HasDesktopPopupInQueue to true.");
                    
                        result = await _desktopPopupAgent.DisplayMessageAsync(message, cancelToken);
                    }
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Error, 
                        $"Failed to display message: {guid} since unsupported message type: {message.MessageType}");
                    result = DisplayResult.Error;
                }

                // [MPV3] Log Transactions
                if (result == DisplayResult.Error)
                {
                    // An Error result records an Error transaction and Invalid records nothing.
                    // Every other result, including Unknown, records Displayed, so
                    // DisplayedAndClicked records Displayed here and Clicked below.
                    this._transactionAgent.RecordTransaction(guid, TransactionType.Error);
                }
                else if (result != DisplayResult.Invalid)
                {
                    this._transactionAgent.RecordTransaction(guid, TransactionType.Displayed);
                }
            }
            catch (Exception ee)
            {
                result = DisplayResult.Error;
                Logger.Log(ee, $"MultiNotifiAgent: Exception displaying notification {guid}");
            }

            // These follow the Displayed record, so one message gets Displayed and then Clicked or
            // Closed.
            if (result == DisplayResult.DisplayedAndClicked)
            {
                this._transactionAgent.RecordTransaction(guid, TransactionType.Clicked);
            }
            else if (result == DisplayResult.DisplayedAndDismissed)
            {
                this._transactionAgent.RecordTransaction(guid, TransactionType.Closed);
            }

            // This reset runs on every path that gets here, including after a caught exception, so
            // the status handler stops reporting a displayed UI.
            _isUiDisplayed = false;
            return result;
        }

        /// <summary>
        /// Handler given to SLRecsRequestResponder; it returns the flag's value at the moment it is
        /// called.
        /// </summary>
        private bool? GetUiDisplayedStatus()
        {
            return this._isUiDisplayed;
        }

    }
}
