using System.Collections.Generic;
using System.Linq;
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Repositories.Resources;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;

namespace GenericMessagingPlugin.Services.Transform
{
    public static class MessageResourceModifier
    {
        /// <summary>
        /// Puts the message's substitutions in its title and template: "{key}" becomes the value stored for the key,
        /// "{Locale}" and "{CountryCode}" the machine's. False when there is no message.
        /// </summary>
        public static bool ResolveResource(IEnumerable<ResourceItem> resources, Message message, MachineInformation machineInformation)
        {
            if (message == null)
                return false;
            var values = (resources ?? Enumerable.Empty<ResourceItem>()).Where(r => r.Type == ResourceType.Substitution)
                .Select(r => new KeyValuePair<string, string>(r.Key, r.Value)).ToList();
            if (machineInformation != null)
            {
                values.Add(new KeyValuePair<string, string>("Locale", machineInformation.Locale));
                values.Add(new KeyValuePair<string, string>("CountryCode", machineInformation.CountryCode));
            }
            foreach (var value in values.Where(v => !string.IsNullOrEmpty(v.Key)))
            {
                message.Title = message.Title?.Replace("{" + value.Key + "}", value.Value);
                message.TemplateData = message.TemplateData?.Replace("{" + value.Key + "}", value.Value);
            }
            return true;
        }
    }

    /// <summary>Reads the messages that ship in the plug-in's resources.</summary>
    public class ResourceLoader
    {
        private static readonly ResourceLoader _instance = new ResourceLoader();

        public static ResourceLoader GetInstance()
        {
            return _instance;
        }

        public string GetSLRecsMessage(string name)
        {
            return GenericMessagingPlugin.Resources.Resources.ResourceManager.GetString(name, GenericMessagingPlugin.Resources.Resources.Culture);
        }
    }
}
