// Stand-in for the maker's core types: the command parameters and results of the messaging contract (Messaging.v2).
using System.Collections.Generic;

namespace Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands
{
    public enum Result
    {
        Success,
        Failed,
        Fail = Failed,
        UnexpectedInput,
        Exception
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

        /// <summary>A message file to queue in place of a stored message.</summary>
        public string FileLocation { get; set; }

        /// <summary>Substitutions for the message's text (key, value).</summary>
        public List<MessageResource> Resources { get; set; }
    }

    public class MessageResource
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>What the OS hands back when a toast or one of its buttons is clicked: its launch arguments (a query string).</summary>
    public class NotificationInvokedDetailsRequest
    {
        public string arguments { get; set; }
    }

    /// <summary>A click on a notification: its id, the plug-in it is meant for and the button's arguments.</summary>
    public class NotificationAction
    {
        public string NotificationID { get; set; }
        public string PluginName { get; set; }
        public string NotificationArguments { get; set; }
    }
}
