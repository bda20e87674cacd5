using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericMessagingPlugin.Services.Repositories.Messages
{
    public class MessageInformationItem
    {
        public Guid MessageId { get; set; }
        public string Priority { get; set; }
        public string FriendlyName { get; set; }
        /// <summary>The message's category.</summary>
        public string PreferenceType { get; set; }
        public string Association { get; set; }
    }

    /// <summary>The applicable messages' information, one entry per message and associated app.</summary>
    public class MessageInformationRepository : IMessageInformationAgent
    {
        private readonly Store<MessageInformationItem> _store = new Store<MessageInformationItem>("MessageInformation");

        public bool AddToInformation(MessageInformationItem item)
        {
            return _store.Put(item, i => i.MessageId == item.MessageId && i.Association == item.Association);
        }

        public bool RemoveInformation(Guid messageId, string association)
        {
            return _store.Remove(i => i.MessageId == messageId && i.Association == association);
        }

        public IEnumerable<MessageInformationItem> GetMessageInformation(Guid messageId, string association)
        {
            return _store.Read().Where(i => i.MessageId == messageId && i.Association == association);
        }

        public IEnumerable<MessageInformationItem> GetAllMessageInformation()
        {
            return _store.Read();
        }
    }
}
