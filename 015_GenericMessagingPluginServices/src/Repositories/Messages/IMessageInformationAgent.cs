/*
 * Internal contract for a store of MessageInformationItem records keyed by message Guid plus an
 * association string. It supports adding, removal, lookup by that pair, and listing every record.
 */
using System;
using System.Collections.Generic;

namespace GenericMessagingPlugin.Services.Repositories.Messages
{
    internal interface IMessageInformationAgent
    {
        bool AddToInformation(MessageInformationItem item);
        bool RemoveInformation(Guid messageId, string association);
        IEnumerable<MessageInformationItem> GetMessageInformation(Guid messageId, string association);
        IEnumerable<MessageInformationItem> GetAllMessageInformation();
    }
}
