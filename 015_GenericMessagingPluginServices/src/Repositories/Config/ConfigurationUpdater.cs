/*
 * Decides whether the remote configuration file needs fetching, downloads it into a temporary
 * folder, checks that it parses as XML and carries a signature, and then hands it to the local
 * message repository as a digest file. UpdateAsync drives this sequence in order and stops at the
 * first failed step. UpdateIfNecessaryAsync compares the server's ETag header with the value saved
 * in a registry container, and the new ETag is saved only after the file has been stored. A single
 * shared instance comes from GetInstance, and its constructor loads or creates that registry
 * container.
 */
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services.Wrappers.Network;
using Evritra.Modern.Utilities.Services.Wrappers.Settings;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GenericMessagingPlugin.Services.Repositories.Messages;
using GenericMessagingPlugin.Shared;
using Logger = Evritra.Modern.Utilities.Services.Logging.Logger;

namespace GenericMessagingPlugin.Services.Repositories.Config
{
    public class ConfigurationUpdater
    {
        #region Private Members

        private const string ETAG = "ConfigEtag";
        private const string LogMessageTag = "ConfigurationUpdater";
        private static string ConfigUri => Environment.GetEnvironmentVariable("MESSAGING_CONFIG_URL") ?? "https://downloads.example/enm/sift/msgs/config-3.2.xml";
        private const string ConfigFileName = "config.xml";
        private static ConfigurationUpdater _instance;
        private static readonly object InstanceLock = new object();
        private readonly IMessageRespository _localMessageRepository;
        private readonly INetworkAgent _networkAgent;
        private readonly ITextFileReader _fileReader;
        private readonly IContainerSystem _regSystem;
        /// <summary>
        /// A count of one makes this a lock that can be held across awaits, so a second UpdateAsync
        /// call waits until the first one releases it in its finally block.
        /// </summary>
        private readonly SemaphoreSlim _updateSemaphore = new SemaphoreSlim(1);
        private IContainer _pluginContainer;
        private IContainer _genericMessagingContainer;

        #endregion

        #region Constructor

        private ConfigurationUpdater()
        {
            TempDirectory = LocalMessageRespository.GetPathToTempConfigFile();
            _localMessageRepository = LocalMessageRespository.GetInstance();
            _regSystem = new RegistrySystem();
            _networkAgent = new NetworkAgent();
            _fileReader = new TextFileReader();
            // If LoadContainer throws, the constructor fails and GetInstance never assigns
            // _instance, so the next call tries again.
            LoadContainer();
        }

        #endregion

        #region Public Methods

        public static ConfigurationUpdater GetInstance()
        {
            lock (InstanceLock)
            {
                return _instance ?? (_instance = new ConfigurationUpdater());
            }
        }

        #endregion

        #region Private Properties

        private string TempDirectory { get; set; }

        /// <summary>
        /// Every download writes to this same path, overwriting any file left by an earlier
        /// attempt.
        /// </summary>
        private string TempConfigFileLocation => Path.Combine(TempDirectory, ConfigFileName);
        #endregion

        #region Private Methods

