/*
 * Contract that loads the plugin configuration asynchronously as a PluginConfiguration object.
 */
using GenericMessagingPlugin.Shared;
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Repositories.Config
{
    public interface IConfigAgent
    {
        Task<PluginConfiguration> GetConfigurationAsync();
    }
}
