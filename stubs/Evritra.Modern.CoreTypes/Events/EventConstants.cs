// Stand-in for the maker's core types: the monitor and trigger names of the host's events, and the
// reactions (event parameters) that the host hands to a plug-in with them.
namespace Evritra.Modern.CoreTypes.Events.Registry
{
    public sealed class RegistryEventConstants
    {
        public static RegistryEventConstants Get { get; } = new RegistryEventConstants();
        public string RegistryEventMonitorName => "RegistryEventMonitor";
        public string RegistryEventTriggerName => "RegistryChange";
    }

    public class RegistryEventReaction
    {
        public string KeyPath { get; set; }
        public string ValueName { get; set; }
    }
}

namespace Evritra.Modern.CoreTypes.Events.SystemEvent
{
    public sealed class SystemEventConstants
    {
        public static SystemEventConstants Get { get; } = new SystemEventConstants();
        public string SystemEventMonitorName => "SystemEventMonitor";
        public string UserLoginTriggerName => "UserLogin";
        public string DailyTriggerName => "Daily";
    }
}

namespace Evritra.Modern.CoreTypes.Events.WindowMessage
{
    public sealed class WindowMessageEventConstants
    {
        public static WindowMessageEventConstants Get { get; } = new WindowMessageEventConstants();
        public string WindowMessageEventMonitorName => "WindowMessageEventMonitor";
        public string WindowMessageSessionTriggerName => "SessionChange";
        public string WindowMessagePowerTriggerName => "PowerChange";
        public string WindowMessageDeviceTriggerName => "DeviceChange";
    }

    /// <summary>WM_WTSSESSION_CHANGE: the WTS_SESSION_* value and the session it concerns.</summary>
    public class SessionChangeEventReaction
    {
        public int WtsSessionValue { get; set; }
        public int SessionId { get; set; }
    }

    /// <summary>WM_DEVICECHANGE: the DBT_* value and the device interface class.</summary>
    public class DeviceChangeEventReaction
    {
        public int DbtEventValue { get; set; }
        public string DevInterfaceClassGuid { get; set; }
    }
}

namespace Evritra.Modern.CoreTypes.Events.AppMonitor
{
    public sealed class AppMonitorEventConstants
    {
        public static AppMonitorEventConstants Get { get; } = new AppMonitorEventConstants();
        public string AppMonitorEventMonitorName => "AppMonitor";
        public string AppMonitorInstallUninstallTrigger => "InstallUninstall";
        public string AppMonitorEventInstall => "Install";
        public string AppMonitorEventUninstall => "Uninstall";
    }

    public class AppMonitorEventReaction
    {
        public string Event { get; set; }
    }
}
