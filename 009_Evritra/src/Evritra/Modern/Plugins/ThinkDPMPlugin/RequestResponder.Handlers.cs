using System;
using System.Threading.Tasks;
using Evritra.Modern.Contracts.PowerProfile;
using Evritra.Modern.ImController.ImClient.Models;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;

namespace Evritra.Modern.Plugins.ThinkDPMPlugin
{
    partial class RequestResponder
    {
        /// <summary>
        /// Handles the Get request for USB Charge Mode: the states of the supported kinds of charging.
        /// </summary>
        public Task<BrokerResponseTask> GetUSBChargeMode(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            PowerProfileResponse resp = new PowerProfileResponse();
            if (_uchargeAgent.SupportUSBCharge())
            {
                resp.USBChargingModeStatus = _uchargeAgent.IsUSBChargeEnabled() ? USBChargingModeStatusType.Enable : USBChargingModeStatusType.Disable;
            }
            if (_uchargeAgent.SupportUSBRapidCharge())
            {
                resp.USBRapidChargingModeStatus = _uchargeAgent.IsRapidChargeEnabled() ? USBChargingModeStatusType.Enable : USBChargingModeStatusType.Disable;
            }

            string xml = Serializer.Serialize<PowerProfileResponse>(resp);

            return CreateContractResponse(xml, ContractConstants.Get.DataTypePowerProfileResponse);
        }

        /// <summary>
        /// Adds, modifies or deletes each agenda of the request (by its Operation), then returns all agendas.
        /// </summary>
        public Task<BrokerResponseTask> SetPowerAgendas(ContractRequest request, Func<string, bool> intermediateResponseFunction, System.Threading.CancellationToken cancellationToken)
        {
            PowerAgendaTaskList req = Serializer.Deserialize<PowerAgendaTaskList>(request.Command.Parameter);

            foreach (PowerAgenda agenda in req?.TaskList ?? new PowerAgenda[0])
            {
                switch (agenda.Operation)
                {
                    case PowerAgendaOperationType.Add:
                        _agendaAgent.AddAgenda(agenda);
                        break;
                    case PowerAgendaOperationType.Modify:
                        _agendaAgent.ModifyAgenda(agenda);
                        break;
                    case PowerAgendaOperationType.Delete:
                        _agendaAgent.DeleteAgenda(agenda);
                        break;
                    default:
                        Logger.Log(Logger.LogSeverity.Error, "Power agenda " + agenda.ID + " has no operation");
                        break;
                }
            }

            return GetPowerAgendas(request, intermediateResponseFunction, cancellationToken);
        }

        /// <summary>
        /// Hands the product id of this machine to DPMESRV.exe (in the plug-in's folder), which reads it from HKLM\SOFTWARE\Evritra\PWRMGRV.
        /// </summary>
        private void setProdid(string pluginDirectory)
        {
            string product = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\HARDWARE\DESCRIPTION\System\BIOS", "SystemProductName", null) as string;
            if (!string.IsNullOrEmpty(product))
            {
                SetRegistryData("ProdId", product);
                Logger.Log(Logger.LogSeverity.Informational, "Product id " + product + " set for " + pluginDirectory);
            }
        }
    }
}
