// Stand-in for the plug-in host's client SDK: sends a contract request through the host's broker
// (PluginBroker, in this process) to the plug-in that serves the contract.
using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;

namespace Evritra.Modern.ImController.ImClient.Services
{
    public interface IBrokerRequestAgent
    {
        Task<ImClientRequestTask> MakeRequestAsync(ContractRequest request, Func<BrokerResponseTask, bool> intermediateResponse, CancellationToken cancellationToken);
    }

    public class BrokerRequestAgent : IBrokerRequestAgent
    {
        public Task<ImClientRequestTask> MakeRequestAsync(ContractRequest request, Func<BrokerResponseTask, bool> intermediateResponse, CancellationToken cancellationToken)
        {
            var retrieval = PluginBroker.Deliver(() => new BrokerResponse
            {
                Task = PluginBroker.Request(request, intermediateResponse, cancellationToken)
            }, cancellationToken);
            return Task.FromResult(new ImClientRequestTask { Request = request, ResponseRetreivalTask = retrieval });
        }
    }

    public class ImClientRequestTask
    {
        public ContractRequest Request { get; set; }

        public Task<BrokerResponse> ResponseRetreivalTask { get; set; }
    }

    public class BrokerResponse
    {
        public BrokerResponseTask Task { get; set; }
    }
}
