using System;
using System.Collections.Generic;
using System.Linq;

namespace GenericMessagingPlugin.Services.Repositories.Preference
{
    public class PreferenceItem
    {
        public string AppID { get; set; }
        /// <summary>The category.</summary>
        public string Type { get; set; }
        /// <summary>1 when the user allows the category's messages, 0 when not.</summary>
        public int IsEnabled { get; set; }
    }

    /// <summary>The user's messaging preferences, one per app and category.</summary>
    public class MessagePreferenceRepository : IMessagePreferenceAgent
    {
        private readonly Store<PreferenceItem> _store = new Store<PreferenceItem>("Preferences");

        public bool AddToPreference(PreferenceItem item)
        {
            return _store.Put(item, i => Same(i.AppID, item.AppID) && Same(i.Type, item.Type));
        }

        public IEnumerable<PreferenceItem> GetAllPreferences() => _store.Read();

        public IEnumerable<PreferenceItem> GetPreferencesByApp(string appID) => _store.Read().Where(i => Same(i.AppID, appID));

        public IEnumerable<PreferenceItem> GetPreferencesByType(string type) => _store.Read().Where(i => Same(i.Type, type));

        public bool RemoveFromPreferenceByApp(string appID) => _store.Remove(i => Same(i.AppID, appID));

        public bool RemoveFromPreferenceByType(string type) => _store.Remove(i => Same(i.Type, type));

        private static bool Same(string left, string right) => string.Equals(left, right, StringComparison.OrdinalIgnoreCase);
    }
}
