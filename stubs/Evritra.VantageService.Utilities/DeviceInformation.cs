// Stand-in for the maker's service utility library: the OS description of this device. The version is the one
// the OS records in HKLM\SOFTWARE\Microsoft\Windows NT\CurrentVersion (major.minor.build.revision), else the
// runtime's OS version.
using System;
using Evritra.VantageService.Utilities.RegistryUtil;

namespace Evritra.VantageService.Utilities
{
    public static class DeviceInformation
    {
        public static DeviceInfo Device { get; } = new DeviceInfo();

        public class DeviceInfo
        {
            public OsInfo Os { get; } = new OsInfo();
        }

        public class OsInfo
        {
            private const string CurrentVersionKey = @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion";

            public string OsFullVersion
            {
                get
                {
                    var registry = new RegistryHelper();
                    var major = registry.QueryValue(CurrentVersionKey, "CurrentMajorVersionNumber", true);
                    var build = registry.QueryValue(CurrentVersionKey, "CurrentBuildNumber", true);
                    if (major == null || build == null)
                        return Environment.OSVersion.Version.ToString();
                    return string.Join(".", major, registry.QueryValue(CurrentVersionKey, "CurrentMinorVersionNumber", true) ?? "0",
                        build, registry.QueryValue(CurrentVersionKey, "UBR", true) ?? "0");
                }
            }
        }
    }
}

namespace Evritra.VantageService.Utilities.LogUtil
{
    public static class Logger
    {
        public static void Warn(string message)
        {
            Evritra.Modern.Utilities.Services.Logging.Logger.Log(Evritra.Modern.Utilities.Services.Logging.Logger.LogSeverity.Warning, message);
        }
    }
}
