// Stand-in for the host's notification settings: the settings of a plug-in's manifest. A setting
// "<plug-in>.<name>" is the appSettings entry of that key in "<plug-in>.dll.config" beside this assembly;
// an environment variable of the same name, where set, takes its place (the machine's own setting).
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace UsageReminder.Services
{
    public class NotificationSettingsAgent
    {
        public string GetSettings(string key)
        {
            var value = Environment.GetEnvironmentVariable(key);
            if (value != null)
                return value;
            var config = Path.Combine(Path.GetDirectoryName(typeof(NotificationSettingsAgent).Assembly.Location), key.Split('.')[0] + ".dll.config");
            if (!File.Exists(config))
                return null;
            return XDocument.Load(config).Descendants("appSettings").Elements("add")
                .FirstOrDefault(add => (string)add.Attribute("key") == key)?.Attribute("value")?.Value;
        }
    }
}
