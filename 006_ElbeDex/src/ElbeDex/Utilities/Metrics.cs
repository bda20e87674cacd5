using System;
using System.Threading.Tasks;
using Evritra.ImController.EventLogging;
using Evritra.ImController.EventLogging.Model;
using Evritra.ImController.EventLogging.Services;
using Microsoft.Win32;

namespace ElbeDex.Utilities
{
    public static class MetricCollection
    {
        private static readonly TelemetryLogger telemetryLogger = new TelemetryLogger(KnownConstants.AppChannel.Production, "ElbeDex",
            typeof(MetricCollection).Assembly.GetName().Version.ToString());

        public static void McAfeeCallFailed(string callType, string status, string errorMessage)
        {
            var userEvent = new UserEvent("McAfeeCallFailed", DataClassification.OptionalDiagnosticData, DateTime.Now);
            userEvent.Variables.Add(new UserEventVariable("CallType", callType));
            userEvent.Variables.Add(new UserEventVariable("Status", status));
            userEvent.Variables.Add(new UserEventVariable("ErrorMessage", errorMessage ?? string.Empty));
            telemetryLogger.LogEvent(userEvent);
        }
    }

    /// <summary>
    /// The metrics settings under SOFTWARE\Evritra\Metrics: the machine's in HKLM, the user's in HKCU, where the
    /// companion app's setting is the value com.evritra.companion (read by the gaming plug-ins' MetricCollection).
    /// </summary>
    public class VantageMetricsRegistryAgent
    {
        public const string MetricsKey = @"SOFTWARE\Evritra\Metrics";
        public const string CompanionAppKey = "com.evritra.companion";

        public bool RemoveRegistryKey()
        {
            using (var metrics = Registry.CurrentUser.OpenSubKey(MetricsKey, true))
            {
                if (metrics?.GetValue(CompanionAppKey) == null)
                    return false;
                metrics.DeleteValue(CompanionAppKey);
                return true;
            }
        }
    }

    public class DeviceMetricsAgent
    {
        public const string DeviceMetricsValue = "DeviceMetrics";

        /// <summary>
        /// Device metrics are supported where the machine's metrics settings turn them on (DeviceMetrics = 1).
        /// </summary>
        public Task<bool> IsDeviceMetricsSupported()
        {
            return Task.Run(() =>
            {
                using (var metrics = Registry.LocalMachine.OpenSubKey(VantageMetricsRegistryAgent.MetricsKey))
                {
                    return metrics?.GetValue(DeviceMetricsValue)?.ToString() == "1";
                }
            });
        }
    }
}
