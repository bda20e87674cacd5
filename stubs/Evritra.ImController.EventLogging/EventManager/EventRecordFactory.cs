// Stand-in for the maker's telemetry library: turns an app's event into the record that is stored.
using System.Globalization;
using System.Linq;
using Evritra.ImController.EventLogging.Model;
using Evritra.Modern.ImController.EventLogging.Models;

namespace Evritra.ImController.EventLogging.EventManager
{
    public static class EventRecordFactory
    {
        public static EventRecord Create(KnownConstants.AppChannel channel, string appName, string appVersion, UserEvent userEvent)
        {
            return new EventRecord
            {
                Time = userEvent.Time.ToString("s", CultureInfo.InvariantCulture),
                Channel = channel.ToString(),
                Product = appName,
                Version = appVersion,
                Name = userEvent.Name,
                Classification = userEvent.Classification.ToString(),
                Variables = (userEvent.Variables ?? Enumerable.Empty<UserEventVariable>())
                    .Select(v => new EventRecordVariable { Name = v.Name, Value = v.Value }).ToList()
            };
        }
    }
}
