// Stand-in for the plug-in host service. It loads a plug-in assembly, creates its PluginEntry through IPlugin,
// hands it one contract request or one event, and prints each intermediate response and the final one.
//   PluginHost.exe request <contract> <command> [payload | @file] [--plugin <assembly>]
//   PluginHost.exe event <assembly> <monitor> <trigger> [payload | @file]
// Without --plugin a request goes to the plug-in that plugins.manifest names for its contract.
using System;
using System.Collections.Generic;
using System.IO;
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
            return Run(args, Console.Out);
        }

        public static int Run(string[] args, TextWriter output)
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
