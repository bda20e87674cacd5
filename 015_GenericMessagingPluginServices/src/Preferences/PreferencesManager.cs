/*
 * Builds and stores per-application category preferences for a messaging plugin. The categories
 * for an app come from the plugin configuration, and each one gets a value and a managed flag. A
 * non-Unknown policy value wins over a non-Unknown user value, and with neither the value is
 * Unknown. Display text comes from the configuration's localization list, using the request
 * language or else the machine locale. Reads go through GetAppCategoryValuesAsync, which
 * GetMessagingPreferenceAsync wraps to turn Unknown into Enable. Writes go through
 * SetPreferenceAsync, which stores only categories that are in the config and have no non-Unknown
 * policy, and records each change as a telemetry event with its prior stored value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Commands;
using GenericMessagingPlugin.Services.Repositories;
using GenericMessagingPlugin.Services.Repositories.Config;
using GenericMessagingPlugin.Shared;
using Evritra.Modern.Utilities.Services.Logging;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences;
using GenericMessagingPlugin.Services.Repositories.Preference;
using Evritra.Modern.CoreTypes.Contracts.SystemInformation;

namespace GenericMessagingPlugin.Services.Preferences
{
    public class PreferencesManager
    {
        #region fields

        /// <summary>
        /// All five agents are set once by the constructor, which rejects any null, so the methods
        /// below use them without null checks.
        /// </summary>
        private readonly IPolicyAgent _policyAgent;

        private readonly IUserPreferenceAgent _userPreferenceAgent;

        private readonly IMachineInformationAgent _machineInfoAgent;

        private readonly IConfigAgent _configAgent;

        private readonly IMessagePreferenceAgent _msgPreferenceAgent;

        #endregion //fields;

        #region ctor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="policyAgent">Instance of policy agent</param>
        /// <param name="userPrefAgent">Instance of user preference agent</param>
        /// <param name="machineInfoAgent">Instance of machine information agent</param>
        /// <param name="configAgent">Instance of config agent</param>
        /// <param name="msgPreferenceAgent">Instance of message preference agent</param>
        public PreferencesManager(IPolicyAgent policyAgent, IUserPreferenceAgent userPrefAgent, IMachineInformationAgent machineInfoAgent, IConfigAgent configAgent, IMessagePreferenceAgent msgPreferenceAgent)
        {
            // One combined check: if any of the five agents is null, construction fails with a
            // single ArgumentNullException before any field is assigned.
            if ((policyAgent == null) || (userPrefAgent == null) || (machineInfoAgent == null) || (configAgent == null) || (msgPreferenceAgent == null))
            {
                throw new ArgumentNullException("PreferencesManager: Argument is null.");
            }

            _policyAgent = policyAgent;
            _userPreferenceAgent = userPrefAgent;
            _machineInfoAgent = machineInfoAgent;
            _configAgent = configAgent;
            _msgPreferenceAgent = msgPreferenceAgent;
        }
        #endregion //Ctor

        #region API
        /// <summary>
        /// Gets the application category preferences and returns the same
        /// </summary>
        /// <param name="appId">Application Id</param>
        /// <param name="lang">Language</param>
        /// <returns>Returns Categories</returns>
        public async Task<List<CategoryGetPreference>> GetAppCategoryValuesAsync(string appId, string lang)
        {
            // Callers always get a list back: empty for a blank app id, and also empty when the
            // config has no categories for the app.
            var resultCategories = new List<CategoryGetPreference>();
            if (string.IsNullOrWhiteSpace(appId))
            {
                return resultCategories;
            }

            // The configuration is loaded once here and passed to both the category lookup and the
            // localization step, so a single call works from one snapshot of the config.
            PluginConfiguration config = await _configAgent.GetConfigurationAsync();
            var appCategoryList = await GetCategoryByAppFromConfigAsync(appId, config);

            //Get the policies of the particular application from registry.
            var appCategoryPolicyList = await _policyAgent.GetAppCategoryPoliciesAsync(appId);
            // Unlike the policy lookup, user preferences are read synchronously; both lists are
            // matched later by CategoryId.
            var appCategoryUserList = _userPreferenceAgent.GetAppCategoryPreferences(appId);
            // Null when the config or its localization list is null; GetLocalizationAsync then
            // returns an empty preference rather than skipping the category.
            List<Text> localizationList = config?.LocalizationList?.ToList();

            // Initialize the preference with the details in config file, then get and override the values from the
            // registry accordingly for the following two reasons:
            // 1. policies are not present for pymk by default.
            // 2. user might change the preference before policy was set, this should be overriden with policy data when set.
            foreach (Category category in appCategoryList)
            {
                // One output entry per config category, keyed by its CategoryId; its value and
                // localized text are filled in below.
                var preference = new CategoryGetPreference() { CategoryId = category.CategoryId };

                //Get the localized strings for this category.
                var localizedPreference = await GetLocalizationAsync(appId, category.CategoryId, lang, localizationList);
                // GetLocalizationAsync returns null only when its lookup throws, so in practice a
                // category is dropped from the result only in that case. Missing strings still
                // give a non-null preference with null display fields.
                if (localizedPreference != null)
                {
                    preference.DisplayName = localizedPreference.DisplayName;
                    preference.DisplayDescription = localizedPreference.DisplayDescription;

                    try
                    {
                        // If several policy or user entries share a CategoryId, only the first of
                        // each is used.
                        var policyInfo = appCategoryPolicyList?.FirstOrDefault(x => x.CategoryId == category.CategoryId);
                        var userInfo = appCategoryUserList?.FirstOrDefault(x => x.CategoryId == category.CategoryId);
                        // Precedence example: policy Disable and user Enable gives Disable with
                        // IsManaged true. Policy Unknown and user Enable gives Enable with
                        // IsManaged false. With neither known, the value is Unknown.
                        if (policyInfo != null && policyInfo.Value != Preference.Unknown)
                        {
                            preference.Value = policyInfo.Value;
                            preference.IsManaged = true;                        
                        }               
                        else if (userInfo != null && userInfo.Value != Preference.Unknown)
                        {
                            preference.Value = userInfo.Value;
                            preference.IsManaged = false;     
                        }
                        else
                        {
                            // Unknown - is not honored.
                            preference.Value = Preference.Unknown;
                            preference.IsManaged = false;
                        }
                    }
                    catch (Exception e)
                    {
                        // The exception is logged and the entry is still added, keeping whatever
                        // Value and IsManaged it had before the failing step.
                        Logger.Log(e, "PreferencesManager: Attempting to determine the enablement status of a category");
                    }

                    resultCategories.Add(preference);
                }
            }       

            return resultCategories;
        }

        /// <summary>
        /// Gets requested application message preferences async and returns the same
        /// </summary>
        /// <param name="messagingPreferenceRequest">Request</param>
        /// <returns>Messaging Preference Response</returns>
        public async Task<MessagingPreferenceGetResponse> GetMessagingPreferenceAsync(MessagingPreferenceGetRequest messagingPreferenceRequest)
        {
            var messagingPreferenceResponse = new MessagingPreferenceGetResponse();
            // A null request or empty AppId returns a response with no AppPreference set. This is
            // not null; null is kept for the exception path below.
            if (messagingPreferenceRequest == null || string.IsNullOrEmpty(messagingPreferenceRequest.AppId))
            {
                return messagingPreferenceResponse;
            }

            try
            {
                // Composing into response object
                var appPreference = new ApplicationPreference() { AppId = messagingPreferenceRequest.AppId };

                // Reuses the category resolution above, so policy-over-user precedence and
                // localization apply here too.
                var msgStatusInfo = await GetAppCategoryValuesAsync(appPreference.AppId, messagingPreferenceRequest.lang);

                // With no categories for the app, the response still carries an
                // ApplicationPreference with just the AppId and no CategoryList assigned.
                if (msgStatusInfo != null && msgStatusInfo.Any())
                {
                    //Telemetry Change: Change value (Preference.Unknown) to (Preference.Enable) if a category is present in config but not in store due to the fact 
                    //that an insider might have an early version of store which does not have pymk in the store but are able to receive pymk with the updated config.
                    msgStatusInfo.Where(x => x.Value == Preference.Unknown).ToList().ForEach(s => s.Value = Preference.Enable);
                    
                    appPreference.CategoryList = new CategoryGetPreference[0];
                    appPreference.CategoryList = msgStatusInfo.ToArray();
                }

                messagingPreferenceResponse.AppPreference = appPreference;

                return messagingPreferenceResponse;
            }
            catch (Exception e)
            {
                // Returning null here lets callers tell a failed lookup apart from an app with no
                // preferences.
                Logger.Log(e, $"PreferencesManager: Exception while getting message preference for application name: {messagingPreferenceRequest.AppId}");
                return null;
            }
        }

        /// <summary>
        /// Always returns a list, possibly empty: on a null config, a config with no categories, or
        /// any exception while filtering.
        /// </summary>
        private async Task<IEnumerable<Category>> GetCategoryByAppFromConfigAsync(string appId, PluginConfiguration pluginConfig)
        {
            var appCategoryList = new List<Category>();
            try
            {
                // A passed-in configuration is reused; only a null argument triggers a fresh load.
                // SetPreferenceAsync passes null to force that load.
                var pluginConfiguration = pluginConfig ?? await _configAgent.GetConfigurationAsync();
                if (pluginConfiguration == null)
                {
                    Logger.Log(Logger.LogSeverity.Error, @"PreferencesManager: Config file not exists!");
                    return appCategoryList;
                }

                if (pluginConfiguration.CategoryList == null || !pluginConfiguration.CategoryList.Any())
                {
                    Logger.Log(Logger.LogSeverity.Info, @"PreferencesManager: No categories found in request!");
                    return appCategoryList;
                }

                //Get the prefereces from config which has the AppId equal to the plugin requested AppId.
                appCategoryList = pluginConfiguration.CategoryList.Where(x => !string.IsNullOrEmpty(x.AppId) &&
                                                                         x.AppId.Equals(appId, StringComparison.InvariantCultureIgnoreCase)).ToList();
            }
            catch (Exception eg)
            {
                Logger.Log(Logger.LogSeverity.Warning, $"Exception while GetCategoryByAppFromConfigAsync. ErrMsg: {eg.Message}");
            }

            return appCategoryList.ToList();
        }

        /// <summary>
        /// Writes one category's choice for an app and returns the store's result; a null category
        /// writes nothing and returns false.
        /// </summary>
        private bool UpdateUserPreference(string appId, CategorySetPreference category)
        {
            if (category == null)
            {
                return false;
            }

            var preferenceItem = new PreferenceItem { AppID = appId };
            // The stored value is read before the write so the telemetry event can report the
            // change as a prior value and a new one.
            Preference original=GetOriginalCategoryPreference(appId, category.CategoryId);
            preferenceItem.Type = category.CategoryId;
            // Only Enable is stored as 1. Disable and Unknown are both stored as 0, which
            // GetOriginalCategoryPreference later reads back as Disable.
            preferenceItem.IsEnabled = (category.Value == Preference.Enable) ? 1 : 0;

            bool result = _msgPreferenceAgent.AddToPreference(preferenceItem);

            // The telemetry event is logged whether or not AddToPreference succeeded.
            var telemetryEvent = Shared.Telemetry.EventFactory.CreateMessagePreferenceActionEvent(appId, category.CategoryId,original,category.Value);
            Shared.Telemetry.EventLogger.GetInstance().Log(telemetryEvent);

            return result;
        }

        /// <summary>
        /// Sets the Application message preferences
        /// </summary>
        /// <param name="request">Request</param>
        /// <returns>Session Request Result</returns>
        public async Task<MessageRequestResult> SetPreferenceAsync(MessagingPreferenceSetRequest request)
        {
            var response = new MessageRequestResult();
            try
            {
                // Requires a request with an AppId and at least one category; otherwise it returns
                // Fail without touching config, policy or storage.
                if (request != null && !string.IsNullOrEmpty(request.AppId) &&
                    request.CategoryList != null && request.CategoryList.Any())
                {

                    string appId = request.AppId;

                    //Update to the persistent storage - Memory Mapped file, only if allowed as per policy and the category is valid as per config.
                    var requestedCategoryList = request.CategoryList;

                    // Passing null makes the lookup load the configuration itself. An app with no
                    // config categories fails before any policy lookup.
                    var appCategoryList = await GetCategoryByAppFromConfigAsync(appId, null);                   

                    if (appCategoryList== null || !appCategoryList.Any())
                    {
                        Logger.Log(Logger.LogSeverity.Info, "PreferencesManager: No categories found for " + appId + " in config!");
                        response.Result = Result.Fail;
                        response.Description = $"No categories found for {appId} in config!";
                        return response;
                    }

                    //Get the application category policies
                    var appCategoryPolicyList = await _policyAgent.GetAppCategoryPoliciesAsync(appId);

                    // Track whether if there are any failure to return description if there is failure
                    var isInConfigAndPolicy = false;

                    // Each requested category is handled on its own. Categories missing from the
                    // config or held by a policy are logged and skipped, and the rest are still
                    // written.
                    foreach (var categoryPref in requestedCategoryList)
                    {
                        var category = appCategoryList.FirstOrDefault(x => x.CategoryId == categoryPref.CategoryId);
                        if (category != null)
                        {
                            //Check whether the category is allowed as per policy.
                            if (appCategoryPolicyList.FirstOrDefault(x => x.CategoryId == category.CategoryId && x.Value != Preference.Unknown) == null)
                            {
                                if (UpdateUserPreference(appId, categoryPref))
                                {
                                    Logger.Log(Logger.LogSeverity.Info, "PreferencesManager: Successfully updated preference: " + categoryPref.CategoryId + "!");
                                    // One successful write is enough for the whole request to
                                    // report Success. For example, with categories A and B, if A
                                    // is blocked by policy and B is stored, the result is Success.
                                    isInConfigAndPolicy = true;
                                }
                                else
                                {
                                    Logger.Log(Logger.LogSeverity.Info, "PreferencesManager: Not able to update preference: " + categoryPref.CategoryId + "!");
                                }
                            }
                            else
                            {
                                Logger.Log(Logger.LogSeverity.Info, "PreferencesManager: Unsuccessful : AD policy set for preference: " + categoryPref.CategoryId + "!");
                            }
                        }
                        else
                        {
                            //Category not available in config is considered as an invalid category.
                            Logger.Log(Logger.LogSeverity.Info, "PreferencesManager: Unsuccessful : category not found in config file: " + categoryPref.CategoryId + "!");
                        }
                    }

                    // If all set, return result.
                    if (isInConfigAndPolicy)
                    {
                        response.Result = Result.Success;
                        response.Description = $"Successfully updated user preferences for application {appId}";
                    }
                    else
                    {
                        // Reached when no requested category was written, whether all were unknown
                        // to the config, all were blocked by policy, or every store write returned
                        // false.
                        response.Result = Result.Fail;
                        response.Description = $"User preferences not updated for application: {appId}. " +
                                               $"Reason: Either invalid category or AD policy set for preference";
                    }
                }
                else
                {
                    response.Result = Result.Fail;
                    response.Description = $"Unsuccessful : Invalid request or no category found for application {request?.AppId ?? "NULL"} to set user preferences";
                }
            }
            catch (Exception exception)
            {
                Logger.Log(Logger.LogSeverity.Error, $"Exception while SetPreferenceAsync. ErrMsg: {exception.Message}");
                // Exceptions become Result.Exception rather than Fail, and the description uses
                // "NULL" when the request or its AppId is null.
                response.Result = Result.Exception;
                response.Description = $"Exception occured while trying to set user preferences for application {request?.AppId ?? "NULL"}";
            }

            return response;
        }


        // Always returns 0,1,2 (Preference.Unknown, Preference.Enable, Preference.Disable). 2 means Preference.Disable.
        private Preference GetOriginalCategoryPreference(string appId, string categoryId)
        {
            // Stays Unknown when the store has no entry for this app and category.
            Preference result = Preference.Unknown;

            // The category match uses exact, case-sensitive string equality on Type, unlike the
            // case-insensitive AppId match against the config.
            var preferenceItems = _msgPreferenceAgent.GetPreferencesByApp(appId).Where(p=>p.Type==categoryId);

            if(preferenceItems!=null && preferenceItems.Any())
            {
                // Only the first matching stored item counts. An IsEnabled of 1 maps to Enable,
                // and any other value maps to Disable.
                result = preferenceItems.FirstOrDefault().IsEnabled == 1 ? Preference.Enable : Preference.Disable;
            }

            return result;
        }

        /// <summary>
        /// Returns an empty preference when there is no localization data or no usable locale, a
        /// filled one when the lookups run, and null only if a lookup throws.
        /// </summary>
        private async Task<CategoryGetPreference> GetLocalizationAsync(string appId, string categoryId, string lang, List<Text> localizationList)
        {
            var preference = new CategoryGetPreference();

            if (localizationList == null || !localizationList.Any())
            {
                return preference;
            }

            string locale = lang;

            // An explicit language always wins. The machine locale is fetched only when lang is
            // null or empty, and this costs an extra async call for each category.
            if (string.IsNullOrEmpty(locale))
            {
                MachineInformation machineInformation = await _machineInfoAgent.GetSystemInformationAsync();
                locale = machineInformation?.Locale;
            }

            // Covers a whitespace-only lang as well as a missing machine locale; the category is
            // then shown without display text.
            if (string.IsNullOrWhiteSpace(locale))
            {
                Logger.Log(Logger.LogSeverity.Info, "PreferencesManager: Received invalid language code :" + locale + " while retrieving localized category information.");
                return preference;
            }

            try
            {
                //Name
                preference.DisplayName = localizationList.FirstOrDefault(x => x.AppId == appId && x.Lang == locale && x.Id == "Category.Name." + categoryId)?.Data;

                //Description
                preference.DisplayDescription = localizationList.FirstOrDefault(x => x.AppId == appId && x.Lang == locale && x.Id == "Category.Description." + categoryId)?.Data;

                Logger.Log(Logger.LogSeverity.Info, "PreferencesManager: Successfully retrieved localized category: " + categoryId + " Preference Name: " + preference.DisplayName + " and Description: " + preference.DisplayDescription + ".");
            }
            catch (Exception)
            {
                Logger.Log(Logger.LogSeverity.Error, "PreferencesManager: Exception while retrieving localized category: " + categoryId + " .");
                // Null makes GetAppCategoryValuesAsync leave this category out of its result
                // entirely.
                return null;
            }

            return preference;
        }
        #endregion //API
    }
}
