// Stand-in for the plug-in host's client SDK: parses what the host sends, runs the registered handler
// and returns its answer as XML.
using System;
using System.Threading;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.ImController.ImClient.Plugin
{
    public class PluginEntryWrapper
    {
        private readonly CommandMapper _commandMapper;

        public PluginEntryWrapper(CommandMapper commandMapper)
        {
            _commandMapper = commandMapper ?? throw new ArgumentNullException(nameof(commandMapper));
        }

        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            ContractRequest request;
            try
            {
                request = Serializer.Deserialize<ContractRequest>(contractRequestXml);
            }
            catch (Exception ex)
            {
                return Error("Malformed contract request: " + ex.Message);
            }
            if (request?.Command == null)
            {
                return Error("Malformed contract request: no command");
            }

            var handler = _commandMapper.GetRequestHandler(request.Name, request.Command.Name);
            if (handler == null)
            {
                Logger.Log(Logger.LogSeverity.Warning, "No handler for contract {0} command {1}", request.Name, request.Command.Name);
                return Error($"Request not handled: contract '{request.Name}', command '{request.Command.Name}'");
            }

            using (var cancellation = new CancellationTokenSource())
            {
                var registration = cancelEvent == null ? null : ThreadPool.RegisterWaitForSingleObject(cancelEvent, (s, t) => cancellation.Cancel(), null, -1, true);
                try
                {
                    var task = handler(request, intermediate => responseFunction == null || responseFunction(intermediate), cancellation.Token);
                    var result = task?.Result ?? new BrokerResponseTask { IsComplete = true, PercentageComplete = 100 };
                    return Serializer.Serialize(result);
                }
                catch (Exception ex)
                {
                    var inner = ex is AggregateException agg && agg.InnerException != null ? agg.InnerException : ex;
                    Logger.Log(inner, "Handler for {0}/{1} failed", request.Name, request.Command.Name);
                    return Error(inner.GetType().Name + ": " + inner.Message);
                }
                finally
                {
                    registration?.Unregister(null);
                }
            }
        }

        public string HandleEvent(string eventReaction)
        {
            EventReaction reaction;
            try
            {
                reaction = Serializer.Deserialize<EventReaction>(eventReaction);
            }
            catch (Exception ex)
            {
                return Serializer.Serialize(new EventResponse { Data = "Malformed event reaction: " + ex.Message });
            }
            var handler = reaction == null ? null : _commandMapper.GetEventHandler(reaction.MonitorName, reaction.TriggerName);
            if (handler == null)
            {
                return Serializer.Serialize(new EventResponse { Data = $"Event not handled: monitor '{reaction?.MonitorName}', trigger '{reaction?.TriggerName}'" });
            }
            try
            {
                return Serializer.Serialize(handler(reaction)?.Result ?? new EventResponse());
            }
            catch (Exception ex)
            {
                var inner = ex is AggregateException agg && agg.InnerException != null ? agg.InnerException : ex;
                Logger.Log(inner, "Event handler for {0}/{1} failed", reaction.MonitorName, reaction.TriggerName);
                return Serializer.Serialize(new EventResponse { Data = inner.GetType().Name + ": " + inner.Message });
            }
        }

        private static string Error(string message)
        {
            return Serializer.Serialize(Failure(message));
        }

        /// <summary>The complete answer to a request that failed with this message (also the broker's).</summary>
        internal static BrokerResponseTask Failure(string message)
        {
            return new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                StatusComment = message,
                Error = new FailureData { ErrorCode = -1, Message = message }
            };
        }
    }
}