        /// <summary>
        /// Returns true when the messaging container exists or could be created under the plugin
        /// container, and false otherwise. The constructor ignores the result, so the ETag methods
        /// check for a null container themselves.
        /// </summary>
        private bool LoadContainer()
        {
            try
            {
                _genericMessagingContainer = _regSystem.LoadContainer(Constants.MessagingRegistryKey);
                if (_genericMessagingContainer == null)
                {
                    IDictionary<string, string> subContainerValues = new Dictionary<string, string>();
                    _pluginContainer = _regSystem.LoadContainer(Constants.PluginRegistryKey);
                    // Creates an empty subcontainer. If the plugin container is missing, the call
                    // is skipped and the reload below returns null.
                    _pluginContainer?.CreateSubContainer("GenericMessagingPlugin", subContainerValues);
                    _genericMessagingContainer = _regSystem.LoadContainer(Constants.MessagingRegistryKey);
                    if (_genericMessagingContainer == null)
                    {
                        Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} : ");
                        return false;
                    }
                }
                return true;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Critical, $"Exception while LoadContainer. ErrMsg: {e.Message}");
                throw e;
            }
        }

        private void SetLastEtag(string eTagValue)
        {
            if (_genericMessagingContainer != null)
            {
                _genericMessagingContainer.SetValue(ETAG, eTagValue);
                Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} : Successfully set eTag value.");
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} : " + "genericMessagingContainer is null so can't set eTag value for ConfigEtag.");
            }
        }

        /// <summary>
        /// Returns null when there is no container and an empty string when the container exists
        /// but holds no ETag. In both cases a non-empty server ETag compares unequal, so an update
        /// is triggered.
        /// </summary>
        private string GetLastEtag()
        {
            if (_genericMessagingContainer != null)
            {
                return _genericMessagingContainer.GetValue(ETAG)?.GetValueAsString() ?? string.Empty;
            }
            return null;
        }

        private async Task<Tuple<bool, string>> UpdateIfNecessaryAsync()
        {
            var isUpdateNecessary = false;
            var newEtagValue = string.Empty;
            try
            {
                var previousTag = GetLastEtag();
                // Takes the first value of the first header whose name matches "etag" in any case,
                // or null when the server sends no such header.
                var latestTag = (from e in await _networkAgent.GetHttpResponseHeadersAsync(new Uri(ConfigUri)) where e.Key.Equals("etag", StringComparison.OrdinalIgnoreCase) select e.Value).FirstOrDefault()?.FirstOrDefault();
                // A missing or blank ETag leaves both the flag and the new ETag unchanged, so only
                // the local-file check below can trigger a download.
                if (!string.IsNullOrWhiteSpace(latestTag))
                {
                    if (latestTag.Equals(previousTag, StringComparison.OrdinalIgnoreCase))
                    {
                        Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} : Online Subscription will not download because file not changed {ConfigUri}");
                    }
                    else
                    {
                        Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} Etag changed.");
                        isUpdateNecessary = true;
                        newEtagValue = latestTag;
                    }
                }
                // A missing local copy forces a download even when the ETag is unchanged. For
                // example, previous "abc" and latest "abc" with config.xml deleted gives (true,
                // ""), so the stored ETag is not rewritten.
                if (!_fileReader.Exists(Path.Combine(LocalMessageRespository.GetPathToDigestFiles(), ConfigFileName)))
                {
                    isUpdateNecessary = true;
                }
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Critical, $"{LogMessageTag} : Error while checking if config update necessary!{e}");
                // Any failure while checking, such as a network error, is treated as "no update
                // needed" rather than raising an error.
                isUpdateNecessary = false;
            }

            return new Tuple<bool, string>(isUpdateNecessary, newEtagValue);
        }

        /// <summary>
        /// Reports failure as false instead of throwing. The token source is never cancelled, so
        /// the download runs until it completes or fails.
        /// </summary>
        private async Task<bool> DownloadFileToTempFolderAsync(string downloadUri)
        {
            var isDownloaded = false;
            try
            {
                // The download writes straight into this folder, so it must exist first.
                if (!Directory.Exists(TempDirectory))
                {
                    Directory.CreateDirectory(TempDirectory);
                }
                using (var tokenSource = new CancellationTokenSource())
                {
                    isDownloaded = await _networkAgent.DownloadToFileAsync(new Uri(downloadUri), TempConfigFileLocation, tokenSource.Token);
                }
                
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Critical, $"{LogMessageTag} : Downlad file failed!{e}");
            }

            return isDownloaded;
        }

        /// <summary>
        /// Exceptions from reading the file are not caught here. They reach UpdateAsync's catch
        /// block, which returns null.
        /// </summary>
        private bool IsValidFileXml(string path)
        {
            var xmlContent = _fileReader.ReadAllText(path);
            return XMLValidator.TryParseXml(xmlContent);
        }

        #endregion

        #region Published Methods

        /// <summary>
        /// Returns true when a new configuration was stored, false when no update was needed or a
        /// step failed, and null when an exception occurred. The steps run in order: check,
        /// download, parse, signature, store, then save the ETag.
        /// </summary>
        public async Task<bool?> UpdateAsync()
        {
            try
            {
                await _updateSemaphore.WaitAsync();

                var result = await UpdateIfNecessaryAsync();
                if (result.Item1 == false)
                {
                    return false;
                }
                if (!await DownloadFileToTempFolderAsync(ConfigUri))
                {
                    Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} : File downloading to temp folder is unsuccessful.");

                    return false;
                }
                Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} : File Successfully downloaded to temp folder");
                if (!IsValidFileXml(TempConfigFileLocation))
                {
                    Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} : Invalid xml in config file.");
                    return false;
                }
                // The signature is checked only after the file has parsed, so an unsigned but
                // well-formed file is still rejected.
                if (!XMLValidator.IsXmlSigned(TempConfigFileLocation))
                {
                    Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} : Unauthorize xml as not find signature.");
                    return false;
                }
                var configFileInfo = new FileInfo(TempConfigFileLocation);

                if (!await _localMessageRepository.AddDigestFileAsync(configFileInfo))
                {
                    Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} : Config not moved to digest folder.");
                    return false;
                }
                Logger.Log(Logger.LogSeverity.Information, $"{LogMessageTag} : Successfully moved config to digest folder.");

                // The ETag is saved last, so a failure in any earlier step leaves the old value
                // and the next call tries again. The value is empty when only a missing local file
                // triggered the update, and then nothing is saved.
                if (!string.IsNullOrEmpty(result.Item2))
                {
                    SetLastEtag(result.Item2);
                }

                return true;
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogSeverity.Critical, $"{LogMessageTag} : Error while updating config files." + e);
                return null;
            }
            finally
            {
                _updateSemaphore.Release();
            }
        }

        #endregion
    }
}
