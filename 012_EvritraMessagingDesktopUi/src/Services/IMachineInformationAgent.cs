/*
 * Declares the asynchronous contract for getting a MachineInformation object, implemented by
 * MachineInformationAgent.
 */
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;

namespace Evritra.Messaging.Desktop.Ui.Services
{
    public interface IMachineInformationAgent
    {
        Task<MachineInformation> GetSystemInformationAsync();
    }
}
