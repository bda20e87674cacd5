using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Services;

namespace Evritra.Modern.Plugins.GamingUtilities
{
    /// <summary>
    /// Which side a request goes to: the host's own contracts (0) or the user-session plug-in.
    /// </summary>
    static class CallUserPluginType
    {
        public const uint System = 0;
        public const uint KeyProcess = 1;
    }

    /// <summary>
    /// Sends a contract request through the host's broker to the plug-in that serves its contract.
    /// </summary>
    static class AsyncCall
    {
        /// <returns>The Data of the final response (null when there is none).</returns>
        public static async Task<string> callPluginFuncAsync(ContractRequest request, uint callType)
        {
            ImClientRequestTask requestTask = await new BrokerRequestAgent().MakeRequestAsync(request, null, CancellationToken.None);
            BrokerResponse response = await requestTask.ResponseRetreivalTask;
            return response?.Task?.ContractResponse?.Response?.Data;
        }
    }
}
