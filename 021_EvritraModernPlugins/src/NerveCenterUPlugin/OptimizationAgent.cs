using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.Optimization;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    /// <summary>
    /// Memory optimisation: the auto-close list (the user's EvritraAutoMemoryClearPlugin.xml) and the release that
    /// closes the listed processes when a game starts.
    /// </summary>
    internal class OptimizationAgent
    {
        private static readonly OptimizationAgent g_instance = new OptimizationAgent();
        private static readonly object g_functionlockObj = new object();

        public static OptimizationAgent GetInstance()
        {
            return g_instance;
        }

        public string AutoListFile
        {
            get
            {
                return (RegistryHelper.GetInstance().GetLocalAppFolder() + @"\Evritra\ImController\PluginData\EvritraGamingUserPlugin\EvritraAutoMemoryClearPlugin.xml")
                    .Replace('\\', Path.DirectorySeparatorChar);
            }
        }

        public CapabilityResponse GetCapability()
        {
            return new CapabilityResponse { Capabilities = CapabilityType.MemCleanfeature };
        }

        private static GamingCommonListItem Item(string key, string value)
        {
            return new GamingCommonListItem { Key = key, Value = value };
        }

        private static string Value(GamingCommonMultipleListItem item, string key)
        {
            return item.GamingCommonListItem?.FirstOrDefault(i => i.Key == key)?.Value;
        }

        private static string PathOf(Process process)
        {
            try
            {
                return process.MainModule?.FileName;
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static string Description(string path)
        {
            try
            {
                var description = FileVersionInfo.GetVersionInfo(path).FileDescription;
                return string.IsNullOrEmpty(description) ? Path.GetFileNameWithoutExtension(path) : description;
            }
            catch (Exception)
            {
                return Path.GetFileNameWithoutExtension(path);
            }
        }

        public ProcessRunning GetProcessRunning()
        {
            var items = new Dictionary<string, GamingCommonMultipleListItem>(StringComparer.OrdinalIgnoreCase);
            int self = Process.GetCurrentProcess().Id;
            foreach (var process in Process.GetProcesses().Where(p => p.Id != self))
            {
                string path = PathOf(process);
                if (string.IsNullOrEmpty(path) || !Path.IsPathRooted(path) || items.ContainsKey(path))
                    continue;
                items[path] = new GamingCommonMultipleListItem
                {
                    GamingCommonListItem = new[]
                    {
                        Item(OptimizationString.ProcessDescription, Description(path)),
                        Item(OptimizationString.MemoryUsed, (process.WorkingSet64 / (1024 * 1024)).ToString()),
                        Item(OptimizationString.IconName, Path.GetFileNameWithoutExtension(path)),
                        Item(OptimizationString.Path, path)
                    }
                };
            }
            return new ProcessRunning { GamingCommonMultipleListItem = items.Values.ToArray() };
        }

        public ProcessInAutoList GetProcessInAutoList()
        {
            lock (g_functionlockObj)
            {
                var list = File.Exists(AutoListFile) ? Serializer.Deserialize<ProcessInAutoList>(File.ReadAllText(AutoListFile)) : null;
                return new ProcessInAutoList { GamingCommonMultipleListItem = list?.GamingCommonMultipleListItem ?? new GamingCommonMultipleListItem[0] };
            }
        }

        private void Save(IEnumerable<GamingCommonMultipleListItem> items)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(AutoListFile));
            File.WriteAllText(AutoListFile, Serializer.Serialize(new ProcessInAutoList { GamingCommonMultipleListItem = items.ToArray() }));
        }

        private static IEnumerable<string> Paths(AutoListProcess process)
        {
            var paths = process?.GamingCommonListItem?.Where(i => i.Key == OptimizationString.Path && !string.IsNullOrEmpty(i.Value)).Select(i => i.Value).ToList();
            if (paths == null || paths.Count == 0)
                throw new ArgumentException("no process path");
            return paths;
        }

        public GamingZoneCommonResponse AddAutoList(AutoListProcess process)
        {
            lock (g_functionlockObj)
            {
                var items = GetProcessInAutoList().GamingCommonMultipleListItem.ToList();
                foreach (var path in Paths(process))
                {
                    if (items.Any(i => string.Equals(Value(i, OptimizationString.Path), path, StringComparison.OrdinalIgnoreCase)))
                        continue;
                    items.Add(new GamingCommonMultipleListItem
                    {
                        GamingCommonListItem = new[]
                        {
                            Item(OptimizationString.ProcessDescription, Description(path)),
                            Item(OptimizationString.IconName, Path.GetFileNameWithoutExtension(path)),
                            Item(OptimizationString.Path, path),
                            Item(OptimizationString.ReleaseTimes, "0")
                        }
                    });
                }
                Save(items);
                return new GamingZoneCommonResponse { Didsuccess = "Success" };
            }
        }

        public GamingZoneCommonResponse DeleteAutoList(AutoListProcess process)
        {
            lock (g_functionlockObj)
            {
                var paths = Paths(process);
                var items = GetProcessInAutoList().GamingCommonMultipleListItem;
                Save(items.Where(i => !paths.Contains(Value(i, OptimizationString.Path), StringComparer.OrdinalIgnoreCase)));
                return new GamingZoneCommonResponse { Didsuccess = "Success" };
            }
        }

        public GamingZoneCommonResponse DelAutoReleaseFile()
        {
            lock (g_functionlockObj)
            {
                File.Delete(AutoListFile);
                return new GamingZoneCommonResponse { Didsuccess = "Success" };
            }
        }

        /// <summary>Closes the running processes of the auto-close list, except the game's own, and counts each release.</summary>
        public GamingZoneCommonResponse Release(GameProcessIds gameProcessIds)
        {
            lock (g_functionlockObj)
            {
                var gameIds = (gameProcessIds?.GamingCommonListItem ?? new GamingCommonListItem[0])
                    .Where(i => i.Key == OptimizationString.GameProcessId).Select(i => int.Parse(i.Value)).ToList();
                var items = GetProcessInAutoList().GamingCommonMultipleListItem;
                foreach (var process in Process.GetProcesses().Where(p => !gameIds.Contains(p.Id)))
                {
                    string path = PathOf(process);
                    var item = items.FirstOrDefault(i => string.Equals(Value(i, OptimizationString.Path), path, StringComparison.OrdinalIgnoreCase));
                    if (path == null || item == null)
                        continue;
                    try
                    {
                        process.Kill();
                        var times = item.GamingCommonListItem.FirstOrDefault(i => i.Key == OptimizationString.ReleaseTimes);
                        if (times != null)
                            times.Value = (int.Parse(times.Value) + 1).ToString();
                        Logger.Log(Logger.LogSeverity.Info, "Optimization released {0} ({1})", path, process.Id);
                    }
                    catch (Exception ex)
                    {
                        Logger.Log(Logger.LogSeverity.Error, "Optimization could not release {0}: {1}", path, ex.Message);
                    }
                }
                if (items.Length > 0)
                    Save(items);
                return new GamingZoneCommonResponse { Didsuccess = "Success" };
            }
        }
    }
}
