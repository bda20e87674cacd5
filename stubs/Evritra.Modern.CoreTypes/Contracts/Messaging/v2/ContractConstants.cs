// Stand-in for the maker's core types: the names of the messaging contract (Messaging.v2).
namespace Evritra.Modern.CoreTypes.Contracts.Messaging.v2
{
    public sealed class ContractConstants
    {
        public static ContractConstants Get { get; } = new ContractConstants();

        public string ContractName => "Messaging.v2";
        public string ContractVersion => "2.0.0.0";

        /// <summary>Asks the messaging plug-in to queue one message (parameter: MessageQueueRequest).</summary>
        public string CommandNameQueueMessageAction => "Queue-MessageAction";

        /// <summary>Hands a toast's or pop-up's button click to the plug-in that owns it (parameter: NotificationAction).</summary>
        public string CommandNameReceiveMessageAction => "Receive-MessageAction";

        public string DataTypeMessageRequestResult => "MessageRequestResult";

        /// <summary>An app's messaging preferences per category (parameter: MessagingPreferenceGetRequest).</summary>
        public string CommandNameGetMessagingPreference => "Get-MessagingPreference";

        public string DataTypeMessagingPreferenceGetResponse => "MessagingPreferenceGetResponse";

        /// <summary>Sets an app's messaging preferences per category (parameter: MessagingPreferenceSetRequest).</summary>
        public string CommandNameSetMessagingPreference => "Set-MessagingPreference";

        /// <summary>A toast or pop-up of the messaging plug-in was clicked (parameter: NotificationInvokedDetailsRequest).</summary>
        public string CommandNameNotificationInvoked => "Notification-Invoked";

        /// <summary>The recommendations pop-up reports its status (parameter: "param?choice=...&amp;userchoice=...").</summary>
        public string CommandNameSLRecsUIStatus => "Set-SLRecsUIStatus";
    }
}
