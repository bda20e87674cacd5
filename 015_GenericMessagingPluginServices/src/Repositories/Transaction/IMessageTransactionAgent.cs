/*
 * Contract for a per-message event history. RecordTransaction logs one TransactionType event for a
 * message. The history can then be read for a message, for a message filtered by type, in full, or
 * for a category filtered by type within a time span.
 */
using System;
using System.Collections.Generic;

namespace GenericMessagingPlugin.Services.Repositories.Transaction
{
    public enum TransactionType
    {
        None,
        Installed,
        Requested,
        Scheduled,
        Queued,
        Displayed,
        Clicked,
        Closed,
        Error
    }

    public interface IMessageTransactionAgent
    {
        IEnumerable<TransactionItem> GetHistory(Guid messageId);
        IEnumerable<TransactionItem> GetHistory(Guid messageId, TransactionType type);
        IEnumerable<TransactionItem> GetAllHistory();
        bool RecordTransaction(Guid messageId, TransactionType type);
        IEnumerable<TransactionItem> GetHistoryForCategory(string categoryId, TransactionType type, TimeSpan timespan);
    }
}
