using System;
using System.Collections.Generic;
using System.Linq;
using GenericMessagingPlugin.Services.Repositories.Messages;

namespace GenericMessagingPlugin.Services.Repositories.Transaction
{
    public class TransactionItem
    {
        public Guid MessageId { get; set; }
        public TransactionType Type { get; set; }
        public DateTime Occurance { get; set; }
    }

    /// <summary>What happened to each message and when (installed, queued, displayed, clicked, ...).</summary>
    public class MessageTransactionRepository : IMessageTransactionAgent
    {
        private readonly Store<TransactionItem> _store = new Store<TransactionItem>("Transactions");

        public IEnumerable<TransactionItem> GetHistory(Guid messageId)
        {
            return _store.Read().Where(t => t.MessageId == messageId);
        }

        public IEnumerable<TransactionItem> GetHistory(Guid messageId, TransactionType type)
        {
            return GetHistory(messageId).Where(t => t.Type == type);
        }

        public IEnumerable<TransactionItem> GetAllHistory()
        {
            return _store.Read();
        }

        public bool RecordTransaction(Guid messageId, TransactionType type)
        {
            return _store.Update(items =>
            {
                items.Add(new TransactionItem { MessageId = messageId, Type = type, Occurance = DateTime.Now });
                return true;
            });
        }

        /// <summary>The transactions of this type within the timespan for the messages of the category (message information table).</summary>
        public IEnumerable<TransactionItem> GetHistoryForCategory(string categoryId, TransactionType type, TimeSpan timespan)
        {
            var inCategory = new HashSet<Guid>(new MessageInformationRepository().GetAllMessageInformation()
                .Where(i => string.Equals(i.PreferenceType, categoryId, StringComparison.OrdinalIgnoreCase)).Select(i => i.MessageId));
            var since = DateTime.Now - timespan;
            return _store.Read().Where(t => t.Type == type && t.Occurance >= since && inCategory.Contains(t.MessageId)).ToList();
        }
    }
}
