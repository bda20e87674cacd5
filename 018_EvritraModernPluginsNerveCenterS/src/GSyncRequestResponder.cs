/*
 * Answers three G-Sync broker requests by calling the shared GSyncAgent and returning its result
 * as XML inside a completed BrokerResponseTask. Each public async method wraps a private builder
 * in a try block. On any exception it logs the message and substitutes GetEmptyResponse, so a
 * failure reaches the broker as a finished reply with no data rather than as a faulted task. The
 * builders run synchronously and return Task.FromResult. Each builder pairs its serialized payload
 * with the contract version and data-type string that name that payload's type.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Contracts.GameCommon;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    internal class GSyncRequestResponder
    {
        private GSyncAgent _GSync;
        public GSyncRequestResponder()
        {
            // Takes the process-wide agent, so every responder instance shares the same WMI
            // helper.
            _GSync = GSyncAgent.GetInstance();
        }

        /// <summary>
        /// Fallback reply marked complete at 100% with empty Data and DataType strings and no
        /// ContractVersion assigned, keeping the same keep-alive as a normal reply.
        /// </summary>
        public BrokerResponseTask GetEmptyResponse()
        {
            return new BrokerResponseTask
            {
                ContractResponse = new ContractResponse
                {
                    Response = new ResponseData { Data = string.Empty, DataType = string.Empty }
                },
                PercentageComplete = 100,
                IsComplete = true,
                KeepAliveMinutes = Int32.MaxValue
            };
        }

        public async Task<BrokerResponseTask> IsSupportGSyncAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask response = null;
            try
            {
                // The builder is not async, so an exception it throws is raised by this call
                // itself, still inside the try, and is handled by the catch blocks below.
                response = await GetAndReplyWithIsSupportGSyncAsync(request);
            }
            catch (TaskCanceledException exTaskCanceled)
            {
                // Cancellation is logged and answered the same way as any other error.
                Logger.Log(Logger.LogSeverity.Error, exTaskCanceled.Message);
                response = GetEmptyResponse();
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
                response = GetEmptyResponse();
            }
            return response;
        }

        private Task<BrokerResponseTask> GetAndReplyWithIsSupportGSyncAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            var response = _GSync.IsSupportGSync();
            // The CapabilityResponse holds either the GSyncfeature flag or no flag, as decided by
            // the agent's WMI check.
            var xml = Serializer.Serialize<CapabilityResponse>(response);
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = xml,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse
                }
            };

            // Completed reply at 100% with keep-alive set to Int32.MaxValue minutes.
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = Int32.MaxValue,
            });
        }

        public async Task<BrokerResponseTask> GSyncGetStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask response = null;
            try
            {
                response = await GetAndReplyWithGSyncGetStatusAsync(request);
            }
            catch (TaskCanceledException exTaskCanceled)
            {
                Logger.Log(Logger.LogSeverity.Error, exTaskCanceled.Message);
                response = GetEmptyResponse();
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
                response = GetEmptyResponse();
            }
            return response;
        }

        private Task<BrokerResponseTask> GetAndReplyWithGSyncGetStatusAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            var response = _GSync.GetGSyncStatus();
            var xml = Serializer.Serialize<Contracts.GSync.GSyncStatus>(response);
            // Status replies take both the version and the data type from the GSync contract
            // constants. The capability and set replies take them from the GameCommon constants
            // instead.
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GSync.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = xml,
                    DataType = Contracts.GSync.ContractConstants.Get.DataTypeGSyncStatus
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

        public async Task<BrokerResponseTask> GSyncSetStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            BrokerResponseTask response = null;
            try
            {
                response = await GetAndReplyWithGSyncSetStatusAsync(request);
            }
            catch (TaskCanceledException exTaskCanceled)
            {
                Logger.Log(Logger.LogSeverity.Error, exTaskCanceled.Message);
                response = GetEmptyResponse();
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, ex.Message);
                response = GetEmptyResponse();
            }
            return response;
        }

        private Task<BrokerResponseTask> GetAndReplyWithGSyncSetStatusAsync(ContractRequest request)
        {
            ContractResponse contractResponse = null;
            Contracts.GSync.GSyncStatus tmpObj = null;
            // The request parameter must be XML for a GSyncStatus with its GSyncStatusSetting
            // filled. If Deserialize throws, GSyncSetStatusAsync's catch blocks turn that into the
            // empty reply.
            tmpObj = Serializer.Deserialize<Contracts.GSync.GSyncStatus>(request.Command.Parameter); 
            
            var response = _GSync.SetGSyncStatus(tmpObj);

            // Non-generic call that serializes the agent's GamingZoneCommonResponse, whose
            // Didsuccess holds "Success" or "Failed".
            var xml = Serializer.Serialize(response);
              
            // Tagged as a GamingZoneCommonResponse, so the receiver reads the outcome of the
            // write, not the new status.
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = xml,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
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
    }
}
