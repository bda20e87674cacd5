using System;
using System.Threading;
using System.Threading.Tasks;
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Notify;
using Evritra.Modern.Utilities.Services.Logging;
using Windows.UI.Notifications;

namespace GenericMessagingPlugin.Visualization.WindowsNotifications
{
    /// <summary>
    /// Shows toast messages in the OS's notification centre. The message's template data is the toast's XML; its
    /// launch arguments carry notificationId, plugin and buttonClicked back to the plug-in when the toast is clicked.
    /// </summary>
    public class WindowsNotificationAgent : INotificationDisplayAgent
    {
        private static readonly WindowsNotificationAgent _instance = new WindowsNotificationAgent();

        public static WindowsNotificationAgent GetInstance()
        {
            return _instance;
        }

        public Task<DisplayResult> DisplayMessageAsync(Message message, CancellationToken cancelToken)
        {
            try
            {
                var content = new Windows.Data.Xml.Dom.XmlDocument();
                content.LoadXml(message.TemplateData);
                var appId = string.IsNullOrEmpty(message.AppUserModelId) ? Constants.PluginName : message.AppUserModelId;
                ToastNotificationManager.CreateToastNotifier(appId).Show(new ToastNotification(content) { Tag = message.Id.ToString() });
                return Task.FromResult(DisplayResult.Displayed);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, $"WindowsNotificationAgent: failed to show toast {message?.Id}");
                return Task.FromResult(DisplayResult.Error);
            }
        }
    }
}
