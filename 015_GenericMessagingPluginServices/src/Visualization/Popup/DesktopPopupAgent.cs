using System;
using System.Threading;
using System.Threading.Tasks;
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Notify;
using GenericMessagingPlugin.Shared;
using Evritra.Messaging.Desktop.Agent.Model;
using Evritra.Messaging.Desktop.Agent.Services;
using Evritra.Modern.Utilities.Services.Logging;
using SLRecs;

namespace GenericMessagingPlugin.Visualization.Popup
{
    /// <summary>
    /// Shows desktop and recommendations (SLRecs) messages in the desktop UI through the desktop agent's
    /// MessageManager, waits for the UI's result, and tells the plug-in a used button names; the user's close or
    /// button of an SLRecs offer also goes to 019 (its "close" choice, with the result's parameter), and so does an
    /// offer that could not be shown (its "error" choice).
    /// </summary>
    public class DesktopPopupAgent : INotificationDisplayAgent
    {
        private static readonly DesktopPopupAgent _instance = new DesktopPopupAgent();

        public static DesktopPopupAgent GetInstance()
        {
            return _instance;
        }

        public async Task<DisplayResult> DisplayMessageAsync(Message message, CancellationToken cancelToken)
        {
            var isSLRecs = string.Equals(message.MessageType, "SLRecsMessage", StringComparison.OrdinalIgnoreCase);
            DesktopMessage desktopMessage = isSLRecs ? new SLRecsMessage() : new DesktopMessage();
            desktopMessage.Title = message.Title;
            desktopMessage.FriendlyName = message.Title;
            MessageTemplate.Fill(desktopMessage, message.TemplateData);
            desktopMessage.Id = message.Id;
            desktopMessage.AppId = message.Association;

            var lifetime = PluginLifetimeManager.GetInstance();
            lifetime.IncrementManual();
            if (isSLRecs)
                PluginLifetimeManager.HasSLRecsPopupInQueue = true;
            try
            {
                var result = await MessageManager.GetInstance().DisplayAsync(desktopMessage, cancelToken).ConfigureAwait(false);
                Logger.Log(Logger.LogSeverity.Info, $"DesktopPopupAgent: message {message.Id} ended as {result.DesktopDisplayResult}");
                if (result.DesktopDisplayResult == DesktopDisplayResult.TimedOut)
                    lifetime.RaiseSystemTimeOut();
                if (isSLRecs && (result.DesktopDisplayResult == DesktopDisplayResult.Closed || result.DesktopDisplayResult == DesktopDisplayResult.Clicked))
                    new SLRecsNotificationResponder().ReceiveNotification(SLRecsConstants.CloseChoice, result.EventParamForPlugin);
                if (isSLRecs && result.DesktopDisplayResult == DesktopDisplayResult.Error)
                    new SLRecsNotificationResponder().ReceiveNotification(SLRecsConstants.ErrorChoice, SLRecsConstants.UIDisplayError);
                await MessageTemplate.NotifyPluginAsync(result.EventPlugin, message.Id.ToString(), result.EventParamForPlugin).ConfigureAwait(false);
                switch (result.DesktopDisplayResult)
                {
                    case DesktopDisplayResult.Displayed: return DisplayResult.Displayed;
                    case DesktopDisplayResult.Clicked: return DisplayResult.DisplayedAndClicked;
                    case DesktopDisplayResult.Closed: return DisplayResult.DisplayedAndDismissed;
                    case DesktopDisplayResult.TimedOut: return DisplayResult.Canceled;
                    default: return DisplayResult.Error;
                }
            }
            finally
            {
                // 019 releases an offer's count itself (and clears the flag) when it is told how the offer ended
                // (closed, timed out, failed); the count is released here only where it was not.
                if (!isSLRecs)
                {
                    PluginLifetimeManager.HasDesktopPopupInQueue = false;
                    lifetime.DecrementManual();
                }
                else if (PluginLifetimeManager.HasSLRecsPopupInQueue)
                {
                    PluginLifetimeManager.HasSLRecsPopupInQueue = false;
                    lifetime.DecrementManual();
                }
            }
        }
    }
}
