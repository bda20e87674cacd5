using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.ImController.ImClient.Models;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    /// <summary>
    /// Answers the Accessory contract's capability: "accessoryFeature" true or false.
    /// </summary>
    internal class AccessoryResponder
    {
        public Task<BrokerResponseTask> IsSupportAccessoryAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return MacroKeyResonder.Reply(request, () =>
            {
                var capability = new CapabilityResponse();
                capability.capabilityList.Add(new Capability
                {
                    Key = CapabilityConstString.Accessoryfeature,
                    Value = AccessoryAgent.GetInstance().IsSupportAccessory().ToString().ToLower()
                });
                return capability;
            }, ContractConstants.Get.DataTypeCapabilityResponse, Contracts.Accessory.ContractConstants.Get.ContractVersion);
        }
    }
}
