using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Contracts.Optimization;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using ContractConstants = Evritra.Modern.Contracts.Optimization.ContractConstants;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    /// <summary>
    /// Answers the Optimization contract through OptimizationAgent.
    /// </summary>
    internal class OptimizationResonder
    {
        private readonly OptimizationAgent _agent = OptimizationAgent.GetInstance();

        private static Task<BrokerResponseTask> Reply(ContractRequest request, Func<object> work, string dataType = null)
        {
            return MacroKeyResonder.Reply(request, work, dataType ?? Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse, ContractConstants.Get.ContractVersion);
        }

        public Task<BrokerResponseTask> GetCapabilityAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.GetCapability(), Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse);
        }

        public Task<BrokerResponseTask> DelAutoReleaseFile(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.DelAutoReleaseFile());
        }

        public Task<BrokerResponseTask> GetProcessRunning(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.GetProcessRunning(), ContractConstants.Get.DataTypeProcessRunning);
        }

        public Task<BrokerResponseTask> GetProcessInAutoList(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.GetProcessInAutoList(), ContractConstants.Get.DataTypeProcessInAutoList);
        }

        public Task<BrokerResponseTask> SetRelease(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.Release(Serializer.Deserialize<GameProcessIds>(request.Command.Parameter)));
        }

        public Task<BrokerResponseTask> AddAutoList(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.AddAutoList(Serializer.Deserialize<AutoListProcess>(request.Command.Parameter)));
        }

        public Task<BrokerResponseTask> DeleteAutoList(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.DeleteAutoList(Serializer.Deserialize<AutoListProcess>(request.Command.Parameter)));
        }
    }
}
