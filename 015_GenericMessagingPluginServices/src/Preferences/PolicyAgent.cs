/*
 * Builds a per-category preference list for one app from machine-wide policy values in the
 * registry. The key path is formatted with the app id, and the category list comes from the plugin
 * configuration supplied through IConfigAgent. A DisableAll value of 1 disables every category;
 * otherwise each category's own registry value decides, and categories without one are left
 * unmanaged.
 */
using Evritra.Modern.Utilities.Services.Wrappers.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GenericMessagingPlugin.Services.Repositories.Config;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences;
using Logger = Evritra.Modern.Utilities.Services.Logging.Logger;

namespace GenericMessagingPlugin.Services.Preferences
{
    internal class PolicyAgent : IPolicyAgent
    {
        #region Private Members

        /// <summary>
        /// The {0} placeholder is replaced with the app id in GetAppCategoryPoliciesAsync.
        /// </summary>
        public static string PrivacyPolicyRegistryKey = @"HKEY_LOCAL_MACHINE\Software\Policies\Evritra\{0}\Messaging";
        private static readonly string DisableAllValueName = "DisableAll";
        private readonly IConfigAgent _configAgent;
        private readonly IContainerSystem _registryAgent;

        #endregion

        #region Constructor

        public PolicyAgent(IConfigAgent configAgent)
        {
            _configAgent = configAgent;
            _registryAgent = new RegistrySystem();
        }

        #endregion

        #region Published Method

        /// <summary>
        /// Returns an empty list when the app id is blank, the policy key does not exist, or the
        /// configuration lists no categories.
        /// </summary>
        public async Task<List<CategoryGetPreference>> GetAppCategoryPoliciesAsync(string appId)
        {
            var categoryPreferenceList = new List<CategoryGetPreference>();
            if (string.IsNullOrWhiteSpace(appId))
            {
                return categoryPreferenceList;
            }

            var messagingRegistryKey = _registryAgent.LoadContainer(string.Format(PrivacyPolicyRegistryKey, appId));

            if (messagingRegistryKey == null)
            {
                return categoryPreferenceList;
            }

            var pluginConfig = await _configAgent.GetConfigurationAsync();
            if (pluginConfig?.CategoryList == null || pluginConfig.CategoryList.Any() == false)
            {
                return categoryPreferenceList;
            }
            var categoryList = pluginConfig.CategoryList.ToList();

            // Only an exact value of 1 disables everything. A missing or different value falls
            // through to the per-category values.
            if (messagingRegistryKey.GetValue(DisableAllValueName)?.GetValueAsInt() == 1)
            {
                foreach (var category in categoryList)
                {
                    var categoryGetPreference = new CategoryGetPreference
                    {
                        CategoryId = category.CategoryId,
                        Value = Preference.Disabled,
                        IsManaged = true
                    };
                    categoryPreferenceList.Add(categoryGetPreference);
                }
            }
            else
            {
                foreach (var category in categoryList)
                {
                    // Without a registry value the category keeps the default preference, and
                    // IsManaged stays false.
                    var categoryGetPreference = new CategoryGetPreference
                    {
                        CategoryId = category.CategoryId,
                        Value = default(Preference)
                    };
                    var value = messagingRegistryKey.GetValue(category.CategoryId);
                    if (value != null)
                    {
                        // A value of 1 gives Disabled and any other number gives Enabled. For
                        // example, 0 gives Enabled, and IsManaged marks the category as set by
                        // policy.
                        categoryGetPreference.Value = value.GetValueAsInt() == 1 ? Preference.Disabled : Preference.Enabled;
                        categoryGetPreference.IsManaged = true;
                    }
                    categoryPreferenceList.Add(categoryGetPreference);
                }
            }
            
            return categoryPreferenceList;
        }

        #endregion
    }
}
