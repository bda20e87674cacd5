/*
 * Registers the device and puts the resulting API key on the caller's UserIdentity, reusing a
 * cached registration when it is complete. RegisterAsync can first blank the cache, then reads the
 * cached details. If those details are complete, their key is reused. Otherwise the private
 * overload calls RegisterDeviceAsync with a user agent built from the plugin version. The one
 * static RegistrationAgent is shared by every instance of this class, and all cache reads, cache
 * writes and device registrations go through it.
 */
using EvritraAppsApi.Services.UPE;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using EvritraAppsApi.Services;
using EvritraAppsApi.Models.Register;
using EvritraAppsApi.Models.Identity;
using Evritra.Modern.Utilities.Services.Logging;

namespace GenericMessagingPlugin.Services.Cloud
{
    public class UpeRegistrar : IRegistrar
    {
        private static readonly RegistrationAgentBase RegistrationAgent = new RegistrationAgent();

        public async Task<bool> RegisterAsync(UserIdentity userIdentity, Uri upeBaseUrl, bool forceRegister, IEnumerable<string> publicKeys = null)
        {
            bool fRet = false;

            if (forceRegister)
            {
                Logger.Log(Logger.LogSeverity.Info, "Force to register device.");
                // Blanking all three fields makes IsValidRegistration reject the cache below, so a
                // forced call always re-registers with the service.
                RegistrationAgent.SaveCachedDetails(new Registration
                {
                    ApiKey = String.Empty,
                    Nonce = String.Empty,
                    Timestamp = String.Empty
                });
            }

            var reg = RegistrationAgent.GetCachedDetails();

            if (!IsValidRegistration(reg))
            {
                // The user agent is "GenericMessagingPlugin/" followed by the plugin version
                // constant.
                var result = await RegisterAsync(userIdentity, upeBaseUrl, $"GenericMessagingPlugin/{Constants.PluginVersion}", publicKeys);

                // On failure, userIdentity.ApiKey is left unchanged and false is returned.
                if (result.Item1)
                {
                    userIdentity.ApiKey = result.Item2;
                    fRet = true;
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Error, "UPE RegisterDeviceAsync failed.");
                }
            }
            else
            {
                // The cached registration is complete, so its key is reused without contacting the
                // service.
                userIdentity.ApiKey = reg.ApiKey;
                fRet = true;
            }

            return fRet;
        }

        /// <summary>
        /// A registration counts only if it is non-null and ApiKey, Nonce and Timestamp each hold
        /// non-whitespace text.
        /// </summary>
        private static bool IsValidRegistration(Registration registration)
        {
            return registration != null
                && !string.IsNullOrWhiteSpace(registration.ApiKey)
                && !string.IsNullOrWhiteSpace(registration.Nonce)
                && !string.IsNullOrWhiteSpace(registration.Timestamp);
        }

        /// <summary>
        /// Returns (true, key) only for a complete registration. An exception or an incomplete
        /// result yields (false, empty string), so the exception never reaches the public
        /// RegisterAsync.
        /// </summary>
        private static async Task<Tuple<bool,string>> RegisterAsync(UserIdentity userIdentity, Uri upeUrl, string userAgent, IEnumerable<string> publicKeys)
        {
            bool success = false;
            string apiKey = String.Empty;

            try
            {
                var reg = await RegistrationAgent.RegisterDeviceAsync(userIdentity, upeUrl, userAgent, publicKeys);

                if (IsValidRegistration(reg))
                {
                    success = true;
                    apiKey = reg.ApiKey;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Info, $"Exception while Register with UPE. ErrMsg: {ex.Message}");
            }

            return new Tuple<bool, string>(success, apiKey);
        }
    }
}
