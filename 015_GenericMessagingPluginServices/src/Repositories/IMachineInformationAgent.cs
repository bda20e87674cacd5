/*
 * Contract for reading machine information; UserDeviceDataAgent hashes its serial number into the
 * device ID.
 */
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Repositories
{
    public interface IMachineInformationAgent
    {
        Task<MachineInformation> GetSystemInformationAsync();
    }
}
