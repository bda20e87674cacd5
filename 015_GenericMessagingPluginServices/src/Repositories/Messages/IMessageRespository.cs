/*
 * Contract for the local message store. Messages are read by Guid or all at once, added from files
 * with an optional new name, and removed by Guid. Digest files are added and removed through
 * separate methods. Every add and remove reports success as a bool.
 */
using GenericMessagingPlugin.Model;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Repositories.Messages
{
    public interface IMessageRespository
    {
        Task<Message> GetMessageAsync(Guid messageId);
        Task<IEnumerable<Message>> GetAllMessagesAsync();
        Task<bool> AddMessageFileAsync(FileInfo file, string newFileName = "");
        Task<bool> RemoveMessageAsync(Guid messageId);
        Task<bool> AddDigestFileAsync(FileInfo file);
        Task<bool> RemoveDigestAsync(Guid digestId);
    }
}
