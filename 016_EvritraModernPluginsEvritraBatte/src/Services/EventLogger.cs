/*
 * Lazily created, process-wide wrapper around a TelemetryLogger on the AC channel that tags events
 * with this assembly's version. Callers reach it through Instance and pass finished UserEvents to
 * Log, which doesn't throw: rejected events and exceptions are written only to the local log.
 */
using System;
using Evritra.ImController.EventLogging;
using Evritra.ImController.EventLogging.Model;
using Evritra.ImController.EventLogging.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.EvritraBatteryGaugePackage.IdeaIntelligentCoolingMetrics.Services
{
    /// <summary>
    /// Represents a class that handles all the basic logging functionality needed for the IdeaITS plug-in
    /// </summary>
    internal class EventLogger
    {
        /// <summary>
        /// Single shared instance, created on the first read of Instance.
        /// </summary>
        private static EventLogger g_eventLogger;
        private static object g_lockObj = new object();
        /// <summary>
        /// Cached assembly version string; stays null when the version cannot be read, so each read
        /// retries.
        /// </summary>
        private static string _evritraBatteryGaugePackageversion;

        private readonly TelemetryLogger _companionTelemetryLogger;
        private const string TelemetryProductName = "EvritraBatteryGaugePackage";

        private EventLogger()
        {
            // Send telemetry as part of AC
            _companionTelemetryLogger = new TelemetryLogger(KnownConstants.AppChannel.AC, TelemetryProductName, EvritraBatteryGaugePackageVersion);
        }

        // Gets an instance of the EventLogger class
        public static EventLogger Instance
        {
            get
            {
                // Double-checked locking: the unlocked test skips the lock once the instance
                // exists, and the second test under the lock stops two threads from both
                // constructing it.
                if (g_eventLogger == null)
                {
                    lock (g_lockObj)
                    {
                        if (g_eventLogger == null)
                        {
                            g_eventLogger = new EventLogger();
                        }
                    }
                }

                return g_eventLogger;
            }
        }

        private static string EvritraBatteryGaugePackageVersion
        {
            get
            {
                if (_evritraBatteryGaugePackageversion == null)
                {
                    _evritraBatteryGaugePackageversion = typeof(EventLogger).Assembly?.GetName()?.Version?.ToString();
                }

                return _evritraBatteryGaugePackageversion ?? "0.0.0.0";
            }
        }

        /// <summary>
        /// Logs a UserEvent to the companions and files
        /// </summary>
        /// <param name="userEvent">Metric along with event payload</param>
        public void Log(UserEvent userEvent)
        {
            try
            {
                // A false return means the telemetry logger did not accept the event; it is
                // recorded locally and not retried.
                if (!_companionTelemetryLogger.LogEvent(userEvent))
                {
                    Logger.Log(Logger.LogSeverity.Debug, $"EventLogger: {userEvent?.Name} was NOT logged");
                }
            }
            catch (Exception ex)
            {
                // Exceptions are swallowed after logging so callers such as WriteEventLog continue
                // normally.
                Logger.Log(ex ,"EventLogger: Exception while logging a telemetry event");
            }
        }
    }
}
