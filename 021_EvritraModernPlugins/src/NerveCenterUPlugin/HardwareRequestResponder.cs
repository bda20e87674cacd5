/*
 * Serves four hardware broker requests through the HardwareAgent held as IHardware: capability,
 * machine information, dynamic info 2, and a generic command pass-through. Each public async
 * method awaits a private builder that calls the agent and puts the result into a
 * ContractResponse. The builder returns a finished BrokerResponseTask at 100 percent with
 * KeepAliveMinutes set to int.MaxValue. The capability reply uses the GameCommon contract
 * constants and the other three use the Hardwareinfo constants. Three handlers serialize an object
 * from the agent, while the pass-through returns the agent's string without re-serializing it.
 */
using System;
using System.Threading.Tasks;

using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Contracts.Hardwareinfo;
using Evritra.Modern.Utilities.Services.Logging;


using System.Threading;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    internal class HardwareRequestResponder
    {
        public HardwareRequestResponder()
        {
            // All four handlers share this one agent.
            _Hardware = HardwareAgent.GetInstance();
        }

        public async Task<BrokerResponseTask> HardWareGetCapabilityAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithHardWareCapabilityAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithHardWareCapabilityAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // This is the same hardware capability that GroupResponder merges into its combined
            // reply. Here it is sent on its own.
            string data = Serializer.Serialize(_Hardware.GetCapability());
            response = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse
                }
            };
            // A keep-alive of int.MaxValue minutes is set on every reply in this class.
            return Task.FromResult(new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, ContractResponse = response, KeepAliveMinutes = int.MaxValue });
        }

        public async Task<BrokerResponseTask> HardWareGetMachineInfomationAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithHardWareMachineInfomationAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithHardWareMachineInfomationAsync(ContractRequest request)
        {
            ContractResponse response = null;
            // The machine information is serialized and labelled with the Hardwareinfo machine
            // information data type.
            string data = Serializer.Serialize(_Hardware.GetMachineInfomation());
            response = new ContractResponse
            {
                ContractVersion = Contracts.Hardwareinfo.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.Hardwareinfo.ContractConstants.Get.DataTypeHardWareMachineInformation
                }
            };
            return Task.FromResult(new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, ContractResponse = response, KeepAliveMinutes = int.MaxValue });
        }

        public async Task<BrokerResponseTask> HardWareGetDynamicInfo2Async(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithHardWareGetDynamicInfo2Async(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithHardWareGetDynamicInfo2Async(ContractRequest request)
        {
            ContractResponse response = null;
            // The agent has already forced memusefrequency to "0" in this object, so the
            // serialized data always shows "0" for that field.
            string data = Serializer.Serialize(_Hardware.GetDynamicInfo2());
            // The whole serialized payload is written to the log at Debug level on every call.
            Logger.Log(Logger.LogSeverity.Debug, data);
            response = new ContractResponse
            {
                ContractVersion = Contracts.Hardwareinfo.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.Hardwareinfo.ContractConstants.Get.DataTypeGetDynamicInfo2
                }
            };
            return Task.FromResult(new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, ContractResponse = response, KeepAliveMinutes = int.MaxValue });
        }

        public async Task<BrokerResponseTask> HardwareHandleRequestAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await HardwareHandleRequest(request);
        }

        private Task<BrokerResponseTask> HardwareHandleRequest(ContractRequest request)
        {
            ContractResponse response = null;
            // The command name selects the operation inside the plugin, and the parameter goes
            // through untouched. The string that comes back is used directly as Data.
            string data = _Hardware.HandleRequest(request.Command.Name, request.Command.Parameter);
            // The data type depends on the command name. Only GetDynamicHardwareUsage is labelled
            // DynamicHardwareUsage. Every other name, including one the plugin does not recognise,
            // is labelled HardwareInformationResponse.
            response = new ContractResponse
            {
                ContractVersion = Contracts.Hardwareinfo.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = request.Command.Name == Contracts.Hardwareinfo.ContractConstants.Get.CommandNameGetDynamicHardwareUsage
                        ? Contracts.Hardwareinfo.ContractConstants.Get.DataTypeDynamicHardwareUsage
                        : Contracts.Hardwareinfo.ContractConstants.Get.DataTypeHardwareInformationResponse
                }
            };
            return Task.FromResult(new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, ContractResponse = response, KeepAliveMinutes = int.MaxValue });
        }

        /// <summary>
        /// Set once in the constructor and read by every handler in this class.
        /// </summary>
        private IHardware _Hardware;
    }
}
