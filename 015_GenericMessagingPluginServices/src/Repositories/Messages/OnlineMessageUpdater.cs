/*
 * Refreshes the locally stored message digests from the cloud. UpdateAsync loads the plugin
 * configuration and hands each configured digest to UpdateDigestAsync. That method builds a URL
 * for the machine's locale and country and asks UpdateIfNecessaryAsync whether the remote entity
 * tag differs from the one stored in the registry container. If so, it downloads the body,
 * verifies its signed token against the configured public key and writes it to a temp folder. The
 * message repository then copies the file into the digest folder, and only after that copy
 * succeeds is the new entity tag recorded. The temp folder is deleted once all digests have been
 * processed, and every etag read and write depends on the registry container opened in the
 * constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading.Tasks;
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Services.Repositories.Config;
using GenericMessagingPlugin.Shared;
using Evritra.Messaging.Desktop.Agent;
using Evritra.Modern.ImController.ImClient;
using Evritra.Modern.Utilities.Patterns.Ioc;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services.Wrappers.Network;
using Evritra.Modern.Utilities.Services.Wrappers.Settings;
using EvritraAppsApi.Utilities;
using Evritra.VantageService.Utilities.SerializeUtil;
using GenericMessagingPlugin.Utilities;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;

namespace GenericMessagingPlugin.Services.Repositories.Messages
{
    public class OnlineMessageUpdater
    {
        private readonly IMessageRespository _localMessageRepository;

        private readonly IConfigAgent _configAgent;
        private readonly IMachineInformationAgent _machineInformationAgent;

        /// <summary>
        /// Lazily created single instance shared by all callers; see GetInstance.
        /// </summary>
        private static OnlineMessageUpdater _instance;
        /// <summary>
        /// Set by UpdateAsync on each run and read by UpdateDigestAsync for the public key, so
        /// UpdateDigestAsync relies on UpdateAsync having run first in the same pass.
        /// </summary>
        private PluginConfiguration _config;
        private RegistrySystem _regSystem;
        private IContainer _pluginContainer;
        /// <summary>
        /// Registry container holding one entity tag per digest file. It is null when LoadContainer
        /// could not open or create it; then etag reads return null and writes are only logged.
        /// </summary>
        private IContainer _genericMessagingContainer;

        public static OnlineMessageUpdater GetInstance()
        {
            // Created on first call. If the constructor throws (LoadContainer rethrows its
            // exceptions), _instance stays null and the next call tries again.
            return _instance ?? (_instance = new OnlineMessageUpdater());
        }

        private OnlineMessageUpdater()
        {
            var ioc = InstanceContainer.GetInstance();
            _configAgent = ioc.Resolve<IConfigAgent>();
            _localMessageRepository = ioc.Resolve<IMessageRespository>();
            _machineInformationAgent = ioc.Resolve<IMachineInformationAgent>();
            _networkAgent = new NetworkAgent();

            // The boolean result is not checked; a false result simply leaves
            // _genericMessagingContainer null, which GetLastEtag and SetLastEtag handle.
            LoadContainer();
        }

        List<string> messageDigestCatalog { get; set; }

        private bool IsValidFileXml(string Path)
        {
            return XMLValidator.TryParseXml(File.ReadAllText(Path));
        }

        private const string ETAG = "Etag";
        private readonly NetworkAgent _networkAgent;

        private string GetLastEtag(string filename)
        {

            if (_genericMessagingContainer != null)
            {
                // Each digest file has its own key, e.g. file "ab12.json" is stored under
                // "ab12.json-Etag".
                var key = filename + "-" + ETAG;
                return _genericMessagingContainer.GetValue(key)?.GetValueAsString() ?? string.Empty;
            }

            // Null (no container) and empty (no stored value) both fail to match any non-blank
            // header value in UpdateIfNecessaryAsync, so either way the digest is downloaded
            // again.
            return null;
        }

        private void SetLastEtag(string filename, string eTagValue)
        {
            var key = filename + "-" + ETAG;

            if (_genericMessagingContainer != null)
            {
                _genericMessagingContainer.SetValue(key, eTagValue);
                Logger.Log(Logger.LogSeverity.Verbose, "OnlineMessageUpdater : Successfully set eTag value for " + key + ".");
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Verbose,
                    "OnlineMessageUpdater : genericMessagingContainer is null so can't set eTag value for " + key +
                    ".");
            }
        }

        private bool LoadContainer()
        {
            try
            {

                _regSystem = new RegistrySystem();

                _genericMessagingContainer = _regSystem.LoadContainer(Constants.MessagingRegistryKey);
                // When the messaging key is missing, the parent plugin key is opened, a
                // GenericMessagingPlugin sub-container with no properties is created under it, and
                // the messaging key is loaded again; false means it still could not be opened.
                if (_genericMessagingContainer == null)
                {
                    IDictionary<string, string> containerProperties = new Dictionary<string, string>();
                    _pluginContainer = _regSystem.LoadContainer(Constants.PluginRegistryKey);
                    if (_pluginContainer != null)
                        _pluginContainer.CreateSubContainer("GenericMessagingPlugin", containerProperties);
                    _genericMessagingContainer = _regSystem.LoadContainer(Constants.MessagingRegistryKey);
                    if (_genericMessagingContainer == null)
                        return false;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while LoadContainer. ErrMsg: " + ex.Message);
                // Rethrown after logging, so a registry failure surfaces from the constructor and
                // from GetInstance.
                throw ex;
            }
        }

        private static bool ClearTempFolder()
        {
            try
            {
                // The recursive delete also removes the subfolder returned by
                // GetPathToTempConfigFile, which lives inside this folder.
                var path = LocalMessageRespository.GetPathToTempDigestFiles();
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                    Logger.Log(Logger.LogSeverity.Verbose, "OnlineMessageUpdater : Successfully clear " + path +" folder!");
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "OnlineMessageUpdater : Folder " + path + " not exists to be clear!");
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "OnlineMessageUpdater : Error while clearing temp folder!" + ex);
                // Failure is reported only through the return value and the log; UpdateAsync does
                // not look at it.
                return false;
            }
        }

        /// <summary>
        /// Returns (update needed, new etag). With "tag1" stored, a header of "TAG1" counts as
        /// unchanged because case is ignored, so nothing downloads unless the local digest file is
        /// missing. A header of "tag2" gives (true, "tag2"). No headers at all, or any exception,
        /// gives (true, ""), which downloads without recording a new tag.
        /// </summary>
        private async Task<Tuple<bool, string>> UpdateIfNecessaryAsync(string url, string fileName)
        {
            bool isUpdateNecessary = false;
            string newEtagValue = string.Empty;
            try
            {
                var previousTag = GetLastEtag(fileName);

                var headers = await _networkAgent.GetHttpResponseHeadersAsync(new Uri(url));
                if (headers.Any())
                {
                    var etagHeader = headers.FirstOrDefault(h => h.Key.Equals("etag", StringComparison.OrdinalIgnoreCase)).Value;
                    var value = etagHeader?.FirstOrDefault();

                    // A blank etag value leaves isUpdateNecessary false here; only the
                    // missing-file check below can then force a download.
                    if (!string.IsNullOrWhiteSpace(value))
                    {
                        if (value.Equals(previousTag, StringComparison.OrdinalIgnoreCase))
                        {
                            Logger.Log(Logger.LogSeverity.Verbose, "OnlineMessageUpdater : Online Subscription will not download because file not changed " + url);
                        }
                        else
                        {
                            Logger.Log(Logger.LogSeverity.Verbose, "OnlineMessageUpdater Etag changed.");
                            isUpdateNecessary = true;
                            newEtagValue = value;
                        }
                    }
                    // Forces a download when the stored digest file is gone even though the tag
                    // matched. newEtagValue stays empty in that case, so the stored tag is left
                    // unchanged.
                    if (!File.Exists(Path.Combine(LocalMessageRespository.GetPathToDigestFiles(), fileName)))
                        isUpdateNecessary = true;
                }
                else
                {
                    isUpdateNecessary = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "OnlineMessageUpdater : Exception while checking if config update necessary for " + url);
                isUpdateNecessary = true;
            }

            return new Tuple<bool, string>(isUpdateNecessary, newEtagValue);
        }

        /// <summary>
        /// Returns null when the configuration is null. Returns false when the temp folder cannot
        /// be made or the configuration lacks digests or a public key. Otherwise returns true, even
        /// if every digest failed.
        /// </summary>
        public async Task<bool?> UpdateAsync()
        {
            _config = await _configAgent.GetConfigurationAsync();
            if (_config == null)
            {
                Logger.Log(Logger.LogSeverity.Error, "OnlineMessageUpdater: No config file found!.");
                return null;
            }

            // The temp folder must exist before UpdateDigestAsync writes downloaded files into it.
            var tempDigestFolderPath = LocalMessageRespository.GetPathToTempDigestFiles();
            if (!Directory.Exists(tempDigestFolderPath))
            {
                Directory.CreateDirectory(tempDigestFolderPath);
            }
            if (!Directory.Exists(tempDigestFolderPath))
            {
                Logger.Log(Logger.LogSeverity.Error,
                    "OnlineMessageUpdater : Temp folder : " + tempDigestFolderPath + " not exist.");
                return false;
            }

            if (_config.CloudConfiguration?.CmsDigests == null || string.IsNullOrEmpty(_config.CloudConfiguration?.MessagePublicKey))
            {
                Logger.Log(Logger.LogSeverity.Error, "OnlineMessageUpdater: Invalid config file.");
                return false;
            }

            // Each digest is handled on its own: an exception is logged and the loop moves on to
            // the next one.
            foreach (var digest in _config.CloudConfiguration.CmsDigests)
            {
                try
                {
                    await UpdateDigestAsync(digest, tempDigestFolderPath);
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, "OnlineMessageUpdater: Exception thrown trying to download config file " + digest?.Name);
                }
            }
            // Runs only after every digest has been copied into the digest folder, because those
            // copies are made from the files in this folder.
            ClearTempFolder();

            return true;
        } 

        private async Task UpdateDigestAsync(Digest digest, string tempDigestFolderPath)
        {
            bool isDownloaded = false;
            var machineInfo = await _machineInformationAgent.GetSystemInformationAsync();
            // Example: Name "N", Locale "en" and CountryCode "us" give
            // "N?lang=en&geo=us&getall=true". LocalMessageRespository.GetAllMessagesAsync builds
            // the same string to find the file, so the two formats must stay identical.
            string url = $"{digest.Name}?lang={machineInfo.Locale}&geo={machineInfo.CountryCode}&getall=true";
            // Hashing the whole URL gives each digest, locale and country combination its own file
            // name, so files for other settings are kept apart and are not read back.
            string fileName = SHA256Wrapper.GetSha256Hash(url) + ".json";

            var result = await UpdateIfNecessaryAsync(url, fileName);
            if (!result.Item1)
                return;

            var tempDigestFilePath = Path.Combine(tempDigestFolderPath, fileName);
            var response = await _networkAgent.GetHttpResponseAsStringAsync(new Uri(url));

            if (!string.IsNullOrEmpty(response))
            {
                // A deserialization failure or a missing Payload or Metadata throws here;
                // UpdateAsync catches it for this digest only.
                var cmsMessageDigest = response.FromJson<CmsMessageDigest>();
                // Issuer and audience are taken from the downloaded payload itself. The response
                // is written to the temp folder only when the token verifies against the
                // configured public key.
                if (JwtHelper.IsJsonSigned(cmsMessageDigest.Payload.Metadata.Token, cmsMessageDigest.Payload.Issuer, cmsMessageDigest.Payload.Audience, _config.CloudConfiguration.MessagePublicKey))
                {
                    isDownloaded = true;
                    File.WriteAllText(tempDigestFilePath, response);
                }
            }

            if (!isDownloaded)
            {
                Logger.Log(Logger.LogSeverity.Verbose, "OnlineMessageUpdater : Not able to download file: " + fileName);
                return;
            }

            // signed & succesfull saved load it into digest
            var file = new FileInfo(tempDigestFilePath);
            // Copies the temp file into the digest folder, overwriting any earlier copy of the
            // same digest.
            if (await _localMessageRepository.AddDigestFileAsync(file))
            {
                Logger.Log(Logger.LogSeverity.Verbose, "OnlineMessageUpdater : File: " + fileName + " successfully moved to digest folder.");
                // The tag is saved only after a successful copy, so a failed copy is retried on
                // the next run; an empty tag (forced download) leaves the stored one as is.
                if (!string.IsNullOrEmpty(result.Item2))
                    SetLastEtag(fileName, result.Item2);
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Verbose, "OnlineMessageUpdater : File: " + fileName + " not moved to digest folder.");
            }
        }
    }
}
