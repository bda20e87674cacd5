/*
 * Builds and caches the anonymous identifiers for this user and device. GetUserDeviceDataAsync is
 * serialized by a one-slot semaphore. It combines three values: a user ID read from the registry
 * or newly written there, a fixed client ID, and a device ID hashed from the machine serial
 * number. A complete result is cached for later calls. An incomplete one is returned once but not
 * cached, so the next call retries. The helpers log their own exceptions and return empty values
 * instead of throwing: Guid.Empty's text for the user ID and an empty string for the device ID.
 */
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services.Wrappers.Settings;
using EvritraAppsApi.Utilities;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace GenericMessagingPlugin.Services.Cloud
{
    public class UserDeviceDataAgent : IUserDeviceDataAgent
    {
        /// <summary>
        /// Placed in front of the serial number before hashing in CalculateDeviceId.
        /// </summary>
        private const string Salt = "YOUR_DEVICE_ID_SALT";

        private readonly Repositories.IMachineInformationAgent _machineInfoAgent;
        private readonly IContainerSystem _regSystem;

        /// <summary>
        /// Null until a complete set is built; once set, it is returned to every later caller
        /// without rebuilding.
        /// </summary>
        private UserDeviceData _cachedUserDeviceData;
        /// <summary>
        /// An initial count of 1 lets only one caller build or read the cache at a time; the slot
        /// is released in the finally block.
        /// </summary>
        private readonly SemaphoreSlim _getUserDeviceDataSemaphore = new SemaphoreSlim(1);

        public UserDeviceDataAgent(Repositories.IMachineInformationAgent machineInfoAgent)
        {
            _machineInfoAgent = machineInfoAgent;
            // Registry access used by GetAnonymousUserId to read the UserID value.
            _regSystem = new RegistrySystem();
        }

        public async Task<UserDeviceData> GetUserDeviceDataAsync()
        {
            try
            {
                await _getUserDeviceDataSemaphore.WaitAsync();

                if(_cachedUserDeviceData == null)
                {
                    var userId = GetAnonymousUserId();
                    var clientId = "YOUR_CLIENT_ID";
                    var deviceId = await GetDeviceIdAsync();

                    _cachedUserDeviceData = new UserDeviceData
                    {
                        AnonymousDeviceId = deviceId,
                        AnonymousUserId = userId,
                        ClientId = clientId
                    };

                    // An empty device ID, or a user ID equal to Guid.Empty's text, means one of
                    // the helpers failed.
                    if ((_cachedUserDeviceData == null) || (String.IsNullOrWhiteSpace(_cachedUserDeviceData.AnonymousDeviceId)) || (_cachedUserDeviceData.AnonymousUserId.Equals(Guid.Empty.ToString())))
                    {
                        Logger.Log(Logger.LogSeverity.Error, $"UserDeviceDataAgent: unable to get necessary information. UID: {_cachedUserDeviceData.AnonymousUserId}, DID: {_cachedUserDeviceData.AnonymousDeviceId}");
                        // Hands back the partial data but clears the cache, so the next call tries
                        // again.
                        var incompleteUserDeviceData = _cachedUserDeviceData;
                        _cachedUserDeviceData = null;
                        return incompleteUserDeviceData;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "UserDeviceDataAgent: Exception while gathering user/device data");
            }
            finally
            {
                _getUserDeviceDataSemaphore.Release();
            }

            // Reached after a fresh build, a cache hit or a caught exception; in the last case
            // this is whatever the cache held, possibly null.
            return _cachedUserDeviceData;
        }

        /// <summary>
        /// Reads UserID under the new path and falls back to the old Wow6432Node path only when the
        /// new key is absent. If the new key exists but has no parsable value, the fallback is
        /// skipped and a new ID is created.
        /// </summary>
        private string GetAnonymousUserId()
        {
            var retVal = Guid.Empty;

            try
            {
                const string newRegPath = @"HKEY_CURRENT_USER\SOFTWARE\Evritra\Customer Feedback";
                const string oldRegPath = @"HKEY_CURRENT_USER\SOFTWARE\Wow6432Node\Evritra\Customer Feedback";

                var regContainer = _regSystem.LoadContainer(newRegPath);
                if (regContainer != null)
                {
                    //retrieve the userId from the new path
                    var regValue = regContainer.GetValues(true).FirstOrDefault(value => value.GetName().Equals("UserID", StringComparison.OrdinalIgnoreCase));
                    if (!string.IsNullOrWhiteSpace(regValue?.GetValueAsString()))
                    {
                        // TryParse leaves retVal as Guid.Empty on text it cannot parse, which
                        // triggers the creation step below.
                        Guid.TryParse(regValue.GetValueAsString(), out retVal);
                    }
                }
                else
                {
                    //retrieve the userId from the old path
                    regContainer = _regSystem.LoadContainer(oldRegPath);
                    if (regContainer != null)
                    {
                        var regValue = regContainer.GetValues(true).FirstOrDefault(value => value.GetName().Equals("UserID", StringComparison.OrdinalIgnoreCase));
                        if (!string.IsNullOrWhiteSpace(regValue?.GetValueAsString()))
                        {
                            Guid.TryParse(regValue.GetValueAsString(), out retVal);
                        }
                    }
                }

                // With no ID found, a new Guid is written to both paths. The non-short-circuit |
                // runs both writes, and if either succeeds the new ID is kept.
                if (retVal == Guid.Empty)
                {
                    Logger.Log(Logger.LogSeverity.Warning, "UserDeviceDataAgent: Anonymous User ID could not be found in the registry, GMP is trying to create it.");
                    retVal = Guid.NewGuid();
                    if (!(SetAnonymousUserId(retVal.ToString(), oldRegPath) | SetAnonymousUserId(retVal.ToString(), newRegPath)))
                    {
                        // If both writes fail, Guid.Empty's text is returned, and the caller
                        // treats the data as incomplete.
                        retVal = Guid.Empty;
                        Logger.Log(Logger.LogSeverity.Critical, $"Anonymous User ID could not be found in the registry and failed to create it.");
                    }
                }
            }
            catch(Exception ex)
            {
                Logger.Log(ex, "UserDeviceDataAgent: exception getting the anonymous user ID from registry");
            }

            return retVal.ToString();
        }

        /// <summary>
        /// Opens the key with both flags true and writes UserID as a string. Returns false only
        /// when this throws; if LocateKey returns null, the ?. skips the write and true is still
        /// returned.
        /// </summary>
        private bool SetAnonymousUserId(string userId, string regPath)
        {
            try
            {
                Utilities.RegistryWrapper.LocateKey(regPath, true, true)?.SetValue("UserID", userId, Microsoft.Win32.RegistryValueKind.String);
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Warning, $"Exception while SetAnonymousUserId({regPath}). ErrMsg: {ex.Message}");

                return false;
            }

            return true;
        }

        /// <summary>
        /// Any exception, including CalculateDeviceId's ArgumentException for a missing serial
        /// number, is logged and yields an empty string.
        /// </summary>
        private async Task<string> GetDeviceIdAsync()
        {
            string deviceId = string.Empty;
            try
            {
                MachineInformation machineInfo = await _machineInfoAgent.GetSystemInformationAsync();
                deviceId = CalculateDeviceId(machineInfo?.SerialNumber);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "UserDeviceDataAgent: exception trying to get the anonymous device Id");
            }

            return deviceId;
        }

        private string CalculateDeviceId(string serialNumber)
        {
            if (string.IsNullOrWhiteSpace(serialNumber))
            {
                throw new ArgumentException($"UserDeviceDataAgent: Serial number '{serialNumber}' was null/whitespace");
            }

            // The SHA-256 hash of Salt followed by the serial number, so the same machine always
            // gets the same ID.
            return SHA256Wrapper.GetSha256Hash($"{Salt}{serialNumber}");
        }

        /// <summary>
        /// Plain holder for the three identifiers returned by GetUserDeviceDataAsync.
        /// </summary>
        public class UserDeviceData
        {
            public string AnonymousUserId { get; set; }
            public string AnonymousDeviceId { get; set; }
            public string ClientId { get; set; }
        }
    }
}
