/*
 * Answers broker contract requests for the key-locker feature by forwarding each one to the shared
 * LockerAgent singleton and wrapping its result in a finished BrokerResponseTask. Each public
 * handler awaits a private builder. The builder calls one agent method, serializes the returned
 * object into ResponseData, stamps a contract version and data type, and returns an
 * already-completed task. Capability, auto-status set and lock/unlock replies use the GameCommon
 * contract constants. Auto-status get and lock-status replies use the Locker contract constants.
 * Status-change registration works differently: it hands a callback to the agent's event object
 * and falls back to an empty response if anything throws.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.CoreTypes;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    internal class LockerRequestResponder
    {
        /// <summary>
        /// Captured once in the constructor from LockerAgent.GetInstance, so every handler on this
        /// responder talks to the same agent object.
        /// </summary>
        private LockerAgent _LockerPlugin;
        public LockerRequestResponder()
        {
            _LockerPlugin = LockerAgent.GetInstance();
        }

        /// <summary>
        /// Returns the serialized result of the agent's GetCapability; all the work is done
        /// synchronously inside the private builder.
        /// </summary>
        public async Task<BrokerResponseTask> GetCapabilityAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithCapabilityAsync(request);
        }

        public async Task<BrokerResponseTask> SetAutoStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await SetAndReplyWithAutoStatusAsync(request);
        }

        /// <summary>
        /// Builds the reply for a set-auto-status request from the IsStart field of the
        /// deserialized command parameter.
        /// </summary>
        private Task<BrokerResponseTask> SetAndReplyWithAutoStatusAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            int value = 0x00;
            var AutoStatusInformation = Serializer.Deserialize<CommonAutoStatusInformation>(request.Command.Parameter);
            // Only "On", compared case-insensitively under the current culture, turns the flag on:
            // "ON" or "on" give 1. Any other text, and a null IsStart, leave it at 0.
            if (String.Equals(AutoStatusInformation.IsStart, "On", StringComparison.CurrentCultureIgnoreCase))
            {
                value = 0x01;
            }
            // The agent's reply object is serialized unchanged into Data and labelled as a
            // GamingZoneCommonResponse.
            string data = Serializer.Serialize(_LockerPlugin.SetAutoButtonStatus(value));
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };
            // Marks the reply as a single finished result at 100 percent. Every builder in this
            // class uses the same completion fields, including KeepAliveMinutes at Int32.MaxValue.
            var result = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = Int32.MaxValue
            };

            // Task.FromResult hands back an already-completed task, so the awaiting public wrapper
            // resumes at once without any thread switch.
            return Task.FromResult(result);
        }

        public async Task<BrokerResponseTask> GetAutoStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithAutoStatusAsync(request);
        }

        /// <summary>
        /// Reads the current auto-button status from the agent. Unlike the setter, it labels the
        /// reply with the Locker contract version and the AutoStatusInformation data type.
        /// </summary>
        private Task<BrokerResponseTask> GetAndReplyWithAutoStatusAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            string data = Serializer.Serialize(_LockerPlugin.GetAutoButtonStatus());
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.Locker.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.Locker.ContractConstants.Get.DataTypeAutoStatusInformation
                }
            };
            var result = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = Int32.MaxValue
            };

            return Task.FromResult(result);
        }

        /// <summary>
        /// Serializes the agent's capability object under the GameCommon contract version with the
        /// CapabilityResponse data type.
        /// </summary>
        private Task<BrokerResponseTask> GetAndReplyWithCapabilityAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            string data = Serializer.Serialize(_LockerPlugin.GetCapability());
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse
                }
            };
            var result = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = Int32.MaxValue
            };

            return Task.FromResult(result);
        }

        /// <summary>
        /// Locks all keys through SetLock with argument 1 and replies with the agent's common
        /// response.
        /// </summary>
        public async Task<BrokerResponseTask> LockAllKeyAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await SetAndReplyWithLockAllKeyAsync(request);
        }

        /// <summary>
        /// Lock and unlock builders are identical apart from the argument passed to SetLock: 1
        /// here, 0 in the unlock path.
        /// </summary>
        private Task<BrokerResponseTask> SetAndReplyWithLockAllKeyAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            string data = Serializer.Serialize(_LockerPlugin.SetLock(1));
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };
            var result = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = Int32.MaxValue
            };

            return Task.FromResult(result);
        }
        public async Task<BrokerResponseTask> UnLockAllKeyAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await SetAndReplyWithUnLockAllKeyAsync(request);
        }

        /// <summary>
        /// Same as the lock path but calls SetLock(0); the reply is the agent's common response
        /// serialized unchanged.
        /// </summary>
        private Task<BrokerResponseTask> SetAndReplyWithUnLockAllKeyAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            string data = Serializer.Serialize(_LockerPlugin.SetLock(0));
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };
            var result = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = Int32.MaxValue
            };

            return Task.FromResult(result);
        }

        /// <summary>
        /// Registers the caller for locker status-change notifications instead of answering once.
        /// </summary>
        public async Task<BrokerResponseTask> RegisterLockerStatusChangeEventAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask result = null;
            try
            {
                // Passes a delegate rather than a ready response, so the event object decides when
                // to build the status reply. Each call of the delegate fetches the singleton again
                // and asks it for a fresh GetLockerStatusChangeResponse.
                result = await LockerAgent.GetInstance().m_LockerStatusChangeEvent.CreateEventResponse((() => { return LockerAgent.GetInstance().GetLockerStatusChangeResponse(); }), intermediateResponseFunction, cancellationToken);
            }
            catch (Exception ex)
            {
                // Any failure during registration is logged with its message. The caller then gets
                // ContractUtility's empty response rather than the exception.
                Logger.Log(Logger.LogSeverity.Error, "Locker RegisterLockerStatusChangeEventAsync" + ex.Message);
                result = ContractUtility.GetEmptyResponse();
            }
            return result;
        }

        /// <summary>
        /// Reports the current key-lock state; unlike the other public handlers, this name carries
        /// no Async suffix.
        /// </summary>
        public async Task<BrokerResponseTask> GetLockStatus(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await SetAndReplyWithGetLockStatusAsync(request);
        }

        /// <summary>
        /// Labels the agent's GetLock result with the Locker contract version and the
        /// KeyLockInformation data type.
        /// </summary>
        private Task<BrokerResponseTask> SetAndReplyWithGetLockStatusAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            string data = Serializer.Serialize(_LockerPlugin.GetLock());
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.Locker.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.Locker.ContractConstants.Get.DataTypeKeyLockInformation
                }
            };
            var result = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = Int32.MaxValue
            };

            return Task.FromResult(result);
        }
    }
}
