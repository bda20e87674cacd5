// Stand-in for the maker's core types: the command parameters and results of the messaging contract (Messaging.v2).
namespace Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands
{
    public enum Result
    {
        Success,
        Failed,
        Fail = Failed,
        UnexpectedInput
    }

    public class MessageRequestResult
    {
        public Result Result { get; set; }
        public string Description { get; set; }
    }

    /// <summary>A request to queue the message with this id, for an app, from a component.</summary>
    public class MessageQueueRequest
    {
        public string Id { get; set; }
        public string AssociatedApp { get; set; }
        public string RequestingComponent { get; set; }
    }

    /// <summary>A click on a notification: its id, the plug-in it is meant for and the button's arguments.</summary>
    public class NotificationAction
    {
        public string NotificationID { get; set; }
        public string PluginName { get; set; }
        public string NotificationArguments { get; set; }
    }
}
