/*
 * Reads the messaging plugin's settings once and answers questions about them for the rest of the
 * process. The lazily created singleton loads the shared subscription XML, picks the Package named
 * GenericMessagingPlugin and deserializes its setting list into a cache. It then builds the UI
 * template list from that cache and uses it to replace the default one-page and two-page message
 * IDs. IsPromotionsEnabled, GetNewWindowsVersionFilter and GetProtocolWhiteList filter the cache
 * by key; the first also scores each candidate against the machine information file and keeps the
 * best match. Constructor failures are logged and leave the cache null, so later queries return
 * their defaults. CurrentPageNumber is kept here too, as mutable state shared with the
 * notification responder.
 */
namespace SLRecs
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;
    using Evritra.Modern.CoreTypes.Contracts.SystemInformation;
    using Evritra.Modern.CoreTypes.Models.Subscription;
    using Evritra.Modern.Utilities.Services;
    using Evritra.Modern.Utilities.Services.Logging;

    public class SLRecsSettingsAgent
    {
        /// <summary>
        /// Loaded on first use by GetSubscriptionFile and kept for the life of the instance.
        /// </summary>
        private XmlDocument _cachedSubscriptionFile;
        /// <summary>
        /// Settings from the plugin package. Null when construction fails before it is assigned,
        /// which GetAppSettings treats as an empty set.
        /// </summary>
        private readonly List<AppSetting> _cachedAppSettings;

        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance once, on the first GetInstance
        /// call, even under concurrent calls.
        /// </summary>
        private static readonly Lazy<SLRecsSettingsAgent> Instance = new Lazy<SLRecsSettingsAgent>(() => new SLRecsSettingsAgent());

        /// <summary>
        /// Defaults for the two-page and one-page IDs, replaced by InitializeSLRecsMsgId when a
        /// template named bsvar2 or bsvar1, respectively, exists. The third ID below is get-only
        /// and never replaced.
        /// </summary>
        private Guid SLRecsTwoPageMsgId { get; set; } = new Guid("6EF1E2EA-680E-4638-9E39-83A0C89D99B3");

        private Guid SLRecsOnePageMsgId { get; set; } = new Guid("79EA4C1E-FDE5-4318-AB47-25F85C600C89");

        public Guid SLRecsOnePageNoVantageMsgId { get; } = new Guid("811579F1-7D52-4DA9-B9EE-66794329E198");

        public static SLRecsSettingsAgent GetInstance()
        {
            return Instance.Value;
        }

        private SLRecsSettingsAgent()
        {
            try
            {
                // Throws if the subscription file or the package is missing; the catch below then
                // leaves the cache null and SupportedUiTemplates unset.
                var ser = Serializer.Deserialize<Package>(GetPackage("GenericMessagingPlugin").OuterXml);
                _cachedAppSettings = ser.SettingList.ToList();
                // Templates must be built before the message IDs are looked up, since
                // InitializeSLRecsMsgId reads SupportedUiTemplates.
                this.InitializeSupportedUiTemplates();
                this.InitializeSLRecsMsgId("bsvar1");
                this.InitializeSLRecsMsgId("bsvar2");
            }
            catch(Exception ex) 
            {
                Logger.Log(Logger.LogSeverity.Info, "Exception while constructor SLRecsSettingsAgent. ErrMsg: " + ex.Message);
            }
        }

        public bool IsPromotionsEnabled()
        {
            // Stays false when no setting has this key, the machine information is missing, no
            // setting matches the machine, or the chosen value is not a boolean string.
            // Boolean.TryParse accepts both 'True' and 'true'.
            bool result = false;

            try 
            {
                IEnumerable<AppSetting> appSettings = this.GetAppSettings(SLRecsConstants.PromotionsSettingsKey);
                MachineInformation machineInformation = GetMachineInformation();
                var mostApplicableSettings = GetMostApplicableSettings(appSettings, machineInformation);
                if (mostApplicableSettings != null)
                {
                    Boolean.TryParse(mostApplicableSettings.Value, out result);
                }
            }
            catch(Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Info, "Exception occurs in IsPromotionsEnabled. ErrMsg: " + ex.Message);
            }


            return result;
        }

        public Version GetNewWindowsVersionFilter()
        {
            try
            {
                // Takes the first setting with this key without machine matching; a missing or
                // unparseable value yields the fixed fallback version below.
                IEnumerable<AppSetting> appSettings = this.GetAppSettings(SLRecsConstants.NewWindowsVersionFilterSettingsKey);
                if (appSettings.Any())
                {
                    var tempVersionString = appSettings.First().Value;
                    Version version;
                    if (Version.TryParse(tempVersionString, out version))
                    {
                        return version;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Info, "Exception occurs in IsNewWindows. ErrMsg: " + ex.Message);
            }
            return new Version("10.0.21000.0000");
        }

        public List<string> GetProtocolWhiteList()
        {
            try
            {
                IEnumerable<AppSetting> appSettings = this.GetAppSettings(SLRecsConstants.ProtocolWhiteListSettingsKey);
                if (appSettings.Any())
                {
                    // Values are split on commas without trimming, so 'http, https' gives 'http'
                    // and ' https'.
                    var protocols = appSettings.First().Value;
                    return protocols.Split(',').ToList();
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Warning, "Exception occurs GetProtocolWhiteList. ErrMsg: " + ex.Message);
            }

            return new List<string>();
        }

        public bool IsSLRecsMessage(Guid msgId)
        {
            // True when the ID equals any of the three message IDs, including those replaced from
            // templates.
            return this.IsSLRecsOnePageMessage(msgId) || this.IsSLRecsTwoPageMessage(msgId) || this.IsSLRecsOnePageWithoutVantageMessage(msgId);
        }

        public bool IsSLRecsOnePageMessage(Guid msgId)
        {
            return msgId == this.SLRecsOnePageMsgId;
        }

        public bool IsSLRecsTwoPageMessage(Guid msgId)
        {
            return msgId == this.SLRecsTwoPageMsgId;
        }

        public bool IsSLRecsOnePageWithoutVantageMessage(Guid msgId)
        {
            return msgId == this.SLRecsOnePageNoVantageMsgId;
        }

        private MachineInformation GetMachineInformation()
        {
            // Null when the file is missing or fails to deserialize; GetMostApplicableSettings
            // then returns null and promotions read as disabled.
            MachineInformation machineInformation = null;
            try
            {
                if (File.Exists(SLRecsConstants.MachineInformationPath))
                {
                    machineInformation = Serializer.Deserialize<MachineInformation>(File.ReadAllText(SLRecsConstants.MachineInformationPath));
                }
            }
            catch (Exception ex)
            {
                Logger.Log(Logger.LogSeverity.Info, "Exception while GetMachineInformation. ErrMsg: " + ex.Message);
            }

            return machineInformation;
        }

        private AppSetting GetMostApplicableSettings(IEnumerable<AppSetting> listOfItems, MachineInformation machineInformation)
        {
            AppSetting mostApplicable = null;
            // A setting passes when every requirement it sets matches, and the highest count of
            // set requirements wins. OrderByDescending is stable, so ties keep list order. For
            // example, with machine country US, a setting requiring only Country=US scores 1,
            // while one requiring Country=US and a matching Brand scores 2 and is chosen. A
            // setting with no requirements matches with 0 and wins only when no matching setting
            // scores higher.
            if (listOfItems != null && listOfItems.Any() && machineInformation != null)
            {
                mostApplicable = listOfItems
                                   .Where(item => SLRecsSettingsAgent.GetRequirementScore(item, machineInformation).Item1)
                                   .OrderByDescending(item => SLRecsSettingsAgent.GetRequirementScore(item, machineInformation).Item2)
                                   .FirstOrDefault();
            }

            return mostApplicable;
        }

        /// Calculates the score of any given AppSettings item based on the MachineInformation that is supplied
        /// In this case the definition of score is the count of non-null requirements that completely match the equivelant MachineInformation
        /// Any non-match stops the evaluation and marks the item as not matching
        private static Tuple<bool, int> GetRequirementScore(AppSetting requirements, MachineInformation info)
        {
            // Blank strings and the Unknown enum values mean the setting places no requirement on
            // that property, and they add nothing to the score.
            int isNotNullCount = 0;
            bool isMatch = true;
            if (!string.IsNullOrWhiteSpace(requirements.Manufacturer))
            {
                if (requirements.Manufacturer.Equals(info.Manufacturer, StringComparison.OrdinalIgnoreCase))
                {
                    isNotNullCount++;
                }
                else isMatch = false;
            }

            if (isMatch && requirements.Brand != BrandType.Unknown)
            {
                if (requirements.Brand.Equals(info.Brand))
                {
                    isNotNullCount++;
                }
                else isMatch = false;
            }

            if (isMatch && !string.IsNullOrWhiteSpace(requirements.Country))
            {
                // Country is compared with the machine's CountryCode, and further down Language is
                // compared with its Locale, both ignoring case.
                if (requirements.Country.Equals(info.CountryCode, StringComparison.OrdinalIgnoreCase))
                {
                    isNotNullCount++;
                }
                else isMatch = false;
            }

            if (isMatch && !string.IsNullOrWhiteSpace(requirements.SubBrand))
            {
                // SubBrand, Family and Mtm allow '*' wildcards through DoesTextMatchWithWildcard;
                // for example, requirement 'abc*' matches machine value 'abcde'.
                if (SLRecsSettingsAgent.DoesTextMatchWithWildcard(requirements.SubBrand, info.SubBrand))
                {
                    isNotNullCount++;
                }
                else isMatch = false;
            }

            if (isMatch && !string.IsNullOrWhiteSpace(requirements.Family))
            {
                if (SLRecsSettingsAgent.DoesTextMatchWithWildcard(requirements.Family, info.Family))
                {
                    isNotNullCount++;
                }
                else isMatch = false;
            }

            if (isMatch && !string.IsNullOrWhiteSpace(requirements.Mtm))
            {
                if (SLRecsSettingsAgent.DoesTextMatchWithWildcard(requirements.Mtm, info.MTM))
                {
                    isNotNullCount++;
                }
                else isMatch = false;
            }

            if (isMatch && !string.IsNullOrWhiteSpace(requirements.Language))
            {
                if (requirements.Language.Equals(info.Locale, StringComparison.OrdinalIgnoreCase))
                {
                    isNotNullCount++;
                }
                else isMatch = false;
            }

            if (isMatch && requirements.EnclosureType != EnclosureType.Unknown)
            {
                if (requirements.EnclosureType.Equals(info.Enclosure))
                {
                    isNotNullCount++;
                }
                else isMatch = false;
            }

            return new Tuple<bool, int>(isMatch, isNotNullCount);
        }

        private static bool DoesTextMatchWithWildcard(string itemToMatch, string itemToEvaluate)
        {
            var result = false;
            // A blank pattern or a blank machine value never matches.
            if (string.IsNullOrWhiteSpace(itemToMatch))
            {
                result = false;
            }
            else if (string.IsNullOrWhiteSpace(itemToEvaluate))
            {
                result = false;
            }
            else
            {
                // Both values are trimmed of whitespace; without '*' the match is exact apart from
                // case.
                itemToMatch = itemToMatch.Trim();
                itemToEvaluate = itemToEvaluate.Trim();
                if (!itemToMatch.Contains("*"))
                {
                    if (itemToEvaluate.Equals(itemToMatch, StringComparison.OrdinalIgnoreCase))
                    {
                        result = true;
                    }
                }
                else if (itemToMatch.StartsWith("*") && itemToMatch.EndsWith("*"))
                {
                    if (itemToEvaluate.IndexOf(itemToMatch.Trim('*'), StringComparison.OrdinalIgnoreCase) >= 0)
                    {
                        result = true;
                    }
                }
                else if (itemToMatch.EndsWith("*"))
                {
                    if (itemToEvaluate.StartsWith(itemToMatch.TrimEnd('*'), StringComparison.OrdinalIgnoreCase))
                    {
                        result = true;
                    }
                }
                else if (itemToMatch.StartsWith("*"))
                {
                    if (itemToEvaluate.EndsWith(itemToMatch.TrimStart('*'), StringComparison.OrdinalIgnoreCase))
                    {
                        result = true;
                    }
                }
            }

            return result;
        }

        private XmlNode GetPackage(string packageName)
        {
            XmlNode result = null;
            XmlDocument subscriptionFile = this.GetSubscriptionFile();
            if (subscriptionFile != null)
            {
                // Selects the first Package element whose PackageInformation child has a name
                // attribute equal to packageName.
                result = subscriptionFile.SelectSingleNode("//Package[PackageInformation/@name='" + packageName + "']");
                if (result == null)
                {
                    // A missing package throws instead of returning null, which the constructor
                    // catches and logs.
                    throw new ArgumentException("Unable to locate package named " + packageName + " inside manifest");
                }
            }

            return result;
        }

        private XmlDocument GetSubscriptionFile()
        {
            if (this._cachedSubscriptionFile == null)
            {
                string text = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Evritra\\ImController\\ImControllerSubscription.xml";
                // A missing file throws and nothing is cached, so a later call checks the disk
                // again.
                if (!File.Exists(text))
                {
                    throw new FileNotFoundException("Subscription file not found at " + text);
                }

                // With no XmlResolver, external resources referenced from the file, such as DTDs
                // or entities, are not fetched while loading.
                XmlDocument xmlDocument = new XmlDocument
                {
                    XmlResolver = null
                };
                xmlDocument.Load(text);
                this._cachedSubscriptionFile = xmlDocument;
            }

            return this._cachedSubscriptionFile;
        }

        private IEnumerable<AppSetting> GetAppSettings(string key)
        {
            // Returns a deferred query over the cache, with keys compared ignoring case; callers
            // enumerate it each time they call Any or First.
            if (this._cachedAppSettings != null)
            {
                return
                    from x in this._cachedAppSettings
                    where x.Key.Equals(key, StringComparison.OrdinalIgnoreCase)
                    select x;
            }

            // An empty list instead of null lets callers call Any and enumerate without a null
            // check.
            return new List<AppSetting>();
        }

        private void InitializeSupportedUiTemplates()
        {
            var templates = new List<SLRecsUITemplate>();
            var uiTemplateSettings = this.GetAppSettings(SLRecsConstants.UITemplateSettingsKey);
            foreach (var uiTemplateSetting in uiTemplateSettings)
            {
                // Each value must split on '|' into exactly three parts: a GUID, a friendly name
                // and a version. Any other count is logged and skipped.
                var setting = uiTemplateSetting.Value.Split('|');
                if(setting.Length == 3)
                {
                    // new Guid throws on a first part that is not a GUID, which ends construction
                    // through the constructor's catch before SupportedUiTemplates is set.
                    var template = new SLRecsUITemplate()
                    {
                        MsgId = new Guid(setting[0]),
                        FriendlyName = setting[1]
                    };
                    // A non-integer version leaves versionInt at 0; for example, '3' gives 3 and
                    // 'x' gives 0.
                    int.TryParse(setting[2], out int versionInt);
                    template.Version = versionInt;
                    templates.Add(template);
                }
                else
                {
                    Logger.Log(Logger.LogSeverity.Info, "Wrong format for " + SLRecsConstants.UITemplateSettingsKey + ", " + uiTemplateSetting.Value);
                }
            }
            
            this.SupportedUiTemplates = new SlRecsSupportedUiTemplates()
            {
                UiTemplates = templates
            };
        }

        private void InitializeSLRecsMsgId(string friendlyName)
        {            
            // Lowercased so that the lowercase switch below also matches a name such as 'BSVAR1'.
            // The first template with that name supplies the ID, and if there is none the default
            // ID stays.
            friendlyName = friendlyName.ToLowerInvariant();
            var template = this.SupportedUiTemplates.UiTemplates.Where(x => x.FriendlyName.Equals(friendlyName, StringComparison.OrdinalIgnoreCase));
            if(template.Any())
            {
                switch(friendlyName)
                {
                    case "bsvar1":
                        this.SLRecsOnePageMsgId = template.First().MsgId;
                        break;
                    case "bsvar2":
                        this.SLRecsTwoPageMsgId = template.First().MsgId;
                        break;
                }
            }
        }

        /// <summary>
        /// DefaultValue is only metadata; the starting value 1 comes from the initializer. The
        /// notification responder reads and writes this value across calls through the singleton.
        /// </summary>
        [DefaultValue(1)]
        public uint CurrentPageNumber { get; set; } = SLRecsConstants.DefaultPageNumber;

        public SlRecsSupportedUiTemplates SupportedUiTemplates { get; private set; }

        /// <summary>
        /// The XML serialization attributes map a Package element whose SettingList child contains
        /// Setting elements, each read as an AppSetting.
        /// </summary>
        [Serializable]
        [XmlRoot("Package")]
        public sealed class Package
        {
            [XmlArray("SettingList")]
            [XmlArrayItem("Setting")]
            public AppSetting[] SettingList { get; set; }
        }
    }

}
