using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.MagicYKey;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using ContractConstants = Evritra.Modern.Contracts.MagicYKey.ContractConstants;

namespace Evritra.Modern.Plugins.NerveCenterUPlugin
{
    /// <summary>
    /// Answers the MagicYKey contract through MacroKeyAgent.
    /// </summary>
    internal class MacroKeyResonder
    {
        private readonly MacroKeyAgent _agent = MacroKeyAgent.GetInstance();

        /// <summary>Runs the work and replies with its result; a request the work cannot take gets "Failed".</summary>
        internal static Task<BrokerResponseTask> Reply(ContractRequest request, Func<object> work, string dataType, string version)
        {
            object result;
            try
            {
                result = work();
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "{0} failed: {1}", request.Command.Name, ex.Message);
                result = new GamingZoneCommonResponse { Didsuccess = "Failed" };
                dataType = Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse;
            }
            string data = Serializer.Serialize(result);
            return Task.FromResult(ContractUtility.CreateContractResponse(version, ref data, dataType));
        }

        private Task<BrokerResponseTask> Reply(ContractRequest request, Func<object> work, string dataType = null)
        {
            return Reply(request, work, dataType ?? Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse, ContractConstants.Get.ContractVersion);
        }

        private static T Parameter<T>(ContractRequest request)
        {
            return Serializer.Deserialize<T>(request.Command.Parameter) ?? throw new ArgumentException("no " + typeof(T).Name);
        }

        public Task<BrokerResponseTask> GetCapabilityAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.GetCapability(), Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse);
        }

        public Task<BrokerResponseTask> GetAllInfo(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.GetAllInfo(), ContractConstants.Get.DataTypeAllKeyInfo);
        }

        public Task<BrokerResponseTask> SetMacroKey(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.SetMacroKey(Parameter<MacroKeyValue>(request)));
        }

        public Task<BrokerResponseTask> SetLoop(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => { var macro = Parameter<MacroList>(request); return _agent.SetLoop(macro.Name, macro.Loop); });
        }

        public Task<BrokerResponseTask> SetDelay(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => { var macro = Parameter<MacroList>(request); return _agent.SetDelay(macro.Name, macro.Delay); });
        }

        public Task<BrokerResponseTask> SetRecordSwitch(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.SetRecordSwitch(StringCheck.CheckSwitch(Parameter<SwitchSetting>(request).Switch) == "on"));
        }

        public Task<BrokerResponseTask> StartRecord(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => { var macro = Parameter<MacroList>(request); return _agent.StartRecordKey(macro.Name, macro.Delay, macro.Loop); });
        }

        /// <summary>The parameter is the exception code the recording ended on (none: 0).</summary>
        public Task<BrokerResponseTask> StopRecord(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.StopRecordKey(string.IsNullOrWhiteSpace(request.Command.Parameter) ? 0 : int.Parse(request.Command.Parameter)));
        }

        public Task<BrokerResponseTask> GetMacro(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.GetMacroKey(Parameter<MacroName>(request).MacroNameSetting.MacroName), ContractConstants.Get.DataTypeMacroKeyValue);
        }

        public Task<BrokerResponseTask> KeyMapMacro(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.SetKeyMapMacro(Parameter<KeyMapMacroValue>(request)));
        }

        public Task<BrokerResponseTask> SetClear(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.DeleteMacro(Parameter<MacroName>(request).MacroNameSetting.MacroName));
        }

        public Task<BrokerResponseTask> Launch(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => _agent.LanchUWP());
        }
    }
}
