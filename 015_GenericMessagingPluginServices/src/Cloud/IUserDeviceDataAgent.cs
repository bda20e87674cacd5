/*
 * Contract that asynchronously supplies the anonymous user, device and client identifiers.
 */
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Cloud
{
    public interface IUserDeviceDataAgent
    {
        Task<UserDeviceDataAgent.UserDeviceData> GetUserDeviceDataAsync();
    }
}
