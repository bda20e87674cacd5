using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericMessagingPlugin.Services.Repositories.Resources
{
    public class ResourceItem
    {
        public Guid MessageId { get; set; }
        public ResourceType Type { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
    }

    /// <summary>The messages' substitutions (key, value), one per message and key.</summary>
    public class MessageResourceRepository : IMessageResourcesAgent
    {
        private readonly Store<ResourceItem> _store = new Store<ResourceItem>("MessageResources");

        public bool AddToResource(Guid messageId, ResourceType type, string key, string value)
        {
            return _store.Put(new ResourceItem { MessageId = messageId, Type = type, Key = key, Value = value },
                i => i.MessageId == messageId && i.Type == type && i.Key == key);
        }

        public IEnumerable<ResourceItem> GetResource(Guid messageId)
        {
            return _store.Read().Where(i => i.MessageId == messageId);
        }

        public IEnumerable<ResourceItem> GetAllResources()
        {
            return _store.Read();
        }
    }
}
