using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using ElbeDex.SecurityCenter.Services.IntelOnlineConnect;
using ElbeDex.SecurityCenter.Services.SecurityCenterProducts;
using ElbeDex.SecurityCenter.WinBio;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services.Logging;
using SecurityCenterContract;
using SecurityCenterContract.DataTypes;
using SecurityCenterContract.DataTypes.DoMcAfeeActions;
using SecurityCenterContract.DataTypes.GetSecurityInformation;
using SecurityCenterContract.DataTypes.LaunchApplication;
using static ElbeDex.SecurityCenter.WinBio.WinBioWrapper.Types;

namespace ElbeDex
{
    /// <summary>
    /// Answers the security center contract: the security information by filter, the McAfee actions and the
    /// launches of the applications the Launch-* commands name.
    /// </summary>
    public class SecurityCenterResponder
    {
        public const string McAfeeBuyAction = "LaunchMcAfeeBuy";
        public const string McAfeeOpenInContextAction = "OpenWSSInContext";
        public const string McAfeeUnregisterAction = "UnregisterMcAfeeService";

        // Program and arguments that each Launch-* command starts.
        private static readonly Dictionary<string, Tuple<string, string>> Applications = new Dictionary<string, Tuple<string, string>>
        {
            [ContractConstants.LaunchDashlaneAppCommandName] = Tuple.Create("explorer.exe", "dashlane:"),
            [ContractConstants.LaunchQuickSettingsCommandName] = Tuple.Create("explorer.exe", "ms-settings:notifications"),
            [ContractConstants.LaunchUACControlCommandName] = Tuple.Create("UserAccountControlSettings.exe", string.Empty),
            [ContractConstants.LaunchBitLockerControlCommandName] = Tuple.Create("control.exe", "/name Microsoft.BitLockerDriveEncryption")
        };

        public static IEnumerable<string> LaunchCommands => Applications.Keys;

        public async Task<BrokerResponseTask> GetSecurityInformationAsync(ContractRequest request, Func<string, bool> intermediateResponse, CancellationToken cancellationToken)
        {
            var filter = PluginEntry.Read<SecurityInformationRequest>(request).Filter;
            var response = new SecurityInformationResponse();

            if ((filter & SecurityInformationFilter.Snapshot) != 0)
            {
                var enrolled = WinBioFactors.GetWinBioEnrolledFactor(WinBioFactors.GetCurrentUserIdentity());
                response.SecuritySnapshot = new SecuritySnapshot
                {
                    FingerPrintEnabled = IsEnrolled(WINBIO_BIOMETRIC_TYPE.WINBIO_TYPE_FINGERPRINT, enrolled),
                    FacialIdEnabled = IsEnrolled(WINBIO_BIOMETRIC_TYPE.WINBIO_TYPE_FACIAL_FEATURES, enrolled)
                };
            }

            if ((filter & SecurityInformationFilter.AntiVirusAndFirewall) != 0)
            {
                var agent = McAfeeAgent.GetInstance();
                var status = await agent.GetMcAfeeProductStatusAsync();
                response.WindowsSecurityCenterInfo = new WindowsSecurityCenterInfo
                {
                    McAfeeInstalled = status != null,
                    McAfeeStatus = McAfeeStatusConverter.ToContract(status, agent.Capabilities)
                };
            }

            if ((filter & SecurityInformationFilter.Ioc) != 0)
            {
                response.Ioc = new IntelOnlineConnect { IsInstalled = IntelOnlineConnectHelper.CheckIfIntelOnlineConnectInstalled() };
            }

            return PluginEntry.Respond(response);
        }

        public async Task<BrokerResponseTask> DoMcAfeeActionsAsync(ContractRequest request, Func<string, bool> intermediateResponse, CancellationToken cancellationToken)
        {
            var action = PluginEntry.Read<DoMcAfeeActionsRequest>(request);
            var agent = McAfeeAgent.GetInstance();
            bool result;
            switch (action.ActionName)
            {
                case McAfeeBuyAction:
                    result = await agent.LaunchMcAfeeBuyAsync();
                    break;
                case McAfeeOpenInContextAction:
                    result = await agent.OpenWSSContext(action.ActionParam);
                    break;
                case McAfeeUnregisterAction:
                    result = await agent.UnRegisterMcAfeeServiceAsync();
                    break;
                default:
                    return PluginEntry.Respond(new DoMcAfeeActionsResponse { Result = false, Message = $"Unknown McAfee action '{action.ActionName}'" });
            }

            return PluginEntry.Respond(new DoMcAfeeActionsResponse { Result = result, Message = result ? string.Empty : $"{action.ActionName} failed" });
        }

        public Task<BrokerResponseTask> LaunchApplicationAsync(ContractRequest request, Func<string, bool> intermediateResponse, CancellationToken cancellationToken)
        {
            var application = Applications[request.Command.Name];
            var response = new LaunchApplicationResponse { Status = LaunchAppStatus.Fail };
            try
            {
                using (var process = Process.Start(new ProcessStartInfo(application.Item1, application.Item2) { UseShellExecute = false }))
                {
                    response.Status = process != null ? LaunchAppStatus.Success : LaunchAppStatus.Fail;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "SecurityCenterResponder: cannot start " + application.Item1);
                response.ErrorMessage = $"{application.Item1}: {ex.Message}";
            }

            return Task.FromResult(PluginEntry.Respond(response));
        }

        // Null where the machine has no biometric unit of the type.
        private static bool? IsEnrolled(WINBIO_BIOMETRIC_TYPE type, WINBIO_BIOMETRIC_TYPE enrolled)
        {
            return WinBioFactors.GetWinBiometricUnitsCount(type) > 0 ? (enrolled & type) != 0 : (bool?)null;
        }
    }
}
