/*
 * Answers three broker requests about Dolby: reading its capability, turning its status on or off,
 * and reading its status back. Each request goes to the DolbyAgent held by the responder, which is
 * obtained once in the constructor and reused by every call. Each public async method awaits a
 * private builder that works synchronously. The builder serializes the agent's result into a
 * ContractResponse and wraps it with Task.FromResult as a finished BrokerResponseTask at 100
 * percent. The three replies take their version and data type from different constant sets, so
 * check which set applies before changing one of them.
 */
using Evritra.Modern.Contracts.DolbySet;

using System;
using System.Runtime.Serialization.Formatters;
using System.Threading.Tasks;

using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;

using System.Threading;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    internal class DolbyRequestResponder
    {
        public DolbyRequestResponder()
        {
            // Every handler below calls through this agent, so it is fetched here once rather than
            // on each request.
            _DolbyPlugin = DolbyAgent.GetInstance();
        }

        /// <summary>
        /// Only the request is passed on to the builder, and the result comes back already
        /// complete.
        /// </summary>
        public async Task<BrokerResponseTask> GetCapabilityAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithCapabilityAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithCapabilityAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // The capability object from the agent becomes the reply's Data string, labelled with
            // the GameCommon capability response type.
            string data = Serializer.Serialize(_DolbyPlugin.GetCapability());
            response = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse
                }
            };
            return Task.FromResult(new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, ContractResponse = response });
        }

        public async Task<BrokerResponseTask> SetDolbyStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await SetAndReplyWithDolbyStatusAsync(request);
        }

        private Task<BrokerResponseTask> SetAndReplyWithDolbyStatusAsync(ContractRequest request)
        {
            ContractResponse response = null;
            int dolbyOn = 0;
            // The command parameter is expected to hold a serialized DolbyStatusInformation, and
            // only its Gamemode field is read.
            var dolby = Serializer.Deserialize<DolbyStatusInformation>(request.Command.Parameter);
            // The comparison is exact and case-sensitive, so only "On" sends 1 to the agent. "on",
            // "ON", "Off" or a null Gamemode all leave dolbyOn at 0, which means off.
            if (dolby.Gamemode == "On")
            {
                dolbyOn = 1;
            }
            // The reply carries whatever SetDolby returns, serialized, and not the requested
            // value.
            string data = Serializer.Serialize(_DolbyPlugin.SetDolby(dolbyOn));
            // This reply takes its version and data type from the GameCommon gaming zone common
            // response, not from the DolbySet constants.
            response = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };
            return Task.FromResult(new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, ContractResponse = response });
        }

        public async Task<BrokerResponseTask> GetDolbyStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithDolbyStatusAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithDolbyStatusAsync(ContractRequest request)
        {
            ContractResponse response = null;
            string data = Serializer.Serialize(_DolbyPlugin.GetDolby());
            // Only the status reply uses the DolbySet contract version and its
            // DolbyStatusInformation data type.
            response = new ContractResponse
            {
                ContractVersion = Contracts.DolbySet.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.DolbySet.ContractConstants.Get.DataTypeDolbyStatusInformation
                }
            };
            return Task.FromResult(new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, ContractResponse = response });
        }

        private DolbyAgent _DolbyPlugin;
    }
}
