// Stand-in for System.Management (WMI): events of a WMI event class ("SELECT * FROM <class>"). What raises the event
// (a device's stand-in, or a test in its place) calls Raise with the event's properties; every watcher started on a
// query of that class gets it as EventArrivedEventArgs.NewEvent.
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public static class WmiEvents
    {
        private static readonly List<KeyValuePair<string, ManagementEventWatcher>> _watchers = new List<KeyValuePair<string, ManagementEventWatcher>>();

        public static void Raise(string className, IDictionary<string, object> properties)
        {
            List<ManagementEventWatcher> watchers;
            lock (_watchers)
                watchers = _watchers.Where(w => string.Equals(w.Key, className, StringComparison.OrdinalIgnoreCase)).Select(w => w.Value).ToList();
            foreach (var watcher in watchers)
                watcher.Deliver(new EventArrivedEventArgs { NewEvent = new ManagementBaseObject(className, properties) });
        }

        /// <summary>Takes the watcher when its query names an event class (not RegistryValueChangeEvent, which is polled).</summary>
        internal static bool Subscribe(ManagementEventWatcher watcher, string query)
        {
            var match = Regex.Match(query ?? string.Empty, @"^\s*select\s+\*\s+from\s+(\w+)\s*$", RegexOptions.IgnoreCase);
            if (!match.Success || match.Groups[1].Value.Equals("RegistryValueChangeEvent", StringComparison.OrdinalIgnoreCase))
                return false;
            lock (_watchers)
                _watchers.Add(new KeyValuePair<string, ManagementEventWatcher>(match.Groups[1].Value, watcher));
            return true;
        }

        internal static void Unsubscribe(ManagementEventWatcher watcher)
        {
            lock (_watchers)
                _watchers.RemoveAll(w => w.Value == watcher);
        }
    }
}
