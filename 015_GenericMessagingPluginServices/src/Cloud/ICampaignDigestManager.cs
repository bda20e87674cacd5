/*
 * Contract for reading campaign messages asynchronously, either a single one by its Guid or the
 * whole set.
 */
using GenericMessagingPlugin.Model;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Cloud
{
    public interface ICampaignDigestManager
    {
        Task<Message> GetMessageAsync(Guid messageId);
        Task<IEnumerable<Message>> GetAllMessagesAsync();
    }
}
