/*
 * Implements the plugin interface by configuring logging once in the constructor and then
 * forwarding every event and app request unchanged to a wrapper built around a command mapper.
 */
using System;
using System.Threading;


using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.UDCForModernPreloadPackage
{
    public class PluginEntry : IPlugin
    {
        private readonly CommandMapper _commandMapper;
        private readonly PluginEntryWrapper _pluginEntryWrapper;
        public PluginEntry()
        {
            // Logging is configured before the mapper and wrapper exist, so their construction can
            // log; the roll-over size works out to 4096 KB.
            Logger.Setup(new Logger.Configuration() { LogIdentifier = "Plugins.UDCForModernPreloadPackage", FileSizeRollOverKb = 1 * 4096, IsEnabled = true });

            _commandMapper = new CommandMapper();
            // The wrapper receives the mapper created just above.
            _pluginEntryWrapper = new PluginEntryWrapper(_commandMapper);
        }

        public string HandleEvent(string eventReaction)
        {
            return _pluginEntryWrapper.HandleEvent(eventReaction);
        }

        /// <summary>
        /// The response callback and cancel handle are passed straight through to the wrapper.
        /// </summary>
        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            return _pluginEntryWrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
        }
    }
}
