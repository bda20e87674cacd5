/*
 * Turns the stored message preferences of one app into category preference entries. It asks the
 * injected preference agent for the app's records and maps each to a category id and an on or off
 * value. When there is nothing to map it returns an empty list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Evritra.Modern.CoreTypes.Contracts.Messaging.v2.Preferences;
using GenericMessagingPlugin.Services.Repositories.Preference;

namespace GenericMessagingPlugin.Services.Preferences
{
    class UserPreferenceAgent : IUserPreferenceAgent
    {
        private IMessagePreferenceAgent _messagePrefAgent;

        public UserPreferenceAgent(IMessagePreferenceAgent messagePreferenceAgent)
        {
            _messagePrefAgent = messagePreferenceAgent;
        }
        
        /// <summary>
        /// Gets the List of Category preferences by the app Ids
        /// </summary>
        /// <param name="appId"></param>
        /// <returns></returns>
        public List<CategoryGetPreference> GetAppCategoryPreferences(string appId)
        {
            var toReturn = new List<CategoryGetPreference>();

            // A null, empty or whitespace app id skips the lookup, so the caller always gets a
            // list, never null.
            if (!string.IsNullOrWhiteSpace(appId))
            {
                var preferences = _messagePrefAgent.GetPreferencesByApp(appId);
                
                if (preferences != null && preferences.Any())
                {
                    foreach (var pref in preferences)
                    {
                        // CategoryId is the record's Type as text; an IsEnabled of 0 maps to Off
                        // and any other value, such as 1, maps to On.
                        toReturn.Add(new CategoryGetPreference()
                        {
                            CategoryId = pref.Type.ToString(),
                            Value = pref.IsEnabled == 0 ? Preference.Off : Preference.On
                        });
                    }
                }
            }
            return toReturn;
        }
    }
}
