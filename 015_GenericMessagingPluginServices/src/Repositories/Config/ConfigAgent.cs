/*
 * Supplies the plugin configuration and caches it in a static field after the first successful
 * load. On the first call it reads config.xml from the digest folder. If the file is absent, it
 * first asks ConfigurationUpdater to update. The file is accepted only when XMLValidator reports
 * it signed and it parses, and is then deserialized into PluginConfiguration. When nothing valid
 * is found it throws FileNotFoundException rather than returning null.
 */
using GenericMessagingPlugin.Shared;
using Evritra.Modern.ImController.ImClient;
using Evritra.Modern.Utilities.Services;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.Utilities.Services.Wrappers.Settings;
using System;
using System.IO;
using System.Threading.Tasks;
using System.Xml;

namespace GenericMessagingPlugin.Services.Repositories.Config
{
    public class ConfigAgent : IConfigAgent
    {
        /// <summary>
        /// Static cache: once set, the configuration is never reloaded for the life of the process,
        /// even if config.xml changes. A failed load leaves it null, so the next call tries again.
        /// </summary>
        private static PluginConfiguration _config;

        private static ConfigAgent _instance;

        private ConfigAgent() { }

        public static ConfigAgent GetInstance()
        {
            return _instance ?? (_instance = new ConfigAgent());
        }

        public async Task<PluginConfiguration> GetConfigurationAsync()
        {
            try
            {
                if (_config == null)
                {
                    string configFileLocation = ConfigAgent.GetPathToConfigFile();
                    Logger.Log(Logger.LogSeverity.Verbose, "Config File Location " + configFileLocation);
                    // A missing file triggers ConfigurationUpdater.UpdateAsync, and the file's
                    // existence is checked again afterwards.
                    if (!File.Exists(configFileLocation))
                    {
                        Logger.Log(Logger.LogSeverity.Verbose, "To call Update Async method");
                        await ConfigurationUpdater.GetInstance().UpdateAsync();
                    }

                    if (File.Exists(configFileLocation))
                    {
                        Logger.Log(Logger.LogSeverity.Verbose, "Config File exists");
                        // PreserveWhitespace keeps the document content exactly as signed. XML
                        // signature verification hashes that exact content, so normalized
                        // whitespace could make a signed file fail the check.
                        XmlDocument document = new XmlDocument { PreserveWhitespace = true };
                        document.Load(configFileLocation);

                        bool isSecurityDisabled = false;
                        Logger.Log(Logger.LogSeverity.Verbose, $"Value of IS Security Disabled {isSecurityDisabled}");
                        Logger.Log(Logger.LogSeverity.Verbose, $"Is XML Signed {XMLValidator.IsXmlSigned(document)}");
                        // An unsigned or unparsable file is ignored, leaving _config null and
                        // leading to the exception below.
                        if (XMLValidator.IsXmlSigned(document)
                        && !string.IsNullOrEmpty(document.OuterXml) && 
                            XMLValidator.TryParseXml(document.OuterXml))
                        {
                            _config = Serializer.Deserialize<PluginConfiguration>(document.OuterXml);
                        }
                    }
                }

                if (_config == null)
                {
                    Logger.Log(Logger.LogSeverity.Info, "Unable to locate valid config file on disk");
                    throw new FileNotFoundException("Unable to get config file");
                }

                return _config;
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static string GetPathToConfigFile()
        {
            // config.xml sits in the same Digest folder as the downloaded digests.
            return Path.Combine(Messages.LocalMessageRespository.GetPathToDigestFiles(), "config.xml");
        }
    }
}
