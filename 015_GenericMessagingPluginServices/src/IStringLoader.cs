/*
 * Contract for fetching a string asynchronously by an app ID and a string ID.
 */
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services
{
    public interface IStringLoader
    {
        Task<string> GetStringAsync(string appId, string id);
    }
}
