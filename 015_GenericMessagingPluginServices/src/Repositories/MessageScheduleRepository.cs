using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericMessagingPlugin.Services.Repositories
{
    public class ScheduledItem
    {
        public int Key { get; set; }
        public Guid MessageId { get; set; }
        public DateTime ScheduledDateTime { get; set; }
    }

    /// <summary>The messages waiting to be displayed, one entry per message.</summary>
    public class MessageScheduleRepository : IMessageScheduleAgent
    {
        private readonly Store<ScheduledItem> _store = new Store<ScheduledItem>("Schedule");

        public bool AddToSchedule(Guid messageId, DateTime scheduledDateTime)
        {
            return _store.Update(items =>
            {
                items.RemoveAll(i => i.MessageId == messageId);
                items.Add(new ScheduledItem { Key = items.Select(i => i.Key).DefaultIfEmpty().Max() + 1, MessageId = messageId, ScheduledDateTime = scheduledDateTime });
                return true;
            });
        }

        public bool RemoveFromSchedule(Guid messageId)
        {
            return _store.Remove(i => i.MessageId == messageId);
        }

        public bool RemoveFromSchedule(int key)
        {
            return _store.Remove(i => i.Key == key);
        }

        public IEnumerable<ScheduledItem> GetAllScheduled()
        {
            return _store.Read();
        }

        public IEnumerable<ScheduledItem> GetSchedule(Guid messageId)
        {
            return _store.Read().Where(i => i.MessageId == messageId);
        }
    }
}
