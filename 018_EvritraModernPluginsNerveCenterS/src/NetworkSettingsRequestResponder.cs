/*
 * Answers broker contract requests about network settings by calling the shared
 * NetworkSettingsAgent and wrapping its result as a serialized, already-finished
 * BrokerResponseTask. Each public handler matches the broker's (request, intermediate callback,
 * cancellation token) signature and awaits a private builder. If the builder throws, the handler
 * logs the message and returns the blank reply from GetEmptyResponse instead of faulting. The
 * builders run synchronously: they call the agent, serialize its result with Serializer, tag it
 * with a contract version and data type, and hand it back through Task.FromResult. Capability, add
 * and delete replies use the GameCommon contract constants; driver status and the two process
 * lists use the NetworkBoost ones.
 */
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.NetworkBoost;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class NetworkSettingsRequestResponder
    {
        /// <summary>
        /// Set once in the constructor from the agent's GetInstance, so every handler here works
        /// against the same agent object and its state.
        /// </summary>
        private NetworkSettingsAgent _NetworkSettings = null;

        public NetworkSettingsRequestResponder()
        {
            _NetworkSettings = NetworkSettingsAgent.GetInstance();
        }

        /// <summary>
        /// The intermediate callback and cancellation token are accepted only to fit the broker's
        /// handler signature; neither is read, so the request cannot be cancelled or report
        /// progress midway.
        /// </summary>
        public async Task<BrokerResponseTask> NetworkSettingsGetCapabilityAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask response = null;
            try
            {
                response = await GetAndReplyWithNetworkSettingsCapabilityAsync(request);
            }
            catch (Exception ex)
            {
                // Only the exception message is logged. The caller still receives a completed
                // reply whose Data and DataType are empty, so a failure reaches the client as an
                // empty result, not as an error.
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
                response = GetEmptyResponse();
            }
            return response;
        }

        /// <summary>
        /// Not truly asynchronous: all work runs on the caller's thread before the completed task
        /// is returned, so any exception propagates into the awaiting handler's catch.
        /// </summary>
        private Task<BrokerResponseTask> GetAndReplyWithNetworkSettingsCapabilityAsync(ContractRequest request)
        {
            ContractResponse response = null;

            CapabilityResponse ret = _NetworkSettings.GetCapability();
            // This is an equality test, not a flag test, so InitDriver runs only when
            // NetworkEnhancefeature is the sole value in Capabilities. A value that combines it
            // with any other flag skips the driver setup.
            if (ret.Capabilities == CapabilityType.NetworkEnhancefeature)
            {
                // The driver is initialized before the reply is serialized. If InitDriver throws,
                // the client gets the empty reply instead of the capability that was already read.
                _NetworkSettings.InitDriver();
            }
            string data = Serializer.Serialize(ret);

            response = new ContractResponse()
            {
                ContractVersion = Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = data,
                    DataType = Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse
                }
            };

            // IsComplete with 100 percent marks this as the one final reply, with no intermediate
            // updates. KeepAliveMinutes is set to int.MaxValue, the largest value the field can
            // hold.
            var brokerResponseTask = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = int.MaxValue
            };

            return Task.FromResult(brokerResponseTask);
        }

        /// <summary>
        /// Same wrapper pattern as the capability handler: the builder's exceptions are logged and
        /// replaced by the empty reply.
        /// </summary>
        public async Task<BrokerResponseTask> NetworkSettingsGetDriverStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask response = null;
            try
            {
                response = await GetAndReplyWithNetworkSettingsDriverStatusAsync(request);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
                response = GetEmptyResponse();
            }
            return response;
        }

        private Task<BrokerResponseTask> GetAndReplyWithNetworkSettingsDriverStatusAsync(ContractRequest request)
        {
            ContractResponse response = null;

            // The status type comes from the OverClock contracts, but the reply is tagged with the
            // NetworkBoost contract version and its DataTypeDriverStatus, which tells the client
            // how to read Data.
            Contracts.OverClock.DriverStatus ret = _NetworkSettings.GetDriverStatus();

            string data = Serializer.Serialize(ret);

            response = new ContractResponse()
            {
                ContractVersion = Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = data,
                    DataType = Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.DataTypeDriverStatus
                }
            };

            var brokerResponseTask = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = int.MaxValue
            };

            return Task.FromResult(brokerResponseTask);
        }

        /// <summary>
        /// Handler for the list of processes using the network; unused callback and token, same
        /// catch-and-empty-reply behavior.
        /// </summary>
        public async Task<BrokerResponseTask> GetNetUsingProcessListAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask response = null;
            try
            {
                response = await GetAndReplyWithGetNetUsingProcessListAsyncAsync(request);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
                response = GetEmptyResponse();
            }
            return response;
        }

        private Task<BrokerResponseTask> GetAndReplyWithGetNetUsingProcessListAsyncAsync(ContractRequest request)
        {
            ContractResponse response = null;

            // Takes no input from the request; the agent's current process list is serialized as
            // is.
            NetUsingProcess ret = _NetworkSettings.GetNetUsingProcess();

            string data = Serializer.Serialize(ret);

            response = new ContractResponse()
            {
                ContractVersion = Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = data,
                    DataType = Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.DataTypeNetUsingProcess
                }
            };

            var brokerResponseTask = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = int.MaxValue
            };

            return Task.FromResult(brokerResponseTask);
        }

        /// <summary>
        /// Handler for the processes currently in the boost list; follows the same wrapper pattern.
        /// </summary>
        public async Task<BrokerResponseTask> GetProcessInNetBoostListAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask response = null;
            try
            {
                response = await GetAndReplyWithSGetProcessInNetBoostListAsync(request);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
                response = GetEmptyResponse();
            }
            return response;
        }

        private Task<BrokerResponseTask> GetAndReplyWithSGetProcessInNetBoostListAsync(ContractRequest request)
        {
            ContractResponse response = null;

            // Read-only query; nothing in the request affects which processes are returned.
            ProcessInNetBoostList ret = _NetworkSettings.GetProcessInNetBoostList();

            string data = Serializer.Serialize(ret);

            response = new ContractResponse()
            {
                ContractVersion = Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = data,
                    DataType = Evritra.Modern.Contracts.NetworkBoost.ContractConstants.Get.DataTypeProcessInNetBoostList
                }
            };

            var brokerResponseTask = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = int.MaxValue
            };

            return Task.FromResult(brokerResponseTask);
        }

        /// <summary>
        /// Handler that changes state. A bad or missing parameter surfaces as an exception in the
        /// builder and yields the empty reply, so the client cannot tell it apart from an agent
        /// failure.
        /// </summary>
        public async Task<BrokerResponseTask> AddNetBoostListAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask response = null;
            try
            {
                response = await GetAndReplyWithAddNetBoostListAsync(request);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
                response = GetEmptyResponse();
            }
            return response;
        }

        private Task<BrokerResponseTask> GetAndReplyWithAddNetBoostListAsync(ContractRequest request)
        {
            ContractResponse response = null;

            AcceProcess para = null;
            // The process to add comes only from the command parameter. If request.Command is
            // null, this dereference throws and the handler falls back to the empty reply.
            para = Serializer.Deserialize<AcceProcess>(request.Command.Parameter);

            // The agent's result is forwarded unchanged, so success or failure of the add is
            // carried inside Data, not by the envelope, which is always marked complete.
            GamingZoneCommonResponse result = _NetworkSettings.AddNetBoostList(para);
            string data = Serializer.Serialize(result);

            response = new ContractResponse()
            {
                ContractVersion = Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = data,
                    DataType = Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };

            var brokerResponseTask = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = int.MaxValue
            };

            return Task.FromResult(brokerResponseTask);
        }

        /// <summary>
        /// Mirror of the add handler for removing a process from the boost list.
        /// </summary>
        public async Task<BrokerResponseTask> DeleteNetBoostListAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask response = null;
            try
            {
                response = await GetAndReplyWithDeleteNetBoostListAsync(request);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
                response = GetEmptyResponse();
            }
            return response;
        }

        private Task<BrokerResponseTask> GetAndReplyWithDeleteNetBoostListAsync(ContractRequest request)
        {
            ContractResponse response = null;

            AcceProcess para = null;
            // Deserialized into the same AcceProcess type the add path uses, so the client sends
            // the same shape for add and delete.
            para = Serializer.Deserialize<AcceProcess>(request.Command.Parameter);

            // As with add, whether the removal worked is reported only inside the serialized
            // GamingZoneCommonResponse.
            GamingZoneCommonResponse result = _NetworkSettings.DeleteNetBoostList(para);
            string data = Serializer.Serialize(result);

            response = new ContractResponse()
            {
                ContractVersion = Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = data,
                    DataType = Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }
            };

            var brokerResponseTask = new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = response,
                KeepAliveMinutes = int.MaxValue
            };

            return Task.FromResult(brokerResponseTask);
        }

        /// <summary>
        /// Fallback reply used by every handler's catch. It sets no ContractVersion, and Data and
        /// DataType are empty strings. It is still marked complete at 100 percent, so the broker
        /// does not keep waiting for more.
        /// </summary>
        private BrokerResponseTask GetEmptyResponse()
        {
            return new BrokerResponseTask
            {
                ContractResponse = new ContractResponse()
                {
                    Response = new ResponseData()
                    {
                        Data = string.Empty,
                        DataType = string.Empty
                    }
                },
                PercentageComplete = 100,
                IsComplete = true,
                KeepAliveMinutes = int.MaxValue
            };
        }
    }
}
