/*
 * Answers the broker's quick-setting contract commands by passing each request's parameter string
 * to the shared QuickSettingAgent. Get and set replies are built at once as completed
 * BrokerResponseTask values carrying serialized agent results. The register command instead hands
 * the agent's event list a callback that reads the current status, so later changes can be
 * reported. Each public handler catches exceptions and falls back to an empty, completed response.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2;
using Evritra.Modern.Contracts.QuickSetting;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin.QuickSetting
{
    class QuickSettingRequestResponder
    {
        private QuickSettingAgent _quickSettingAgent;
        public QuickSettingRequestResponder()
        {
            // This is the same singleton agent that SysToastResponder uses, so registrations and
            // notifications are shared between them.
            _quickSettingAgent = QuickSettingAgent.GetInstance();
        }

        /// <summary>
        /// Builds a finished response with empty data and data type, kept alive for int.MaxValue
        /// minutes.
        /// </summary>
        public BrokerResponseTask GetEmptyResponse()
        {
            BrokerResponseTask BRTask = new BrokerResponseTask()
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
                // "0" means the task can be destroyed immediately,
                // "Int.MaxValue" means this response task can be kept alive until close.
                KeepAliveMinutes = int.MaxValue
            };

            return BRTask;
        }

        #region QuickSetting responders
        public async Task<BrokerResponseTask> RegisterQuickSettingStatusChangeEventAsync(ContractRequest request, System.Func<System.String, System.Boolean> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {

            BrokerResponseTask result = null;
            try
            {
                // Returns null when the parameter can't be parsed or names an unsupported caller
                // or feature, which leads to the empty response below.
                var data = _quickSettingAgent.GetFeatureEventList(request.Command.Parameter);
                if (data != null)
                {
                    // The lambda re-reads the status from the same parameter each time it is
                    // invoked, so each report reflects the registry at that moment rather than at
                    // registration.
                    result = await data.CreateEventResponse(() => { return _quickSettingAgent.GetStatus(request.Command.Parameter); }
                                        , intermediateResponseFunction, cancellationToken);
                }
                else
                {
                    // This path uses the ContractUtility empty response, while the get and set
                    // handlers use GetEmptyResponse from this class.
                    result = Evritra.Modern.Plugins.GamingUtilities.ContractUtility.GetEmptyResponse();
                }

            }catch(Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, "fan RegisterQuickSettingStatusChangeEventAsync" + e.Message);
                result = Evritra.Modern.Plugins.GamingUtilities.ContractUtility.GetEmptyResponse();
            }
            return result;
        }

        /// <summary>
        /// Reads the status of the feature named in the request parameter. Any exception is logged
        /// and answered with this class's empty response.
        /// </summary>
        public async Task<BrokerResponseTask> QuickSettingGetStatusAsync(ContractRequest request, System.Func<System.String, System.Boolean> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            BrokerResponseTask res = null;
            try
            {
                // The helper builds its reply synchronously and returns an already-completed task,
                // so this await does not suspend.
                res = await GetAndReplyWithQuickSettingGetStatusAsync(request);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, e.Message);
                res = GetEmptyResponse();
            }
            return res;
        }


        private Task<BrokerResponseTask> GetAndReplyWithQuickSettingGetStatusAsync(ContractRequest request)
        {

            ContractResponse contractResponse = null;
            // Malformed request JSON does not throw here. The string overload catches it and
            // returns error text, which is then sent as Data under the status data type.
            var res = _quickSettingAgent.GetStatus(request.Command.Parameter);
            contractResponse = new ContractResponse()
            {
                ContractVersion = Evritra.Modern.Contracts.QuickSetting.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = res,
                    DataType = Evritra.Modern.Contracts.QuickSetting.ContractConstants.Get.DataTypeQuickSettingStatus
                }

            };
            return Task<BrokerResponseTask>.FromResult(new BrokerResponseTask()
            {
                // The task is complete in receiving message.
                IsComplete = true,
                // "0" means that the task can be destroyed immediately,
                // "Int.MaxValue" means that this response task can be kept alive until closed.
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = int.MaxValue
            });
        }
        #endregion
        #region QuickSetting responders

        public async Task<BrokerResponseTask> QuickSettingSetStatusAsync(ContractRequest request, System.Func<System.String, System.Boolean> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            BrokerResponseTask res = null;
            try
            {
                res = await GetAndReplyWithQuickSettingSetStatusAsync(request);
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Error, e.Message);
                res = GetEmptyResponse();
            }
            return res;
        }


        private Task<BrokerResponseTask> GetAndReplyWithQuickSettingSetStatusAsync(ContractRequest request)
        {

            ContractResponse contractResponse = null;
            QuickSettingSetStatusRequest QuickSettingSetStatusRequest = null;
            // A parse failure throws here and reaches the catch in QuickSettingSetStatusAsync,
            // which replies with GetEmptyResponse.
            QuickSettingSetStatusRequest = Serializer.Deserialize<QuickSettingSetStatusRequest>(request.Command.Parameter);

            // The request's own Caller is kept, so the agent's notification skips that caller's
            // listeners for this feature.
            string str = Serializer.Serialize(_quickSettingAgent.SetStatus(QuickSettingSetStatusRequest));
            contractResponse = new ContractResponse()
            {
                ContractVersion = Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData()
                {
                    Data = str,
                    DataType = Evritra.Modern.Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse
                }

            };
            return Task<BrokerResponseTask>.FromResult(new BrokerResponseTask()
            {
                // The task is complete in receiving message.
                IsComplete = true,
                // "0" means that the task can be destroyed immediately,
                // "Int.MaxValue" means that this response task can be kept alive until closed.
                PercentageComplete = 100,
                ContractResponse = contractResponse,
                KeepAliveMinutes = int.MaxValue
            });
        }


        #endregion
    }
}
