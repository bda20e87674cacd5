using System;
using System.Threading;
using System.Threading.Tasks;
using Evritra.Modern.Contracts.GameCommon;
using Evritra.Modern.Contracts.GameRecorder;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Plugins.GamingUtilities;
using Evritra.Modern.Plugins.NerveCenterUPlugin;
using Evritra.Modern.Utilities.Services;
using Microsoft.Win32;
using ContractConstants = Evritra.Modern.Contracts.GameRecorder.ContractConstants;

namespace Evritra.Modern.Plugins.GameRecorder
{
    /// <summary>
    /// Answers the GameRecorder contract: the recording state (toggled by the recorder hotkey or the app) and the
    /// recorder's settings, kept for the user under HKCU ...\GamingPlugin\Data\GameRecorder.
    /// </summary>
    internal class GameRecorderRequestResponder
    {
        private const string RecorderReg = @"SOFTWARE\Evritra\ImController\PluginData\GamingPlugin\Data\GameRecorder";
        private readonly RegistryHelper _registry = RegistryHelper.GetInstance();

        private static Task<BrokerResponseTask> Reply(ContractRequest request, Func<object> work, string dataType = null)
        {
            return MacroKeyResonder.Reply(request, work, dataType ?? Contracts.GameCommon.ContractConstants.Get.DataTypeGamingZoneCommonResponse, ContractConstants.Get.ContractVersion);
        }

        private RecorderStatus Status()
        {
            return new RecorderStatus { Status = StringCheck.CheckSwitch(_registry.GetRegistryString(Registry.CurrentUser, RecorderReg, "RecordStatus")) };
        }

        private int Number(string name, int byDefault)
        {
            int value = 0;
            return _registry.GetRegistryInt(Registry.CurrentUser, RecorderReg, name, ref value) ? value : byDefault;
        }

        public Task<BrokerResponseTask> GetCapability(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () => new CapabilityResponse { Capabilities = CapabilityType.Record }, Contracts.GameCommon.ContractConstants.Get.DataTypeCapabilityResponse);
        }

        public Task<BrokerResponseTask> RecordToggle(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () =>
            {
                var status = new RecorderStatus { Status = Status().Status == "on" ? "off" : "on" };
                _registry.SetRegistryData(Registry.CurrentUser, RecorderReg, "RecordStatus", status.Status);
                return status;
            }, ContractConstants.Get.DataTypeRecorderStatus);
        }

        public Task<BrokerResponseTask> GetStatus(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, Status, ContractConstants.Get.DataTypeRecorderStatus);
        }

        public Task<BrokerResponseTask> GetRecorderSettingsSettings(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () =>
            {
                string audio = _registry.GetRegistryString(Registry.CurrentUser, RecorderReg, "RecordAudio");
                return new RecorderSettings
                {
                    RecordAudio = audio == string.Empty ? "on" : audio,
                    MaxRecordMinutes = Number("MaxRecordMinutes", 30),
                    FrameRate = Number("FrameRate", 30)
                };
            }, ContractConstants.Get.DataTypeRecorderSettings);
        }

        /// <summary>Keeps the settings: audio on/off, 1-240 minutes at most, 30 or 60 frames a second.</summary>
        public Task<BrokerResponseTask> SetRecorderSettingsSettings(ContractRequest request, Func<string, bool> intermediateResponseFunction, CancellationToken cancellationToken)
        {
            return Reply(request, () =>
            {
                var settings = Serializer.Deserialize<RecorderSettings>(request.Command.Parameter);
                if (settings == null || settings.MaxRecordMinutes < 1 || settings.MaxRecordMinutes > 240 || (settings.FrameRate != 30 && settings.FrameRate != 60))
                    return new GamingZoneCommonResponse { Didsuccess = "Failed" };
                _registry.SetRegistryData(Registry.CurrentUser, RecorderReg, "RecordAudio", StringCheck.CheckSwitch(settings.RecordAudio));
                _registry.SetRegistryData(Registry.CurrentUser, RecorderReg, "MaxRecordMinutes", settings.MaxRecordMinutes);
                _registry.SetRegistryData(Registry.CurrentUser, RecorderReg, "FrameRate", settings.FrameRate);
                return new GamingZoneCommonResponse { Didsuccess = "Success" };
            });
        }
    }
}
