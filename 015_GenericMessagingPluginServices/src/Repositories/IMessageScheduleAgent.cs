/*
 * Contract for a store of scheduled message times: entries are added per message, removed by
 * message Guid or by integer key, and listed in full or per message.
 */
using System;
using System.Collections.Generic;

namespace GenericMessagingPlugin.Services.Repositories
{
    public interface IMessageScheduleAgent
    {
        bool AddToSchedule(Guid messageId, DateTime scheduledDateTime);
        bool RemoveFromSchedule(Guid messageId);
        bool RemoveFromSchedule(int key);
        IEnumerable<ScheduledItem> GetAllScheduled();
        IEnumerable<ScheduledItem> GetSchedule(Guid messageId);
    }
}
