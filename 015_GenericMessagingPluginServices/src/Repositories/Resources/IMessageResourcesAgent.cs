/*
 * Contract for looking up resource items for one message or all at once; Substitution is the only
 * ResourceType defined.
 */
using System;
using System.Collections.Generic;

namespace GenericMessagingPlugin.Services.Repositories.Resources
{
    public enum ResourceType
    {
        Substitution
    }

    public interface IMessageResourcesAgent
    {
        IEnumerable<ResourceItem> GetResource(Guid messageId);
        IEnumerable<ResourceItem> GetAllResources();
    }
}
