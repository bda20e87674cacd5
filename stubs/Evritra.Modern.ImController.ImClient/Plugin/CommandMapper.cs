// Stand-in for the plug-in host's client SDK: the table of request and event handlers of one plug-in.
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;

namespace Evritra.Modern.ImController.ImClient.Plugin
{
    public class CommandMapper
    {
        private readonly Dictionary<string, Func<ContractRequest, Func<string, bool>, CancellationToken, Task<BrokerResponseTask>>> _requestHandlers =
            new Dictionary<string, Func<ContractRequest, Func<string, bool>, CancellationToken, Task<BrokerResponseTask>>>(StringComparer.OrdinalIgnoreCase);

        private readonly Dictionary<string, Func<EventReaction, Task<EventResponse>>> _eventHandlers =
            new Dictionary<string, Func<EventReaction, Task<EventResponse>>>(StringComparer.OrdinalIgnoreCase);

        public void RegisterRequestCommandHandler(string contractName, string commandName, Func<ContractRequest, Func<string, bool>, CancellationToken, Task<BrokerResponseTask>> handler)
        {
            _requestHandlers[Key(contractName, commandName)] = handler;
        }

        public void RegisterEventHandler(string monitorName, string triggerName, Func<EventReaction, Task<EventResponse>> handler)
        {
            _eventHandlers[Key(monitorName, triggerName)] = handler;
        }

        public Func<ContractRequest, Func<string, bool>, CancellationToken, Task<BrokerResponseTask>> GetRequestHandler(string contractName, string commandName)
        {
            _requestHandlers.TryGetValue(Key(contractName, commandName), out var handler);
            return handler;
        }

        public Func<EventReaction, Task<EventResponse>> GetEventHandler(string monitorName, string triggerName)
        {
            _eventHandlers.TryGetValue(Key(monitorName, triggerName), out var handler);
            return handler;
        }

        private static string Key(string first, string second)
        {
            return (first ?? string.Empty) + "\n" + (second ?? string.Empty);
        }
    }
}
