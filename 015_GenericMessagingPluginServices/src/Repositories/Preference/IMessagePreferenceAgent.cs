/*
 * Contract for a store of PreferenceItem records. Records can be added, listed in full, filtered
 * by app ID or by type, and removed by either key, with each change reporting success.
 */
using System.Collections.Generic;

namespace GenericMessagingPlugin.Services.Repositories.Preference
{
    public interface IMessagePreferenceAgent
    {
        bool AddToPreference(PreferenceItem item);
        IEnumerable<PreferenceItem> GetAllPreferences();
        IEnumerable<PreferenceItem> GetPreferencesByApp(string appID);
        IEnumerable<PreferenceItem> GetPreferencesByType(string type);
        bool RemoveFromPreferenceByApp(string appID);
        bool RemoveFromPreferenceByType(string type);
    }
}
