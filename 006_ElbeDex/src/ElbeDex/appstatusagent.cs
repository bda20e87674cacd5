/*
 * Handles app install and uninstall events. An install only notifies plugins. An uninstall first
 * deletes a metrics registry key, then deletes matching folders under a settings path in the
 * user's local app data, and then notifies plugins. The plugins come from a comma-separated
 * setting, and each one gets its own AppEvents contract request whose command name is
 * Handle-AppInstall or Handle-AppUninstall. Every step catches and logs its own exceptions, so a
 * failed step never stops the next one or reaches the caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Services;
using Evritra.Modern.Utilities.Services.Logging;
using ElbeDex.Utilities;
using UsageReminder.Services;

namespace ElbeDex
{
    public class AppStatusAgent
    {
        public enum AppStatus
        {
            Installed = 0,
            Uninstalled = 1
        }

        /// <summary>
        /// This setting's value lists the plugins to notify, separated by commas. For example, "A,
        /// B" yields plugins A and B once each name is trimmed.
        /// </summary>
        public const string SettingKey = "ElbeDex.AppEvents.InstallUninstall";

        /// <summary>
        /// Command name sent to every listed plugin after an install.
        /// </summary>
        public const string AppInstall = "Handle-AppInstall";

        /// <summary>
        /// Command name sent to every listed plugin after an uninstall, once metrics and local
        /// folders are removed.
        /// </summary>
        public const string AppUninstall = "Handle-AppUninstall";

        /// <summary>
        /// Root searched on uninstall. It is built on every read from the current user's local
        /// application data folder, so it differs per user.
        /// </summary>
        public static string AppLocalData
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Packages", "windows.immersivecontrolpanel_cw5n1h2txyewy", "LocalState", "Indexed", "Settings"); }
        }

        /// <summary>
        /// Values other than the two enum members match neither branch and do nothing.
        /// </summary>
        public async Task ReactToAppStatusChangeAsync(AppStatus newStatus)
        {
            if (newStatus == AppStatus.Uninstalled)
                await ReactToUninstallAsync();
            else if (newStatus == AppStatus.Installed)
                await ReactToInstallAsync();
        }
        private async Task ReactToInstallAsync()
        {
            await SendAppStatusNotificationToEvritraPlugins(AppInstall);
        }
        private async Task ReactToUninstallAsync()
        {
            try
            {
                // Both removals catch their own errors, so plugins are still notified even if
                // cleanup fails.
                RemoveMetrics();
                RemoveLocalAppData();
                await SendAppStatusNotificationToEvritraPlugins(AppUninstall);
            }
            catch (System.Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }

        private async Task SendAppStatusNotificationToEvritraPlugins(string action)
        {
            try
            {
                NotificationSettingsAgent notificationAgent = new NotificationSettingsAgent();
                // The setting is read on each event. A null or empty value takes the else branch,
                // which sends nothing and only logs.
                string pluginsName = notificationAgent.GetSettings(AppStatusAgent.SettingKey);

                if (!string.IsNullOrEmpty(pluginsName))
                {
                    // Split keeps empty entries, so "A,,B" yields three names with an empty middle
                    // one. Each name is trimmed for the request but logged untrimmed.
                    string[] allPlugins = pluginsName.Split(',');

                    foreach (string plugin in allPlugins)
                    {
                        Logger.Log(Logger.LogSeverity.Info, "AppStatusAgent: Receiving App Event from IMC Plugin: " + plugin);

                        // A failure for one plugin is logged and the loop moves on to the next, so
                        // one plugin cannot block the others.
                        try
                        {
                            ContractRequest eventRequest = new ContractRequest()
                            {
                                PluginName = plugin.Trim(),
                                Name = "AppEvents",
                                Command = new ContractCommandRequest
                                {
                                    Name = action,
                                    Parameter = string.Empty,
                                    RequestType = string.Empty
                                }
                            };

                            // Create a new broker request.
                            var requestAgent = new BrokerRequestAgent();

                            // Make broker request with no response action.
                            using (var cancellationTokenSource = new System.Threading.CancellationTokenSource(TimeSpan.FromSeconds(30)))
                            {
                                // Each request gets its own 30 second token. The returned task is
                                // only checked for null, and its response is not awaited here.
                                ImClientRequestTask task = await requestAgent.MakeRequestAsync(eventRequest, null, cancellationTokenSource.Token);

                                if (task != null)
                                {
                                    Logger.Log(Logger.LogSeverity.Info, $"AppStatusAgent: Forwarding " + plugin + " event as contract to " + action.Trim() + " plugin");
                                }
                            }
                        }
                        catch (Exception ex)
                        {
                            // Contract request failure is a non-fatal, recoverable error.
                            Logger.Log(ex, "AppStatusAgent: Error while sending contract request (AppEvents) to plugin " + plugin);
                        }
                    }
                }
                else
                    Logger.Log(Logger.LogSeverity.Info, "AppStatusAgent: The plugins are not configured in ElbeDex.AppEvents.InstallUninstall in Manifest file.");
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }

        private void RemoveLocalAppData()
        {
            try
            {
                // A missing root is not an error. The Exists check simply skips all deletion.
                DirectoryInfo directory = new DirectoryInfo(AppLocalData);

                if (Directory.Exists(directory.FullName))
                {
                    // Searches the whole tree for folders with this name. Only those whose
                    // immediate parent has the name checked below, ignoring case, are deleted.
                    List<DirectoryInfo> subDirectories = directory.GetDirectories("Companion", System.IO.SearchOption.AllDirectories).ToList();

                    foreach (DirectoryInfo directoryInfo in subDirectories)
                    {
                        // Checking if directory path ends with 'Evritra\Companion'
                        if (directoryInfo.Parent != null
                            && string.Compare(directoryInfo.Parent.Name, "Evritra", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            try
                            {
                                // Recursive delete also removes the folder's contents. A failure
                                // is logged for that folder and the loop continues with the rest.
                                directoryInfo.Delete(true);
                                Logger.Log(Logger.LogSeverity.Info, $"Companion folder at the location {directoryInfo.FullName} has been successfully deleted !");

                            }
                            catch (Exception ex)
                            {
                                Logger.Log(Logger.LogSeverity.Error, "Error deleteting the folder at path: " + directoryInfo.FullName, ex);
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "AppStatusAgent: Exception caught in RemoveLocalAppData()");
            }
        }

        /// <summary>
        /// Removes the metrics registry key through the agent. A false result is silent, and only
        /// an exception is logged as an error.
        /// </summary>
        private void RemoveMetrics()
        {
            try
            {
                VantageMetricsRegistryAgent metricsAgent = new VantageMetricsRegistryAgent();

                bool isRemoved = metricsAgent.RemoveRegistryKey();

                if (isRemoved)
                {
                    Logger.Log(Logger.LogSeverity.Info, "AppStatus: Removed Metrics com.evritra.companion successfully");
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
            }
        }
    }
}
