// Stand-in for the maker's RPC client to the host service at an endpoint id. The request is the JSON envelope
// {"contract","command","payload"}; here the host is the plug-in host stand-in, so the request goes through its
// broker (plugins.manifest) and the answer comes back as the JSON envelope {"errorCode","errorDesc","payload"}.
using System;
using System.Threading;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Services;
using Evritra.VantageService.Utilities.Contract;

namespace Evritra.Vantage
{
    public class RpcClient
    {
        public RpcClient(string endpointId)
        {
        }

        public string MakeRequest(string request, Func<string, bool> intermediateResponse, WaitHandle cancelEvent)
        {
            var envelope = Request.FromJson(request);
            var answer = PluginBroker.Request(new ContractRequest(envelope.Contract, envelope.Command, envelope.Payload), null, CancellationToken.None);
            return new Response
            {
                ErrorCode = answer.Error?.ErrorCode ?? 0,
                ErrorDesc = answer.Error?.Message,
                Payload = answer.ContractResponse?.Response?.Data
            }.ToJson();
        }
    }
}
