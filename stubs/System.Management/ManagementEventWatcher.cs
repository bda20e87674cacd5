// Stand-in for System.Management (WMI): event watching for RegistryValueChangeEvent queries.
// Start polls the registry value that the query names (Hive, KeyPath, ValueName) and raises
// EventArrived each time its value changes, until Stop. No event of another class arrives here.
using System;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace System.Management
{
    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class EventArrivedEventArgs : EventArgs
    {
        /// <summary>The event's instance (its properties): none for a registry value change.</summary>
        public ManagementBaseObject NewEvent { get; }
    }

    public class WqlEventQuery
    {
        public WqlEventQuery(string queryString)
        {
            QueryString = queryString;
        }

        public string QueryString { get; }
    }

    public class ManagementEventWatcher : IDisposable
    {
        private const int PollMilliseconds = 500;
        private readonly WqlEventQuery _query;
        private Timer _timer;
        private string _lastValue;

        public ManagementEventWatcher(WqlEventQuery query)
        {
            _query = query;
        }

        public ManagementEventWatcher(ManagementScope scope, WqlEventQuery query) : this(query)
        {
        }

        public event EventArrivedEventHandler EventArrived;

        public void Start()
        {
            if (!Regex.IsMatch(_query.QueryString, @"\bfrom\s+RegistryValueChangeEvent\b", RegexOptions.IgnoreCase))
                return;
            _lastValue = ReadValue();
            _timer = new Timer(_ => Poll(), null, PollMilliseconds, PollMilliseconds);
        }

        public void Stop()
        {
            _timer?.Dispose();
            _timer = null;
        }

        public void Dispose()
        {
            Stop();
        }

        private void Poll()
        {
            string value = ReadValue();
            if (value == _lastValue)
                return;
            _lastValue = value;
            EventArrived?.Invoke(this, new EventArrivedEventArgs());
        }

        private string Term(string name)
        {
            Match match = Regex.Match(_query.QueryString, name + @"\s*=\s*'([^']*)'", RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value.Replace(@"\\", @"\") : null;
        }

        private string ReadValue()
        {
            RegistryHive hive;
            switch (Term("Hive"))
            {
                case "HKEY_LOCAL_MACHINE": hive = RegistryHive.LocalMachine; break;
                case "HKEY_USERS": hive = RegistryHive.Users; break;
                default: return null;
            }
            using (RegistryKey key = RegistryKey.OpenBaseKey(hive, RegistryView.Default).OpenSubKey(Term("KeyPath") ?? string.Empty))
            {
                return key?.GetValue(Term("ValueName") ?? string.Empty)?.ToString();
            }
        }
    }
}
