/*
 * Turns contract requests for fan and thermal settings into JSON replies by delegating to the
 * shared FanAgent instance. Most public async handlers pass a private builder and the request to
 * ContractUtility.CallFunction. The builder deserializes the command parameter when needed, calls
 * the agent, serializes the result and wraps it with the fan contract version and a data type.
 * Setters reply with a GamingZoneCommonResponse of "Success" or "Failed", and getters reply with
 * the switch or mode object. The two register handlers subscribe the caller to the agent's event
 * lists and fall back to an empty response on any exception.
 */
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Contracts.FanCooling;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using System;
using System.Threading;
using System.Threading.Tasks;
using ContractConstants = Evritra.Modern.Contracts.FanCooling.ContractConstants;
using CommonContractConstants = Evritra.Modern.Contracts.GameCommon.ContractConstants;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    class FanRequestResponder
    {
        /// <summary>
        /// Every responder holds the same agent instance, so registry switches and event lists are
        /// common to all of them.
        /// </summary>
        FanAgent _FanPlugin;
        public FanRequestResponder()
        {
            this._FanPlugin = FanAgent.GetInstance();
        }

        #region Intelligence Auto switch

        public async Task<BrokerResponseTask> GetIntellAutoSwitchAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            // The intermediate-response function and cancellation token are not passed on;
            // CallFunction receives only the builder and the request.
            return await ContractUtility.CallFunction(GetAndReplyWithGetIntellAutoSwitchAsync, ref request);
        }
        BrokerResponseTask GetAndReplyWithGetIntellAutoSwitchAsync(ContractRequest request)
        {
            // Wraps the normalised switch text from the registry in a SwitchSetting.
            string responseJson = Serializer.Serialize(new SwitchSetting { Switch = this._FanPlugin.GetIntelligenceAutoSwitch() });
            return ContractUtility.CreateContractResponse(ContractConstants.Get.ContractVersion, ref responseJson, ContractConstants.Get.DataTypeIntelligenceAutoSwitch);
        }

        public async Task<BrokerResponseTask> SetIntellAutoSwitchAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await ContractUtility.CallFunction(GetAndReplyWithSetIntellAutoSwitchAsync, ref request);
        }

        private BrokerResponseTask GetAndReplyWithSetIntellAutoSwitchAsync(ContractRequest request)
        {
            // The parameter is expected as a bare SwitchSetting, whereas the performance and
            // thermal setters expect it nested inside a wrapper object.
            SwitchSetting pc = Serializer.Deserialize<SwitchSetting>(request.Command.Parameter);
            // Besides writing the registry, this raises the IntelligenceAutoSwitch event in
            // ControlManager.
            bool bl = _FanPlugin.SetIntelligenceAutoSwitch(pc.Switch);

            // Success reflects only the registry write result, not the ControlManager event.
            GamingZoneCommonResponse response = new GamingZoneCommonResponse
            {
                Didsuccess = (bl) ? "Success" : "Failed"
            };
            string responseJson = Serializer.Serialize(response);
            return ContractUtility.CreateContractResponse(ContractConstants.Get.ContractVersion, ref responseJson, CommonContractConstants.Get.DataTypeGamingZoneCommonResponse);
        }
        #endregion

        public async Task<BrokerResponseTask> GetPerformanceOCAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await ContractUtility.CallFunction(GetAndReplyWithGetPerformanceOCAsync, ref request);
        }
        BrokerResponseTask GetAndReplyWithGetPerformanceOCAsync(ContractRequest request)
        {
            // Nested as PerformanceOCSwitch.SwitchSetting.Switch, the same shape the setter
            // deserializes.
            string responseJson = Serializer.Serialize(new PerformanceOCSwitch { SwitchSetting = new SwitchSetting { Switch = this._FanPlugin.GetPerformanceOCSwitch() } });
            return ContractUtility.CreateContractResponse(ContractConstants.Get.ContractVersion, ref responseJson, ContractConstants.Get.DataTypePerformanceOCSwitch);
        }

        public async Task<BrokerResponseTask> SetPerformanceOCAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await ContractUtility.CallFunction(GetAndReplyWithSetPerformanceOCAsync, ref request);
        }

        private BrokerResponseTask GetAndReplyWithSetPerformanceOCAsync(ContractRequest request)
        {
            // The parameter is a PerformanceOCSwitch, and the switch text sits in its
            // SwitchSetting.
            PerformanceOCSwitch pc = Serializer.Deserialize<PerformanceOCSwitch>(request.Command.Parameter);
            bool bl = _FanPlugin.SetPerformanceOCSwitch(pc.SwitchSetting.Switch);

            GamingZoneCommonResponse response = new GamingZoneCommonResponse
            {
                Didsuccess = (bl) ? "Success" : "Failed"
            };
            string responseJson = Serializer.Serialize(response);
            return ContractUtility.CreateContractResponse(ContractConstants.Get.ContractVersion, ref responseJson, CommonContractConstants.Get.DataTypeGamingZoneCommonResponse);
        }

        #region Thermal Mode Auto Switch

        public async Task<BrokerResponseTask> GetThermalModeSwitchAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await ContractUtility.CallFunction(GetAndReplyWithGetThermalModeSwitchAsync, ref request);
        }
        BrokerResponseTask GetAndReplyWithGetThermalModeSwitchAsync(ContractRequest request)
        {
            // Same nested shape as the performance switch, tagged with the thermal-mode auto data
            // type.
            string responseJson = Serializer.Serialize(new ThermalModeAutoSwitch { SwitchSetting = new SwitchSetting { Switch = this._FanPlugin.GetThermalModeAutoSwitch() } });
            return ContractUtility.CreateContractResponse(ContractConstants.Get.ContractVersion, ref responseJson, ContractConstants.Get.DataTypeThermalModeAutoSwitch);
        }

        public async Task<BrokerResponseTask> SetThermalModeSwitchAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await ContractUtility.CallFunction(GetAndReplyWithSetThermalModeSwitchAsync, ref request);
        }

        private BrokerResponseTask GetAndReplyWithSetThermalModeSwitchAsync(ContractRequest request)
        {
            ThermalModeAutoSwitch pc = Serializer.Deserialize<ThermalModeAutoSwitch>(request.Command.Parameter);
            // Writes the registry only; unlike the other two setters, no ControlManager event
            // follows.
            bool bl = _FanPlugin.SetThermalModeAutoSwitch(pc.SwitchSetting.Switch);

            GamingZoneCommonResponse response = new GamingZoneCommonResponse
            {
                Didsuccess = (bl) ? "Success" : "Failed"
            };
            string responseJson = Serializer.Serialize(response);
            return ContractUtility.CreateContractResponse(ContractConstants.Get.ContractVersion, ref responseJson, CommonContractConstants.Get.DataTypeGamingZoneCommonResponse);
        }
        #endregion

        public async Task<BrokerResponseTask> GetCapabilityAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await ContractUtility.CallFunction(GetAndReplyWithCapabilityAsync, ref request);

        }
        BrokerResponseTask GetAndReplyWithCapabilityAsync(ContractRequest request)
        {
            // The capability list is empty when the native version field is zero or negative, and
            // the reply still uses the common capability data type.
            string responseJson = Serializer.Serialize(this._FanPlugin.GetCapability());
            return ContractUtility.CreateContractResponse(ContractConstants.Get.ContractVersion, ref responseJson, CommonContractConstants.Get.DataTypeCapabilityResponse);
        }

        public async Task<BrokerResponseTask> RegisterSettingStatusChangeEventAsync(ContractRequest request,
                                                                          Func<string, bool> intermediateResponseFunction,
                                                                          CancellationToken cancellationToken)
        {
            BrokerResponseTask responseTask = null;
            try
            {
                // Passes the method GetSettingStatusResponse itself rather than its result, so the
                // event list receives a builder instead of a fixed reply. The intermediate
                // function and token are forwarded here, unlike in the CallFunction handlers.
                responseTask = await _FanPlugin._settingStatusEvent.CreateEventResponse(_FanPlugin.GetSettingStatusResponse,
                intermediateResponseFunction,
                cancellationToken);
            }
            catch (Exception ex)
            {
                // Any failure is logged with its message and answered with an empty response
                // instead of being propagated.
                Logger.Log(Logger.LogSeverity.Error, "fan RegisterSettingStatusChangeEventAsync" + ex.Message);
                responseTask = ContractUtility.GetEmptyResponse();
            }
            return responseTask;
        }

        public async Task<BrokerResponseTask> RegisterRealStatusChangeEventAsync(ContractRequest request,
                                                                          Func<string, bool> intermediateResponseFunction,
                                                                          CancellationToken cancellationToken)
        {
            BrokerResponseTask responseTask = null;
            try
            {
                // Uses GetRealStatusResponse, so subscribers to this list receive the checked
                // status, which on desktops is the requested setting.
                responseTask = await _FanPlugin._realStatusEvent.CreateEventResponse(_FanPlugin.GetRealStatusResponse,
                intermediateResponseFunction,
                cancellationToken);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "fan RegisterSmartFanModeChangeEventAsync" + ex.Message);
                responseTask = ContractUtility.GetEmptyResponse();
            }
            return responseTask;
        }

        public async Task<BrokerResponseTask> SetSmartFanStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await ContractUtility.CallFunction(SetAndReplyWithSmartFanStatusAsync, ref request);

        }
        BrokerResponseTask SetAndReplyWithSmartFanStatusAsync(ContractRequest request)
        {
            // Expects a SmartFanMode whose item list carries a "SmartMode" entry holding the mode
            // as decimal text.
            SmartFanMode Status = Serializer.Deserialize<SmartFanMode>(request.Command.Parameter);
            GamingZoneCommonResponse response = new GamingZoneCommonResponse();
            // Starts as failure, so an empty list, or a list without a SmartMode key, answers
            // "Failed".
            response.Didsuccess = "Failed";
            foreach (GamingCommonListItem g in Status.GamingCommonListItem)
            {
                // The key match ignores case, and only the first matching item is used because the
                // loop breaks after it, even if its value fails to parse.
                if (string.Compare(g.Key, "SmartMode", true) == 0)
                {
                    int i;
                    // Example: Value "2" parses to 2 and calls SetSmartFan(2, SetByUI), and
                    // success needs the native call to return exactly 1. Value "abc" fails
                    // TryParse, the short-circuit skips the native call, and the reply stays
                    // "Failed". The parsed integer is cast without an IsDefined check.
                    if (int.TryParse(g.Value, out i) && _FanPlugin.SetSettingStatus((ThermalStatus)i, TriggerReason.SetByUI) == 1)
                    {
                        response.Didsuccess = "Success";
                    }
                    break;
                }
            }
            string responseJson = Serializer.Serialize(response);
            return ContractUtility.CreateContractResponse(ContractConstants.Get.ContractVersion, ref responseJson, CommonContractConstants.Get.DataTypeGamingZoneCommonResponse);
        }

        public async Task<BrokerResponseTask> GetSmartFanStatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await ContractUtility.CallFunction((ContractRequest rq) =>
            {
                // Serializes the raw native setting value, using the same SmartFanInfo data type
                // as the setting-status event.
                string responseJson = _FanPlugin.GetSettingStatusResponse();
                return ContractUtility.CreateContractResponse(ContractConstants.Get.ContractVersion, ref responseJson, ContractConstants.Get.DataTypeSmartFanInfo);
            }, ref request);
        }

        public async Task<BrokerResponseTask> GetRealatusAsync(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return await ContractUtility.CallFunction((ContractRequest rq) =>
            {
                // Reports the real status, which on desktops is the requested setting.
                string responseJson = _FanPlugin.GetRealStatusResponse();
                return ContractUtility.CreateContractResponse(ContractConstants.Get.ContractVersion, ref responseJson, ContractConstants.Get.DataTypeSmartFanInfo);
            }, ref request);
        }
    }
}
