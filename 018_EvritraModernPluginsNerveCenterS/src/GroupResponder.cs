/*
 * Builds one combined capability report for the whole system by querying every feature agent in
 * turn and merging their answers into a single CapabilityResponse. Flag-style answers are OR-ed
 * into Capabilities. Keyed answers are appended to capabilityList as Capability entries whose
 * values are "true", "false" or a copied string. Some agents are asked for driver status only when
 * they report support, and the network agent is also told to initialize its driver. The public
 * method catches any exception, logs it and returns GetEmptyResponse, so callers always get a
 * completed reply.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Contracts;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;

using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Plugins.GamingUtilities;

namespace Evritra.Modern.Plugins.NerveCenterSPlugin
{
    internal class GroupResponder
    {
        private FanAgent _FanPlugin;
        private LockerAgent _LockerPlugin;
        private GameDetectAgent _GameDetect;
        private OverClockAgent _OverClock;
        private LedSettingsAgent _LedSettings;
        private NetworkSettingsAgent _NetworkSettings;
        private GSyncAgent _GSyncPlugin;
        private OverDriveAgent _OverDrive;
        /// <summary>
        /// Each agent is a process-wide instance; getting GameDetectAgent here may start its
        /// background helper load.
        /// </summary>
        public GroupResponder()
        {
            _FanPlugin = FanAgent.GetInstance();
            _LockerPlugin = LockerAgent.GetInstance();
            _GameDetect = GameDetectAgent.GetInstance();
            _OverClock = OverClockAgent.GetInstance();
            _LedSettings = LedSettingsAgent.GetInstance();
            _NetworkSettings = NetworkSettingsAgent.GetInstance();
            _GSyncPlugin = GSyncAgent.GetInstance();
            _OverDrive = OverDriveAgent.GetInstance();
        }

        /// <summary>
        /// Completed reply with empty Data and DataType, used when building the report throws.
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

        public async Task<BrokerResponseTask> GetAllSystemCapabilityAsync(
            ContractRequest request,
            Func<string, bool> intermediateResponseFunction,
            CancellationToken cancellationToken)
        {
            BrokerResponseTask response = null;
            try
            {
                // The builder runs synchronously, including its one-second sleep, so this await
                // does not free the thread while the report is built.
                response = await GetAndReplyWithAllSystemCapabilityAsync(request);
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

        private Task<BrokerResponseTask> GetAndReplyWithAllSystemCapabilityAsync(ContractRequest request)
        {
            // The first request switches ModeControl to manual and blocks this thread for one
            // second before querying agents. While the flag remains true, later requests skip the
            // wait.
            if (!ModeControl.Instance.manualset)
            {
                ModeControl.Instance.manualset = true;
                System.Threading.Thread.Sleep(1000);// may be get default value fail, waiting to recall get fan mode again
            }
            var capabilityResponse = new Contracts.GameCommon.CapabilityResponse();
            ContractResponse contractResponse = null;
            if (HardwareInfoFromWMI.IsDesktop())
            {
                var capability = new Capability();
                capability.Key = "desktopType";
                // true.ToString() gives "True", so ToLower yields "true", the form every boolean
                // entry in the list uses.
                capability.Value = true.ToString().ToLower();
                // Relies on the CapabilityResponse constructor having created capabilityList.
                capabilityResponse.capabilityList.Add(capability);
            }
            if (HardwareInfoFromWMI.IsLiteGaming())
            {
                var capability = new Capability();
                capability.Key = "liteGaming";
                capability.Value = true.ToString().ToLower();
                capabilityResponse.capabilityList.Add(capability);
            }
            var capabilityResponseFan = _FanPlugin.GetCapability();
            // Union keeps the existing entries first, appends the fan entries and drops any that
            // the Capability type's equality treats as duplicates; ToList replaces the list
            // object.
            capabilityResponse.capabilityList = capabilityResponse.capabilityList.Union(capabilityResponseFan.capabilityList).ToList();

            var capabilityResponseLocker = _LockerPlugin.GetCapability();
            capabilityResponse.Capabilities |= capabilityResponseLocker.Capabilities;

            var capabilityResponseOverClock = _OverClock.GetCapability();
            Logger.Log(Logger.LogSeverity.Informational, capabilityResponseOverClock.capabilityList.ToString());
            capabilityResponse.capabilityList = capabilityResponse.capabilityList.Union(capabilityResponseOverClock.capabilityList).ToList();
            // Driver status is fetched only when the overclock agent reports some flag or at least
            // one list entry.
            if (capabilityResponseOverClock.Capabilities != CapabilityType.None || capabilityResponseOverClock.capabilityList.Count != 0)
            {
                Evritra.Modern.Contracts.OverClock.DriverStatus getstatus = _OverClock.GetXtuStatus();

                foreach (var data in getstatus.GamingCommonListItem)
                {
                    if (data.Key == "XtuService" || data.Key == "nvDriver")
                    {
                        var capability = new Capability();
                        capability.Key = data.Key;
                        // Only the exact string "Install" counts as installed; any other value,
                        // including a different case, becomes "false".
                        if (data.Value == "Install")
                            capability.Value = true.ToString().ToLower();
                        else
                            capability.Value = false.ToString().ToLower();

                        capabilityResponse.capabilityList.Add(capability);
                    }
                }
            }

            // If the game-detect helper has not finished loading, this contributes whatever a
            // fresh CapabilityResponse holds.
            var capabilityResponseGameDetect = _GameDetect.GetCapability();
            capabilityResponse.Capabilities |= capabilityResponseGameDetect.Capabilities;

            var capabilityLedSettings = _LedSettings.GetCapability();
            // A null or empty StatusList means no LED support, so neither the flag nor any LED
            // entries are added.
            if ((capabilityLedSettings.StatusList != null) && (capabilityLedSettings.StatusList.Count() > 0))
            {
                capabilityResponse.Capabilities |= CapabilityType.LedSetfeature;

                foreach (var data in capabilityLedSettings.StatusList)
                {
                    if (data.Key == "LedDriver" || data.Key == "GPUDriver")
                    {
                        var capability = new Capability();
                        capability.Key = data.Key;
                        // Driver entries map "1" to "true" and every other value to "false".
                        if (data.Value == "1")
                        {
                            capability.Value = true.ToString().ToLower();
                        }
                        else
                        {
                            capability.Value = false.ToString().ToLower();
                        }
                        capabilityResponse.capabilityList.Add(capability);
                    }
                    if (data.Key == "ledlayoutversion")
                    {
                        var capability = new Capability();
                        capability.Key = data.Key;
                        // The layout version is copied verbatim rather than turned into a boolean.
                        capability.Value = data.Value;
                        capabilityResponse.capabilityList.Add(capability);
                    }
                }
            }

            var capabilityNetworkSettings = _NetworkSettings.GetCapability();
            // Exact comparison with 65536 (bit 16 alone), so a reply with that bit plus any other
            // flag skips this whole block, including InitDriver.
            if ((int)capabilityNetworkSettings.Capabilities == 65536)
            {
                capabilityResponse.Capabilities |= capabilityNetworkSettings.Capabilities;
                Evritra.Modern.Contracts.OverClock.DriverStatus getstatus = _NetworkSettings.GetDriverStatus();

                foreach (var data in getstatus.GamingCommonListItem)
                {
                    if (data.Key == "FbnetFilter")
                    {
                        var capability = new Capability();
                        capability.Key = data.Key;
                        if (data.Value == "Install")
                            capability.Value = true.ToString().ToLower();
                        else
                            capability.Value = false.ToString().ToLower();

                        capabilityResponse.capabilityList.Add(capability);
                    }
                }
                // Called after the driver status has been read and added, on every capability
                // request where the network check passes.
                _NetworkSettings.InitDriver();
            }

            // A separate WMI helper instance for the keyboard hotkey checks, created on each
            // request.
            HardwareInfoFromWMI instanceForKeyBoardHotkey = new HardwareInfoFromWMI();
            if (instanceForKeyBoardHotkey.IsSupportLedSwitchButton())
            {
                capabilityResponse.Capabilities |= CapabilityType.LedSwithButtonfeature;
            }

            if (instanceForKeyBoardHotkey.IsSupportGameRecordButton())
            {
                capabilityResponse.Capabilities |= CapabilityType.GameRecordButtonfeature;
            }

            var isSupportGsyncCap = _GSyncPlugin.IsSupportGSync();
            // Adds GSyncfeature when the G-Sync agent's WMI check reports support.
            capabilityResponse.Capabilities |= isSupportGsyncCap.Capabilities;

            var isOverDrive = _OverDrive.IsSupportOverDrive();
            // Overdrive support arrives as list entries and is merged with the same Union rule as
            // the fan and overclock lists.
            capabilityResponse.capabilityList = capabilityResponse.capabilityList.Union(isOverDrive.capabilityList).ToList();

            // Hotkey launch happens as a side effect of every capability request, before the
            // report is serialized.
            ControlManager.getInstance().LaunchHotkey();
            var xml = Serializer.Serialize<Contracts.GameCommon.CapabilityResponse>(capabilityResponse);
            // The full XML report is logged at informational level on every call.
            Logger.Log(Logger.LogSeverity.Informational, xml);
            contractResponse = new ContractResponse
            {
                ContractVersion = Contracts.GameCommon.ContractConstants.Get.ContractVersion,
                Response = new ResponseData
                {
                    Data = xml,
                    DataType = Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse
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
