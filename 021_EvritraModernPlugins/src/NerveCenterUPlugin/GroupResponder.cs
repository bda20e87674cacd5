/*
 * Builds a single capability reply that merges what the hardware, macro key, optimization and
 * accessory agents report. The Capabilities flags from the first three agents are combined with
 * bitwise OR. Only the hardware agent's capabilityList entries are copied. The accessory agent
 * adds one key/value entry when it reports support. The result is serialized under the GameCommon
 * capability response type and returned as a finished task with a maximal keep-alive.
 */
using Evritra.Modern.Contracts.GameCommon;
using System;
using System.Threading.Tasks;

using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Contracts.Hardwareinfo;

using System.Threading;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    internal class GroupResponder
    {
        public GroupResponder()
        {
            // The hardware agent is stored through the IHardware interface. The other three agents
            // are stored as their concrete types.
            _Hardware = HardwareAgent.GetInstance();
            _macroPlugin = MacroKeyAgent.GetInstance();
            _optimizationPlugin = OptimizationAgent.GetInstance();
            _accessoryPlugin = AccessoryAgent.GetInstance();
        }

        public async Task<BrokerResponseTask> GetAllUserCapabilityAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await GetAndReplyWithAllUserCapabilityAsync(request);
        }

        private Task<BrokerResponseTask> GetAndReplyWithAllUserCapabilityAsync(ContractRequest request)
        {
            // The merge starts from an empty response, so every flag and list entry comes from the
            // agents queried below.
            CapabilityResponse finalResponse = new CapabilityResponse();
            ContractResponse response = null;
            CapabilityResponse capHw = _Hardware.GetCapability();
            // The OR keeps any bit that any agent sets. For example, hardware flags 1 combined
            // with macro flags 4 give 5, and a bit that is already set is never cleared.
            finalResponse.Capabilities |= capHw.Capabilities;
            // Entries are appended in the hardware agent's order, and duplicates are not removed.
            foreach (var item in capHw.capabilityList)
            {
                finalResponse.capabilityList.Add(item);
            }
            // From the macro and optimization agents only the flags are merged. Their lists, if
            // any, are not copied.
            var capMacro = _macroPlugin.GetCapability();
            finalResponse.Capabilities |= capMacro.Capabilities;
            var capOptimization = _optimizationPlugin.GetCapability();
            finalResponse.Capabilities |= capOptimization.Capabilities;
            //add accessory capability
            if (_accessoryPlugin.IsSupportAccessory())
            {
                var capAccessory = new Capability();
                capAccessory.Key = "accessoryFeature";
                // Boolean.TrueString is "True", so the lowercased value stored here is "true".
                capAccessory.Value = Boolean.TrueString.ToLower();
                finalResponse.capabilityList.Add(capAccessory);
            }
            string data = Serializer.Serialize(finalResponse);
            response = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = data,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse
                }
            };
            // KeepAliveMinutes is set to int.MaxValue, the largest value the field can hold.
            return Task.FromResult(new BrokerResponseTask { IsComplete = true, PercentageComplete = 100, ContractResponse = response, KeepAliveMinutes = int.MaxValue });
        }

        private IHardware _Hardware;

        private MacroKeyAgent _macroPlugin;
        private OptimizationAgent _optimizationPlugin;
        private AccessoryAgent _accessoryPlugin;
    }
}
