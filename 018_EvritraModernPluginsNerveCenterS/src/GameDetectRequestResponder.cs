/*
 * Answers three game-detection broker requests by calling the shared GameDetectAgent and returning
 * the result as XML in a completed BrokerResponseTask. Each public async method awaits a private
 * builder that runs synchronously and returns Task.FromResult. These methods have no try block, so
 * an exception from the agent or the serializer propagates to the caller. The only failure turned
 * into a reply here is a set-state request that cannot be deserialized.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Contracts;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Microsoft.Win32.SafeHandles;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    internal class GameDetectRequestResponder
    {

        private GameDetectAgent _GameDetect;
        public GameDetectRequestResponder()
        {
            // Shared agent; its helper may still be loading in the background, and until then the
            // agent returns empty responses.
            _GameDetect = GameDetectAgent.GetInstance();
        }

        public async Task<BrokerResponseTask> GameDetectGetCapabilityAsync(
            ContractRequest request,
            Func<string, bool> intermediateResponseFunction,
            CancellationToken cancellationToken)
        {
            return await GetAndReplyWithGameDetectCapabilityAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithGameDetectCapabilityAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            // While the helper is not loaded, this is a fresh CapabilityResponse, serialized as
            // is.
            var capabilityResponse = _GameDetect.GetCapability();
            var xml = Serializer.Serialize<Contracts.GameCommon.CapabilityResponse>(capabilityResponse);
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = xml,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse
                }
            };

            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }
        public async Task<BrokerResponseTask> GameDetectGetRunningGamelistAsync(
            ContractRequest request,
            Func<string, bool> intermediateResponseFunction,
            CancellationToken cancellationToken)
        {
            return await GetAndReplyWithGameDetectGetRunningGamelistAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithGameDetectGetRunningGamelistAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            // Same fallback applies: a default GetRunningGamelistResponse when the helper is
            // unavailable.
            var response = _GameDetect.GetRunningGamelist();
            var xml = Serializer.Serialize<Contracts.GameDetect.GetRunningGamelistResponse>(response);
            // Tagged with the GameDetect contract constants, while the capability and set-state
            // replies use the GameCommon ones.
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GameDetect.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = xml,
                    DataType = Contracts.GameDetect.ContractConstants.Get.DataTypeGetRunningGamelistResponse
                }
            };

            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }
        public async Task<BrokerResponseTask> GameDetectSetGameDetectStateAsync(
            ContractRequest request,
            Func<string, bool> intermediateResponseFunction,
            CancellationToken cancellationToken)
        {
            return await GetAndReplyWithGameDetectSetGameDetectStateAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithGameDetectSetGameDetectStateAsync(ContractRequest request)
        {
            // Pre-built empty response, so the deserialization fallback below can return it
            // without a Response or ContractVersion.
            ContractResponse contractResponse = new ContractResponse();
            Contracts.GameDetect.SetGameDetectStateRequest info = new Contracts.GameDetect.SetGameDetectStateRequest();
            try
            {
                // The parameter must be XML for a SetGameDetectStateRequest; the bare catch
                // swallows any exception thrown here.
                info = Evritra.Modern.Utilities.Services.Serializer.Deserialize<Contracts.GameDetect.SetGameDetectStateRequest>(request.Command.Parameter);
            }
            catch
            {
                // Returns a completed reply carrying the empty ContractResponse; the agent is not
                // called and no state changes.
                return Task.FromResult(new BrokerResponseTask
                {
                    IsComplete = true,
                    PercentageComplete = 100,
                    ContractResponse = contractResponse,
                    KeepAliveMinutes = Int32.MaxValue,
                });
            }
            // May return Success without touching the helper when the requested state equals the
            // cached one.
            var response = _GameDetect.SetGameDetectState(info);
            var xml = Serializer.Serialize(response);
            // Replaces the placeholder with the serialized GamingZoneCommonResponse that reports
            // the outcome.
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = xml,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };

            // Completed at 100% with the same Int32.MaxValue keep-alive as the other replies.
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }
    }
}
