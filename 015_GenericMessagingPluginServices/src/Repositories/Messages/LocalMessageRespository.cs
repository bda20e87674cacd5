/*
 * Stores and reads message and digest files under the plugin's Msgs folder in local application
 * data. GetAllMessagesAsync uses the configuration and the machine's locale and country to rebuild
 * the hashed file names that OnlineMessageUpdater uses when saving digests. GetMessagesCollection
 * then reads each named file from the Digest subfolder, verifies its signed token against the
 * configured public key again and collects the messages it carries. The Add methods copy files
 * into place with overwrite. The static path helpers fix where the Msgs, Digest and temp folders
 * live for both classes.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GenericMessagingPlugin.Model;
using GenericMessagingPlugin.Shared;
using Evritra.Messaging.Desktop.Agent;
using Evritra.Modern.ImController.ImClient;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services.Wrappers.Network;
using EvritraAppsApi.Utilities;
using Evritra.VantageService.Utilities.SerializeUtil;
using GenericMessagingPlugin.Utilities;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;

namespace GenericMessagingPlugin.Services.Repositories.Messages
{
    public class LocalMessageRespository : IMessageRespository
    {
        private readonly Config.IConfigAgent _configAgent;
        private readonly IMachineInformationAgent _machineInformationAgent;

        private static LocalMessageRespository _instance;

        public static LocalMessageRespository GetInstance()
        {
            // Created lazily on first call and then shared.
            return _instance ?? (_instance = new LocalMessageRespository());
        }

        private LocalMessageRespository()
        {
            var ioc = Evritra.Modern.Utilities.Patterns.Ioc.InstanceContainer.GetInstance();
            _configAgent = ioc.Resolve<Config.IConfigAgent>();
            _machineInformationAgent = ioc.Resolve<IMachineInformationAgent>();
        }

        

        /// <summary>
        /// Only digests named in the current configuration, for the current locale and country, are
        /// read, so files left over from other settings are ignored. Any exception, such as a
        /// configuration lookup that throws or a null digest list, is logged and an empty list is
        /// returned.
        /// </summary>
        public async Task<System.Collections.Generic.IEnumerable<Message>> GetAllMessagesAsync()
        {
            try
            {
                var digestNameList = new System.Collections.Generic.List<string>();
                var config = await _configAgent.GetConfigurationAsync();
                var machineInfo = await _machineInformationAgent.GetSystemInformationAsync();
                foreach (var digest in config.CloudConfiguration.CmsDigests)
                {
                    // Null digests and blank names are skipped instead of producing a hash.
                    if (!string.IsNullOrWhiteSpace(digest?.Name))
                    {
                        Logger.Log(Logger.LogSeverity.Verbose, "Digest Name added to Digest List" + digest.Name);
                        // Must match the URL format in OnlineMessageUpdater.UpdateDigestAsync
                        // character for character, or the hash differs and the saved file is never
                        // found.
                        string hashedName = SHA256Wrapper.GetSha256Hash($"{digest.Name}?lang={machineInfo.Locale}&geo={machineInfo.CountryCode}&getall=true");
                        digestNameList.Add(hashedName + ".json");
                    }
                }

                return GetMessageCollection(digestNameList, config);
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "LocalMessageRepository: exception trying to get the list of acceptable digest names");
            }

            return new System.Collections.Generic.List<Message>();
        }



        /// <summary>
        /// Reads and verifies every digest again on each call. A message whose Id is Guid.Empty
        /// never matches, so asking for Guid.Empty always returns null. When several digests carry
        /// the same Id, the first match wins.
        /// </summary>
        public async Task<Message> GetMessageAsync(Guid messageId)
        {
            var allMessages = await GetAllMessagesAsync();
            return allMessages?.FirstOrDefault(msg => Guid.Empty != msg.Id && msg.Id == messageId);
        }


        /// <summary>
        /// Copies the file into the Msgs folder, overwriting a file of the same name. A non-empty
        /// newFileName gets ".json" appended, so "promo" becomes "promo.json"; otherwise the source
        /// name is kept. Returns false for a null or missing file or on any exception.
        /// </summary>
        public bool AddMessageFile(FileInfo file, string newFileName = "")
        {
            if (file == null || !file.Exists)
            {
                return false;
            }

            try
            {
                var targetDirectory = new DirectoryInfo(GetPathToMessageFiles());

                if (!targetDirectory.Exists)
                {
                    targetDirectory.Create();
                }

                string fileName;
                if (!string.IsNullOrEmpty(newFileName))
                {
                    fileName = newFileName + ".json";
                }
                else
                {
                    fileName = file.Name;
                }
                file.CopyTo(Path.Combine(targetDirectory.FullName, fileName), true);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception occurs while AddMessageFile. ErrMsg: " + ex.Message);
            }

            return false;
        }


        /// <summary>
        /// Makes the same copy as AddMessageFile on a background task, but a non-empty newFileName
        /// gets ".xml" appended instead of ".json". A null or missing file becomes a caught
        /// exception, so the task returns false rather than faulting.
        /// </summary>
        public Task<bool> AddMessageFileAsync(FileInfo file, string newFileName = "")
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    if (file == null || !file.Exists)
                    {
                        throw new ArgumentNullException("file is null or invalid");
                    }

                    var targetDirectory = new DirectoryInfo(GetPathToMessageFiles());

                    if (!targetDirectory.Exists)
                    {
                        targetDirectory.Create();
                    }

                    string fileName = string.Empty;

                    if (!string.IsNullOrEmpty(newFileName))
                    {
                        fileName = newFileName + ".xml";
                    }
                    else
                    {
                        fileName = file.Name;
                    }
                    file.CopyTo(Path.Combine(targetDirectory.FullName, fileName), true);
                    
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Log(ex,
                        "LocalMessageRepository: AddMessageFileAsync exception thrown trying to add " + file?.Name + " to the local repository");
                }
                
                return false;
            });
        }

        /// <summary>
        /// Always completes with false and changes nothing on disk.
        /// </summary>
        public Task<bool> RemoveMessageAsync(Guid messageId)
        {
            return Task.Factory.StartNew(() =>
            {
                return false;
            });
        }


        /// <summary>
        /// Copies the file into the Digest subfolder under its own name, overwriting an older copy
        /// of the same digest. The source file stays in place until the updater clears the temp
        /// folder.
        /// </summary>
        public Task<bool> AddDigestFileAsync(FileInfo file)
        {
            return Task.Factory.StartNew(() =>
            {
                try
                {
                    if (file == null || !file.Exists)
                    {
                        throw new ArgumentNullException("file is null or invalid");
                    }

                    var targetDirectory = new DirectoryInfo(GetPathToDigestFiles());

                    if (!targetDirectory.Exists)
                    {
                        targetDirectory.Create();
                    }

                    file.CopyTo(Path.Combine(targetDirectory.FullName, file.Name), true);

                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Log(ex,
                        "LocalMessageRepository: AddDigestFileAsync exception thrown trying to add " + file?.Name + " to the local repository");
                }

                return false;
            });
        }

        /// <summary>
        /// Looks for "&lt;digestId&gt;.xml" in the Msgs folder, not the Digest subfolder, and
        /// deletes it. A missing file or a failed delete is logged and gives false.
        /// </summary>
        public Task<bool> RemoveDigestAsync(Guid digestId)
        {
            return Task.Factory.StartNew(() =>
            {
                var file = new FileInfo(Path.Combine(GetPathToMessageFiles(), digestId + ".xml"));
                try
                {
                    if (file == null || !file.Exists)
                    {
                        throw new ArgumentNullException("file is null or invalid");
                    }
                    file.Delete();
                    return true;
                }
                catch (Exception ex)
                {
                    Logger.Log(ex,
                        "LocalMessageRepository: AddDigestFileAsync exception thrown trying to remove " + file?.Name + " from the local repository");
                }

                return false;
            });
        }

        /// <summary>
        /// Wraps GetMessagesCollection so that any exception is logged and an empty list is
        /// returned instead.
        /// </summary>
        private System.Collections.Generic.IEnumerable<Message> GetMessageCollection(System.Collections.Generic.List<string> digestNameList, PluginConfiguration config)
        {
            var messages = new System.Collections.Generic.List<Message>();
            try
            {
                var localMessages = GetMessagesCollection(digestNameList, config);
                Logger.Log(Logger.LogSeverity.Verbose, string.Format("DigestList count {0}",  localMessages.Count()));

                if (localMessages == null || !localMessages.Any())
                {
                    Logger.Log(Logger.LogSeverity.Verbose, "LocalMessageRepo: Unable to locate any digest files");
                }
                else
                {
                    messages.AddRange(localMessages);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex, "LocalMessageRepo: error while processing local message files");
            }

            return messages;
        }

        /// <summary>
        /// Get CmsMessages from the signed local digest files.
        /// </summary>
        /// <param name="digestNameList"></param>
        /// <returns></returns>
        private static System.Collections.Generic.IEnumerable<Message> GetMessagesCollection(System.Collections.Generic.List<string> digestNameList, PluginConfiguration config)
        {
            var digestMessages = new System.Collections.Generic.List<Message>();

			// Without a public key no digest can be verified, so nothing is read.
			if (string.IsNullOrEmpty(config?.CloudConfiguration?.MessagePublicKey))
            {
                Logger.Log(Logger.LogSeverity.Warning, "Skip GetMessagesCollection since MessagePublicKey is null or empty.");
                return digestMessages;
            }

            // Files are checked one at a time. A missing file, bad JSON, a failed signature or a
            // null Messages array causes that file to be skipped while the others are still read.
            // Messages are not de-duplicated across digests.
            foreach (var digestName in digestNameList)
            {
                try
                {
                    // The signature is checked again on every read, so a file changed after
                    // download no longer contributes messages.
                    var response = File.ReadAllText(Path.Combine(GetPathToDigestFiles(), digestName));
                    var cmsMessageDigest = response.FromJson<CmsMessageDigest>();
                    
                    if (JwtHelper.IsJsonSigned(cmsMessageDigest.Payload.Metadata.Token, cmsMessageDigest.Payload.Issuer, cmsMessageDigest.Payload.Audience, config.CloudConfiguration.MessagePublicKey))
                    {
                        // The messages live inside the token's payload, which is decoded and
                        // deserialized as CmsDigestPayload.
                        var digestPayload = JwtHelper.Decode(cmsMessageDigest.Payload.Metadata.Token).FromJson<CmsDigestPayload>();
                        if (digestPayload.Messages.Length > 0)
                            digestMessages.AddRange(digestPayload.Messages);
                    }
                }
                catch (Exception ex)
                {
                    Logger.Log(ex, "LocalMessageRepo: Unable to get digest object from " + digestName);
                }
            }

            Logger.Log(Logger.LogSeverity.Verbose, $"Local message count: {digestMessages.Count}");

            return digestMessages;

        }


        /// <summary>
        /// Reads a file holding a single Message as JSON; any read or parse failure is logged and
        /// gives null.
        /// </summary>
        private static Message GetMessage(FileInfo file)
        {
            try
            {
                var reader = File.ReadAllText(file.FullName);
                return reader.FromJson<Message>();
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Error, "Exception while GetNewMessage(" + file.FullName + "). ErrMsg: " + ex.Message);
            }

            return null;
        }

        /// <summary>
        /// Returns a list of zero or one message, depending on whether GetMessage succeeded.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Message> GetMessageListFromFile(FileInfo file)
        {
            var list = new System.Collections.Generic.List<Message>();

            var message = GetMessage(file);

            if (message != null)
            {
                list.Add(message);
            }
            else
            {
                Logger.Log(Logger.LogSeverity.Info, "LocalMessageRepo : Unable to get message object from message digest file as well.");
            }

            return list;
        }

        public static System.Collections.Generic.IEnumerable<Message> GetLooseMessage(FileInfo file)
        {
            return GetMessageListFromFile(file);
        }

        /// <summary>
        /// config.xml is kept here as well (see ConfigAgent.GetPathToConfigFile).
        /// </summary>
        public static string GetPathToDigestFiles()
        {
            return Path.Combine(GetPathToMessageFiles(), "Digest");
        }

        public static string GetPathToMessageFiles()
        {
            // Per-user folder under local application data; the Digest and config paths are built
            // from it.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Evritra", "ImController", "PluginData", "GenericMessagingPlugin", "Msgs");
        }

        private static string GetPathToTemp()
        {
            // %temp% is expanded from the current process environment, so the folder follows the
            // running user.
            return Path.Combine(Path.GetTempPath(), "MessagingPlugin", "temp");
        }

        public static string GetPathToTempDigestFiles()
        {
            return GetPathToTemp();
        }

        public static string GetPathToTempConfigFile()
        {
            // A subfolder of the temp digest folder, so ClearTempFolder's recursive delete removes
            // it too.
            return Path.Combine(GetPathToTemp(), "digest");
        }
    }
}
