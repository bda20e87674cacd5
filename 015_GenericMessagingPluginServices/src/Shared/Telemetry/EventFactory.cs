using System;
using Evritra.ImController.EventLogging;
using Evritra.ImController.EventLogging.Model;
using Evritra.ImController.EventLogging.Services;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences;

namespace GenericMessagingPlugin.Shared.Telemetry
{
    /// <summary>A telemetry event of the messaging plug-in.</summary>
    public class MessagingEvent : UserEvent
    {
        public MessagingEvent(string name) : base(name, DataClassification.OptionalDiagnosticData, DateTime.Now)
        {
        }

        public MessagingEvent With(string name, string value)
        {
            Variables.Add(new UserEventVariable(name, value ?? string.Empty));
            return this;
        }
    }

    public static class EventFactory
    {
        public static class Constants
        {
            public enum ActionType
            {
                Queued,
                LockScreen
            }
        }

        public static MessagingEvent CreateMessageActionEvent(string association, string messageId, string title, Constants.ActionType action)
        {
            return new MessagingEvent("MessageAction").With("Association", association).With("MessageId", messageId).With("Title", title).With("Action", action.ToString());
        }

        public static MessagingEvent CreateMessageClickedEvent(string association, string messageId, string title, string buttonClicked)
        {
            return new MessagingEvent("MessageClicked").With("Association", association).With("MessageId", messageId).With("Title", title).With("ButtonClicked", buttonClicked);
        }

        public static MessagingEvent CreateMessagePreferenceActionEvent(string appId, string categoryId, Preference original, Preference changed)
        {
            return new MessagingEvent("MessagePreferenceAction").With("AppId", appId).With("CategoryId", categoryId).With("Original", original.ToString()).With("New", changed.ToString());
        }

        public static MessagingEvent CreateCriticalPopupDisplayEvent(string appId, string messageId, string friendlyName)
        {
            return new MessagingEvent("CriticalPopupDisplay").With("AppId", appId).With("MessageId", messageId).With("FriendlyName", friendlyName);
        }
    }

    public class EventLogger
    {
        private static readonly EventLogger _instance = new EventLogger();
        private readonly TelemetryLogger _logger = new TelemetryLogger(KnownConstants.AppChannel.Production, GenericMessagingPlugin.Constants.PluginName, GenericMessagingPlugin.Constants.PluginVersion);

        public static EventLogger GetInstance()
        {
            return _instance;
        }

        public bool Log(MessagingEvent messagingEvent)
        {
            return _logger.LogEvent(messagingEvent);
        }
    }
}
