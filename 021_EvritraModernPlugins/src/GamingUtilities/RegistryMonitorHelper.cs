using System;
using System.Management;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services.SystemContext.Shared;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    /// <summary>
    /// Watches one registry value through WMI's RegistryValueChangeEvent. WMI watches no HKEY_CURRENT_USER:
    /// its values are watched under HKEY_USERS\&lt;user SID&gt;.
    /// </summary>
    class RegistryMonitorHelper
    {
        // A WMI subscription lasts as long as the process, whether or not its caller keeps the helper.
        private static readonly System.Collections.Generic.List<ManagementEventWatcher> _watchers = new System.Collections.Generic.List<ManagementEventWatcher>();

        /// <param name="hive">HKEY_LOCAL_MACHINE, HKEY_USERS or HKEY_CURRENT_USER.</param>
        /// <param name="keyPath">The key path with its backslashes doubled, as WQL takes it.</param>
        public bool SetRegValueMonitor(string hive, string keyPath, string valueName, EventArrivedEventHandler handler)
        {
            try
            {
                if (hive == "HKEY_CURRENT_USER")
                {
                    hive = "HKEY_USERS";
                    keyPath = UserInformationProvider.Instance.GetUserInformation().SID + @"\\" + keyPath;
                }
                WqlEventQuery query = new WqlEventQuery(string.Format(
                    "SELECT * FROM RegistryValueChangeEvent WHERE Hive='{0}' AND KeyPath='{1}' AND ValueName='{2}'", hive, keyPath, valueName));
                ManagementEventWatcher watcher = new ManagementEventWatcher(query);
                watcher.EventArrived += handler;
                watcher.Start();
                lock (_watchers)
                {
                    _watchers.Add(watcher);
                }
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "SetRegValueMonitor {0} {1}: {2}", keyPath, valueName, ex.Message);
                return false;
            }
        }
    }
}
