/*
 * Supplies the plugin's message list. It pulls a campaign digest through the UpeAgent singleton
 * and flattens the messages of every campaign into one cached list. GetAllMessagesAsync gathers
 * the current machine information as user data and asks the user-data manager whether it changed.
 * A cloud request runs only when the data changed or no fetch has succeeded yet; otherwise the
 * cached list is returned as is. GetMessageAsync looks up a single message in that same list. The
 * cache and the fetched flag are instance state, so each CampaignDigestManager keeps its own copy.
 */
namespace GenericMessagingPlugin.Services.Cloud
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Threading.Tasks;

    using GenericMessagingPlugin.Model;
    using GenericMessagingPlugin.Services.Repositories;
    using GenericMessagingPlugin.Services.Repositories.Config;
    using GenericMessagingPlugin.Shared;
    using GenericMessagingPlugin.Utilities;

    using global::EvritraAppsApi.Models.Identity;
    using global::EvritraAppsApi.Utilities;

    using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
    using Evritra.Modern.Utilities.Patterns.Ioc;
    using Evritra.Modern.Utilities.Services.Logging;
    using Evritra.Modern.Utilities.Services.Wrappers.Settings;
    using Evritra.VantageService.Utilities.RegistryUtil;
    using Evritra.VantageService.Utilities.SerializeUtil;

    /// <summary>
    /// CampaignDigestManager.
    /// </summary>
    public class CampaignDigestManager: ICampaignDigestManager
    {
        private const string VantageSvcRegKeyPath = @"HKEY_CURRENT_USER\Software\WOW6432Node\Evritra\VantageService";

        private readonly IConfigAgent _configAgent;

        private readonly IUserDataManager _userDataManager;

        private readonly IMachineInformationAgent _machineInfoAgent;

        private readonly IHttpRequestAgent _httpRequestAgent;

        private readonly IRegistrar _upeRegistrar;

        /// <summary>
        /// Stays false until a digest with campaigns has been parsed. Until then,
        /// GetAllMessagesAsync calls the cloud on every call, even when user data is unchanged.
        /// </summary>
        private bool _messageFetched;

        /// <summary>
        /// Holds the flattened messages from the last successful digest. It starts empty, so
        /// callers get an empty list, not null, before any fetch succeeds. A refresh assigns a new
        /// list rather than clearing this one, so a list handed out earlier is not changed later.
        /// </summary>
        private List<Message> _cachedMessages = new List<Message>();

        /// <summary>
        /// Initializes a new instance of the <see cref="CampaignDigestManager"/> class.
        /// </summary>
        public CampaignDigestManager()
        {
            // The config and machine-information agents come from the shared container, while the
            // other collaborators are created directly for each instance.
            var instance = InstanceContainer.GetInstance();
            _configAgent = instance.Resolve<IConfigAgent>();
            _machineInfoAgent = instance.Resolve<IMachineInformationAgent>();

            _userDataManager = new UserDataManagerBase(new RegistrySystem());
            _httpRequestAgent = new HttpRequestAgent();
            _upeRegistrar = new UpeRegistrar();
            _messageFetched = false;
        }

        /// <summary>
        /// Gets message by Id.
        /// </summary>
        /// <param name="msgId">The message id.</param>
        /// <returns>The message.</returns>
        public async Task<Message> GetMessageAsync(Guid msgId)
        {
            var messages = await this.GetAllMessagesAsync();

            // Messages whose Id is Guid.Empty are never matched, so passing Guid.Empty always
            // yields null.
            return messages?.FirstOrDefault(x => Guid.Empty != x.Id && x.Id == msgId);
        }

        /// <summary>
        /// Retrieve all messages from Cloud.
        /// </summary>
        /// <returns>All messages fetched from Cloud.</returns>
        public async Task<IEnumerable<Message>> GetAllMessagesAsync()
        {
            try
            {
                var newUserData = await this.GetUserData();

                bool userDataModified = _userDataManager.IsUserDataModified(newUserData);
                Logger.Log(Logger.LogSeverity.Info, $"IsUserDataModified: {userDataModified}");
                // The cloud call is skipped when the data is unchanged and a fetch already
                // succeeded; in that case the cached list is returned untouched.
                if (userDataModified || !_messageFetched)
                {
                    var campaignMessages = await UpeAgent.GetInstance().GetCampaignMessageResponseAsync();
                    // An empty or whitespace response leaves the cache and the stored user data as
                    // they were, so the previous messages remain available.
                    if (string.IsNullOrWhiteSpace(campaignMessages))
                    {
                        Logger.Log(Logger.LogSeverity.Error, $"GetAllMessagesAsync: Empty campaign message returns.");
                        return _cachedMessages;
                    }
                    
                    var campaignDigest = CampaignDigest.FromJson(campaignMessages);
                    if (campaignDigest?.Campaigns != null)
                    {
                        // User data is saved only after a digest with a campaign list is parsed,
                        // so a response without campaigns does not record the new data.
                        _userDataManager.SaveUserData(newUserData);
                        _cachedMessages = new List<Message>();
                        foreach (var campaign in campaignDigest.Campaigns)
                        {
                            _cachedMessages.AddRange(campaign.Messages);
                        }

                        _messageFetched = true;
                        Logger.Log(Logger.LogSeverity.Info, $"{_cachedMessages.Count} messages returned. MsgIds: {string.Join(",", _cachedMessages.Select(message => message.Id))}");
                    }
                    else
                    {
                        Logger.Log(Logger.LogSeverity.Warning, $"GetAllMessagesAsync: No message fetched.");
                    }
                }
            }
            catch (Exception err)
            {
                // Any failure while fetching or parsing falls through to return whatever cache
                // already exists.
                Logger.Log(Logger.LogSeverity.Error, $"Exception occurs while GetAllMessagesAsync. ErrMsg: {err.Message}");
            }
            
            return _cachedMessages;
        }

        /// <summary>
        /// Wraps the machine information in a UserDataInformation; on any exception it logs and
        /// returns null instead.
        /// </summary>
        private async Task<UserDataInformation> GetUserData()
        {
            try
            {
                MachineInformation machineInfo = await _machineInfoAgent.GetSystemInformationAsync();
                return new UserDataInformation
                {
                    MachineInformation = machineInfo
                };
            }
            catch (Exception err)
            {
                Logger.Log(Logger.LogSeverity.Info, $"Exception while GetUserData. ErrMsg: {err.Message}");
            }

            return null;
        }
    }
}
