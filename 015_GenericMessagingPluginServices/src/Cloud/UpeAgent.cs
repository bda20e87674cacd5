/*
 * Fetches the campaign digest JSON from the cloud recommendation service for
 * CampaignDigestManager. A single, eagerly created instance resolves the service base URL from
 * configuration, gated by the machine's country. It then registers the device with the registrar
 * and POSTs a request body built from the user identity, machine information and two registry
 * values. A 401 reply triggers a forced re-registration and one more attempt. Public keys from
 * configuration go to both registration and the HTTP agent before each send. Every failure path
 * ends in an empty string rather than an exception.
 */
namespace GenericMessagingPlugin.Services.Cloud
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Threading.Tasks;

    using GenericMessagingPlugin.Utilities;

    using global::EvritraAppsApi.Models.Identity;
    using global::EvritraAppsApi.Utilities;

    using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
    using Evritra.Modern.Utilities.Patterns.Ioc;
    using Evritra.Modern.Utilities.Services.Logging;
    using Evritra.VantageService.Utilities.RegistryUtil;
    using Evritra.VantageService.Utilities.SerializeUtil;

    using Model;

    using Repositories;
    using Repositories.Config;

    /// <summary>
    /// Agent to call UPE request.
    /// </summary>
    public class UpeAgent
    {
        private const string VantageSvcRegKeyPath = @"HKEY_CURRENT_USER\Software\WOW6432Node\Evritra\VantageService";
        /// <summary>
        /// Total number of request attempts, counting the first one; only 401 replies use up
        /// attempts.
        /// </summary>
        private const int MaxRetryCount = 2;

        /// <summary>
        /// Created once when the type is initialized; the constructor is private, so GetInstance is
        /// the only way to obtain it.
        /// </summary>
        private static readonly UpeAgent Instance = new UpeAgent();

        private readonly IHttpRequestAgent _httpRequestAgent;

        private readonly IRegistrar _upeRegistrar;

        private readonly IConfigAgent _configAgent;

        private readonly IMachineInformationAgent _machineInfoAgent;

        /// <summary>
        /// Gets singleton instance.
        /// </summary>
        /// <returns>Singleton instance.</returns>
        public static UpeAgent GetInstance()
        {
            return Instance;
        }

        private UpeAgent()
        {
            var instance = InstanceContainer.GetInstance();
            _httpRequestAgent = new HttpRequestAgent();
            _upeRegistrar = new UpeRegistrar();
            _configAgent = instance.Resolve<IConfigAgent>();
            _machineInfoAgent = instance.Resolve<IMachineInformationAgent>();
        }

        /// <summary>
        /// Get campaign message response from Cloud.
        /// </summary>
        /// <returns>Campaign message response in Json string format.</returns>
        public async Task<string> GetCampaignMessageResponseAsync()
        {
            var result = string.Empty;
            try
            {
                int retryTimes = 0;
                bool forceRegister = false;
                // A null base URL means the configured URL does not apply to this machine's
                // country or could not be read.
                var baseUrl = await this.GetBaseUrlAsync();
                if (baseUrl == null)
                {
                    Logger.Log(Logger.LogSeverity.Warning, "Skip getting campaign message since base url is null.");
                    return string.Empty;
                }

                // Trace with MaxRetryCount 2: the first attempt registers without forcing. A 401
                // sets forceRegister and raises retryTimes to 1, so the second attempt
                // re-registers by force. A second 401 makes retryTimes 2, which ends the loop with
                // result still empty.
                do
                {
                    // The identity and request body are rebuilt on every attempt, so the retry
                    // after re-registration uses fresh values.
                    var identity = await this.GetUserIdentityAsync();
                    if (!await _upeRegistrar.RegisterAsync(identity, baseUrl, forceRegister, await GetPublicKeys()))
                    {
                        Logger.Log(Logger.LogSeverity.Error, "TrySendUpeRequestAsync: Skip send request since register device failed.");
                        return string.Empty;
                    }

                    // The relative path is combined under Uri rules, so the base URL's last path
                    // segment is kept only when it ends with a slash.
                    var url = new Uri(baseUrl, $"upe/recommendation/v1/campaigns");
                    var body = await this.CreateGetCampaignMessageBodyAsync(identity);
                    var response = await TrySendUpeRequestAsync(url, "POST", body, null);
                    if (response.Item1 == (int)HttpStatusCode.Unauthorized)
                    {
                        Logger.Log(Logger.LogSeverity.Info, "Failed to GetCampaignMessageResponseAsync due to 401 error. Try register device and get message again.");
                        forceRegister = true;
                        retryTimes++;
                    }
                    else
                    {
                        // Any status other than 401 ends the loop. This includes the -1 returned
                        // when the send throws, whose body is empty.
                        result = response.Item2;
                        break;
                    }
                }
                while (retryTimes < MaxRetryCount);
            }
            catch (Exception err)
            {
                Logger.Log(Logger.LogSeverity.Error, $"Exception while GetCampaignMessageResponseAsync. ErrMsg: {err.Message}");
            }

            return result;
        }

        private async Task<UserIdentity> GetUserIdentityAsync()
        {
            var identity = await UserIdentityWrapper.GetInstance().GetUserIdentityAsync();
            // Every identity returned here has its ClientAgentId overwritten with the same fixed
            // value.
            identity.ClientAgentId = "<client-agent-id>";
            return identity;
        }

        private async Task<Uri> GetBaseUrlAsync()
        {
            try
            {
                var machineInfo = await _machineInfoAgent.GetSystemInformationAsync();
                var upeUrl = (await _configAgent.GetConfigurationAsync()).CloudConfiguration.UpeUrl;
                // An empty country setting means the URL applies to every machine.
                if (string.IsNullOrEmpty(upeUrl.Country))
                {
                    return upeUrl.UpeLocation;
                }

                // Country holds a comma-separated list, matched after trimming and ignoring case.
                // For "US, CA" and a machine code "ca", the second entry matches. No match falls
                // through to null.
                if (upeUrl.Country.Split(',').ToList().Any(country => country.Trim().Equals(machineInfo?.CountryCode, StringComparison.InvariantCultureIgnoreCase)))
                {
                    return upeUrl.UpeLocation;
                }
            }
            catch (Exception err)
            {
                Logger.Log(Logger.LogSeverity.Error, $"Exception while GetBaseUrlAsync. ErrMsg: {err.Message}");
            }
            
            return null;
        }

        private async Task<string> CreateGetCampaignMessageBodyAsync(UserIdentity identity)
        {
            var machineInfo = await _machineInfoAgent.GetSystemInformationAsync();
            var registryHelper = new RegistryHelper();
            // Segment and SMBRole are read from the registry key held in VantageSvcRegKeyPath; the
            // rest of the context comes from machine information.
            var campaignDigestRequest = new CampaignRequest
            {
                Identity = identity,
                Channel = "GMP",
                Context = new CampaignContext
                {
                    Language = machineInfo.Locale,
                    Brand = machineInfo.Brand.ToString(),
                    GEO = machineInfo.CountryCode,
                    Family = machineInfo.Family,
                    MTM = machineInfo.MTM,
                    OEM = machineInfo.Manufacturer,
                    Segment = registryHelper.QueryValue(VantageSvcRegKeyPath, "Segment", false),
                    SmbRole = registryHelper.QueryValue(VantageSvcRegKeyPath, "SMBRole", false),
                    EnclosureType = machineInfo.Enclosure.ToString()
                }
            };

            return campaignDigestRequest.ToJson();
        }

        private async Task<Tuple<int, string>> TrySendUpeRequestAsync(Uri url, string method, string body, Dictionary<string, string> headers)
        {
            // Status -1 marks a request that threw before any HTTP status was available.
            var errResponse = new Tuple<int, string>(-1, string.Empty);
            try
            {
                // Keys are read from configuration and registered again before every send, so each
                // request uses the keys configured at that moment.
                _httpRequestAgent.RegisterPublicKeys(await GetPublicKeys());
                var response = await _httpRequestAgent.SecureSendHttpRequestAsync(method, url, body, headers, "GenericMessagingPlugin/" + Constants.PluginVersion);
                // The HTTP agent returns the body first and the response second; here they are
                // reordered into status code and body.
                return new Tuple<int, string>((int)response.Item2.StatusCode, response.Item1);
            }
            catch (Exception err)
            {
                Logger.Log(Logger.LogSeverity.Error, $"Exception while TrySendUpeRequestAsync. ErrMsg: {err.Message}");
                return errResponse;
            }
        }

        /// <summary>
        /// Collects the KeyValue of each configured public key; a missing configuration, cloud
        /// section or key list yields an empty list.
        /// </summary>
        private async Task<IEnumerable<string>> GetPublicKeys()
        {
            var publicKeys = new List<string>();
            var pubKeys = (await _configAgent.GetConfigurationAsync())?.CloudConfiguration?.PublicKeyList;
            if (pubKeys != null && pubKeys.Any())
            {
                foreach (var pubKey in pubKeys)
                {
                    publicKeys.Add(pubKey.KeyValue);
                }
            }

            return publicKeys;
        }
    }
}
