/*
 * Sends plugin telemetry through one shared TelemetryLogger, which the singleton constructor
 * creates on first use. Every sending method checks on each call that the logger exists and that
 * metrics are enabled in the registry. The named senders then build a TaskAction event through
 * EventFactory.CreatePluginEvent and log it. Exceptions inside these methods are logged and not
 * rethrown. Only LogEvent reports whether the event was sent.
 */
using Evritra.ImController.EventLogging.Model;
using Evritra.ImController.EventLogging.Services;
using Evritra.ImController.EventLogging;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Collections.Generic;
using System.Reflection;
using Microsoft.Win32;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    class MetricCollection
    {
        /// <summary>
        /// Channel passed to the TelemetryLogger constructor; it is read only during construction.
        /// </summary>
        private static KnownConstants.AppChannel appChannel = KnownConstants.AppChannel.Production;
        /// <summary>
        /// Empty means not read yet; AppVersion fills it from the assembly version on first access.
        /// </summary>
        private static string appVersion = string.Empty;
        /// <summary>
        /// Stays null when construction failed. Every sender then does nothing, and LogEvent
        /// returns false.
        /// </summary>
        private static TelemetryLogger suTelemetryLogger = null;
        private static MetricCollection g_MetricCollection = null;
        private static object g_lockObj = new object();
        private static string AppVersion
        {
            get
            {
                if (string.Empty == appVersion)
                {
                    appVersion = Assembly.GetExecutingAssembly().GetName().Version.ToString();
                }
                return appVersion;
            }
        }

        /// <summary>
        /// Private, so instances come only from GetInstance. If TelemetryLogger construction fails,
        /// the failure is logged and the logger stays null instead of throwing, and GetInstance
        /// still returns an instance.
        /// </summary>
        private MetricCollection()
        {
            if (suTelemetryLogger == null)
            {
                var appName = Assembly.GetExecutingAssembly().GetName().Name;
                Logger.Log(Logger.LogSeverity.Informational, "InitMetricCollectionAgent appName:{0}, AppVersion:{1}", appName, AppVersion);

                try
                {
                    suTelemetryLogger = new TelemetryLogger(appChannel, appName, AppVersion);
                    Logger.Log(Logger.LogSeverity.Informational, "Create TelemetryLogger is successful!");
                }
                catch (System.Exception)
                {
                    Logger.Log(Logger.LogSeverity.Informational, "Exception in Create TelemetryLogger!");
                }
            }
        }

        /// <summary>
        /// Double-checked locking: the outer check skips the lock once the instance exists, and the
        /// inner check stops two threads that both saw null from each building one.
        /// </summary>
        public static MetricCollection GetInstance()
        {
            if (g_MetricCollection == null)
            {
                lock (g_lockObj)
                {
                    if (g_MetricCollection == null)
                    {
                        g_MetricCollection = new MetricCollection();
                    }
                }
            }
            return g_MetricCollection;
        }

        /// <summary>
        /// Returns the logger's own result when metrics are enabled. It returns false when the
        /// logger is missing, metrics are off or logging throws.
        /// </summary>
        public bool LogEvent(UserEvent userEvent)
        {
            try
            {
                if(suTelemetryLogger!=null && IsMetricsEnabled())
                    return suTelemetryLogger.LogEvent(userEvent);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
            return false;
        }

        /// <summary>
        /// Reads the registry on every call, so a change to the setting applies to the next event.
        /// Any value other than the string "1" counts as disabled, including a missing value, which
        /// reads as "".
        /// </summary>
        public bool IsMetricsEnabled()
        {
            string regValue = RegistryHelper.GetInstance().GetRegistryString(Registry.CurrentUser, @"Software\Evritra\Metrics", "com.evritra.companion");
            Logger.Log(Logger.LogSeverity.Informational, "IsMetricsEnabled={0}", regValue);
            return regValue == "1";
        }
        /// <summary>
        /// This sender and most below log a CreatePluginEvent with trigger "Request", count "1" and
        /// result "Success", differing only in task name and parameter. AllModuleFeatureStatusEvent
        /// and PluginStart set their trigger differently.
        /// </summary>
        public void CoolingHotKey()
        {
            try
            {
                if (suTelemetryLogger != null && IsMetricsEnabled())
                {
                    UserEvent userEvent = EventFactory.CreatePluginEvent("FanHotkeyPressed", "Request", "1", "", "", "Success", "");
                    suTelemetryLogger.LogEvent(userEvent);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }

        public void MacroKeyDataEvent(string LayoutStr)
        {
            try
            {
                if (suTelemetryLogger != null && IsMetricsEnabled())
                {
                    UserEvent userEvent = EventFactory.CreatePluginEvent("MacroKeyPressed", "Request", "1", "Layout=" + LayoutStr, "", "Success", "");
                    suTelemetryLogger.LogEvent(userEvent);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }

        /// <summary>
        /// Builds TaskParm as JSON-like text by wrapping each entry in braces: entries a:1 and b:2
        /// give {"settings_list":[{a:1},{b:2}]}. Entries are inserted exactly as given, so the
        /// result parses as JSON only if each entry is valid member text.
        /// </summary>
        public void AllModuleFeatureStatusEvent(List<String> strModulesStatus, string triger)
        {
            try
            {
                if (suTelemetryLogger != null && IsMetricsEnabled())
                {
                    string TaskParm = "{\"settings_list\":[";

                    foreach (var item in strModulesStatus)
                    {
                        TaskParm += "{" + item + "},";
                    }
                    // Removes the comma after the last entry. With an empty list nothing is
                    // removed and the result is {"settings_list":[]}.
                    TaskParm = TaskParm.TrimEnd(',');
                    TaskParm += "]}";
                    UserEvent userEvent = EventFactory.CreatePluginEvent("TriggerFeatureStatus", triger, "1", TaskParm, "", "Success", "");
                    suTelemetryLogger.LogEvent(userEvent);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }

        public void OptimizationDataEvent()
        {
            try
            {
                if (suTelemetryLogger != null && IsMetricsEnabled())
                {
                    UserEvent userEvent = EventFactory.CreatePluginEvent("TriggerOptimization", "Request", "1", "", "", "Success", "");
                    suTelemetryLogger.LogEvent(userEvent);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }

        public void NetworkBoostDataEvent()
        {
            try
            {
                if (suTelemetryLogger != null && IsMetricsEnabled())
                {
                    UserEvent userEvent = EventFactory.CreatePluginEvent("TriggerNetworkBoost", "Request", "1", "", "", "Success", "");
                    suTelemetryLogger.LogEvent(userEvent);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }

        public void SmartFanDataEvent()
        {
            try
            {
                if (suTelemetryLogger != null && IsMetricsEnabled())
                {
                    UserEvent userEvent = EventFactory.CreatePluginEvent("TriggerSmartFan", "Request", "1", "", "", "Success", "");
                    suTelemetryLogger.LogEvent(userEvent);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }
        public void RecorderHotkey()
        {
            try
            {
                if (suTelemetryLogger != null && IsMetricsEnabled())
                {
                    UserEvent userEvent = EventFactory.CreatePluginEvent("GameRecHotkeyPressed", "Request", "1", "", "", "Success", "");
                    suTelemetryLogger.LogEvent(userEvent);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }
        /// <summary>
        /// Puts the game name into TaskParm as "Game=&lt;name&gt;".
        /// </summary>
        public void GameLaunch(string name)
        {
            try
            {
                if (suTelemetryLogger != null && IsMetricsEnabled())
                {
                    UserEvent userEvent = EventFactory.CreatePluginEvent("GameLaunch", "Request", "1", "Game="+name, "", "Success", "");
                    suTelemetryLogger.LogEvent(userEvent);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }
        /// <summary>
        /// Uses "PluginStart" as the trigger and puts the version string itself, with no name=
        /// prefix, into TaskParm.
        /// </summary>
        public void PluginStart(string version)
        {
            try
            {
                if (suTelemetryLogger != null && IsMetricsEnabled())
                {
                    var userEvent = EventFactory.CreatePluginEvent("PluginVersion", "PluginStart", "1", version, "", "Success", "");
                    suTelemetryLogger.LogEvent(userEvent);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }
    }
}
