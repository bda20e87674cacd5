using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Evritra.Modern.CoreTypes.Events.AppMonitor;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.ImController.ImClient.Plugin;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

using VisionProtectionContract;

namespace FenvoRo
{
    public class PluginEntry : IPlugin
    {
        private readonly CommandMapper _commandMapper;
        private readonly PluginEntryWrapper _pluginEntryWrapper;
        private readonly NightLight _nightLight;

        public PluginEntry()
        {
            Logger.Setup(new Logger.Configuration() { LogIdentifier = "Plugins.FenvoRo", FileSizeRollOverKb = 1 * 4096, IsEnabled = true });

            _nightLight = new NightLight();
            _nightLight.Init();

            _commandMapper = new CommandMapper();
            _pluginEntryWrapper = new PluginEntryWrapper(_commandMapper);

            var contract = CTempContractConstants.Get;
            _commandMapper.RegisterRequestCommandHandler(contract.ContractName, contract.CommandNameGetSettings,
                (request, response, token) => Reply(_nightLight.GetCurrentSettings(true, IsVersion3(Read(request)))));
            _commandMapper.RegisterRequestCommandHandler(contract.ContractName, contract.CommandNameSetSettings,
                (request, response, token) => Reply(_nightLight.SetCurrentSettings(Read(request))));
            _commandMapper.RegisterRequestCommandHandler(contract.ContractName, contract.CommandNameReset,
                (request, response, token) =>
                {
                    _nightLight.Reset();
                    return Reply(_nightLight.GetCurrentSettings(false, IsVersion3(Read(request))));
                });
            _commandMapper.RegisterRequestCommandHandler(contract.ContractName, contract.CommandNameGetLocationPermission,
                (request, response, token) => Reply(GetLocationPermission()));
            _commandMapper.RegisterEventHandler(AppMonitorEventConstants.Get.AppMonitorEventMonitorName, AppMonitorEventConstants.Get.AppMonitorInstallUninstallTrigger, OnInstallUninstall);
        }

        public string HandleEvent(string eventReaction)
        {
            return _pluginEntryWrapper.HandleEvent(eventReaction);
        }

        public string HandleAppRequest(string contractRequestXml, Func<string, bool> responseFunction, WaitHandle cancelEvent)
        {
            return _pluginEntryWrapper.HandleAppRequest(contractRequestXml, responseFunction, cancelEvent);
        }

        /// <summary>On uninstall the display gets its original colour temperature back.</summary>
        private Task<EventResponse> OnInstallUninstall(EventReaction reaction)
        {
            var appEvent = Serializer.Deserialize<AppMonitorEventReaction>(reaction.Parameter);
            if (appEvent?.Event == AppMonitorEventConstants.Get.AppMonitorEventUninstall)
            {
                _nightLight.Reset(true);
            }
            return Task.FromResult(new EventResponse { Data = Serializer.Serialize(_nightLight.GetCurrentSettings(false)) });
        }

        private static SettingList GetLocationPermission()
        {
            var permission = LocationPermissionCheck.GetDetailedLocationPermission();
            var contract = CTempContractConstants.Get;
            return new SettingList
            {
                Items = new List<Setting>
                {
                    new Setting { key = contract.VarLocationSystem, value = permission.Item1?.ToString() ?? string.Empty },
                    new Setting { key = contract.VarLocationUser, value = permission.Item2?.ToString() ?? string.Empty },
                    new Setting { key = contract.VarLocationCompanion, value = permission.Item3?.ToString() ?? string.Empty },
                    new Setting { key = contract.VarLocationCompanionBeta, value = permission.Item4?.ToString() ?? string.Empty },
                }
            };
        }

        private static SettingList Read(ContractRequest request)
        {
            return Serializer.Deserialize<SettingList>(request.Command.Parameter) ?? new SettingList();
        }

        /// <summary>A client that sends Source "3.X" has the dual slider (eye mode and display colour apart).</summary>
        private static bool IsVersion3(SettingList request)
        {
            return request.Items.Exists(o => o.key == "Source" && o.value.ToUpper().Contains("3.X"));
        }

        private Task<BrokerResponseTask> Reply(SettingList settings)
        {
            return Task.FromResult(new BrokerResponseTask
            {
                IsComplete = true,
                PercentageComplete = 100,
                KeepAliveMinutes = _nightLight.KeepAliveMinute,
                ContractResponse = new ContractResponse
                {
                    ContractVersion = CTempContractConstants.Get.ContractVersion,
                    Response = new ResponseData { DataType = CTempContractConstants.Get.DataTypeSettingList, Data = Serializer.Serialize(settings) }
                }
            });
        }
    }
}
