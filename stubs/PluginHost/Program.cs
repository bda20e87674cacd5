// Stand-in for the plug-in host service. It loads a plug-in assembly, creates its PluginEntry through IPlugin,
// hands it one contract request or one event, and prints each intermediate response and the final one; the run
// ends once the broker requests (deliveries) that it started have ended.
//   PluginHost.exe request <contract> <command> [payload | @file] [--plugin <assembly>]
//   PluginHost.exe event <assembly> <monitor> <trigger> [payload | @file]
//   PluginHost.exe -      (one such run per line of standard input, words as the shell splits them with quotes;
//                          the plug-ins stay loaded between the lines, as in the host service)
// Without --plugin a request goes to the plug-in that plugins.manifest names for its contract.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Services;
using Evritra.Modern.Utilities.Services;

namespace PluginHost
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            var result = 0;
            if (args.Length != 1 || args[0] != "-")
                result = Run(args, Console.Out);
            else
            {
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    var words = Regex.Matches(line, @"'([^']*)'|""([^""]*)""|(\S+)").Cast<Match>()
                        .Select(m => m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Value).ToArray();
                    if (words.Length > 0)
                        result = Run(words, Console.Out);
                }
            }
            // The run ends here, as the host unloads its plug-ins. Mono's own shutdown now and then waits long on the
            // plug-ins' threads (a parked pool worker; a finalizer that needs a lock that a suspended thread holds), so
            // the process ends at once, once the registry changes that Mono still keeps in memory are written.
            Console.Out.Flush();
            FlushRegistry();
            _exit(result);
            return result;
        }

        [DllImport("libc")]
        private static extern void _exit(int status);

        /// <summary>Writes the registry keys that Mono's registry still holds unwritten (it writes them 3 s after a change or when the key is finalized).</summary>
        private static void FlushRegistry()
        {
            var handlerType = typeof(Microsoft.Win32.Registry).Assembly.GetType("Microsoft.Win32.KeyHandler");
            var handlers = handlerType?.GetField("dir_to_handler", BindingFlags.Static | BindingFlags.NonPublic)?.GetValue(null) as Hashtable;
            var flush = handlerType?.GetMethod("Flush", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (handlers == null || flush == null)
                return;
            object[] open;
            lock (handlerType)
                open = handlers.Values.Cast<object>().ToArray();
            foreach (var handler in open)
                flush.Invoke(handler, null);
        }

        public static int Run(string[] args, TextWriter output)
        {
            PluginBroker.TrackDeliveries();
            try
            {
                return RunOne(args, output);
            }
            finally
            {
                PluginBroker.WaitForDeliveries();
            }
        }

        private static int RunOne(string[] args, TextWriter output)
        {
            var arguments = new List<string>(args);
            string pluginOption = null;
            var index = arguments.IndexOf("--plugin");
            if (index >= 0 && index + 1 < arguments.Count)
            {
                pluginOption = arguments[index + 1];
                arguments.RemoveRange(index, 2);
            }

            if (arguments.Count >= 3 && arguments[0] == "request")
            {
                var request = new ContractRequest(arguments[1], arguments[2], Payload(arguments, 3));
                var assembly = pluginOption ?? PluginBroker.FindAssembly(request.Name);
                if (assembly == null)
                {
                    output.WriteLine("error: no plug-in serves contract " + request.Name);
                    return 2;
                }
                var plugin = PluginBroker.GetPlugin(Locate(assembly));
                using (var cancel = new ManualResetEvent(false))
                {
                    var result = plugin.HandleAppRequest(Serializer.Serialize(request), intermediate =>
                    {
                        output.WriteLine("intermediate: " + intermediate);
                        return true;
                    }, cancel);
                    output.WriteLine("response: " + result);
                }
                return 0;
            }
            if (arguments.Count >= 4 && arguments[0] == "event")
            {
                var reaction = new EventReaction { MonitorName = arguments[2], TriggerName = arguments[3], Parameter = Payload(arguments, 4) };
                var plugin = PluginBroker.GetPlugin(Locate(arguments[1]));
                output.WriteLine("response: " + plugin.HandleEvent(Serializer.Serialize(reaction)));
                return 0;
            }
            output.WriteLine("usage: PluginHost.exe request <contract> <command> [payload | @file] [--plugin <assembly>]");
            output.WriteLine("       PluginHost.exe event <assembly> <monitor> <trigger> [payload | @file]");
            output.WriteLine("       PluginHost.exe -   (one of these runs per line of standard input)");
            return 1;
        }

        private static string Payload(List<string> arguments, int index)
        {
            if (arguments.Count <= index)
                return string.Empty;
            var value = arguments[index];
            return value.StartsWith("@") ? File.ReadAllText(value.Substring(1)) : value;
        }

        private static string Locate(string assembly)
        {
            if (File.Exists(assembly))
                return assembly;
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, assembly);
        }
    }
}
