// Stand-in for the plug-in host: the broker that routes a contract request to the plug-in serving it.
// The contract-to-assembly table is the manifest "plugins.manifest" (lines "<contract> <assembly file>"),
// found beside the program (else beside this assembly); assemblies are loaded from its folder.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.Utilities.Services;

namespace Evritra.Modern.ImController.ImClient.Services
{
    public static class PluginBroker
    {
        private static readonly Dictionary<string, IPlugin> _plugins = new Dictionary<string, IPlugin>(StringComparer.OrdinalIgnoreCase);
        private static readonly object _lock = new object();
        private static readonly AsyncLocal<List<Task>> _deliveries = new AsyncLocal<List<Task>>();

        private static string ManifestPath
        {
            get
            {
                var beside = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins.manifest");
                return File.Exists(beside) ? beside : Path.Combine(Path.GetDirectoryName(typeof(PluginBroker).Assembly.Location), "plugins.manifest");
            }
        }

        /// <summary>The assembly file that serves a contract, from the manifest; null when none does.</summary>
        public static string FindAssembly(string contractName)
        {
            var manifest = ManifestPath;
            if (!File.Exists(manifest))
                return null;
            foreach (var line in File.ReadAllLines(manifest))
            {
                var fields = line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (fields.Length == 2 && !fields[0].StartsWith("#") && string.Equals(fields[0], contractName, StringComparison.OrdinalIgnoreCase))
                    return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(manifest)), fields[1]);
            }
            return null;
        }

        /// <summary>Loads a plug-in assembly once and creates its PluginEntry through IPlugin, as the host does.</summary>
        public static IPlugin GetPlugin(string assemblyPath)
        {
            var fullPath = Path.GetFullPath(assemblyPath);
            lock (_lock)
            {
                if (!_plugins.TryGetValue(fullPath, out var plugin))
                {
                    var assembly = Assembly.LoadFrom(fullPath);
                    var entryType = assembly.GetTypes().FirstOrDefault(t => t.Name == "PluginEntry" && typeof(IPlugin).IsAssignableFrom(t) && !t.IsAbstract)
                        ?? throw new InvalidOperationException("No PluginEntry implementing IPlugin in " + fullPath);
                    plugin = (IPlugin)Activator.CreateInstance(entryType);
                    _plugins[fullPath] = plugin;
                }
                return plugin;
            }
        }

        /// <summary>Runs a delivery (a broker request) on a pool thread; the host run that started it waits for it before it ends.</summary>
        public static Task<T> Deliver<T>(Func<T> delivery, CancellationToken cancellationToken)
        {
            var task = Task.Run(delivery, cancellationToken);
            var started = _deliveries.Value;
            if (started != null)
                lock (started)
                    started.Add(task);
            return task;
        }

        /// <summary>From here on, the deliveries that this run starts (also through what it starts) are its own.</summary>
        public static void TrackDeliveries()
        {
            _deliveries.Value = new List<Task>();
        }

        /// <summary>Waits until this run's deliveries, and those that they start in turn, have ended.</summary>
        public static void WaitForDeliveries()
        {
            var started = _deliveries.Value;
            while (started != null)
            {
                Task[] pending;
                lock (started)
                {
                    pending = started.ToArray();
                    started.Clear();
                }
                if (pending.Length == 0)
                    return;
                // A failed or cancelled delivery is the sender's to see; here it has only ended.
                Task.WaitAll(pending.Select(t => t.ContinueWith(_ => { })).ToArray());
            }
        }

        /// <summary>Sends a request to the plug-in that serves its contract and returns the final response.</summary>
        public static BrokerResponseTask Request(ContractRequest request, Func<BrokerResponseTask, bool> intermediateResponse, CancellationToken cancellationToken)
        {
            // A request naming its plug-in goes to that plug-in where the manifest lists the name ("<plug-in name> <assembly file>").
            var assembly = (string.IsNullOrEmpty(request.PluginName) ? null : FindAssembly(request.PluginName)) ?? FindAssembly(request.Name);
            if (assembly == null)
                return PluginEntryWrapper.Failure("No plug-in serves contract " + request.Name);
            using (var cancel = new ManualResetEvent(false))
            using (cancellationToken.Register(() => cancel.Set()))
            {
                var result = GetPlugin(assembly).HandleAppRequest(
                    Serializer.Serialize(request),
                    xml => intermediateResponse == null || intermediateResponse(Serializer.Deserialize<BrokerResponseTask>(xml)),
                    cancel);
                return Serializer.Deserialize<BrokerResponseTask>(result);
            }
        }
    }
}
